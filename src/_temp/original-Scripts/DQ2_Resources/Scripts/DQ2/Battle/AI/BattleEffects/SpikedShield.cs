/*
 * Attaches a spiked shield effect to the player that pulses damage around itself every
 * dmgDealingTime seconds. It lasts until its level-scaled lifetime runs out or the player dies.
 * Each pulse damages monsters within radius 1 of the shield position plus damageOffset, highlights
 * the sprite and pops its scale. EffectFinished kills the visual and marks the effect dead.
 */
using UnityEngine;

using CALNEVEL.Utils;

namespace CALNEVEL
{
    public class SpikedShield : BattleEffect
    {
        public SpikedShieldData data;

        public GenEffect effect;

        public Vector2 dir;

        public float curDmgDealingTime;

        public float dmgDealingTime;
        public float lifeTime;

        public DamageData finalDamage;


        public SpikedShield(Player playerSource, int level, bool fromWeaponSpecial)
            : base(playerSource, level, fromWeaponSpecial, SoundFXType.None)
        {
            data = Game.def.battleEffectDefs.spikedShieldData;

            effect = Game.CreateGenEffect(playerSource.CenterPos, GenEffectType.SpikedShield);
            effect.SetParentAndOffset(playerSource.transform, playerSource.CenterPos.AddOffset(data.spawnPosOffset));

            finalDamage = data.damageData.GetGrowthClone(level);

            // The lifetime grows with each level past 1: a base of 5 with growth 1 gives 7 seconds
            // at level 3.
            lifeTime = data.lifeTimeBase + (level - 1) * data.lifeTimeGrowth;
            dmgDealingTime = data.dmgDealingTime;
        }

        public override void Tick(float dt)
        {
            base.Tick(dt);

            // curDmgDealingTime starts at 0, so the first pulse happens on the first Tick.
            curDmgDealingTime -= dt;

            if(curDmgDealingTime <= 0)
            {
                curDmgDealingTime = dmgDealingTime;

                Vector2 pos = effect.transform.position.AddOffset(data.damageOffset);
                Game.DamageMonstersInRadius(pos, finalDamage, 1);

                effect.tinySpriteMain.Highlight(data.onDamageHighlight);

                Coroutines.Pop(effect.transform, data.popTime, data.popAmount);
            }

            if(!dead)
            {
                // The lifetime is counted down inside the condition, only while the player is
                // alive. The dead check keeps EffectFinished from running twice.
                if(! playerSource.IsAlive() || (lifeTime -= dt) <= 0 )
                {
                    EffectFinished();
                }
            }
        }

        private void EffectFinished()
        {
            effect.Kill();
            effect = null;

            dead = true;
        }
    }
}
