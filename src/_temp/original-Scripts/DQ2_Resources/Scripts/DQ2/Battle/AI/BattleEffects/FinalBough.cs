/*
 * Pins a target monster in place for data.holdTime seconds while hitting it in data.damageTicks
 * equal parts, then shakes the camera and ends. The constructor sets the per-tick damage, the hold
 * timer, the tick interval and the target's positionContrained flag. EffectFinished clears that
 * flag and kills the visual, whether the hold runs out or the target dies first.
 */
using UnityEngine;

namespace CALNEVEL
{
    public class FinalBough : BattleEffect
    {
        public FinalBoughData data;

        public GenEffect effect;

        public Vector2 dir;

        public float curHoldTimer;
        public float curDmgDealingTime;
  

        public float dmgDealingTime;
        public float flightTimerMax;

        public DamageData finalDamage;

        public Monster targetMonster;

        public FinalBough(Player playerSource, int level, Vector2 position, Monster targetMonster, bool fromWeaponSpecial)
            : base(playerSource, level, fromWeaponSpecial, SoundFXType.None)
        {
            this.targetMonster = targetMonster;

            data = Game.def.battleEffectDefs.finalBoughData;

            effect = Game.CreateGenEffect(this.targetMonster.Position, GenEffectType.FinalBough);

            // Per-tick damage is the level-scaled amount plus current AP times bonusApDamageRate,
            // split across the ticks. For example, (100 + 50 × 0.4) / 4 = 30 per tick.
            finalDamage = data.damageData.GetGrowthClone(level);
            finalDamage.amount += Game.player.GetCurrentAP() * data.bonusApDamageRate;
            finalDamage.amount /= data.damageTicks;

            curHoldTimer = data.holdTime;

            // Interval between hits: a hold of 2 seconds with 4 ticks gives 0.5 seconds.
            dmgDealingTime = curHoldTimer/data.damageTicks;

            targetMonster.positionContrained = true;
        }

        public override void Tick(float dt)
        {
            base.Tick(dt);

            if(curHoldTimer > 0)
            {
                curHoldTimer -= dt;
                curDmgDealingTime -= dt;

                // curDmgDealingTime starts at 0, so the first hit lands on the first Tick.
                if(curDmgDealingTime <= 0)
                {
                    curDmgDealingTime = dmgDealingTime;
                    targetMonster.TakeDamage(finalDamage);
                }

                if(curHoldTimer <= 0)
                {
                    CameraController.MediumScreenShake();
                    EffectFinished();
                }
            }

            // The dead check stops EffectFinished running a second time when the hold ended on
            // this same Tick; it has already killed and nulled the effect.
            if(!dead)
            {
                if(! targetMonster.IsAlive() )
                {
                    EffectFinished();
                }
            }
        }

        private void EffectFinished()
        {
            targetMonster.positionContrained = false;

            effect.Kill();
            effect = null;

            dead = true;
        }
    }
}
