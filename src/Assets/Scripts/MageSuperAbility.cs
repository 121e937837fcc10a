/*
 * Mage super. Activation adds a Brilliance status and effect and starts a coroutine that waits
 * until the charge ratio falls to 0.4. The coroutine then spawns up to ten paused ArcaneSpellbook
 * projectiles, one about every 0.1 seconds, and keeps them orbiting the player, widening the
 * circle once the ratio is below 0.1. On deactivation the coroutine stops and each projectile is
 * released, the first ones aimed one each at living monsters, or marked dead if the player has
 * died. Each touch also fires an extra spellbook at a random target.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using CALNEVEL.Utils;

namespace CALNEVEL{

    public class MageSuperAbility : BattleSuperAbility
    {
        /// <summary>
        /// One slot per spawned projectile, with the same index as spawnedProjectiles.
        /// </summary>
        private List<Vector3> circlePositions = new List<Vector3>();

        private GenEffect castEffect;
        private List<Projectile> spawnedProjectiles;
        public float currentRadius;
        public float currentRotation;

        private SuperAbilityDefs superDefs;
        private Coroutine castingCR;

        public MageSuperAbility(Player player) : base(player, Game.Def.superAbilityDefs.mageSuperData){}

        /// <summary>
        /// Radius, rotation and both lists are reset for each activation, so projectiles from an
        /// earlier super are not reused.
        /// </summary>
        protected override void SuperActivated()
        {
            this.currentRotation = 0;
            this.currentRadius = 0;

            base.SuperActivated();
            spawnedProjectiles = new List<Projectile>();
            circlePositions = new List<Vector3>();

            castEffect = Game.CreateGenEffect(_player.transform.position, GenEffectType.Brilliance, -1, _player.transform);

            _player.AddStatusEffect(new StatusEffect(StatusEffectType.Brilliance, this, _player.GetLevel()));
            superDefs = Game.Def.superAbilityDefs;
            castingCR = Game.StartCR(this.CastingCR());
        }

        public override void Tick(float dt)
        {
            base.Tick(dt);
        }

        /// <summary>
        /// Orbiting begins only after 60 percent of the charge has been used. Spawning at one
        /// projectile per 0.1 seconds fills all ten in about a second, and the loop ends when the
        /// charge ratio reaches 0.
        /// </summary>
        public IEnumerator CastingCR()
        {
            while(ChargeRatio > 0.40f)
            {
                yield return null;
            }

            float spawnTime = .1f;
            float curSpawnTime = 0;
            int curSpawned = 0;

            //Update the rotation and position of the projectiles every frame.
            while (this.ChargeRatio > 0)
            {
                curSpawnTime += Game.dt;
                if(curSpawned < 10 && curSpawnTime >= spawnTime)
                {
                    // The slot is added before the projectile is created so that index curSpawned
                    // exists; the positions set later in the same frame move the projectile onto
                    // the circle.
                    circlePositions.Add(Vector3.zero);
                    Projectile spawnedProj = ProjectileManager.CreateProjectile(ProjectileType.ArcaneSpellbook, _player.GetLevel(), circlePositions[curSpawned], _player, Vector2.up, 0f);
                    spawnedProjectiles.Add(spawnedProj);
                    spawnedProj.pauseAI = true;
                    curSpawned++;
                    curSpawnTime = 0;
                }

                currentRotation += Game.dt * superDefs.rotationSpeed;

                // Recomputes the slots around the offset centre with the base radius plus the
                // growth so far and the current angle; the loop below copies slot i onto
                // projectile i.
                Game.GetCirclePositions(circlePositions, _player.transform.position.AddOffset(superDefs.circlePositionOffset), superDefs.minCircleRadius + currentRadius, currentRotation);

                if(ChargeRatio < .1f)
                {
                    currentRadius += Game.dt * superDefs.expandingCircleSpeed;
                }

                for (int i = 0; i < this.spawnedProjectiles.Count; i++)
                {
                    Projectile spawned = spawnedProjectiles[i];
                    spawned.Projectile_T.position = circlePositions[i];
                }

                yield return null;
            }

            yield break;
        }

        public override void SuperDeactivated()
        {
            // Base deactivation runs first, so the charge and state are already reset before the
            // projectiles are handled.
            base.SuperDeactivated();
            _player.RemoveStatusEffectType(StatusEffectType.Brilliance);
            castEffect.Kill();

            List<Monster> targetsToUse = new List<Monster>();
            ActorFactory.TryGetActiveMonsterCollection(ref targetsToUse
                                                      ,monster => monster.IsAlive() );

            if(castingCR != null)
            {
                Game.StopCR(castingCR);
            }

            bool playerIsStillAlive = _player.IsAlive();
            // While the player is alive, projectiles go back under the pool transform, get their
            // normal sort order and resume their AI. The first ones each aim at a different living
            // monster, and any beyond the number of monsters resume with no target set here.
            for (int i = 0; i < this.spawnedProjectiles.Count; i++)
            {
                Projectile proj = spawnedProjectiles[i];

                if(playerIsStillAlive)
                {
                    proj.transform.SetParent(ObjectPooling.objectPoolsTransform);
                    proj.currentSortOrderOffset = proj.currentDef.sortOrderOffset;
                    if(i < targetsToUse.Count)
                    {
                        proj.SetTarget(targetsToUse[i]);
                    }

                    proj.pauseAI = false;
                }
                else
                {
                    proj.dead = true;
                }
                
            }
        }

        /// <summary>
        /// Adds to the base touch attack a sound and one extra spellbook fired from the player that
        /// picks its own random target.
        /// </summary>
        public override void HandleTouch(Vector3 position)
        {
            base.HandleTouch(position);
            Audio.PlaySound(SoundFXType.AbilityMageBrilliance);
            Projectile shroudProj = ProjectileManager.CreateProjectile(ProjectileType.ArcaneSpellbook, _player.GetLevel(), _player.transform.position, _player, Vector2.up, 0f);
            shroudProj.FindRandomTarget();
        }
    }
}
