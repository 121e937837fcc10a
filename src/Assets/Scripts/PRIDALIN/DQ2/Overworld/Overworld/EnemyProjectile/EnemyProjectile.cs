/*
 * Drives one pooled enemy projectile from setup through flight, hit and removal. Awake caches the
 * hierarchy's components once per object, and Init resets every per-shot field from the definition
 * found for the given type. Init then registers the projectile and sets its first heading, or
 * kills it at once when no target is available. Tick takes a time step from its caller, moves the
 * projectile according to its AI mode, checks collisions, and counts down lifetime and distance.
 * Kill only marks it dead and may start a bounce or flicker death, while OnDeath runs death
 * effects and Despawn returns the object to the pool.
 */
using System.Collections.Generic;
using UnityEngine;
using CALNEVEL.Utils;
using System;
using Random = System.Random;
using PRIDALIN;
using PRIDALIN.DQ2;

namespace CALNEVEL {
    public class EnemyProjectile : MonoBehaviour {
        [NonSerialized] public CircleCollider2D ProjSprite_CircleCollider2D;
        [NonSerialized] public EnemyProjectile EnemyProjectile_EnemyProjectile;
        [NonSerialized] public PaletteRenderer ProjSprite_PaletteRenderer;
        [NonSerialized] public SpriteRenderer Shadow_SpriteRenderer;
        [NonSerialized] public SpriteRenderer ProjSprite_SpriteRenderer;
        [NonSerialized] public TinyAnimator ProjSprite_TinyAnimator;
        [NonSerialized] public Transform EnemyProjectile_T;
        [NonSerialized] public Transform ShadowParent_T;
        [NonSerialized] public Transform Shadow_T;
        [NonSerialized] public Transform ProjSprite_T;
        private EnemyProjectileType type;
        [NonSerialized] public EnemyProjectileDef currentDef;
        /// <summary>
        /// Set by Init when the definition has a destroy clip; OnDeath uses it to decide whether to
        /// wait for that clip before despawning.
        /// </summary>
        private bool _hasDeathAnimation = false;
        private string _flyAnimationName;
        private string _deathAnimationName;
        /// <summary>
        /// Set only by Kill; once true, Tick stops moving and colliding and only advances the
        /// custom death.
        /// </summary>
        [NonSerialized] public bool dead = false;
        /// <summary>
        /// True while a bounce or flicker death is playing; cleared when the bounce ends without a
        /// flicker, or by the flicker coroutine's callback.
        /// </summary>
        [NonSerialized] public bool inCustomDeath = false;

        [NonSerialized] public Player curPlayerTarget;
        private StatusEffect _statusEffect;

        /// <summary>
        /// Tick does nothing until Init reaches its success branch, so a killed or unset projectile
        /// is never moved.
        /// </summary>
        private bool _initialized = false;
        public Vector2 direction;
        /// <summary>
        /// Seconds left before Tick forces a Kill; Init resets it to 10, and it keeps counting down
        /// after death, where the extra Kill calls do nothing.
        /// </summary>
        private float _lifeTime = 0;
        private float _distanceTraveled = 0;
        /// <summary>
        /// Off after every Init; SetDeathDistance turns it on, so it must be called after Init to
        /// take effect.
        /// </summary>
        private bool _useDeathDistance = false;
        private float _deathDistance;
        /// <summary>
        /// Once true, CollisionCheck returns at once, so one Init deals direct damage at most once
        /// even for piercing projectiles.
        /// </summary>
        private bool dealtDamage = false;
        public bool customDeath = false;
        public ProjectileAI currentAI;
        [NonSerialized] public Parasite parasite;
        [NonSerialized] public DamageData curDamageData;

        [NonSerialized] public BoomerangAction boomerangAction;
        [NonSerialized] public ObstacleEmitter obstacleEmitter;

        public Action onDeath;
        public Action<Player> onHitPlayer;
        [NonSerialized] public TinySprite tinySprite;
        [NonSerialized] public BouncyThing bouncyThing;

