/*
 * Shows one stat line: a name label, a value label, and an arrow icon that bobs on a looping
 * position tween. Spawn sets up a pooled instance and records the arrow's resting position.
 * SetProperties writes the texts and picks value colours and strokes from the arrow sprite name
 * and the timeBuffed flag. It also aims the tween up or down and enables it only when an arrow is
 * shown.
 */
namespace CALNEVEL
{
    using UnityEngine;

    public class CmpStat : TinyCmp
    {
        public const string cmpName = "CmpStat";
        public UISprite miniIcon;
        public UILabel value;
        public TinyLabel valueTinyLabel;
        /// <summary>
        /// This UILabel field hides the inherited object name. That is why Spawn renames the object
        /// through transform.name.
        /// </summary>
        public UILabel name;
        public TweenPosition arrowTweener;
        public Vector3 arrowLocalStartPosition;
        public static GameObject prefab;

        public static CmpStat Spawn(Transform parent)
        {
            CmpStat cmp = UIComponents.ObjFromPrefab<CmpStat>(ref prefab, cmpName, parent) as CmpStat;

            // A null miniIcon means setup never ran on this object. Reused instances keep their
            // references and their TweenPosition, so only one tween is added.
            if (cmp.miniIcon == null) // need setup
            {
                cmp.transform.name = cmpName;
                cmp.name = cmp.GetComponent<UILabel>();
                cmp.value = cmp.transform.Find("value").GetComponent<UILabel>();
                cmp.valueTinyLabel = cmp.value.GetComponent<TinyLabel>();
                cmp.miniIcon = cmp.transform.Find("miniIcon").GetComponent<UISprite>();

                // The resting arrow position is stored once, and every later tween target is
                // measured from it.
                cmp.arrowLocalStartPosition = cmp.miniIcon.transform.localPosition;

                cmp.arrowTweener = cmp.miniIcon.AddComponent<TweenPosition>();
                cmp.arrowTweener.style = UITweener.Style.Loop;
                cmp.arrowTweener.animationCurve = Game.Def.curves.playerStatArrow;
                cmp.arrowTweener.from = cmp.miniIcon.transform.localPosition;
            }

            return cmp;
        }

        public void SetProperties(string name, string value, string arrowImage, bool timeBuffed)
        {
            // Any non-empty arrowImage counts as visible. Only the two exact sprite names count as
            // up or down.
            bool isArrowVisible = !string.IsNullOrEmpty(arrowImage);
            bool isUpArrow  = arrowImage == "icon_attr_increase";
            bool isDownArrow  = arrowImage == "icon_attr_decrease";

            this.name.text = name;
            this.value.text = value;
            this.miniIcon.spriteName = arrowImage;

            // Checked in order: an up arrow is green, a down arrow is red, a time buff is gold,
            // and anything else is off-white. An up arrow on a time-buffed stat is still green.
            this.valueTinyLabel.Color = isUpArrow    ? UILabelColorType.Green :
                                             isDownArrow   ? UILabelColorType.Red :
                                             timeBuffed ? UILabelColorType.GameGold :
                                             UILabelColorType.OffWhite;

            this.valueTinyLabel.Stroke = isUpArrow ? UILabelStrokeType.Emerald :
                                              isDownArrow ? UILabelStrokeType.RedStroke :
                                              timeBuffed ? UILabelStrokeType.DarkGoldStroke :
                                              UILabelStrokeType.Grey30;

            // With no arrow, the tween is disabled, so the empty icon does not move.
            this.arrowTweener.enabled = isArrowVisible;

            Vector3 from = arrowLocalStartPosition;
            // Only the up arrow moves up 1.5 units; any other value, including no arrow, targets
            // 1.5 units below the start.
            Vector3 to = isUpArrow ? from.ModY(+1.5f) : from.ModY(-1.5f);
            this.arrowTweener.to = to;
        }

        // Can be used to simulate having dropshadows with contrasting colors.
        public void AddDepthOffsetToComponents(int offset)
        {
            miniIcon.depth += offset;
            value.depth += offset;
            name.depth += offset;
        }

        public override void Destroy()
        {
            base.Destroy();
            ObjectPooling.Despawn(this, cmpName);
        }
    }
}
