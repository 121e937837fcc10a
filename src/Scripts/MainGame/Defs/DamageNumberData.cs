using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
    [CreateAssetMenu(fileName = "DamageNumberData", menuName = "DQ2/Defs/DamageNumberData")]
    public class DamageNumberData : TinyData
    {
        public float jumpTime = 0.5f;
        public float jumpHeight = 0.5f;

        // one font per DamageFontType, in the enum's order
        public DamageNumberFont[] fonts;

        public Dictionary<int, DamageNumberFont> dmgFontData;

        // sprites are named dmg_<font>_<digit>, e.g. dmg_critical_7 or dmg_healhp_plus
        public string GetDigitSprite(DamageFontType fontType, char digit)
        {
            string digitName;
            if (char.IsDigit(digit))
            {
                digitName = digit.ToString();
            }
            else if (digit == '+')
            {
                digitName = "plus";
            }
            else if (digit == '-')
            {
                digitName = "minus";
            }
            else
            {
                return string.Empty;
            }
            return "dmg_" + fontType.ToString().ToLower() + "_" + digitName;
        }

        private void OnEnable()
        {
            dmgFontData = new Dictionary<int, DamageNumberFont>();
            if (fonts != null)
            {
                for (int i = 0; i < fonts.Length; i++)
                {
                    dmgFontData.Add(i, fonts[i]);
                }
            }
        }
    }
}