        /// <summary>
        /// Phase of the sine path, grown by speed times dt each tick and multiplied by the path
        /// frequency.
        /// </summary>
        public float sinWaveProgress;
        public Vector2 currentSinWaveAxis;
        /// <summary>
        /// Recorded at the end of Init; the sine path keeps its centre line at this x.
        /// </summary>
        public Vector2 startPos;
        /// <summary>
        /// Position after the previous tick, used by the sine path to derive the facing direction.
        /// </summary>
        public Vector2 lastPos;

        public void Awake() {
            Dictionary<string, Component> _allComponentsInHierarchy;
            // The field lookups below use the dictionary indexer, so a key missing from the
            // hierarchy throws instead of leaving a field null.
            InstaFinderUtils.DicAll(this.gameObject, out _allComponentsInHierarchy);
            this.ProjSprite_CircleCollider2D = _allComponentsInHierarchy["ProjSprite_CircleCollider2D"] as CircleCollider2D;
            this.EnemyProjectile_EnemyProjectile = _allComponentsInHierarchy["EnemyProjectile_EnemyProjectile"] as EnemyProjectile;
            this.ProjSprite_PaletteRenderer = _allComponentsInHierarchy["ProjSprite_PaletteRenderer"] as PaletteRenderer;
            this.Shadow_SpriteRenderer = _allComponentsInHierarchy["Shadow_SpriteRenderer"] as SpriteRenderer;
            this.ProjSprite_SpriteRenderer = _allComponentsInHierarchy["ProjSprite_SpriteRenderer"] as SpriteRenderer;
            this.ProjSprite_TinyAnimator = _allComponentsInHierarchy["ProjSprite_TinyAnimator"] as TinyAnimator;
            this.EnemyProjectile_T = _allComponentsInHierarchy["EnemyProjectile_T"] as Transform;
            this.ShadowParent_T = _allComponentsInHierarchy["ShadowParent_T"] as Transform;
            this.Shadow_T = _allComponentsInHierarchy["Shadow_T"] as Transform;
            this.ProjSprite_T = _allComponentsInHierarchy["ProjSprite_T"] as Transform;
            // Both helpers are built once per component and reinitialised by each Init, so pooled
            // reuse allocates no new ones.
            this.tinySprite = new TinySprite();
            this.tinySprite.Init(this.ProjSprite_SpriteRenderer);
            this.bouncyThing = new BouncyThing(this.EnemyProjectile_T, this.ProjSprite_T, this.Shadow_SpriteRenderer);
        }
        
