/*
 * Moves a player-fired projectile each frame and applies its hits to monsters, walls, the player
 * and nearby loot. Init loads the ProjectileDef for the given type, resets per-shot state, sizes
 * the colliders, builds any waypoint path and computes damageData. Tick then moves the projectile
 * according to the def's AI type, tests monsters by circle overlap, and sends every hit through a
 * per-shot set of already-hit instance IDs and a pierce counter. SetFromWeaponSpecial must come
 * after Init, since Init clears that flag and replaces damageData. Destroy only sets dead; nothing
 * in this class disables or removes the object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PRIDALIN;
using PRIDALIN.DQ2;

namespace CALNEVEL
{
    /// <summary>
    /// Holds one projectile's state from Init to Destroy; Init resets most public fields, but
    /// targetMonster keeps whatever the previous shot or SetTarget left in it.
    /// </summary>
    public class Projectile : MonoBehaviour
    {
        /// <summary>
        /// Component references filled by Awake from a name-keyed lookup; NonSerialized keeps Unity
        /// from saving them with the prefab.
        /// </summary>
        [NonSerialized]
        public CircleCollider2D                 Projectile_CircleCollider2D;
        [NonSerialized]
        public CircleCollider2D                 WallCollider_CircleCollider2D;
        [NonSerialized]
        public PaletteRenderer                  Sprite_PaletteRenderer;
        [NonSerialized]
        public Projectile                       Projectile_Projectile;
        [NonSerialized]
        public SpriteRenderer                   Sprite_SpriteRenderer;
        [NonSerialized]
        public SpriteRenderer                   Shadow_SpriteRenderer;
        [NonSerialized]
        public TinyAnimator                     Sprite_TinyAnimator;
        [NonSerialized]
        public Transform                        Projectile_T;
        [NonSerialized]
        public Transform                        Sprite_T;
        [NonSerialized]
        public Transform                        Shadow_T;
        [NonSerialized]
        public Transform                        WallCollider_T;
        [NonSerialized]
        public Transform                        TrailEmitPos_T;

        /// <summary>
        /// Kind passed to Init; the SetTypeSpecificData switch, the BladeShot crit check and the
        /// boomerang checks read this, while other checks read currentDef.type.
        /// </summary>
        ProjectileType      type;
        [NonSerialized]
        public ProjectileDef                currentDef;
        /// <summary>
        /// Set by Destroy and cleared by Init; Tick never reads it, so it keeps running on a dead
        /// projectile unless its caller checks the flag.
        /// </summary>
        [NonSerialized]
        public bool                         dead;
        [NonSerialized]
        public Action                       destroyedCallback;
        /// <summary>
        /// Rebuilt wholesale from the def on every Init; Tick changes amount and crit only around
        /// each TakeDamage call and restores them, but the knockback fields it sets stay on it.
        /// </summary>
        public DamageData                   damageData;

        /// <summary>
        /// Extra hits left before the projectile is destroyed; -1 means unlimited and is used for
        /// every boomerang. With 2, the third counted hit destroys it.
        /// </summary>
        int                                 _pierceAmount;
        /// <summary>
        /// Hits a boomerang may still land on its current leg; at zero an outbound boomerang turns
        /// back and Tick stops testing monsters against it.
        /// </summary>
        int                                 _boomerangHitsLeft;
        Action<Monster>                     _collisionCallback;
        float                               _speed;
        int                                 _level;

        public Vector2                      currentDirection;                       // Used for some projectile types that change their direction such as homing (gets updated every tick)
        public Player                       playerSource;
        public float                        curTrailEmitTime;
        public float                        curTrailEmitDelayTime;
        public Monster                      targetMonster;
        public float                        curPathSpeedModifier;                   // Set from path data if available
        public int                          curWaypointIndex;
        public Vector2                      curWayPoint;

        public float                        currentSortOrderOffset;

        /// <summary>
        /// Positions followed by SetPositionFromWaypoints and MoveAdventurerSuperProjectile;
        /// cleared in SetAiSpecificData, then filled by the boomerang curve or by
        /// CreateWaypointsAlongPath.
        /// </summary>
        public List<Vector2>                pathWayPoints = new List<Vector2>();
        /// <summary>
        /// Only read when its count equals pathWayPoints' count; otherwise the modifier falls back
        /// to 1.
        /// </summary>
        public List<float>                  pathSpeedModifiers = new List<float>(); // Speed multiplier on each segment of the projectile path.
        /// <summary>
        /// Launch position taken in Init before any path placement; the sine-wave path keeps x
        /// fixed to it and the returning boomerang aims at its x.
        /// </summary>
        public Vector2                      startPos;
        Bezier2                             _pathBezier;
        public bool                         comingBack;

        /// <summary>
        /// Phase accumulator for SinWave, advanced by dt*speed each tick and reset by Init.
        /// </summary>
        public float                        sinWaveProgress;
        public Vector3                      currentSinWaveAxis;
        public Vector3                      lastSinWavePos;

        public bool                         pauseAI;

        public bool                         fromWeaponSpecial;

        /// <summary>
        /// Objects already hit during this shot, keyed by Unity instance ID so each is damaged
        /// once; shared by Tick's monster loop and ObjectCollisionCheck, and cleared by Init and
        /// when a boomerang first turns back.
        /// </summary>
        Dictionary<int, UnityEngine.Object> _collidedObjects = new Dictionary<int, UnityEngine.Object>();

        /// <summary>
        /// Static, so every projectile checks the same list; the first projectile that touches a
        /// source removes it, and any projectile's Init clears the whole list.
        /// </summary>
        public static List<CircleCollisionObj>   additionalCollisionSources = new List<CircleCollisionObj>(); // Added to add collision sources for the miniature king

        [NonSerialized]
        public ObstacleEmitter              obstacleEmitter;

        public int Level {  get { return _level;  } }

        /// <summary>
        /// Resolves child components by fixed string keys; the Dictionary indexer throws
        /// KeyNotFoundException if a key is absent, so the prefab must provide every one of them.
        /// </summary>
        void Awake()
        {
            Dictionary<System.String, Component> comp;
            InstaFinderUtils.DicAll(gameObject, out comp);
            this.Projectile_CircleCollider2D = comp["Projectile_CircleCollider2D"] as CircleCollider2D;
            this.WallCollider_CircleCollider2D = comp["WallCollider_CircleCollider2D"] as CircleCollider2D;
            this.Sprite_PaletteRenderer = comp["Sprite_PaletteRenderer"] as PaletteRenderer;
            this.Projectile_Projectile = comp["Projectile_Projectile"] as Projectile;
            this.Sprite_SpriteRenderer = comp["Sprite_SpriteRenderer"] as SpriteRenderer;
            this.Shadow_SpriteRenderer = comp["Shadow_SpriteRenderer"] as SpriteRenderer;
            this.Sprite_TinyAnimator = comp["Sprite_TinyAnimator"] as TinyAnimator;
            this.Projectile_T = comp["Projectile_T"] as Transform;
            this.Sprite_T = comp["Sprite_T"] as Transform;
            this.Shadow_T = comp["Shadow_T"] as Transform;
            this.WallCollider_T = comp["WallCollider_T"] as Transform;
            this.TrailEmitPos_T = comp["TrailEmitPos_T"] as Transform;
        }

        /// <summary>
        /// Copies the hit and wall collider sizes and the trail emit point from currentDef; each
        /// target is skipped when null, and nothing happens before a def is set.
        /// </summary>
        public void UpdateSettings()
        {
            if (currentDef == null)
                return;

            if (Projectile_CircleCollider2D != null)
            {
                Projectile_CircleCollider2D.offset = currentDef.collisionOffset;
                Projectile_CircleCollider2D.radius = currentDef.collisionRadius;
            }

            if (WallCollider_CircleCollider2D != null)
            {
                WallCollider_CircleCollider2D.offset = currentDef.wallCollisionOffset;
                WallCollider_CircleCollider2D.radius = currentDef.wallCollisionRadius;
            }

            if (TrailEmitPos_T != null)
            {
                TrailEmitPos_T.localPosition = currentDef.trailData.emitPosition;
            }
        }

        public void SetTarget(Monster monster)
        {
            targetMonster = monster;
        }

        /// <summary>
        /// Picks a random living on-screen monster for homing; Tick only steers toward it while it
        /// is non-null and still alive.
        /// </summary>
        public void FindRandomTarget()
        {
            Monster monster = ActorFactory.RandomActiveMonsterOnScreen(delegate(Monster m)
            {
                return m.IsAlive();
            });

            targetMonster = monster;
        }

        public Transform ProjectileTransform
        {
            get { return Projectile_T; }
        }

        /// <summary>
        /// Marks this shot and its damage as a weapon special and plays a palette animation only
        /// when a palette exists for the given type; Init clears both flags, so this has to run
        /// after it.
        /// </summary>
        public void SetFromWeaponSpecial(AnimPaletteType palette = AnimPaletteType.None)
        {
            fromWeaponSpecial = true;
            damageData.isWeaponSpecial = true;

            AnimPaletteData paletteData = Game.Def.animPaletteDefs.GetPaletteByType(palette);
            if (paletteData != null)
                Sprite_PaletteRenderer.PlayPaletteAnim(paletteData);
        }

        /// <summary>
        /// Resets all per-shot state for the given type and level. It does nothing unless Game.Def
        /// is set and a def exists for the type; in that case every earlier field value stays.
        /// </summary>
        public void Init(ProjectileType type, int level, Vector2 direction, float speed, Player playerSource)
        {
            if (Game.Def != null)
            {
                currentDef = Game.def.projectileDefs.GetDef(type);

                if (currentDef == null)
                    return;

                dead                        = false;
                fromWeaponSpecial           = false;
                this.type                   = type;
                _speed                      = speed;
                _level                      = level;
                _pathBezier                 = null;
                this.playerSource           = playerSource;
                // Captured before SetTypeSpecificData can move Projectile_T onto the first lane
                // waypoint.
                startPos                    = transform.position;
                comingBack                  = false;
                curWaypointIndex            = 0;
                // Boomerangs get a fresh hit budget on every launch.
                _boomerangHitsLeft          = currentDef.boomerangPathData.baseHitCount;
                pauseAI                     = false;
                sinWaveProgress             = 0f;
                currentSortOrderOffset      = currentDef.sortOrderOffset;
                lastSinWavePos              = Projectile_T.position;
                Projectile_T.up             = Vector2.up;

                // Clears the static list, which drops sources registered for every projectile, not
                // only this one.
                additionalCollisionSources.Clear();

                currentSinWaveAxis          = currentDef.sinWaveData.axis;
                curTrailEmitDelayTime       = currentDef.trailData.emitDelay;

                Projectile_CircleCollider2D.gameObject.tag = "playerProjectile";

                currentDirection = direction;

                // Forgets the previous shot's hits so targets struck by an earlier shot of this
                // object can be hit again.
                _collidedObjects.Clear();

                UpdateSettings();

                // Set up sprites

                Sprite_SpriteRenderer.color         = Color.white;
                // Old clips and sprites are cleared before the def's clips load, so nothing from a
                // previous type shows.
                Sprite_TinyAnimator.ClearClips();
                Sprite_SpriteRenderer.sprite        = null;
                Sprite_PaletteRenderer.paletteSprite = null;

                if (currentDef.shadowSprite != null)
                {
                    Shadow_SpriteRenderer.sprite         = currentDef.shadowSprite;
                    Shadow_SpriteRenderer.transform.localPosition = currentDef.shadowOffset;
                    Shadow_SpriteRenderer.transform.localScale = currentDef.shadowScale;
                    Shadow_SpriteRenderer.transform.rotation = Quaternion.Euler(0, 0, currentDef.shadowAngle);
                }
                else
                {
                    Shadow_SpriteRenderer.sprite = null;
                }

                Sprite_TinyAnimator.AddClipsIfNotNull(currentDef.clipAnimationKeys, currentDef.clipAnimations);
                Sprite_PaletteRenderer.SetPalette(currentDef.palette, currentDef.paletteVariation);

                // Order matters: SetAiSpecificData clears the path lists and builds the boomerang
                // curve, then SetTypeSpecificData appends lane waypoints and replaces damageData,
                // which is why damageData.source is only assigned after it.
                SetAiSpecificData();

                if (currentDef.damageData.damageType != DamageType.None)
                    Audio.PlaySound(SoundFXType.BattleProjectileMagical);

                // Tick only ticks the emitter that the def's Init returns when it is non-null.
                obstacleEmitter = currentDef.obstacleEmitter.Init(Projectile_T);

                SetTypeSpecificData();

                if (playerSource != null)
                    damageData.source = playerSource;
                else
                    damageData.source = this;

                // Start animation
                if (currentDef.startClip != null)
                {
                    // With a start clip, "startup" plays once and then chains into "loop".
                    PlayAnims("startup", "loop", null);
                }
                else
                {
                    PlayAnim("loop");
                }

                if (currentDef.aiType == ProjectileAI.Boomerang)
                    Audio.PlaySound(SoundFXType.BattleToolBoomerangLoop, active: BoomerangActive);
            }
        }

        /// <summary>
        /// Given to Audio.PlaySound as the check for the looping boomerang sound; runningTime is
        /// ignored and the result is whether this component is active and enabled.
        /// </summary>
        public bool BoomerangActive(float runningTime)
        {
            return this.isActiveAndEnabled;
        }

        /// <summary>
        /// Builds the outbound boomerang curve; every other AI type leaves both path lists empty
        /// here.
        /// </summary>
        public void SetAiSpecificData()
        {
            pathWayPoints.Clear();
            pathSpeedModifiers.Clear();

            switch (currentDef.aiType)
            {
                case ProjectileAI.Boomerang:
                    ProjectileBoomerangPath boomData    = currentDef.boomerangPathData;
                    _pierceAmount                       = -1;

                    // Quadratic Bezier from the current position to a point baseDistance straight
                    // up, with the control point beside that end. From (0,0) with baseDistance 5
                    // and controlPointOffset.x 2 the end is (0,5) and the control (2,5), so the
                    // path bows to the right.
                    Vector3 end                         = new Vector3(Projectile_T.position.x, Projectile_T.position.y + boomData.baseDistance);
                    Vector3 control                     = new Vector3(end.x + boomData.controlPointOffset.x, end.y);

                    _pathBezier                         = new Bezier2(Projectile_T.position, control, end);

                    // Sampled into 10 waypoints with 10 speed modifiers, passing 1 and
                    // apexSpeedMod as the end arguments; the return leg swaps them.
                    Bezier2.GetPointsFromCurve(_pathBezier, ref pathWayPoints, 10);

                    Bezier2.GetPathSpeedModifiers(pathSpeedModifiers, 10, 1.0f, boomData.apexSpeedMod);

                    // Index 0 is the launch point itself, so SetPositionFromWaypoints advances
                    // past it on the first tick.
                    curWayPoint = pathWayPoints[0];
                    break;
            }
        }

        /// <summary>
        /// Adds extra hits to the pierce count that Init set.
        /// </summary>
        public void PierceIncreaseAmount(int amount)
        {
            _pierceAmount += amount;
        }

        /// <summary>
        /// Sets the pierce count, type bonuses, lane waypoints and trail timing, then rebuilds
        /// damageData with any special damage increase; _collisionCallback is cleared each time.
        /// </summary>
        public void SetTypeSpecificData()
        {
            _collisionCallback              = null;
            // Boomerangs pierce without limit (-1); every other AI starts from the def's count.
            _pierceAmount                   = currentDef.aiType == ProjectileAI.Boomerang ? -1 : currentDef.pierceAmount;

            int specialDamageIncrease = 0;

            switch(type)
            {
                case ProjectileType.ShadowKnive:
                    if (playerSource != null)
                    {
                        // Any positive attribute value adds exactly one pierce; its size does not
                        // matter.
                        if (playerSource.GetAttributeValue(Attrib.ShadowKnivePierceIncrease) > 0)
                            _pierceAmount++;

                        specialDamageIncrease       = (int)(playerSource.GetAttributeValue(Attrib.ShadowKniveDamageIncrease));
                    }
                break;
                case ProjectileType.Slash:
                    if (playerSource != null)
                    {
                        // Only the first Slash status effect counts, and its attribute is
                        // truncated to an int.
                        List<StatusEffect> slashStatus  = playerSource.GetStatusEffectsOfType(StatusEffectType.Slash);

                        if (slashStatus.Count > 0)
                        {
                            StatusEffect status           = slashStatus[0];
                            int slashPierceAmount       = (int)(status.GetAttributeValue(Attrib.SlashPierceAmount));
                            _pierceAmount               += slashPierceAmount;
                        }
                    }
                break;
                case ProjectileType.VirtueStrike:
                    if (playerSource != null)
                    {
                        specialDamageIncrease = (int)(playerSource.GetAttributeValue(Attrib.VirtueStrikeDamageIncrease));
                    }
                    break;
                case ProjectileType.FlameWave:
                    // The first flame trail emits 0.05 s after launch.
                    curTrailEmitTime = 0.05f;

                    ProjectileFlameWaveData flameData   = currentDef.flameWaveData;
                    // With distanceBase 4, distanceGrowth 1 and level 3 this gives 4 + 2 = 6 units
                    // over 15 segments, 0.4 units apart.
                    float distance                      = flameData.distanceBase + ((_level - 1) * flameData.distanceGrowth);
                    CreateWaypointsAlongPath(distance, 15);
                break;
                case ProjectileType.AdventurerSuper:
                    curTrailEmitTime = currentDef.trailData.emitRate;
                    // Fixed 15 units in 30 segments, 0.5 units apart, whatever the level.
                    CreateWaypointsAlongPath(15, 30);
                break;
            }

            // Built last so it includes specialDamageIncrease; it replaces damageData wholesale,
            // including source and the weapon-special flag.
            damageData = currentDef.GetDamageData(_level, specialDamageIncrease);
        }

        /// <summary>
        /// Lays numSegments waypoints ahead of the player along the player's lane, then moves the
        /// projectile onto the first one. It needs a player and a numSegments of at least 1,
        /// otherwise pathWayPoints[0] is read from an empty list.
        /// </summary>
        void CreateWaypointsAlongPath(float totalDistance, int numSegments)
        {
            if (playerSource == null)
                return;

            float splitDist                     = totalDistance / numSegments;

            // Sampling starts 0.3 units past the player's distance on the current section.
            float curDist                       = playerSource.distanceOnSection + 0.3f;

            LanePosition lane                   = playerSource.currentLane;

            MapSection onSection                = playerSource.onSection;

            for (int i = 0; i < numSegments; ++i)
            {
                float lerp;
                Vector3 pos;

                Map.PlayerPathPosition(onSection, lane, lane, curDist, out lerp, out pos);

                pathWayPoints.Add(pos);

                curDist                         += splitDist;

                // When a sample reaches the section's end, the next sample starts at distance 0 on
                // whichever section contains this point; the distance that ran past the end is not
                // carried over.
                if (lerp >= 1.0f)
                {
                    curDist = 0;
                }

                onSection                       = Map.GetCurrentSection(pos);
            }

            curWayPoint                         = pathWayPoints[0];
            // The projectile jumps to the first waypoint, and FollowPath movement then walks the
            // rest.
            Projectile_T.position               = curWayPoint;
        }

        /// <summary>
        /// Plays animationKey1 and, when the animator reports it finished, animationKey2, handing
        /// callback to the second clip.
        /// </summary>
        public void PlayAnims(System.String animationKey1, System.String animationKey2, Action callback)
        {
            PlayAnim(animationKey1, delegate()
            {
                PlayAnim(animationKey2, callback);
            });
        }

        /// <summary>
        /// onFinished is only assigned when callback is non-null, so a null callback leaves the
        /// animator's previous handler in place.
        /// </summary>
        public void PlayAnim(System.String animationKey, Action callback = null)
        {
            TinyAnimationClip tempClip;
            Sprite_TinyAnimator.PlayAnimationName(animationKey, out tempClip, false);

            if (callback != null)
                Sprite_TinyAnimator.onFinished          = callback;
        }

        /// <summary>
        /// Moves in local space by direction times speed times dt; direction is not normalized
        /// here, so its length scales the step. With direction (0,1), speed 4 and dt 0.5 it moves 2
        /// units up.
        /// </summary>
        public void MoveInCurrentDirection(float dt)
        {
            Vector2 locPos = Projectile_T.localPosition;
            locPos.x += currentDirection.x * dt * _speed;
            locPos.y += currentDirection.y * dt * _speed;

            Projectile_T.localPosition = locPos;
        }

        /// <summary>
        /// Registers a hit on any Unity object: the first contact records its instance ID, spends
        /// one pierce and returns true, and later contacts with the same object return false.
        /// </summary>
        public bool ObjectCollisionCheck(UnityEngine.Object collidedWith, Vector3 pos)
        {
            int id = collidedWith.GetInstanceID();
            if (!_collidedObjects.ContainsKey(id))
            {
                _collidedObjects.Add(id, collidedWith);
                DecrementPierceCount(pos);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true if destroyed
        /// </summary>
        /// <returns></returns>
        bool DecrementPierceCount(Vector3 pos, bool destroyWithHitEffect = false)
        {
            // Returns true only when this hit used up the pierce count. With a count of 0 the
            // first hit drops it to -1 and destroys the projectile; -1 itself skips counting.
            if (_pierceAmount != -1)
            {
                _pierceAmount--;

                if (_pierceAmount < 0)
                {
                    if (!destroyWithHitEffect)
                        Destroy();
                    else
                        DestroyWithHitEffect(pos);

                    return true;
                }
            }

            // Each boomerang hit spends one from the hit budget; an outbound boomerang turns back
            // when the budget reaches zero, while a returning one keeps counting down without
            // turning again.
            if (currentDef.aiType == ProjectileAI.Boomerang)
            {
                Audio.PlaySound(SoundFXType.BattleToolBoomerangHit);
                _boomerangHitsLeft--;

                if (!comingBack && _boomerangHitsLeft <= 0)
                {
                    MakeBoomerangComeBack();
                }
            }

            return false;
        }

        /// <summary>
        /// One frame of work: sorting, movement by AI type, monster hits, obstacle emitter, despawn
        /// at the vertical bounds, shared collision sources, walls and player catch, trails, and
        /// boomerang loot pickup.
        /// </summary>
        public void Tick(float dt)
        {
            if (currentDef == null)
                return;

            // Sorting order based on y position
            Game.SetSortOrderDepending(Sprite_SpriteRenderer, Projectile_T, currentSortOrderOffset);
            // The shadow sorts one below the sprite so it always draws underneath.
            if(Shadow_SpriteRenderer != null)
            {
                Shadow_SpriteRenderer.sortingOrder  = Sprite_SpriteRenderer.sortingOrder - 1;
            }

            // pauseAI skips movement and every collision check, leaving only the sorting above.
            if (pauseAI)
                return;

            switch(currentDef.aiType)
            {
                case ProjectileAI.Homing:
                    // Steers only toward a living target; otherwise the projectile keeps its last
                    // direction.
                    if (targetMonster != null && targetMonster.IsAlive())
                    {
                        currentDirection        = (targetMonster.BodyPos - Projectile_T.position).normalized;
                    }

                    MoveInCurrentDirection(dt);
                break;
                case ProjectileAI.NonHoming:
                case ProjectileAI.StraightForward:
                    MoveInCurrentDirection(dt);
                break;
                case ProjectileAI.Boomerang:
                {
                    SetPositionFromWaypoints(dt);

                    // Reaching the last outbound waypoint turns the boomerang back; on the return
                    // leg, past the last waypoint SetPositionFromWaypoints falls back to straight
                    // movement.
                    if (curWaypointIndex >= pathWayPoints.Count - 1 && !comingBack)
                    {
                        MakeBoomerangComeBack();
                    }
                }
                break;
                case ProjectileAI.SinWave:
                {
                    sinWaveProgress             += dt * _speed;

                    ProjectileSinWavePath sinWave = currentDef.sinWaveData;
                    // The straight-line base keeps x at startPos.x while y climbs by dt*speed from
                    // the current position; the wave offset is then added along currentSinWaveAxis
                    // with amplitude magnitude and phase sinWaveProgress*frequency.
                    Vector3 newStraight         = new Vector3(startPos.x, Projectile_T.position.y + (dt * _speed));
                    Vector3 newPos              = newStraight + (currentSinWaveAxis * Mathf.Sin(sinWaveProgress * sinWave.frequency) * sinWave.magnitude);
                    // Direction is measured from lastSinWavePos, which holds where the projectile
                    // stood before the previous tick's move, so it spans two steps.
                    currentDirection            = (newPos - lastSinWavePos).normalized;

                    lastSinWavePos              = Projectile_T.position;

                    Projectile_T.position       = newPos;
                }
                break;
                case ProjectileAI.FollowPath:
                    if (currentDef.type == ProjectileType.AdventurerSuper) // We want to destroy his super when it reaches the end of the short lane. Using the default waypoint stuff the projectile will disappear before it is even visible see.
                        MoveAdventurerSuperProjectile(dt);
                    else
                        SetPositionFromWaypoints(dt);

                    // FollowPath projectiles are destroyed once the waypoint index reaches the
                    // last entry.
                    if (curWaypointIndex >= pathWayPoints.Count - 1)
                        Destroy();
                break;
            }

            if (currentDef.rotateProjectileWithDirection)
            {
                Projectile_T.up = currentDirection;
            }

            // The hit centre is the projectile collider's world position; it is reused later for
            // boomerang loot pickup.
            Vector2 midMonsterPos = Projectile_CircleCollider2D.transform.position;

            List<Monster> activeMonsters = Game.ActiveMonsters;
            for (int i = 0; i < activeMonsters.Count; ++i)
            {
                Monster monster = activeMonsters[i];

                if (monster == null)
                    continue;

                // Already-hit monsters are skipped so a piercing shot damages each monster once.
                if (_collidedObjects.ContainsKey(monster.GetInstanceID()))
                    continue;

                if (!monster.IsAlive())
                    continue;

                if (currentDef.type.IsBoomerang() && _boomerangHitsLeft <= 0)
                    continue;

                // Points from the projectile to the monster, so the directional knockback below
                // pushes the monster away.
                Vector2 deltaMonsterPos = monster.ColliderCirclePosition.Vec2() - midMonsterPos;

                if(monster.CollidedWithMonster(midMonsterPos, Projectile_CircleCollider2D.radius))
                {
                    // The source is a Player only when Init had a playerSource; otherwise it is
                    // the projectile itself and the player bonuses are skipped.
                    Player player   = damageData.source as Player;
                    bool usePlayer  = player != null;
                    // Amount and crit are saved so the per-hit bonuses affect only this TakeDamage
                    // call.
                    var baseAmount  = damageData.amount;
                    bool baseCrit   = damageData.isCriticalHit;

                    if (type == ProjectileType.BladeShot && usePlayer)
                    {
                        // Calculate crit chance
                        int critChance = (int) player.GetAttributeValue(Attrib.BladeShotCritChance);

                        // With amount 10 and CriticalDamage 2 a passed roll gives 20; with a tool
                        // instance and RangedToolDamageIncrease 25 that becomes 20 × 1.25 = 25,
                        // and after TakeDamage the amount is back to 10.
                        if (CALNEVEL.Utils.Random.PassesRandomRoll(critChance))
                        {
                            float critMod                   = player.GetAttributeValue(Attrib.CriticalDamage);
                            damageData.amount               *= critMod;
                            damageData.isCriticalHit        = true;
                        }
                    }

                    if (currentDef.useDirKnockback)
                    {
                        // Unlike amount and crit, these knockback values are not restored after
                        // the hit.
                        Vector3 knockbackForce      = (deltaMonsterPos.normalized * currentDef.dirKnockbackAmount);
                        damageData.knockBack        = true;
                        damageData.knockbackX       = knockbackForce.x;
                        damageData.knockbackY       = knockbackForce.y;
                    }

                    if(usePlayer && damageData.toolInst != null)
                    {
                        damageData.amount           *= (1.0f + (player.GetAttributeValue(Attrib.RangedToolDamageIncrease) / 100f) );
                    }

                    monster.TakeDamage(damageData);
                    damageData.amount               = baseAmount;
                    damageData.isCriticalHit        = baseCrit;

                    // Recorded so later ticks and ObjectCollisionCheck skip this monster.
                    _collidedObjects.Add(monster.GetInstanceID(), monster);

                    CheckCollisionEffects(monster, midMonsterPos);

                    if(_collisionCallback != null)
                    {
                        _collisionCallback(monster);
                    }

                    // Destroy boomerangs on boss hit
                    if(monster.IsBoss && currentDef.aiType == ProjectileAI.Boomerang)
                    {
                        // A boss hit turns the boomerang back without counting a pierce, and the
                        // break ends this tick's monster checks.
                        Audio.PlaySound(SoundFXType.BattleToolBoomerangHit);
                        MakeBoomerangComeBack();
                        break;
                    }
                    else if (DecrementPierceCount(Vector3.zero))
                    {
                        // Stops testing monsters once destroyed, so a spent projectile hits no one
                        // else this tick; the rest of Tick still runs.
                        break;
                    }
                }
            }

            // Handle obstacle emitter
            if(obstacleEmitter != null)
            {
                obstacleEmitter.Tick(dt);
            }

            // Despawn if we are outside the playable area of the screen
            float yPos = gameObject.transform.position.y;
            // Only y is checked: reaching or passing the top or bottom world bound destroys the
            // projectile and returns, skipping walls, trails and pickups.
            if (yPos >= CameraController.worldBounds.max.y || yPos <= CameraController.worldBounds.min.y)
            {
                Destroy();
                return;
            }

            // Boomerangs return on miniature king bullets
            for(int i = additionalCollisionSources.Count - 1; i > -1; --i)
            {
                // Walks backward because matching sources are removed mid-loop; a boomerang turns
                // back and anything else is destroyed with a hit effect at its collider centre,
                // and the loop keeps going, so one projectile can consume several sources.
                CircleCollisionObj src = additionalCollisionSources[i];
                if (src.CheckCollision(Projectile_CircleCollider2D.bounds.center, Projectile_CircleCollider2D.radius))
                {
                    additionalCollisionSources.RemoveAt(i);

                    if (currentDef.aiType == ProjectileAI.Boomerang)
                    {
                        if(!comingBack)
                            MakeBoomerangComeBack();
                    }
                        
                    else
                        DestroyWithHitEffect(Projectile_CircleCollider2D.bounds.center);
                }
            }

            if(currentDef.collidesWithWalls)
            {
                // A zero-direction cast only tests overlap at the wall collider's position; edge
                // colliders count as walls.
                RaycastHit2D[] hits = Physics2D.CircleCastAll(WallCollider_CircleCollider2D.bounds.center, WallCollider_CircleCollider2D.radius, Vector2.zero, 1000, Physics2D.AllLayers);
                foreach (RaycastHit2D hit in hits)
                {
                    if (hit.collider is EdgeCollider2D)
                    {
                        if(currentDef.aiType == ProjectileAI.Boomerang)
                        {
                            if(!comingBack)
                                MakeBoomerangComeBack();
                        }
                        else
                            DestroyWithHitEffect(hit.point);
                        // Only the first edge collider found acts.
                        break;
                    }
                    else if(hit.collider.CompareTag("player"))
                    {
                        // Touching the player catches a boomerang-AI projectile; when its type is
                        // a boomerang too, the tool cooldown drops by the mod's percentage, for
                        // example 20 becomes 0.2. This needs a playerSource with a battle tool.
                        if(currentDef.aiType == ProjectileAI.Boomerang)
                        {
                            if(type.IsBoomerang())
                            {
                                BoomerangModDef mod = DefManager.GetToolModDef<BoomerangModDef>(playerSource.battleTool.toolInst.equippedModDefId);
                                playerSource.battleTool.ReduceCooldownByPercent(mod.cooldownReductionPercent / 100f);
                                ScreenHUD.instance.toolButton.PlayButtonFlashEffect();
                            }
                            Destroy();
                        }
                    }
                }
            }

            if(currentDef.type == ProjectileType.FlameWave)
            {
                // FlameWave emits a trail and a scorch mark 0.01 units lower every 0.05 s while
                // the timer set in SetTypeSpecificData stays positive.
                if (curTrailEmitTime > 0)
                {
                    curTrailEmitTime            -= dt;

                    if (curTrailEmitTime <= 0)
                    {
                        Game.CreateGenEffect(Projectile_T.position, GenEffectType.FlameWaveTrail);
                        Game.CreateGenEffect(Projectile_T.position.AddOffset(new Vector2(0, -0.01f)), GenEffectType.FlameWaveScorch);

                        curTrailEmitTime        = 0.05f;
                    }
                }
            }
            else if (currentDef.type == ProjectileType.AdventurerSuper)
            {
                // AdventurerSuper emits a mirrored pair, emitPosition.x to either side and
                // emitPosition.y up, every emitRate; curTrailEmitTime is shared with the generic
                // trail below, so with useTrail on both count it down in the same tick.
                if (curTrailEmitTime > 0)
                {
                    curTrailEmitTime -= dt;

                    if (curTrailEmitTime <= 0)
                    {
                        float offset = currentDef.trailData.emitPosition.x;
                        float height = currentDef.trailData.emitPosition.y;
                        GenEffect effectLeft    = Game.CreateGenEffect(Projectile_T.position.AddOffset(new Vector2(-offset, height)), GenEffectType.AdventurerSuperTrail);
                        effectLeft.SetDirection(GenEffectDirection.Left);

                        GenEffect effectRight   = Game.CreateGenEffect(Projectile_T.position.AddOffset(new Vector2(offset, height)), GenEffectType.AdventurerSuperTrail);
                        effectRight.SetDirection(GenEffectDirection.Right);

                        curTrailEmitTime        = currentDef.trailData.emitRate;
                    }
                }
            }

            if(currentDef.trailData.useTrail)
            {
                // Should we delay the emit time?
                if(curTrailEmitDelayTime > 0)
                {
                    // The emit delay counts down fully before any generic trail emission begins.
                    curTrailEmitDelayTime -= dt;
                }
                else
                {
                    // With no particle types the timer keeps falling and is never reset.
                    curTrailEmitTime -= dt;

                    if (currentDef.trailData.particleTypes.Count > 0 && curTrailEmitTime <= 0f)
                    {
                        
                        // The emit point is random along a segment centred on TrailEmitPos_T along
                        // its right axis, 2*emitWidth long, so emitWidth 0.5 gives 1 unit; the int
                        // Random.Range excludes its maximum, so the particle index stays in range.
                        Vector3 emitTransformRight  = TrailEmitPos_T.right; // Relative right axis of emit transform
                        Vector3 emitWidthOffset     = emitTransformRight * currentDef.trailData.emitWidth;
                        Vector3 emitMinPosition     = (TrailEmitPos_T.position - emitWidthOffset);
                        Vector3 emitMaxPosition     = (TrailEmitPos_T.position + emitWidthOffset);

                        float randomOffset          = UnityEngine.Random.Range(0f, 1f);
                        Vector2 emitPosition        = Vector2.Lerp(emitMinPosition, emitMaxPosition, randomOffset);
                        GenEffectType particleType  = currentDef.trailData.particleTypes[UnityEngine.Random.Range(0, currentDef.trailData.particleTypes.Count)];

                        Game.CreateGenEffect(emitPosition, particleType);

                        curTrailEmitTime = currentDef.trailData.emitRate;
                    }
                }
            }

            // A boomerang thrown by a player collects nearby loot: living droplets that are not
            // key items within boomerangPickupDistance of the hit centre are given to playerSource
            // and die, and nearby pickups not yet taken are picked up.
            if (type.IsBoomerang() && playerSource != null)
            {
                List<LootDroplet> activeDroplets = Game.currentDroplets;
                Vector2 boomMidPos = midMonsterPos;
                for (int i = 0; i < activeDroplets.Count; ++i)
                {
                    LootDroplet droplet = activeDroplets[i];

                    if (droplet.state == LootDropletState.Alive &&
                        Vector2.Distance(droplet.transform.position.Vec2(), boomMidPos) < Game.def.boomerangPickupDistance && droplet.currentDropletDef.currentDropType != LootItemTypes.keyItemDroplet)
                    {
                        droplet.HandlePlayerGotDroplet(playerSource);
                        droplet.Die();
                    }
                }

                List<Pickup> activePickups = Game.currentPickups;
                for (int i = 0; i < activePickups.Count; ++i)
                {
                    Pickup pickup = activePickups[i];

                    if (!pickup.isPickedUp && Vector2.Distance(pickup.transform.position.Vec2(), boomMidPos) < Game.def.boomerangPickupDistance)
                    {
                        pickup.GetPickedUp();
                    }
                }
            }
        }

        /// <summary>
        /// timeLeft is a distance budget of dt*speed, spent across as many waypoints as it reaches
        /// in one tick.
        /// </summary>
        void MoveAdventurerSuperProjectile(float dt) // Moves along projectile wavpoints but moves with projectile default speed outside of last waypoint
        {
            if (curWaypointIndex < pathWayPoints.Count - 1)
            {
                float timeLeft          = dt * _speed;
                Vector2 pos             = Projectile_T.position.Vec2();

                while (timeLeft > 0f)
                {
                    // Needs at least two waypoints. It snaps to the final waypoint, sets the
                    // direction along the last segment and drops any budget left, and later ticks
                    // take the straight-line branch.
                    if (curWaypointIndex >= pathWayPoints.Count - 1) // We reached the end of waypoints, just move along the last given direction in this tick
                    {
                        int index           = pathWayPoints.Count - 1;
                        Vector2 end         = pathWayPoints[index];
                        Vector2 start       = pathWayPoints[index - 1];
                        pos                 = end;
                        currentDirection    = (end - start).normalized;
                        break;
                    }

                    Vector2 waypoint        = pathWayPoints[curWaypointIndex];
                    Vector2 delta           = waypoint - pos;
                    float magnitude         = delta.magnitude;

                    // With a budget of 1 and a waypoint 0.4 away, the projectile reaches it with
                    // 0.6 left and continues toward the next one.
                    if (magnitude < timeLeft) // We reached our new waypoint
                    {
                        timeLeft -= magnitude; // Spend the time required to reach the node
                        pos = waypoint;
                        ++curWaypointIndex;
                    }
                    else // We are currently moving towards the waypoint
                    {
                        delta.Normalize();
                        pos += (delta * timeLeft);
                        currentDirection = delta;
                        timeLeft = 0f;
                    }
                }

                // Update transform
                Projectile_T.position = pos;
            }
            else // Just keep moving in a straight line in the current direction
            {
                MoveInCurrentDirection(dt);
            }
        }

        /// <summary>
        /// Moves toward curWayPoint by dt*speed*curPathSpeedModifier, so speed 5, modifier 0.5 and
        /// dt 0.1 give 0.25 units. MoveTowards never overshoots, and the next waypoint is taken
        /// only once within 0.001, so distance left over in a tick is lost.
        /// </summary>
        public void SetPositionFromWaypoints(float dt)
        {
            if (curWaypointIndex < pathWayPoints.Count - 1)
            {
                if (Vector2.Distance(Projectile_T.position, curWayPoint) < 0.001f)
                {
                    ++curWaypointIndex;
                    curWayPoint = pathWayPoints[curWaypointIndex];
                    currentDirection = (curWayPoint - Projectile_T.position.Vec2()).normalized;

                    // The modifier comes from the list only when both lists have the same length;
                    // otherwise it is 1.
                    if (pathSpeedModifiers.Count == pathWayPoints.Count)
                    {
                        curPathSpeedModifier = pathSpeedModifiers[curWaypointIndex];
                    }
                    else
                    {
                        curPathSpeedModifier = 1f;
                    }
                }

                Projectile_T.position = Vector3.MoveTowards(Projectile_T.position, curWayPoint, dt * _speed * curPathSpeedModifier);
            }
            else
            {
                MoveInCurrentDirection(dt);
            }
        }

        /// <summary>
        /// Inserts a detour waypoint at the current index, dir*amount from the current position,
        /// and pushes the rest back; a modifier is inserted too so the two lists stay the same
        /// length. At (1,1) with dir (0,-1) and amount 0.5 it heads to (1,0.5) and then resumes.
        /// </summary>
        public void AddPathKnockback(Vector2 dir, float amount)
        {
            pathSpeedModifiers.Insert(curWaypointIndex, curPathSpeedModifier);
            pathWayPoints.Insert(curWaypointIndex, Projectile_T.position.Vec2() + (dir * amount));
            curWayPoint = pathWayPoints[curWaypointIndex];
        }

        /// <summary>
        /// Replaces the path with a return curve from the current position to the player's head
        /// height at the launch x. Only the first call resets the hit budget and the hit set,
        /// letting a returning boomerang strike the same monsters again; later calls just rebuild
        /// the curve. This needs a playerSource.
        /// </summary>
        public void MakeBoomerangComeBack()
        {
            if(!comingBack)
            {
                _boomerangHitsLeft          = currentDef.boomerangPathData.baseHitCount;
                _collidedObjects.Clear();
            }

            comingBack                      = true;

            ProjectileBoomerangPath boomData = currentDef.boomerangPathData;

            // The control point sits on the opposite side to the outbound one, so the return leg
            // bows toward -x.
            Vector3 control                 = new Vector3(Projectile_T.position.x - boomData.controlPointOffset.x, Projectile_T.position.y);

            _pathBezier                     = new Bezier2(Projectile_T.position, control, new Vector3(startPos.x, playerSource.HeadPos.y));

            Bezier2.GetPointsFromCurve(_pathBezier, ref pathWayPoints, 10);

            // The speed modifier ends are swapped relative to the outbound leg.
            Bezier2.GetPathSpeedModifiers(pathSpeedModifiers, 10, boomData.apexSpeedMod, 1f);

            curWaypointIndex                = 0;
            curWayPoint                     = pathWayPoints[0];
        }

        /// <summary>
        /// Marks the projectile dead, then spawns the def's hit effect or, when it has none, the
        /// default hit effect for damageData at pos.
        /// </summary>
        public void DestroyWithHitEffect(Vector3 pos)
        {
            Destroy();

            if (currentDef.hitEffect != GenEffectType.None)
            {
                Game.CreateGenEffect(pos, currentDef.hitEffect);
            }
            else
            {
                Game.PlayHitEffect(damageData, pos);
            }
        }

        /// <summary>
        /// Plays the magical hit sound for damaging projectiles and sets dead; there is no other
        /// teardown here.
        /// </summary>
        void Destroy()
        {
            if (currentDef.damageData.damageType != DamageType.None)
                Audio.PlaySound(SoundFXType.BattleProjectileMagicalHit);

            dead                            = true;
        }

        /// <summary>
        /// Runs after each monster hit: battle effects always spawn at the collision position, even
        /// when the hit killed the monster, while status effects are rolled only against survivors.
        /// </summary>
        void CheckCollisionEffects(Monster monster, Vector3 collisionPosition)
        {
            // Check effects
            for(int i = 0; i < currentDef.collisionBattleEffects.Length; ++i)
            {
                ProjectileCollisionBattleEffect colEffect = currentDef.collisionBattleEffects[i];

                Game.SpawnBattleEffect(colEffect.type, playerSource, Level, collisionPosition, fromWeaponSpecial);
            }

            // Status effects
            if (!monster.IsAlive())
                return;

            for (int i = 0; i < currentDef.collisionStatusEffects.Length; ++i)
            {
                ProjectileCollisionStatusEffect colEffect   = currentDef.collisionStatusEffects[i];
                // With chanceBase 20, chanceGrowth 5 and level 3 the chance is 20 + 2 × 5 = 30.
                float chance                                = colEffect.chanceBase + ((Level - 1) * colEffect.chanceGrowth);

                if (CALNEVEL.Utils.Random.PassesRandomRoll(chance))
                {
                    StatusEffect status = new StatusEffect(colEffect.statusEffect, playerSource, Level, fromWeaponSpecial);

                    // The extra Slow is added only when the poison was accepted, and it uses the
                    // player's level rather than the projectile's; both calls need a playerSource.
                    if (monster.AddStatusEffect(status))
                    {
                        if (colEffect.statusEffect == StatusEffectType.Poison && playerSource.GetAttributeValue(Attrib.SlowPoisonedEnemies) > 0) // Poisoned enemies may also be slowed
                        {
                            StatusEffect slow = new StatusEffect(StatusEffectType.Slow, playerSource, playerSource.GetLevel(), fromWeaponSpecial);
                            monster.AddStatusEffect(slow);
                        }
                    }
                }
            }
        }

        // Allows for other collision sources to collide with our projectiles (e.g Miniature King throw)
        public void AddCollisionSource(CircleCollisionObj collisionObj)
        {
            // The list is static, so the source is seen by every projectile's Tick until one
            // touches it or any Init clears the list.
            additionalCollisionSources.Add(collisionObj);
        }
    }
}
