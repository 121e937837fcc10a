/*
 * Draws a special-attack progress bar split into segments by phase times. Spawn sets up a pooled
 * instance and Init(def) builds the segments. Init places a marker sprite at each phase boundary
 * and stores each boundary as a fraction of the total time. UpdateBars then sets the live fill and
 * snaps the animated fill to the boundary of the phase before the current one. Init must run
 * before UpdateBars, which reads segmentRatios.
 */
namespace CALNEVEL
{
    using System.Collections.Generic;
    using UnityEngine;

    public class CmpSpecialAttackBar : TinyCmp
    {
        public SpecialAttackDef currentDef;
        public const string cmpName = "CmpSpecialAttackBar";
        public static GameObject prefab;
        public UISprite bg;
        public UISprite fill;
        public UISprite fillAnimated;
        /// <summary>
        /// Width of the Fill sprite, read once at setup. It is used to convert time ratios into x
        /// positions.
        /// </summary>
        public int fillWidth;
        public int numBars;
        public bool showing;
        private float totalTime;
        /// <summary>
        /// The cumulative fraction of total time at the end of each segment; the last entry is
        /// always 1.
        /// </summary>
        private float[] segmentRatios;
        public List<UISprite> bars = new List<UISprite>();

        public static CmpSpecialAttackBar Spawn(Transform parent)
        {
            CmpSpecialAttackBar cmp = UIComponents.ObjFromPrefab<CmpSpecialAttackBar>(ref prefab, cmpName, parent) as CmpSpecialAttackBar;

            if (cmp.bg == null)
            {
                cmp.name = cmpName;
                cmp.bg = cmp.GetComponent<UISprite>();
                cmp.fill = cmp.transform.Find("Fill").GetComponent<UISprite>();
                cmp.fillAnimated = cmp.transform.Find("FillAnimated").GetComponent<UISprite>();
                cmp.fillWidth = cmp.fill.width;
            }

            return cmp;
        }

        public void Init(SpecialAttackDef def)
        {
            this.currentDef = def;
            // Markers sit between phases, and the final phase does not count toward the bar. Four
            // phases give two markers.
            this.numBars = def.phases.Length - 2;

            totalTime = 0;
            // totalTime sums every phase except the last. For times 2, 3, 5 and any fourth, it is
            // 10.
            for (int i = 0; i < def.phases.Length - 1; i++)
            {
                totalTime += def.phases[i].phaseTime;
            }

            // Create missing bars
            int barsToCreate = this.numBars - this.bars.Count;
            // Markers are only added, never removed. Spare ones from a longer earlier def stay in
            // the list, and the loop below hides them.
            for (int i = 0; i < barsToCreate; i++)
            {
                CreateBar();
            }

            // Activate/Deactivate bars
            for (int i = 0; i < this.bars.Count; i++)
            {
                var bar = this.bars[i];

                if (i + 1 > this.numBars)
                {
                    bar.gameObject.SetActive(false);
                }
                else
                {
                    bar.gameObject.SetActive(true);
                }
            }

            // Setup bar positions
            int sizeX = this.fillWidth / 2;
            int baseX = -sizeX;
            int numSegments = this.numBars + 1;

            // calculate the ratio of each segment
            this.segmentRatios = new float[numSegments];
            float accumTime = 0;
            for (int i = 0; i < numSegments - 1; i++) // -1 because the last one is always LastPeak
            {
                var bar = this.bars[i];

                var phase = def.phases[i];
                accumTime += phase.phaseTime;

                float ratio = accumTime / this.totalTime;
                this.segmentRatios[i] = ratio;

                // With fillWidth 200 and ratios 0.2 and 0.5, the markers land at -100+40 = -60 and
                // -100+100 = 0.
                float barX = baseX + (ratio * this.fillWidth);
                bar.transform.localPosition = new Vector3(barX, 0f);
            }

            this.segmentRatios[numSegments - 1] = 1;
        }

        /// <summary>
        /// Builds one 3x4 tiled marker at half alpha, depth 6, from the UI atlas, and appends it to
        /// bars.
        /// </summary>
        public void CreateBar()
        {
            GameObject barObj = new GameObject("specialAttackBar");
            barObj.transform.SetParent(this.transform);
            barObj.transform.Reset();

            UISprite bar = barObj.AddComponent<UISprite>();
            bar.alpha = 0.5f;
            bar.type = UIBasicSprite.Type.Tiled;
            bar.depth = 6;
            bar.SetDimensions(3, 4);
            bar.atlas = Game.Def.uiAtlas;
            bar.spriteName = "special_bar";
            this.bars.Add(bar);
        }

        public void UpdateBars(int phaseIndex, float amount)
        {
            this.fill.fillAmount = amount;
            // Phase 0 has no completed segment, so the animated fill is empty.
            if (phaseIndex == 0)
            {
                this.fillAnimated.fillAmount = 0f;
            }
            else
            {
                // Uses the boundary of the previous phase, clamped into range. With ratios 0.2,
                // 0.5, 1, phase 2 gives 0.5. Once amount reaches 1, the animated fill is full.
                var ratio = this.segmentRatios[Mathf.Clamp(phaseIndex - 1, 0, this.segmentRatios.Length - 1)];
                this.fillAnimated.fillAmount = amount < 1 ? ratio : 1;
            }
        }

        public override void Destroy()
        {
            base.Destroy();
            ObjectPooling.Despawn(this, cmpName);
        }
    }
}