        /// <summary>
        /// Every per-shot field is reset before the definition is read because Despawn returns this
        /// component to a pool for reuse. With requireTarget false, a projectile can start without
        /// a monster target.
        /// </summary>
        public void Init(EnemyProjectileType type, DamageData damageData, Monster monster = null, bool requireTarget = true, int alternatePaletteVariation = -1) {
            this._lifeTime = 10;
            this._distanceTraveled = 0;
            this._useDeathDistance = false;
            this._initialized = false;
            this.dead = false;
            this._deathAnimationName = string.Empty;
            this._flyAnimationName = string.Empty;

            this.Shadow_SpriteRenderer.sprite = null;

            // Becomes true only once a definition was found and its clips and palette were
            // applied; the check near the end needs it.
            bool initialized = false;
            this.curDamageData = damageData;
            this.onDeath = null;
            this.dealtDamage = false;
            this.ProjSprite_TinyAnimator.onFinished = null;
            this._statusEffect = null;
            this.onHitPlayer = null;
            this.customDeath = false;
            this.parasite = null;
            this.ProjSprite_T.localPosition = Vector2.zero;
            this.ProjSprite_SpriteRenderer.color = Color.white;
            
            if (Game.Def != null) {
                this.currentDef = Game.def.enemyProjectileDefs.GetDef(type);
                if (this.currentDef != null) {
                    this.UpdateSettings();

                    // With no monster there is no target, and with requireTarget true that leads
                    // to an immediate Kill below.
                    this.curPlayerTarget = monster != null ? monster.targetPlayer : null;
                    this.currentAI = this.currentDef.aiType;

                    this.bouncyThing.Init(this.currentDef.bouncyData);
                    
                    this.sinWaveProgress = 0;
                    this.currentSinWaveAxis = (Vector2) this.currentDef.sinWavePath.axis;
                    
                    this.ProjSprite_TinyAnimator.ClearClips();
                    this._flyAnimationName = this.currentDef.flyingClip.Name;
                    this.ProjSprite_TinyAnimator.AddClip(this._flyAnimationName, this.currentDef.flyingClip);
                    this._hasDeathAnimation = currentDef.destroyClip != null;
                    if (this._hasDeathAnimation) {
                        this._deathAnimationName = this.currentDef.destroyClip.Name;
                        this.ProjSprite_TinyAnimator.AddClip(this._deathAnimationName, this.currentDef.destroyClip);
                    }

                    this.ProjSprite_PaletteRenderer.paletteSprite = this.currentDef.palletSprite;
                    // Copies the shooting monster's palette variation; otherwise the definition's
                    // own variation is used.
                    if (this.currentDef.useSourcePalletVariation) {
                        this.ProjSprite_PaletteRenderer.variation = (damageData.source as Monster).paletteRenderer.variation;
                    } else {
                        this.ProjSprite_PaletteRenderer.variation = this.currentDef.palletVariation;
                    }

                    // -1 means no override; any other value replaces both the source and the
                    // definition variation.
                    if (alternatePaletteVariation != -1) {
                        this.ProjSprite_PaletteRenderer.variation = alternatePaletteVariation;
                    }
                    this.ProjSprite_PaletteRenderer.Init();
                    this.ProjSprite_PaletteRenderer.ApplyAllMaterialProperties();
                    TinyAnimationClip tinyAnimationClip;
                    this.ProjSprite_TinyAnimator.PlayAnimationName(this._flyAnimationName, out tinyAnimationClip, true, 1f, this.currentDef.randomXFlip ? Utils.Random.Bool() : false);
                    initialized = true;

                    // The status effect is built only when a monster is given, at that monster's
                    // level, and is applied on the first player hit.
                    if (this.currentDef.statusEffectType != StatusEffectType.None && monster != null) {
                        this._statusEffect = new StatusEffect(this.currentDef.statusEffectType, monster, monster.level);
                    }

                    // The boomerang action is created lazily and reused; its path starts from the
                    // monster's transform and ends in OnBoomerangPathFinished, which kills the
                    // projectile.
                    if (this.currentAI == ProjectileAI.Boomerang) {
                        if (monster != null) {
                            if (this.boomerangAction == null) {
                                this.boomerangAction = new BoomerangAction();
                            }
                            this.boomerangAction.Init(monster.transform, this.EnemyProjectile_T, currentDef.speed, currentDef.boomerangData, this.OnBoomerangPathFinished);
                        }
                    }
                }
                // Tick then drives whatever emitter this returns on each live tick.
                this.obstacleEmitter = currentDef.obstacleEmitter.Init(this.EnemyProjectile_T);
                // Either death style defers the visual end of the projectile: Kill and Tick play
                // the bounce or flicker before the projectile is finished.
                this.customDeath = this.currentDef.dropletDeath || this.currentDef.flickerDeath;
            }

            // Example: requireTarget true and monster null leaves curPlayerTarget null, so the
            // projectile is killed without ever being registered or ticked.
            if ((this.curPlayerTarget != null || !requireTarget) && initialized) {
                this._initialized = true;
                EnemyProjectileManager.RegisterProjectile(this);
                if (this.currentAI == ProjectileAI.Homing) {
                    // Homing starts aimed at the target; straight-forward shots start heading
                    // down.
                    this.SetDirection((this.curPlayerTarget.transform.position - this.EnemyProjectile_T.position).normalized);
                } else if (this.currentAI == ProjectileAI.StraightForward) {
                    this.SetDirection(Vector2.down);
                }
            } else {
                this.Kill();
            }

            this.startPos = this.EnemyProjectile_T.position;
        }

