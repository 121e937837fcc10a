/*
 * Mail templates and the retention setting, loaded as a MailDataFile. GetMailDefById builds an
 * id-to-template dictionary on its first call and reuses it, logging an error and returning null
 * for ids not present.
 */
using System.Collections.Generic;

namespace CALNEVEL
{
    #region MailDataFile
    [System.Serializable]
    public class MailDataFile : BaseDataFile
    {
        public int mailRetentionDays;

        public MailDef[] mailTemplates;

        private Dictionary<int, MailDef> _mailDefLookup;

        public override void ProcessDataForDefEditor()
        {
            System.Array.Sort(mailTemplates, (a, b) => (a.id - b.id));
        }

        public MailDef GetMailDefById(int defId)
        {
            // Template ids must be unique, because Dictionary.Add throws on a duplicate key while
            // the cache is built.
            if (_mailDefLookup == null)
            {
                _mailDefLookup = new Dictionary<int, MailDef>();
                for (int i = 0; i < mailTemplates.Length; ++i)
                {
                    _mailDefLookup.Add(mailTemplates[i].id, mailTemplates[i]);
                }
            }

            MailDef def = null;
            // A missing id is logged through Debug.LogError but still returns null, so callers
            // must check the result.
            if( !_mailDefLookup.TryGetValue(defId, out def) )
            {
                UnityEngine.Debug.LogError(string.Format("Tried to retrieve Mail Def Id:{0} which did not exist", defId.ToString()));
            }
            return def;
        }
    }
    #endregion

    #region MailDef
    [System.Serializable]
    public class MailDef
    {
        public int id;
        public string niceName;

        public MailType type;

        public string subjectToken; // not-localized subject, only add this if the mail will have a prefilled subject
        public string bodyToken; // not-localized body contents, only add this if the mail will have a prefilled body

        public string iconName; // for event type icons

        /// <summary>
        /// Tied to type not being GuildInvite; defaults to an empty array.
        /// </summary>
        [ConditionalDefField(variableToCheck = "type", watchValue = "GuildInvite", underCondition = ConditionComparison.NotEqualTo)]
        public RewardDef[] rewards = new RewardDef[]{};
    }
    #endregion
}
