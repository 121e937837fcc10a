/*
 * Spawns a ring of armor pieces that circle the player and, depending on the armor type, block
 * enemy attacks and projectiles, apply frost to nearby monsters, deal periodic radiance damage, or
 * cut and burn monsters on contact. Init creates one visual effect per piece, loads the type's
 * damage settings and starts MainCR. MainCR first grows the ring from startRadius to finalRadius
 * over one second. After that, on every unpaused frame, it rotates the ring, repositions the
 * pieces and runs the type's per-piece check. Pieces lose hp from blocked attacks, projectiles or
 * contacts and are removed when it reaches zero. The coroutine ends and marks the effect dead once
 * no pieces remain or stopCR is set, and it starts a fresh run instead if restartCR was set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
    /// <summary>
    /// Per-piece state: its spawned effect, remaining hp, fixed slot on the ring, and the monsters
    /// it touched this frame and last frame, which blade and fire checks use to count each contact
    /// once.
    /// </summary>
    public class OrbitingArmorPiece
    {
        /// <summary>
        /// Radius around a piece in which frost and radiance checks look for monsters.
        /// </summary>
        public const float COLLISION_RADIUS = .3f;
        /// <summary>
        /// Box size of the overlap test for blade and fire pieces, rotated by the piece's
        /// currentAngle.
        /// </summary>
        public static readonly Vector2 BLADE_ARMOR_COLLISION_SIZE = new Vector2(1, .3f);
        
        public OrbitingArmorType armorType;
        /// <summary>
        /// Index into the owner's position list. It is fixed at creation, so a piece keeps its
        /// place on the circle when other pieces are removed.
        /// </summary>
        public int positionIndex;
        public GenEffect effect;
        public float hp;
        public GenEffectType effectType;
        public int level;
        /// <summary>
        /// Angle in degrees from the ring centre to this piece, updated each frame for blade armor
        /// so the blade points outward.
        /// </summary>
        public float currentAngle;
        /// <summary>
        /// This set and the one below are swapped and cleared on every blade or fire check. A
        /// monster found in both counts as an ongoing contact and is not hit again.
        /// </summary>
        public Dictionary<int, Monster> currentFrameCollidedMonsters = new Dictionary<int, Monster>();
        public Dictionary<int, Monster> previousFrameCollidedMonsters = new Dictionary<int, Monster>();
        
        public OrbitingArmorPiece(OrbitingArmorType armorType, GenEffect effect, GenEffectType effectType, int level)
        {
            this.armorType = armorType;
            this.effect = effect;
            this.level = level;
        }

        /// <summary>
        /// Kills only the visual effect; the caller must remove the piece from the owner's list.
        /// </summary>
        public void Kill()
        {
            effect.Kill();
        }
    }
    
    public class OrbitingArmor: BattleEffect
    {
        /// <summary>
        /// Live pieces; entries are removed as they die, so this list can become shorter than
        /// armorPositions.
        /// </summary>
        List<OrbitingArmorPiece> pieces = new List<OrbitingArmorPiece>();
        /// <summary>
        /// Holds one slot per piece created in Init and is refilled each frame by
        /// Game.GetCirclePositions. It never shrinks when pieces die, so the survivors keep their
        /// spacing.
        /// </summary>
        List<Vector3> armorPositions = new List<Vector3>();
        public OrbitingArmorType armorType;
        public GenEffectType genEffectType;
        public float totalHPArmor;
        public int totalArmorCount;
        /// <summary>
        /// Number of full turns before all pieces expire; -1 means the ring keeps turning until its
        /// pieces are destroyed some other way.
        /// </summary>
        public int revolutions;
        /// <summary>
        /// Accumulated rotation in degrees, advanced by RotateShards.
        /// </summary>
        public float currentRotation;
        public float finalRadius = 1;
        public float startRadius = 0.25f;
        public float currentRadius;
        public float currentDuration;
        DivinerAuraData _divinerAuraData;
        /// <summary>
        /// Counts down to the next radiance damage tick and is reset to the data's rate after each
        /// tick.
        /// </summary>
        float _radianceDamageTimer;
        DamageData _divinerAuraDamageData;
        
        BladeArmorData _bladeArmorData;
        
        public FireArmorData fireArmorData;
        DamageData damageData;

        public Coroutine mainCR;
        /// <summary>
        /// Both MainCR loops check these flags. stopCR ends the coroutine and marks the effect
        /// dead; restartCR ends the current run and starts a new one.
        /// </summary>
        public bool stopCR;
        public bool restartCR;
        
        public OrbitingArmor(Player playerSource, int level, bool fromWeaponSpecial) : base(playerSource, level, fromWeaponSpecial, SoundFXType.None)
        {
        }

        /// <summary>
        /// Can be called again on an existing effect: it resets rotation and radius, destroys the
        /// old pieces and restarts the coroutine. Every new piece starts with totalHPArmor hp.
        /// </summary>
        public void Init(
            OrbitingArmorType armorType,
            GenEffectType genEffectType,
            float totalHPArmor, 
            int totalArmorCount, 
            int revolutions = -1,
            float startRadius = .25f,
            float finalRadius = 1f,
            int level = 1,
            bool fromSpecialWeapon = false)
        {
            this.armorType = armorType;
            this.genEffectType = genEffectType;
            this.totalHPArmor = totalHPArmor;
            this.totalArmorCount = totalArmorCount;
            this.startRadius = startRadius;
            this.finalRadius = finalRadius;
            this.revolutions = revolutions;
            this.level = level;
            this.fromWeaponSpecial = fromSpecialWeapon;
            
            stopCR = false;
            
            // Removing the handler first keeps repeated Init calls from subscribing it more than
            // once.
            playerSource.OnMonsterAttackAttempt -= OnEnemyAttackPlayer;
            playerSource.OnMonsterAttackAttempt += OnEnemyAttackPlayer;
            
            currentRotation = 0;
            currentRadius = this.startRadius;
            armorPositions.Clear();

            // Old effects are killed before new ones are created, so a repeated Init leaves none
            // of them behind.
            CleanupPieces();
            
            for (int i = 0; i < totalArmorCount; i++)
            {
                var effect = Game.CreateGenEffect(Vector2.zero, genEffectType);
                pieces.Add(new OrbitingArmorPiece(armorType, effect, genEffectType, this.level));
            }

            // Each piece gets a matching slot in armorPositions, so both lists start with the same
            // count.
            for (int i = 0; i < pieces.Count; i++)
            {
                var piece = pieces[i];
                piece.hp = totalHPArmor;
                piece.positionIndex = i;
                armorPositions.Add(Vector3.zero);
            }
            
            if (this.armorType == OrbitingArmorType.RadianceArmor)
            {
                _divinerAuraData = Game.Def.battleEffectDefs.divinerAuraData;
                // The first radiance tick comes one full damageRateSeconds after the ring is
                // created.
                _radianceDamageTimer = _divinerAuraData.damageRateSeconds;
                
                _divinerAuraDamageData = GetDamageData(_divinerAuraData.damageData, _divinerAuraData.damageBase, _divinerAuraData.damageGrowth);
                Audio.PlaySound(SoundFXType.BattleEffectDivinerAura, 0, 0, 0);
            }
            else if (this.armorType == OrbitingArmorType.BladeArmor)
            {
                _bladeArmorData = Game.Def.battleEffectDefs.bladeArmorData;
                damageData = GetDamageData(_bladeArmorData.damageData, _bladeArmorData.damageBase, _bladeArmorData.damageGrowth);
                Audio.PlaySound(SoundFXType.BattleEffectBladeArmor, 0, 0, 0);
            }
            else if (this.armorType == OrbitingArmorType.FireArmor)
            {
                fireArmorData = Game.def.battleEffectDefs.fireArmorData;
                totalHPArmor = fireArmorData.hitCount;
                damageData = fireArmorData.damageData.GetGrowthClone(level);
                Audio.PlaySound(SoundFXType.BattleEffectFireArmor, 0, 0, 0);
            }
            
            // Stopping any running MainCR first leaves only one copy driving the pieces.
            Game.StopCR(ref mainCR);
            mainCR = Game.StartCR(MainCR());
        }

        void CleanupPieces()
        {
            for (int i = 0; i < pieces.Count; i++)
            {
                var piece = pieces[i];
                piece.Kill();
            }
            
            pieces.Clear();
        }
        
        public override void Cleanup()
        {
            CleanupPieces();
            playerSource.OnMonsterAttackAttempt -= OnEnemyAttackPlayer;
            stopCR = true;
            Game.StopCR(ref mainCR);
        }
        
        /// <summary>
        /// Handles a monster's attack attempt on the player. Every piece the attack would reach
        /// loses the attack's full damage, and returning true reports the attack as blocked. Blade
        /// armor never blocks. A piece's hp can drop below zero here; MainCR removes the piece on
        /// its next pass.
        /// </summary>
        public bool OnEnemyAttackPlayer(Monster monster)
        {
            if (armorType == OrbitingArmorType.BladeArmor)
                return false;
            
            bool blocked = false;
            
            for (int i = 0; i < pieces.Count; i++)
            {
                var piece = pieces[i];
                if (monster.WillDealDamage(piece.effect.GenEffect_T.position, piece.effect.currentDef.colliderRadius))
                {
                    piece.hp -= monster.GetDamage().amount;
                    blocked = true;
                }
            }
            
            return blocked;
        }
        
        public void RotateShards(float dt)
        {
            // Rotation speed in degrees per second; blade armor turns faster.
            float armorSpeed = armorType == OrbitingArmorType.BladeArmor ? 56 : 32;
            currentRotation += armorSpeed * dt;
            // Example: with revolutions 2 at 32 degrees per second, the ring passes 720 degrees
            // just after 22.5 seconds. At that point every piece is killed, which ends MainCR's
            // main loop.
            if (revolutions != -1 && currentRotation / (revolutions * 360) > 1)
            {
                // Iterating backwards keeps the remaining indices valid while removing.
                for (int i = pieces.Count - 1; i > -1; i--)
                {
                    pieces[i].Kill();
                    pieces.RemoveAt(i);
                }
            }
        }

        public void SetShardPositions()
        {
            // The ring's centre sits half a unit above the player's position.
            Vector3 centerPos = playerSource.transform.position.AddOffset(new Vector2(0, 0.5f));
            Game.GetCirclePositions(armorPositions, centerPos, currentRadius, currentRotation);
            for(int i = 0; i < pieces.Count; i++)
            {
                var piece = pieces[i];
                // Each piece reads its own fixed slot rather than its list index, so a removed
                // piece leaves a gap instead of the rest being re-spaced.
                var position = armorPositions[piece.positionIndex];
                piece.effect.transform.position = position;

                if (armorType == OrbitingArmorType.BladeArmor)
                {
                    // Angle of the outward direction from the centre, so each blade lies along the
                    // radius.
                    Vector3 diff = (position - centerPos).normalized;
                    float rotZ = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
                    
                    piece.effect.transform.rotation = Quaternion.Euler(0,0, rotZ);
                    piece.currentAngle = rotZ;
                }

            }
        }

        /// <summary>
        /// Runs in two phases. A one-second intro expands the ring without turning it; the main
        /// loop then runs until no pieces remain or a stop or restart is requested.
        /// </summary>
        public IEnumerator MainCR()
        {
            var curve = Game.Def.curves.transIn;
            var time = 1f;
            var curTime = 0f;
            while (curTime < time && !stopCR && !restartCR)
            {
                curTime += Game.dt;
                var progress = Mathf.Clamp01(curTime / time);
                // Falls back to linear progress when no curve is defined. LerpUnclamped lets a
                // curve that overshoots 1 push the radius past finalRadius.
                var animationProgress = curve != null ? curve.Evaluate(progress) : progress;

                currentRadius = Mathf.LerpUnclamped(startRadius, finalRadius, animationProgress);
                SetShardPositions();
                
                // Suspends while the game is paused, so both phases only advance on unpaused
                // frames.
                yield return new WaitWhile(Game.IsPaused);
            }
            
            bool doRadianceDamage;
            while (pieces.Count > 0 && !stopCR && !restartCR)
            {
                var dt = Game.dt;
                currentDuration += dt;
                RotateShards(dt);
                SetShardPositions();

                // Blade armor expires after its configured duration, whatever the revolutions
                // setting.
                if (armorType == OrbitingArmorType.BladeArmor && currentDuration >= _bladeArmorData.duration)
                {
                    CleanupPieces();
                    stopCR = true;
                    yield return null;
                }
                
                _radianceDamageTimer -= dt;
                // Decided once per frame before the piece loop. The first radiance piece resets
                // the timer, but every remaining piece still deals damage this frame because the
                // flag is already set.
                doRadianceDamage = _radianceDamageTimer <= 0;
                
                for (int piecesIndex = pieces.Count - 1; piecesIndex > -1; piecesIndex--)
                {
                    var piece = pieces[piecesIndex];
                    
                    // If the player is dead, every piece is removed this frame, which ends the
                    // loop.
                    if (!playerSource.IsAlive() || piece.hp <= 0)
                    {
                        piece.Kill();
                        pieces.RemoveAt(piecesIndex);
                        continue;
                    }

                    // Non-blade pieces also catch enemy projectiles that overlap them.
                    if (armorType != OrbitingArmorType.BladeArmor)
                    {
                        for (int projecTileIndex = 0; projecTileIndex < EnemyProjectileManager.currentProjectiles.Count; projecTileIndex++)
                        {
                            EnemyProjectile proj = EnemyProjectileManager.currentProjectiles[projecTileIndex];

                            if (Game.CircleWithinCircle(piece.effect.GenEffect_T.position, proj.EnemyProjectile_T.position, piece.effect.currentDef.colliderRadius, proj.currentDef.colliderRadius))
                            {
                                
                                // An axe boomerang destroys the piece outright and keeps flying.
                                // Any other projectile deals its damage to the piece and is
                                // destroyed.
                                if (proj.currentDef.type == EnemyProjectileType.AxeBoomerang)
                                    piece.hp = 0;
                                else
                                {
                                    var damage = proj.curDamageData.amount;
                                    piece.hp -= damage;
                                    proj.Kill();
                                }
                            }
                        }
                        
                        // A piece broken by projectiles is removed before its type check runs.
                        if (piece.hp <= 0)
                        {
                            piece.Kill();
                            pieces.RemoveAt(piecesIndex);
                            continue;
                        }
                    }

                    if (armorType == OrbitingArmorType.FrostArmor)
                    {
                        CheckFrostArmorPiece(piece);
                    }
                    else if (armorType == OrbitingArmorType.RadianceArmor)
                    {
                        if (doRadianceDamage)
                        {
                            CheckRadianceArmorPieces(piece);
                            _radianceDamageTimer = _divinerAuraData.damageRateSeconds;
                        }
                    }
                    else if (armorType == OrbitingArmorType.BladeArmor)
                    {
                        CheckBladeArmorPiece(piece);
                    }
                    else if (armorType == OrbitingArmorType.FireArmor)
                    {
                        CheckFireArmorPiece(piece);
                    }
                }
                
                yield return new WaitWhile(Game.IsPaused);
            }

            // Cleared before a possible restart so that mainCR then refers only to the new run.
            mainCR = null;
            if (restartCR)
            {
                restartCR = false;
                mainCR = Game.StartCR(MainCR());
            }
            else
                dead = true;
        }

        /// <summary>
        /// Applies a Frost status to each monster within COLLISION_RADIUS that doesn't already have
        /// one; an existing Frost is neither refreshed nor stacked.
        /// </summary>
        void CheckFrostArmorPiece(OrbitingArmorPiece piece)
        {
            const float checkRadius = OrbitingArmorPiece.COLLISION_RADIUS;
            var monsters = ActorFactory.GetMonstersInRadius((Vector3)piece.effect.transform.position, radius: checkRadius);
            for (int monsterIndex = 0; monsterIndex < monsters.Count; monsterIndex++)
            {
                Monster monster = monsters[monsterIndex];
                if (!monster.HasStatusEffect(StatusEffectType.Frost))
                {
                    StatusEffect newEffect = new StatusEffect(StatusEffectType.Frost, this, level);
                    monster.AddStatusEffect(newEffect);
                }
            }
        }
        
        /// <summary>
        /// Damages every monster within COLLISION_RADIUS of the piece once per radiance tick; the
        /// piece itself loses no hp from this.
        /// </summary>
        void CheckRadianceArmorPieces(OrbitingArmorPiece piece)
        {
            const float checkRadius = OrbitingArmorPiece.COLLISION_RADIUS;
            var monsters = ActorFactory.GetMonstersInRadius((Vector3)piece.effect.transform.position, radius: checkRadius);
            for (int monsterIndex = 0; monsterIndex < monsters.Count; monsterIndex++)
            {
                Monster monster = monsters[monsterIndex];
                monster.TakeDamage(_divinerAuraDamageData, null);
            }
        }
        /// <summary>
        /// Hits each enemy overlapping the blade's rotated box once per contact. A monster is
        /// damaged only on the first frame it appears and must leave the box for a frame before it
        /// can be hit again.
        /// </summary>
        void CheckBladeArmorPiece(OrbitingArmorPiece piece)
        {
            // Swapping reuses the two dictionaries: last frame's set becomes the previous set, and
            // the old previous set is emptied for this frame.
            var swap = piece.previousFrameCollidedMonsters;
            piece.previousFrameCollidedMonsters = piece.currentFrameCollidedMonsters;
            piece.currentFrameCollidedMonsters = swap;
            piece.currentFrameCollidedMonsters.Clear();

            // A box cast with zero direction acts as an overlap test at the piece. Results go into
            // the shared Game.genericCollisionHits buffer, and the returned count says how many
            // entries are valid.
            var collisions = Physics2D.BoxCastNonAlloc(
                piece.effect.transform.position,
                OrbitingArmorPiece.BLADE_ARMOR_COLLISION_SIZE,
                piece.currentAngle,
                Vector2.zero,
                Game.genericCollisionHits);

            for (int i = 0; i < collisions; i++)
            {
                RaycastHit2D cachedCollision = Game.genericCollisionHits[i];

                if (
                    cachedCollision.collider != null 
                    && cachedCollision.collider.CompareTag("enemy") 
                    && cachedCollision.collider.gameObject != null
                )
                {
                    var instanceId = cachedCollision.collider.gameObject.GetInstanceID();
                    // Maps the collider's GameObject back to its Monster; enemy-tagged colliders
                    // with no registered monster are skipped.
                    var monster = ActorFactory.GetMonsterByInstanceID(instanceId);

                    if (monster != null)
                    {
                        // The monster is recorded before the previous-frame check so that an
                        // ongoing contact stays tracked for the next frame.
                        piece.currentFrameCollidedMonsters.Add(monster.instanceId, monster);
                        if (piece.previousFrameCollidedMonsters.ContainsKey(monster.instanceId))
                            continue;
                        
                        monster.TakeDamage(damageData);
                    }
                }
            }
        }
        
        /// <summary>
        /// Uses the same contact rule as the blade check, but each new contact also costs the piece
        /// one hp. A fire piece therefore burns a limited number of monsters before MainCR removes
        /// it.
        /// </summary>
        void CheckFireArmorPiece(OrbitingArmorPiece piece)
        {
            var swap = piece.previousFrameCollidedMonsters;
            piece.previousFrameCollidedMonsters = piece.currentFrameCollidedMonsters;
            piece.currentFrameCollidedMonsters = swap;
            piece.currentFrameCollidedMonsters.Clear();

            var collisions = Physics2D.BoxCastNonAlloc(
                piece.effect.transform.position,
                OrbitingArmorPiece.BLADE_ARMOR_COLLISION_SIZE,
                piece.currentAngle,
                Vector2.zero,
                Game.genericCollisionHits);

            for (int i = 0; i < collisions; i++)
            {
                RaycastHit2D cachedCollision = Game.genericCollisionHits[i];

                if (
                    cachedCollision.collider != null 
                    && cachedCollision.collider.CompareTag("enemy") 
                    && cachedCollision.collider.gameObject != null
                )
                {
                    var instanceId = cachedCollision.collider.gameObject.GetInstanceID();
                    var monster = ActorFactory.GetMonsterByInstanceID(instanceId);

                    if (monster != null)
                    {
                        piece.currentFrameCollidedMonsters.Add(monster.instanceId, monster);
                        if (piece.previousFrameCollidedMonsters.ContainsKey(monster.instanceId))
                            continue;

                        piece.hp--;
                        monster.TakeDamage(damageData);
                    }
                }
            }
        }
    }
}