        public void Tick(float dt) {
            if (this._initialized) {
                // Lifetime runs down both in flight and during a custom death, so a long death
                // still ends in a Kill call.
                this._lifeTime -= dt;
                if (!this.dead) {
                    if (this.obstacleEmitter != null) {
                        this.obstacleEmitter.Tick(dt);   
                    }

                    Vector2 curPos = this.EnemyProjectile_T.position;

                    // Sort order is recomputed each tick from the transforms so the shadow and
                    // sprite layer correctly as they move.
                    Game.SetSortOrderDepending(this.Shadow_SpriteRenderer, this.Shadow_T);
                    Game.SetSortOrderDepending(this.ProjSprite_SpriteRenderer, this.ProjSprite_T, this.currentDef.sortOrderOffset);

                    if (this.currentAI == ProjectileAI.Homing) {
                        // Direction is recomputed every tick for facing, and MoveTowards stops
                        // exactly on the target position instead of overshooting.
                        this.direction = (this.curPlayerTarget.transform.position - this.EnemyProjectile_T.position).normalized;
                        this.EnemyProjectile_T.position = Vector3.MoveTowards(this.EnemyProjectile_T.position,
                            this.curPlayerTarget.transform.position, dt * this.currentDef.speed);
                    } else if (this.currentAI == ProjectileAI.NonHoming) {
                        // The goal is one direction length ahead, so each step is speed times dt,
                        // capped at that length; for example, speed 3 and dt 0.02 give 0.06 units.
                        this.EnemyProjectile_T.position = Vector3.MoveTowards(this.EnemyProjectile_T.position,
                            this.EnemyProjectile_T.position + new Vector3(this.direction.x, this.direction.y),
                            dt * this.currentDef.speed);
                    } else if (this.currentAI == ProjectileAI.StraightForward) {
                        // Only the y part of direction is used, so these shots never drift
                        // sideways.
                        this.EnemyProjectile_T.position = Vector3.MoveTowards(this.EnemyProjectile_T.position,
                            this.EnemyProjectile_T.position + new Vector3(0, this.direction.y),
                            dt * this.currentDef.speed);
                    } else if (this.currentAI == ProjectileAI.SinWave) {
                        this.sinWaveProgress += dt * this.currentDef.speed;
                        ProjectileSinWavePath sinWavePath = this.currentDef.sinWavePath;
                        // The centre line stays at startPos.x and advances down by speed times dt;
                        // the sine offset is then added along currentSinWaveAxis.
                        Vector2 curAxis = new Vector2(this.startPos.x, this.EnemyProjectile_T.position.y - dt * this.currentDef.speed);
                        // Example: axis (1,0), magnitude 2, frequency 1 and progress π/2 give sin
                        // = 1, so x lands 2 units right of startPos.x.
                        Vector2 ny = curAxis + (this.currentSinWaveAxis * (Mathf.Sin(this.sinWaveProgress * sinWavePath.frequency) * sinWavePath.magnitude));
                        // The facing comes from the actual step taken, not from the centre line,
                        // so the sprite follows the weave.
                        this.direction = (ny - this.lastPos).normalized;
                        this.EnemyProjectile_T.position = ny;
                    } else if (this.currentAI == ProjectileAI.Boomerang) {
                        this.boomerangAction.SetPositionFromWaypoints(dt);
                    } else if (this.currentAI == ProjectileAI.Parasite) {
                        this.TickParasite(dt);
                        // An attached parasite is drawn five orders above the player so it shows
                        // on the body.
                        this.ProjSprite_SpriteRenderer.sortingOrder = Game.player.playerSortOrder + 5;
                    }
                    // The sprite's up axis is set opposite to the travel direction, and the shadow
                    // copies it below when configured to rotate.
                    this.ProjSprite_T.up = -this.direction;
                    this.SetShadowSettings();
                    // CollisionCheck may Kill this projectile, which the checks below then see
                    // through dead.
                    this.CollisionCheck();
                    this.lastPos = this.EnemyProjectile_T.position;
                    
                    if (this._useDeathDistance) {
                        // Distance is measured from the position captured before this tick's move;
                        // for example, 0.1 units per tick with a limit of 5 kills it after 50
                        // ticks.
                        this._distanceTraveled += Vector2.Distance(curPos, this.EnemyProjectile_T.position);
                        if (this._distanceTraveled >= this._deathDistance) {
                            this.Kill();
                        }
                    }

                    // Covers a Kill during this tick, so the next tick runs the custom death
                    // branch.
                    if (this.dead && this.customDeath) {
                        this.inCustomDeath = true;
                    }
                } else if (this.inCustomDeath) {
                    // A droplet death bounces until the bouncy helper reports dead, then either
                    // flickers too or ends the custom death.
                    if (this.currentDef.dropletDeath) {
                        if (!this.bouncyThing.dead) {
                            this.bouncyThing.Tick(dt);
                            if (this.bouncyThing.dead) {
                                if (this.currentDef.flickerDeath) {
                                    this.DeathFlicker();
                                } else {
                                    this.inCustomDeath = false;
                                }
                            }
                        }
                    }
                }

                // Kill ignores repeat calls, so this fires its effect only once.
                if (this._lifeTime <= 0) {
                    this.Kill();
                }
                this.tinySprite.Apply();
            }
        }

