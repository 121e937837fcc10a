/*
 * Key item definitions and wallet gold limits loaded as a KeyItemFile. Each KeyItemDef builds its
 * name, description and icon keys from its id. It can also rank itself against another def of the
 * same category by categoryPosition, and the id-based overload resolves the other def through
 * DefManager first.
 */
using UnityEngine;

namespace CALNEVEL
{
    #region WalletDef
    [System.Serializable]
    public class WalletDef
    {
        public int keyItemId;
        public long goldLimit;
    }
    #endregion

    #region KeyItemDef
    [System.Serializable]
    public class KeyItemDef
    {
        public const int DUNGEON_KEY_ID = 8;

        public int id;

        public KeyItemCategory category = KeyItemCategory.None;
        public float value; // the effectiveness of the key item

        public bool canToggle;

        public int cost;
        public bool costsGems;

        public bool showIfUnowned;

        public int sortOrder;
        public bool disable;
        [ConditionalDefField(variableToCheck = "category", watchValue = "None", underCondition = ConditionComparison.NotEqualTo)]
        public int categoryPosition; // only used if the keyitem has a category that isn't none

        // Computed Properties
        public string Name { get { return LocalizationManager.GetText("keyitem_name_" + id); } }

        public string Desc
        {
            get
            {
                var localizedDesc = LocalizationManager.GetText("keyitem_desc_" + id);
                // {VALUE} receives the float value through ToString, so value 1.5 gives 1.5.
                return localizedDesc.Replace("{VALUE}", value.ToString());
            }
        }

        public string Icon { get { return "keyitem_icon_" + id; } }

        // Note: this method doesn't work unless the KeyItemDef are all loaded
        public bool OtherIsHigherInCategory(int OtherDefId)
        {
            // Get the other def
            KeyItemDef otherDef = DefManager.GetKeyItemDef(OtherDefId);

            // An id that DefManager does not resolve returns false instead of throwing.
            if (otherDef != null)
            {
                return this.OtherIsHigherInCategory(otherDef);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Category None never ranks, so two None items return false, as do items in different
        /// categories. Otherwise the higher categoryPosition wins: with positions 2 and 3 in one
        /// category, the result is true only when the other holds 3.
        /// </summary>
        public bool OtherIsHigherInCategory(KeyItemDef otherDef)
        {
            // if equal and not in category none  
            if (category == otherDef.category && category != KeyItemCategory.None)
            {
                // other is higher if it has a greater category position
                return otherDef.categoryPosition > this.categoryPosition;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Comparison for ascending categoryPosition that ignores category and id, suited to
        /// Array.Sort or List.Sort.
        /// </summary>
        public static int SortKeyItemsByCategory(KeyItemDef item1, KeyItemDef item2)
        {
            return item1.categoryPosition - item2.categoryPosition;
        }
    }
    #endregion

    #region KeyItemFile
    [System.Serializable]
    public class KeyItemFile : BaseDataFile
    {
        public KeyItemDef[] defs;
        /// <summary>
        /// Starts as an empty array rather than null when the data leaves it unset.
        /// </summary>
        public WalletDef[] walletDefs = new WalletDef[] { };

        public override void ProcessDataForDefEditor()
        {
            // Sorts defs in place by ascending id.
            System.Array.Sort(defs, (a, b) => (a.id - b.id));
        }
    }
    #endregion
}
