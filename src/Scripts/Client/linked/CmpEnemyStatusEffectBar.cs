/*
 * Draws a row of status-effect icons over one monster, rebuilt from its actor's current effects.
 * Spawn wires up a pooled instance and registers it in Game.currentEnemyStatusEffectBars.
 * OnStatusEffectsChanged then destroys every icon and spawns one per visible effect type.
 * SetPosition follows the monster's HP bar point and Tick advances each icon. Destroy clears the
 * icons and marks the bar dead; Despawn returns it to the pool as a separate step.
 */
namespace CALNEVEL
{
    using System.Collections.Generic;
    using UnityEngine;

    public class CmpEnemyStatusEffectBar : TinyCmp
    {
        public bool dead;
        public UIGrid statusGrid;
        public const string cmpName = "CmpEnemyStatusEffectBar";
        public Monster target;
        public static GameObject prefab;

        /// <summary>
        /// Icons currently under statusGrid. Created only during first setup and emptied by
        /// RemovePreviousStatusEffects.
        /// </summary>
        private List<CmpStatusEffect> _statusEffects;

        public static CmpEnemyStatusEffectBar Spawn(Transform parent, Monster target)
        {
            CmpEnemyStatusEffectBar bar = UIComponents.ObjFromPrefab<CmpEnemyStatusEffectBar>(ref prefab, cmpName, parent) as CmpEnemyStatusEffectBar;

            bar.target = target;
            Game.currentEnemyStatusEffectBars.Add(bar);
            bar.dead = false;

            // A null statusGrid means this object has never been set up. A reused instance keeps
            // its grid and list, so the child lookup runs only once.
            if (bar.statusGrid == null) // need setup
            {
                bar.name = cmpName;
                bar.statusGrid = bar.transform.Find("StatusGrid").GetComponent<UIGrid>();
                bar._statusEffects = new List<CmpStatusEffect>();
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

        public void Tick(float dt)
        {
            for (int i = 0; i < _statusEffects.Count; i++)
            {
                var statusEffectCmp = _statusEffects[i];
                statusEffectCmp.Tick(dt);
            }
        }

        /// <summary>
        /// Destroys icons from the front until the list is empty, leaving it ready for a rebuild.
        /// </summary>
        private void RemovePreviousStatusEffects()
        {
            while (_statusEffects.Count > 0)
            {
                CmpStatusEffect statusEffectCmp = _statusEffects[0];
                statusEffectCmp.Destroy();
                _statusEffects.RemoveAt(0);
            }
        }

        public void OnStatusEffectsChanged(Actor actor)
        {
            this.RemovePreviousStatusEffects();

            // Casts each integer from 0 to 115 to a StatusEffectType. Types with no effects, or
            // whose first effect's def hides it from the UI, get no icon.
            for (int i = 0; i < 116; ++i)
            {
                var list = actor.GetStatusEffectsOfType((StatusEffectType)i);

                if (list.Count == 0 || !list[0].def.showInUi) continue;

                StatusEffect statusEffect = null;
                // Keeps the effect with the longest currentDuration. The strict comparison keeps
                // the earlier one on a tie: durations 3, 5, 5 select the first 5.
                for (int j = 0; j < list.Count; ++j)
                {
                    StatusEffect se = list[j];
                    if (statusEffect == null || statusEffect.currentDuration < se.currentDuration)
                    {
                        statusEffect = se;
                    }
                }

                CmpStatusEffect cmp = CmpStatusEffect.Spawn(this.statusGrid.transform, "statusEffect" + statusEffect.def.id);
                // The total number of effects of this type is passed with the chosen one, so three
                // effects show one icon given a count of 3.
                cmp.SetContent(statusEffect, list.Count);
                _statusEffects.Add(cmp);
            }

            // Lays the newly spawned icons out in the grid after all of them exist.
            this.statusGrid.Reposition();
        }

        public override void Destroy()
        {
            base.Destroy();
            this.RemovePreviousStatusEffects();
            this.dead = true;
        }

        public void Despawn()
        {
            ObjectPooling.Despawn(this, cmpName);
        }
    }
}