        /// <summary>
        /// Kill sets flags and cleanup only; it neither plays death effects nor despawns, and the
        /// dead guard makes repeat calls do nothing.
        /// </summary>
        public void Kill() {
            if (!this.dead) {
                this.dead = true;

                // An attached parasite is taken off the player's list so it no longer counts
                // toward the stack limit.
                if (this.parasite != null) {
                    Game.player.parasites.Remove(this.parasite);
                    this.parasite = null;
                }

                if (this.customDeath) {
                    if (!this.inCustomDeath) {
                        this.inCustomDeath = true;
                        // Only a flicker without a droplet starts here; with a droplet, Tick
                        // starts the flicker after the bounce ends.
                        if (this.currentDef != null && this.currentDef.flickerDeath && !this.currentDef.dropletDeath) {
                            this.DeathFlicker();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fades the sprite's alpha between 1 and 0 using the monster flicker timing and curve, and
        /// ends the custom death in its completion callback.
        /// </summary>
        public void DeathFlicker() {
            this.StartCoroutine(Coroutines.RetroAlphaFlicker(this.ProjSprite_SpriteRenderer, 1, 0,
                Game.def.MonsterDefs.deathFlickerTime,
                Game.def.MonsterDefs.deathFlickerTotalTime, Game.def.curves.alphaFlickerCurve, () => {
                    this.inCustomDeath = false;
                },
                Game.def.MonsterDefs.deathStartFlickerDelay));
        }

        public void SetDeathDistance(float distance) {
            this._useDeathDistance = true;
            this._deathDistance = distance;
        }

        public void SetDirection(Vector2 direction) {
            this.direction = direction;
            this.ProjSprite_T.up = -direction;
        }
        
        /// <summary>
        /// When the parasite reports dead, the projectile is killed, which also removes the
        /// parasite from the player.
        /// </summary>
        public void TickParasite(float dt) {
            if (this.parasite != null) {
                this.parasite.Tick(dt);
                if (this.parasite.dead) {
                    this.Kill();
                }
            }
        }

        public void CollisionCheck() {
            if (this.dealtDamage) {
                return;
            }

            // A zero cast direction makes this an overlap test at the collider centre with its
            // radius, and the shared hit buffer limits how many hits are seen.
            int numHits = Physics2D.CircleCastNonAlloc(this.ProjSprite_CircleCollider2D.bounds.center,
                this.ProjSprite_CircleCollider2D.radius, Vector2.zero, Game.genericCollisionHits, 1000f);
            for (int i = 0; i < numHits; i++) {
                RaycastHit2D hit = Game.genericCollisionHits[i];
                // Hits are handled in result order; an edge collider ends the projectile and the
                // scan at once.
                if (hit.collider is EdgeCollider2D) {
                    this.Kill();
                    break;
                }

                // The first player-tagged hit deals damage, applies any status effect, plays the
                // hit sound and runs onHitPlayer, then the scan stops.
                if (hit.collider.CompareTag("player")) {
                    if (!this.dealtDamage) {
                        Game.player.TakeDamage(this.curDamageData);
                        if (this._statusEffect != null) {
                            Game.player.AddStatusEffect(this._statusEffect);
                        }

                        Audio.PlaySound(this.currentDef.hitSound);
                        if (this.onHitPlayer != null) {
                            this.onHitPlayer(Game.player);
                        }
                    }
                    this.dealtDamage = true;
                    if (this.currentDef.isParasite) {
                        // Example: a stack limit of 3 with 3 parasites already on the player kills
                        // this projectile instead of attaching it.
                        if (Game.player.parasites.Count < this.currentDef.parasiteData.totalStackCount) {
                            Vector2 stickLocation = Game.player.GetRandomLocalParasiteStickLocation();
                            this.parasite = new Parasite(this.currentDef.parasiteData,
                                this.tinySprite, this.Kill,
                                this.DealParasiteDamage, 
                                this.EnemyProjectile_T, Game.player.Body_T, stickLocation);
                            Game.player.parasites.Add(this.parasite);
                            // From now on Tick drives the parasite instead of moving the
                            // projectile.
                            this.currentAI = ProjectileAI.Parasite;
                        } else {
                            this.Kill();
                        }
                    } else {
                        // Boomerang and pierce-all projectiles keep flying, but dealtDamage stops
                        // them hitting again.
                        if (this.currentAI != ProjectileAI.Boomerang && !this.currentDef.pierceAll) {
                            this.Kill();
                        }
                    }

                    break;
                }
            }
        }

        private void OnBoomerangPathFinished() {
            this.Kill();
        }

        /// <summary>
        /// Runs the external callback, spawns any death obstacles and the hit effect at the current
        /// position, then despawns, after the death clip finishes when there is one.
        /// </summary>
        public void OnDeath() {
            if (this.onDeath != null) {
                this.onDeath();
            }

            if (this.currentDef.onDeathObstaclesSpawn.Count > 0) {
                SpawnableObstacle.SpawnInObstacles(currentDef.onDeathObstaclesSpawn, this.EnemyProjectile_T.transform.position);
            }

            if (this.currentDef.hitEffect != GenEffectType.None && this.EnemyProjectile_T != null) {
                Game.CreateGenEffect(this.EnemyProjectile_T.position, this.currentDef.hitEffect);
            }
            if (this._hasDeathAnimation) {
                TinyAnimationClip clip;
                this.ProjSprite_TinyAnimator.PlayAnimationName(this._deathAnimationName, out clip, false);
                // Despawn removes this handler again, and Init clears onFinished, so a reused
                // instance does not run Despawn twice.
                this.ProjSprite_TinyAnimator.onFinished += this.Despawn;
            } else {
                this.Despawn();
            }
        }

        /// <summary>
        /// Passed to Parasite as its damage callback; it rewrites curDamageData with the parasite's
        /// amount and type and makes it unblockable before applying it, and Init replaces
        /// curDamageData on reuse.
        /// </summary>
        public void DealParasiteDamage() {
            this.curDamageData.amount = this.currentDef.parasiteData.damageAmount;
            this.curDamageData.damageType = this.currentDef.parasiteData.damageType;
            this.curDamageData.canBeBlocked = false;
            Game.player.TakeDamage(this.curDamageData);
            this.currentDef.parasiteData.statusEffect.ApplyToPlayer(Game.player, this);
        }

        public void Despawn() {
            ObjectPooling.Despawn(this);
            this.ProjSprite_TinyAnimator.onFinished -= this.Despawn;
        }

        /// <summary>
        /// Applies the definition's shadow and collider radius and offset; Init calls it right
        /// after the definition is found.
        /// </summary>
        public void UpdateSettings() {
            if (currentDef != null) {
                this.SetShadowSettings();
                ColliderUtils.Set(this.ProjSprite_CircleCollider2D, this.currentDef.colliderRadius, this.currentDef.colliderOffset);
            }
        }

        private void SetShadowSettings() {
            // With no shadow sprite the renderer keeps the null sprite Init gave it, so no shadow
            // shows.
            if (this.currentDef.shadowSprite != null) {
                this.Shadow_SpriteRenderer.sprite = currentDef.shadowSprite;
                this.ShadowParent_T.localPosition = (Vector3) currentDef.shadowOffset;
                if (currentDef.shadowRotatesWith) {
                    this.ShadowParent_T.up = this.ProjSprite_T.up;
                }
            }
        }
    }
}
