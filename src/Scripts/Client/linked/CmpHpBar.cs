/*
 * Shows a monster's HP bar with a fill, its level and its remaining HP. Spawn sets up a pooled
 * instance, registers it in Game.currentHPBars, writes the level and places it. SetType picks
 * sprites by the monster's rarity. SetProperties is fed the fill ratio and HP left. While the
 * player is in the revive sequence, the bar fades out instead of updating. Destroy only marks the
 * bar dead; Despawn returns it to the pool.
 */
namespace CALNEVEL
{
    using CALNEVEL.Utils;
    using UnityEngine;

    public class CmpHpBar : TinyCmp
    {
        public bool dead;
        /// <summary>
        /// The last HP number written to hpVal; -1 on spawn so the first SetProperties call always
        /// writes text.
        /// </summary>
        public int lastHpVal;
        public UIWidget mainWidget;
        public UISprite barBG;
        public UISprite barFill;
        public UISprite levelBG;
        public UILabel levelVal;
        public UILabel hpVal;
        public const string cmpName = "CmpHpBar";
        public Monster target;
        public static GameObject prefab;

        public static CmpHpBar Spawn(Transform parent, Monster target)
        {
            CmpHpBar bar = UIComponents.ObjFromPrefab<CmpHpBar>(ref prefab, cmpName, parent) as CmpHpBar;

            bar.target = target;
            bar.dead = false;
            Game.currentHPBars.Add(bar);
            // A null barBG means the child references were never looked up on this object, so a
            // reused bar skips the Find calls.
            if (bar.barBG == null) // need setup
            {
                bar.name = cmpName;
                bar.mainWidget = bar.GetComponent<UIWidget>();
                bar.barBG = bar.transform.Find("barBg").GetComponent<UISprite>();
                bar.barFill = bar.transform.Find("Fill").GetComponent<UISprite>();
                bar.levelBG = bar.transform.Find("LevelBG").GetComponent<UISprite>();
                bar.levelVal = bar.transform.Find("LevelVal").GetComponent<UILabel>();
                bar.hpVal = bar.transform.Find("HpVal").GetComponent<UILabel>();
            }

            if (bar != null) // just made need assignment
            {
                bar.levelVal.text = target.level.ToString();
                // -1 matches no HP value that SetProperties stores, since it clamps negatives to
                // 0. This forces the label to refresh on the next call.
                bar.lastHpVal = -1;
                bar.SetPosition();
            }

            return bar;
        }

        public void SetPosition()
        {
            if (this.target.transform != null)
            {
                this.transform.position = UI.WorldToUI(this.target.HPBarPosition);
            }
        }

        public void SetType(MonsterDef def)
        {
            // Logic to select sprites based on monster type
            var barType = "health_bar_basic";
            var levelType = "level_bar_basic";

            // Elite gets elite sprites, while Rare and Unique share the rare sprites. Every other
            // rarity keeps the basic pair set above.
            switch (def.rarity)
            {
                case MonsterRarity.Elite:
                    barType = "health_bar_elite";
                    levelType = "level_bar_elite";
                    break;
                case MonsterRarity.Rare:
                case MonsterRarity.Unique:
                    barType = "health_bar_rare";
                    levelType = "level_bar_rare";
                    break;
            }

            this.barBG.spriteName = barType;
            this.levelBG.spriteName = levelType;
        }

        /// <summary>
        /// fillAmount goes straight to the fill sprite. hpLeft drives the label only when it
        /// differs from the last written value.
        /// </summary>
        public void SetProperties(float fillAmount, int hpLeft)
        {
            if (!Game.player.inReviveSequence)
            {
                this.barFill.fillAmount = fillAmount;

                // A hidden bar (alpha 0 or below) fades in from 0.01 to 1 over 0.3 seconds as soon
                // as it gets new values.
                if (this.mainWidget.alpha <= 0)
                {
                    Game.StartCR(Coroutines.Fade(this.mainWidget, 0.01f, 1f, 0.30f));
                }

                if (this.lastHpVal != hpLeft)
                {
                    // Overkill damage can leave HP negative; the label shows 0 instead.
                    if (hpLeft < 0) hpLeft = 0;

                    this.lastHpVal = hpLeft;
                    this.hpVal.text = hpLeft.ToString();
                }
            }
            else
            {
                // Only a fully visible bar starts the fade-out, from 0.99 to 0 over 0.3 seconds.
                if (this.mainWidget.alpha >= 1f)
                {
                    Game.StartCR(Coroutines.Fade(this.mainWidget, 0.99f, 0f, 0.30f));
                }
            }
        }

        public override void Destroy()
        {
            base.Destroy();
            this.dead = true;
        }

        public void Despawn()
        {
            ObjectPooling.Despawn(this, cmpName);
        }
    }
}
