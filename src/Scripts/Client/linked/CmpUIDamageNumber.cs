/*
 * Shows a floating damage number as a row of digit sprites at a world position converted to UI
 * space. SetContent maps each character to a font sprite and grows a reusable digit sprite list as
 * needed. It then sets grid spacing from the font data and starts JumpAndFadeCR. The coroutine
 * moves the number toward a point above its start and sets the digits' alpha along a curve, then
 * calls Destroy. Destroy clears the names, hides every digit and returns the object to the pool.
 */
namespace CALNEVEL
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class CmpDmgNumber : TinyCmp
    {
        /// <summary>
        /// Sprite names for the current number only. SetContent appends to it, so it relies on
        /// Destroy clearing it before reuse.
        /// </summary>
        public List<string> digitSpriteNames = new List<string>();
        /// <summary>
        /// Grows to the longest number shown on this object and never shrinks. Unused entries stay
        /// inactive.
        /// </summary>
        public List<UISprite> digits = new List<UISprite>();
        public UIGrid grid;
        public UIWidget widget;
        public DamageNumberFont currentFontData;
        public const string cmpName = "CmpDmgNumber";
        public static GameObject prefab;
        public const float DEFAULT_SPACING = 9f;

        public static CmpDmgNumber Spawn(Transform parent, Vector3 worldPos, string damageNumber, DamageFontType fontType)
        {
            CmpDmgNumber dmgNumber = UIComponents.ObjFromPrefab<CmpDmgNumber>(ref prefab, cmpName, parent) as CmpDmgNumber;

            if (dmgNumber.grid == null)
            {
                dmgNumber.name = cmpName;
                dmgNumber.grid = dmgNumber.GetComponent<UIGrid>();
                dmgNumber.widget = dmgNumber.GetComponent<UIWidget>();
            }

            dmgNumber.transform.position = UI.WorldToUI(worldPos);
            dmgNumber.SetContent(damageNumber, fontType);

            return dmgNumber;
        }

        public void SetContent(string damageNumber, DamageFontType fontType)
        {
            // Get sprites and update local positions
            for (int i = 0; i < damageNumber.Length; i++)
            {
                string sprite = Game.def.damageNumberData.GetDigitSprite(fontType, damageNumber[i]);
                // Characters with no sprite in this font are dropped, so "1,234" yields four
                // sprites if the comma has none.
                if (!string.IsNullOrEmpty(sprite))
                {
                    digitSpriteNames.Add(sprite);
                }
            }

            for (int i = 0; i < digitSpriteNames.Count; i++)
            {
                // give us enough sprites. We keep the number of objs around because it's also convenient for the alpha lerp at the end.
                if (digits.Count < i + 1)
                {
                    GameObject go = new GameObject("Digit");
                    go.transform.SetParent(this.transform, false);
                    UISprite digit = go.AddComponent<UISprite>();
                    digit.atlas = Game.Def.uiAtlas;
                    digits.Add(digit);
                }

                UISprite dig = digits[i];
                dig.gameObject.SetActive(true);
                dig.spriteName = digitSpriteNames[i];
                dig.MakePixelPerfect();
            }

            // Get spacing
            if (Game.def.damageNumberData.dmgFontData.TryGetValue((int)fontType, out currentFontData))
            {
                this.grid.cellWidth = currentFontData.spacing;
            }
            else
            {
                this.grid.cellWidth = DEFAULT_SPACING;
            }

            // Repositioning after all digits are active lays out only the digits shown.
            this.grid.Reposition();

            Game.StartCR(JumpAndFadeCR());
        }

        private IEnumerator JumpAndFadeCR()
        {
            float i = 0;
            float time = Game.Def.damageNumberData.jumpTime;
            Vector3 targetTopPos = this.transform.position + new Vector3(0, Game.Def.damageNumberData.jumpHeight);
            Vector3 startPos = this.transform.position;

            while (i < time)
            {
                i += Game.dt;
                float progress = Mathf.Clamp01(i / time);
                float animVal = Game.Def.curves.dropletBounce.Evaluate(progress);
                // Lerping from 0 to 1 just yields the curve value. A curve value of 0.6 gives
                // alpha 0.6 and a point 60% of the way up, and values outside 0 to 1 overshoot
                // both.
                float finalAlpha = Mathf.LerpUnclamped(0, 1, animVal);
                Vector3 finalPos = Vector3.LerpUnclamped(startPos, targetTopPos, animVal);

                this.transform.position = finalPos;

                // Loops over digitSpriteNames rather than digits, so inactive spare sprites keep
                // their old alpha.
                for (int j = 0; j < digitSpriteNames.Count; j++)
                {
                    var digit = digits[j];
                    digit.color = new Color(digit.color.r, digit.color.g, digit.color.b, finalAlpha);
                }

                yield return null;
            }

            // Reached once the accumulated Game.dt reaches jumpTime. A jumpTime of 0 or less skips
            // the loop and despawns at once.
            Destroy();
        }

        public override void Destroy()
        {
            base.Destroy();
            this.digitSpriteNames.Clear();

            for (int i = 0; i < digits.Count; i++)
            {
                digits[i].gameObject.SetActive(false);
            }

            ObjectPooling.Despawn(this, cmpName);
        }
    }
}
