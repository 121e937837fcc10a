/*
 * Spawns and drives reusable sprite effects: GenEffect looks up its child components by name in
 * Awake, and Init resets all per-use state before loading a GenEffectDef for the requested type.
 * Init sets up clips, palette, scale, tweening, a trail emitter and an optional status effect. The
 * owner advances the effect by calling Tick with a delta time, which does nothing until Init has
 * found a def. Kill marks the effect dying and then sets dead either at once or after an end clip
 * or fade, so owners watch dead. The spinner classes use a coroutine to spawn staggered layers of
 * effects, and each layer moves its effects around a circle whose radius and rotation are eased
 * along a curve.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CALNEVEL.Utils;
using UnityEngine;
using PRIDALIN;
using PRIDALIN.DQ2;

namespace CALNEVEL
{
    public class GenEffect : MonoBehaviour
    {
        /// <summary>
        /// Filled from the component dictionary in Awake, like every reference field down to
        /// Shadow_T.
        /// </summary>
        [NonSerialized]
        public GenEffect GenEffect_GenEffect;
        [NonSerialized]
        public PaletteRenderer Sprite_PaletteRenderer;
        [NonSerialized]
        public SpriteRenderer Sprite_SpriteRenderer;
        [NonSerialized]
        public SpriteRenderer Shadow_SpriteRenderer;
        [NonSerialized]
        public TinyAnimator Sprite_TinyAnimator;
        [NonSerialized]
        public Transform GenEffect_T;
        [NonSerialized]
        public Transform Sprite_T;
        [NonSerialized]
        public Transform Shadow_T;
        /// <summary>
        /// Set true once the kill sequence has finished, right after an end clip or fade, or at
        /// once; nothing in this class destroys or disables the object.
        /// </summary>
        [NonSerialized]
        public bool dead;
        /// <summary>
        /// Set at the start of Kill; it stops the death timer and the status-effect check in Tick
        /// from calling Kill again while an end clip or fade plays.
        /// </summary>
        [NonSerialized]
        public bool dying;
        /// <summary>
        /// Stays false until Init has found a def, and Tick does nothing while it is false.
        /// </summary>
        [NonSerialized]
        public bool initialized;
        /// <summary>
        /// While set, Tick moves the root to this transform's position plus currentOffset on every
        /// tick.
        /// </summary>
        [NonSerialized]
        public Transform followTransform;
        /// <summary>
        /// Invoked at most once, by DeathCleanup, which then clears it.
        /// </summary>
        [NonSerialized]
        public Action finishedCallback;
        /// <summary>
        /// Invoked by ACTION, which animation frames can reach through SendMessage.
        /// </summary>
        [NonSerialized]
        public Action onActionTinyAnimationClip;
        /// <summary>
        /// Called by PlayAnims just before it switches to "idleAnim".
        /// </summary>
        public Action OnStartIdle;
        /// <summary>
        /// Offset added to followTransform's position; Init takes it from the def, and
        /// SetParentAndOffset recomputes it.
        /// </summary>
        [NonSerialized]
        public Vector2 currentOffset;
        [NonSerialized]
        public bool tweenPosition;
        [NonSerialized]
        public Vector2 tweenSpritePos;
        [NonSerialized]
        public Vector2 tweenPosFrom;
        [NonSerialized]
        public Vector2 tweenPosTo;
        /// <summary>
        /// Tween progress between tweenPosFrom and tweenPosTo, kept in 0..1 by UpdateTweenPos.
        /// </summary>
        [NonSerialized]
        public float tweenAmount;
        /// <summary>
        /// +1 or -1; UpdateTweenPos flips it at each end so the sprite ping-pongs.
        /// </summary>
        [NonSerialized]
        public float tweenDir;
        [NonSerialized]
        public float tweenSpeed;
        [NonSerialized]
        public bool usingVelocity;
        [NonSerialized]
        public Vector2 velocity;
        /// <summary>
        /// Multiplied into velocity once per Tick regardless of dt, so 0.9 leaves about 35% of the
        /// start velocity after ten ticks.
        /// </summary>
        [NonSerialized]
        public float deceleration;
        /// <summary>
        /// Only used when usingVelocity is false, because Tick checks velocity first.
        /// </summary>
        [NonSerialized]
        public bool usingMoveDirection;
        [NonSerialized]
        public Vector2 moveDirection;
        [NonSerialized]
        public float moveDirectionSpeed;
        /// <summary>
        /// Passed to the animator by PlayAnim for each clip it starts.
        /// </summary>
        [NonSerialized]
        public bool flipOnX;
        [NonSerialized]
        public bool flipOnY;
        /// <summary>
        /// When true, Tick leaves the sprite's sorting order alone; Init sets it back to false.
        /// </summary>
        [NonSerialized]
        public bool useCustomSortOrder;
        private object _source;
        /// <summary>
        /// True when the source is a Player; the status effect then hits monsters in range instead
        /// of the player.
        /// </summary>
        private bool _isPlayerBased;
        private StatusEffect _statusEffect;
        /// <summary>
        /// Invoked from Kill before the end clip or fade starts.
        /// </summary>
        public Action onKill;
        
        private GenEffectType type;

        [NonSerialized]
        public GenEffectDef currentDef;

        /// <summary>
        /// -1 means no override; 0 or more replaces the palette variation of every trail particle
        /// this effect spawns.
        /// </summary>
        [NonSerialized]
        public int particlePalOverride = -1;
        /// <summary>
        /// Current palette row of the palette animation, stepped by Tick from startAnimVariation up
        /// to endAnimVariation.
        /// </summary>
        public int currentAnimPaletteIndex;
        /// <summary>
        /// Seconds left before the palette animation moves to the next row.
        /// </summary>
        public float currentAnimShowTime;
        [NonSerialized]
        public float speedMultiplier = 1;

        [NonSerialized]
        public BezierPathFollow bezierPathFollow = new BezierPathFollow();
        [NonSerialized]
        public float curTrailEmitDelayTime;
        [NonSerialized]
        public float curTrailEmitTime;
        /// <summary>
        /// Sort order offset used by Tick; Init copies it from the def.
        /// </summary>
        [NonSerialized]
        public float instSortOrderOffset;
        /// <summary>
        /// When set, PlayAnim calls Kill once a clip finishes if no other callback was given.
        /// </summary>
        [NonSerialized]
        public bool autoDisposeWhenFinished;
        [NonSerialized]
        public bool instUseTrailData;
        /// <summary>
        /// Tick writes this to the Unity sprite as its last step.
        /// </summary>
        [NonSerialized]
        public TinySprite tinySpriteMain;
        /// <summary>
        /// Countdown in seconds to an automatic Kill; 0 or less means no timed death.
        /// </summary>
        [NonSerialized]
        public float curDeathTime;

        /// <summary>
        /// Resolves every child component by its key from a name-to-component dictionary; a missing
        /// key throws, so the prefab has to contain all eight keys. It also subscribes to the
        /// animator's frame enter and exit events.
        /// </summary>
        private void Awake()
        {
            Dictionary<string, Component> dictionary;
            InstaFinderUtils.DicAll(gameObject, out dictionary);
            GenEffect_GenEffect = (dictionary["GenEffect_GenEffect"] as GenEffect);
            Sprite_PaletteRenderer = (dictionary["Sprite_PaletteRenderer"] as PaletteRenderer);
            Sprite_SpriteRenderer = (dictionary["Sprite_SpriteRenderer"] as SpriteRenderer);
            Shadow_SpriteRenderer = (dictionary["Shadow_SpriteRenderer"] as SpriteRenderer);
            Sprite_TinyAnimator = (dictionary["Sprite_TinyAnimator"] as TinyAnimator);
            GenEffect_T = (dictionary["GenEffect_T"] as Transform);
            Sprite_T = (dictionary["Sprite_T"] as Transform);
            Shadow_T = (dictionary["Shadow_T"] as Transform);
            Sprite_TinyAnimator.onEnterFrame = OnAnimationEnterFrame;
            Sprite_TinyAnimator.onExitFrame = OnAnimationExitFrame;
            tinySpriteMain = new TinySprite();
        }

        /// <summary>
        /// Resets the instance so it can be reused, then configures it from the def for type.
        /// paletteVariationOverride -1 keeps the def's variation, a non-null followTransform pins
        /// the effect to it, and a Player source makes the status effect target monsters.
        /// </summary>
        public void Init(GenEffectType type, int paletteVariationOverride = -1, Transform followTransform = null, float speedMultiplier = 1, System.Object source = null, bool flipOnX = false, bool flipOnY = false)
        {
            // Awake may not have run yet, for example on an object that has never been active; a
            // missing shadow renderer shows the lookups have not happened, so they are done here.
            if (Shadow_SpriteRenderer == null)
            {
                Awake();
            }

            // Stops fades and moves from an earlier use so their completion callbacks cannot set
            // dead on the new one.
            StopAllCoroutines();
            tinySpriteMain.Init(this.Sprite_SpriteRenderer);

            useCustomSortOrder = false;
            onKill = null;
            dead = false;
            dying = false;
            initialized = false;
            usingVelocity = false;
            OnStartIdle = null;
            finishedCallback = null;
            this.followTransform = followTransform;
            Shadow_SpriteRenderer.sprite = null;
            Sprite_T.localPosition = Vector2.zero;
            Sprite_T.localScale = Vector2.one;
            Sprite_T.rotation = Quaternion.identity;
            tweenSpritePos = Vector2.zero;
            tweenDir = 1;
            tweenAmount = 0;
            // Resets orientation and detaches the object from any parent left by an earlier use.
            transform.up = Vector2.up;
            transform.parent = null;
            this.speedMultiplier = speedMultiplier;
            onActionTinyAnimationClip = null;
            this._source = source;
            this._isPlayerBased = source is Player;
            GenEffect_T.localScale = Vector3.one;
            this.flipOnX = flipOnX;
            this.flipOnY = flipOnY;
            usingMoveDirection = false;
            _statusEffect = null;
            curDeathTime = 0;
            SetHeight(0);

            bezierPathFollow.Reset();
            bezierPathFollow.onBezierPathFinished = null;

            // With no def table, initialized stays false and Tick does nothing.
            if(Game.Def != null)
            {
                currentDef = Game.def.genericEffectDefs.GetDef(type);
                // An unknown type leaves the effect dead at once so the owner can discard it.
                if(currentDef == null)
                {
                    dead = true;
                    return;
                }
                instSortOrderOffset = currentDef.sortOrderOffset;

                if (currentDef.statusEffect != StatusEffectType.None)
                {
                    // Status effects from a monster source use that monster's level; with no
                    // source the level is 1.
                    int spawnedMonsterLevel = 1;
                    if (source != null && !_isPlayerBased)
                        spawnedMonsterLevel = (source as Monster).level;

                    _statusEffect = new StatusEffect(currentDef.statusEffect, source, spawnedMonsterLevel);
                }

                tweenPosition = currentDef.tweenPosition;
                tweenPosFrom = currentDef.tweenPosFrom;
                tweenPosTo = currentDef.tweenPosTo;
                
                //// View Hook/Data
                Audio.PlaySound(currentDef.onStartSound, 0, 0, 0, null, GenEffect_T);

                autoDisposeWhenFinished = currentDef.autoDisposeWhenFinished;

                currentOffset = currentDef.positionOffset;
                curTrailEmitDelayTime = currentDef.trailData.emitDelay;
                instUseTrailData = currentDef.trailData.useTrail;

                // Clears any alpha left over from a fade in an earlier use.
                Sprite_SpriteRenderer.color = Color.white;
                UpdateSettings();

                
                // Empties the animator so clips and callbacks from the previous def cannot play.
                Sprite_TinyAnimator.Stop();
                Sprite_TinyAnimator.onFinished = null;
                Sprite_TinyAnimator.ClearClips();
                Sprite_SpriteRenderer.sprite = null;
                Sprite_PaletteRenderer.paletteSprite = null;

                Sprite_T.localPosition = currentDef.positionOffset;

                // The def scale is used if either axis is positive, so (0, 2) gives a zero-width
                // effect, while (0, 0) falls back to (1, 1).
                if (currentDef.scale.x > 0 || currentDef.scale.y > 0)
                    GenEffect_T.localScale = currentDef.scale;
                else
                    GenEffect_T.localScale = new Vector2(1, 1);

                Sprite_TinyAnimator.AddClipsIfNotNull(currentDef.clipAnimationKeys, currentDef.clipAnimations);
                Sprite_SpriteRenderer.sortingLayerName = Game.GetSortingLayerName(currentDef.sortingLayer);

                //// RANDOM CLIPS
                if (currentDef.useRandomClips && currentDef.randomClips.randomClips.Count > 0)
                {
                    int randomIndex = UnityEngine.Random.Range(0, currentDef.randomClips.randomClips.Count);
                    TinyAnimationClip clip = currentDef.randomClips.randomClips[randomIndex];
                    Sprite_TinyAnimator.clips["idleAnim"] = clip;
                }

                //// Change color via palete render
                int variation = paletteVariationOverride != -1 ? paletteVariationOverride : currentDef.paletteVariation;
                Sprite_PaletteRenderer.SetPalette(currentDef.palette, variation);

                currentAnimPaletteIndex = currentDef.startAnimVariation;
                currentAnimShowTime = currentDef.animPaletteFrameTime;
                
                // Palette animation starts at startAnimVariation and overrides the variation
                // chosen above.
                if(currentDef.useAnimPaletteShow)
                    Sprite_PaletteRenderer.SetPalette(currentDef.palette, currentAnimPaletteIndex);

                // With a start clip, the effect plays "startAnim" and then "idleAnim" through
                // PlayAnims; otherwise it goes straight to idle.
                if(currentDef.startClip != null)
                    PlayAnims("startAnim", "idleAnim", null, speedMultiplier);
                else
                    PlayAnim("idleAnim", null, speedMultiplier);

                // Must be set before Tick(0) below, which returns early while initialized is
                // false.
                initialized = true;

                if (followTransform != null)
                {
                    // Snaps the effect onto the followed transform right away, before it is first
                    // drawn.
                    Tick(0);
                }

                // Random speed lies between half and the full def speed, e.g. tweenPosSpeed 4
                // gives a value in 2 to 4.
                if (currentDef.randomizeSpeed)
                    tweenSpeed = UnityEngine.Random.Range(currentDef.tweenPosSpeed / 2, currentDef.tweenPosSpeed);
                else
                    tweenSpeed = currentDef.tweenPosSpeed;

                //// Handle fade in
                if (currentDef.fadesIn && gameObject.activeSelf)
                    StartCoroutine(Coroutines.Fade(Sprite_SpriteRenderer, 0, 1, currentDef.fadeInTime, currentDef.fadesInCurve));

                // With tweenAmount at 0, this puts the sprite at tweenPosFrom and replaces the
                // offset set earlier.
                if (tweenPosition)
                    UpdateTweenPos(0);

                curDeathTime = currentDef.deathTime;
            }
        }

        /// <summary>
        /// Replaces every clip in the animator with the def's random clips, each keyed by its own
        /// name, which is how PlayClipIndex finds them.
        /// </summary>
        public void AddRandomClips()
        {
            if (currentDef.randomClips.randomClips.Count > 0)
            {
                Sprite_TinyAnimator.ClearClips();
                for (int i = 0; i < currentDef.randomClips.randomClips.Count; i++)
                {
                    var clip = currentDef.randomClips.randomClips[i];
                    Sprite_TinyAnimator.AddClip(clip.name, clip);
                }
            }
        }

        /// <summary>
        /// Plays a random clip by its index, looking it up in the animator by name. The palette
        /// comes from randomClipPalette when the def has one, with row alternatePalleteRow or, if
        /// that is -1, randomClipVariant; otherwise the def palette changes only when a row is
        /// given.
        /// </summary>
        public void PlayClipIndex(int index, int alternatePalleteRow = -1, System.Action onAnimationFinished = null, bool flipOnX = false, bool flipOnY = false)
        {
            if (currentDef.randomClips.randomClips.Count > 0)
            {
                if (currentDef.randomClipPalette != null)
                    Sprite_PaletteRenderer.SetPalette(currentDef.randomClipPalette, alternatePalleteRow != -1 ? alternatePalleteRow : currentDef.randomClipVariant);
                else if (alternatePalleteRow != -1)
                    Sprite_PaletteRenderer.SetPalette(currentDef.palette, alternatePalleteRow);

                TinyAnimationClip clip  = currentDef.randomClips.randomClips.ClampedElement(index);
                Sprite_TinyAnimator.PlayAnimationName(clip.name, out clip, false, 1f, flipOnX, flipOnY);
                // Cleared first so a callback from an earlier clip cannot fire when this clip
                // ends.
                Sprite_TinyAnimator.onFinished = null;
                if (onAnimationFinished != null)
                    Sprite_TinyAnimator.onFinished = onAnimationFinished;
            }
        }

        /// <summary>
        /// Attaches onShow to one frame of the clip now playing; an out-of-range index or no clip
        /// does nothing.
        /// </summary>
        public void AddIdleFrameCallback(int frameIndex, System.Action onShow)
        {
            if (Sprite_TinyAnimator.clip != null && Sprite_TinyAnimator.clip.frames.IndexInRange(frameIndex))
            {
                var frame = Sprite_TinyAnimator.clip.frames[frameIndex];
                frame.onShowCallback = onShow;
                // Writes the frame back, so the change holds even when the frame was read as a
                // copy.
                Sprite_TinyAnimator.clip.frames[frameIndex] = frame;
            }
        }

        /// <summary>
        /// Does not parent the object: it stores spawnPos relative to parent and lets Tick keep
        /// that offset, e.g. parent at (2,1) and spawnPos (3,4) give offset (1,3).
        /// </summary>
        public void SetParentAndOffset(Transform parent, Vector3 spawnPos)
        {
            currentOffset = spawnPos - parent.position;
            this.followTransform = parent;
        }

       
        /// <summary>
        /// Replaces the idle clip with the def's clip for the direction and restarts it.
        /// </summary>
        public void SetDirection(GenEffectDirection direction)
        {
            TinyAnimationClip clip = currentDef.GetDirectionalClip(direction);
            Sprite_TinyAnimator.clips["idleAnim"] = clip;
            PlayAnim("idleAnim");
        }

        public void SetVelocity(Vector2 velocity, float deceleration)
        {
            usingVelocity = true;
            this.velocity = velocity;
            this.deceleration = deceleration;
        }

        public void SetMoveDirection(Vector2 dir, float moveSpeed)
        {
            usingMoveDirection = true;
            this.moveDirection = dir;
            this.moveDirectionSpeed = moveSpeed;
        }

        /// <summary>
        /// Turning tweening on restarts it from tweenAmount 0 moving forward. Turning it off moves
        /// the root to the sprite's current world point and puts the sprite back at the def offset.
        /// </summary>
        public void SetTweenPosition(bool useTweenPos, Vector2 from = default, Vector2 to = default(Vector2), float speed = 1)
        {
            this.tweenPosition = useTweenPos;

            if(tweenPosition)
            {
                this.tweenDir = 1;
                this.tweenAmount = 0;
                this.tweenPosTo = to;
                this.tweenPosFrom = from;
                this.tweenSpeed = speed;
            }
            else
            {
                this.GenEffect_T.position = GenEffect_T.TransformPoint(Sprite_T.localPosition);
                Sprite_T.localPosition = currentDef.positionOffset;
            }
        }

        public void UpdateSettings()
        {
        }

        /// <summary>
        /// Runs one update step in a fixed order: death timer, palette animation, sorting,
        /// following, tween, shadow, velocity or move direction, bezier path, status effect, trail,
        /// then writes the sprite.
        /// </summary>
        public void Tick(float dt)
        {
            if (initialized)
            {
                // The death timer stops while the game is paused, but the later steps still run.
                if (Game.NotPaused() && curDeathTime > 0)
                {
                    curDeathTime -= dt;
                    if (curDeathTime <= 0 && !dying)
                    {
                        Kill();
                    }
                }

                if (currentDef.useAnimPaletteShow)
                {
                    // Steps the palette row once every animPaletteFrameTime until it reaches
                    // endAnimVariation, e.g. start 0, end 3 and 0.1 s give rows 1, 2 and 3 at 0.1,
                    // 0.2 and 0.3 s, and then the row stays at 3.
                    if (currentAnimPaletteIndex < currentDef.endAnimVariation)
                    {
                        currentAnimShowTime -= dt;
                        if (currentAnimShowTime <= 0)
                        {
                            currentAnimPaletteIndex++;
                            currentAnimShowTime = currentDef.animPaletteFrameTime;
                            Sprite_PaletteRenderer.SetPalette(currentDef.palette, currentAnimPaletteIndex);
                        }
                    }
                }

                if (!useCustomSortOrder)
                    Game.SetSortOrderDepending(Sprite_SpriteRenderer, GenEffect_T, instSortOrderOffset);

                if (followTransform != null)
                {
                    Vector3 followPosition = followTransform.position.AddOffset(currentOffset);
                    transform.position = followPosition;
                }

                if (tweenPosition)
                    UpdateTweenPos(dt);

                if (currentDef.shadowData.sprites != null && currentDef.shadowData.sprites.Count > 0)
                    UpdateShadowSprite();

                // Velocity takes priority over move direction; only one of the two moves the root
                // on a tick.
                if (usingVelocity)
                {
                    velocity *= deceleration;
                    Vector2 newPos = new Vector2(
                        GenEffect_T.position.x + velocity.x * dt,
                        GenEffect_T.position.y + velocity.y * dt);
                    GenEffect_T.position = newPos;
                }
                else if (usingMoveDirection)
                {
                    Vector2 amount = moveDirection * dt * moveDirectionSpeed;
                    GenEffect_T.position = new Vector2(
                        GenEffect_T.position.x + amount.x,
                        GenEffect_T.position.y + amount.y);
                }

                if (bezierPathFollow.followingBezierPath)
                {
                    bezierPathFollow.FollowBezierPath(dt);
                }

                // The check stops once dying is set, so each effect applies its status effect at
                // most once.
                if (currentDef.statusEffect != StatusEffectType.None && _statusEffect != null && !dying)
                {
                    // A player-based effect applies the status to all monsters within
                    // colliderRadius and kills itself on its first tick, even when no monster is
                    // in range.
                    if (_isPlayerBased)
                    {
                        ActorFactory.AddStatusEffectToMonstersInRange(_statusEffect, transform.position, currentDef.colliderRadius);
                        Kill();
                    }
                    else
                    {
                        // A monster-based effect waits until the player enters colliderRadius,
                        // then applies the status and kills itself.
                        if (Game.PlayerWithinRadius(Game.player, transform.position, currentDef.colliderRadius))
                        {
                            Game.player.AddStatusEffect(_statusEffect);
                            Kill();
                        }
                    }
                }
                
                UpdateTrailEmitter(dt);


                // Write to Unity Sprite
                tinySpriteMain.Apply();
            }
        }

        /// <summary>
        /// Waits out emitDelay first and then spawns one random trail particle type each time the
        /// emit timer runs out, resetting the timer to emitRate.
        /// </summary>
        public void UpdateTrailEmitter(float dt)
        {
            if(instUseTrailData)
            {
                if(curTrailEmitDelayTime > 0f)
                {
                    curTrailEmitDelayTime -= dt;
                }
                else
                {
                    curTrailEmitTime -= dt;
                    if(currentDef.trailData.particleTypes.Count > 0)
                    {
                        // Put effect at sprite position
                        if(curTrailEmitTime <= 0f)
                        {
                            // The spawn point is built from two lines through the origin, one
                            // along the root's right axis (±emitWidth) and one along its up axis
                            // (±emitHeight).
                            Transform effectRootT = currentDef.trailData.useSpriteTransform ? Sprite_T : GenEffect_T;
                            var origin = (Vector2)effectRootT.position;
                            var horizontal = (Vector2)effectRootT.right;
                            var vertical =  (Vector2) effectRootT.up;

                            Vector2 horOffset = horizontal * currentDef.trailData.emitWidth;
                            Vector2 verOffset = vertical * currentDef.trailData.emitHeight;

                            Vector2 pointA = origin - horOffset;
                            Vector2 pointB = origin + horOffset;

                            Vector2 pointC = origin + verOffset;
                            Vector2 pointD = origin - verOffset;



                            // One random t is used for both lines, so x and y move together. With
                            // no rotation, origin (0,0), width 2, height 1 and t 0.25, x is
                            // -2+0.25·4 = -1 and y is 1-0.25·2 = 0.5.
                            var randomLineLerp = UnityEngine.Random.Range(0f, 1f);

                            var horizontalValue = Vector2.Lerp(pointA, pointB, randomLineLerp).x;
                            var verticalValue = Vector2.Lerp(pointC, pointD, randomLineLerp).y;

                            

                            Vector2 spawnPos = new Vector2(horizontalValue, verticalValue);

                            GenEffectType effectType = currentDef.trailData.particleTypes[UnityEngine.Random.Range(0, currentDef.trailData.particleTypes.Count)];
                            
                            // Palette variation is -1 unless the trail def asks for its own
                            // variant; particlePalOverride takes priority over both.
                            int palletVariation = currentDef.trailData.useParticleVariant ? currentDef.trailData.particlePalletVariation : -1;
                            if (particlePalOverride >= 0)
                                palletVariation = particlePalOverride;

                            Game.CreateGenEffect(spawnPos, effectType, palletVariation);

                            curTrailEmitTime = currentDef.trailData.emitRate;
                        }

                        
                    }
                }
            }
        }

        /// <summary>
        /// Height is the sprite's local y, which UpdateShadowSprite reads to choose a shadow.
        /// </summary>
        public void SetHeight(float height)
        {
            Sprite_T.SetLocalY(height);
        }

        /// <summary>
        /// Ping-pongs tweenAmount between 0 and 1. For example, speed 2, dt 0.3 and amount 0.9
        /// moving forward give 1.5, which reverses the direction and clamps to 1; the next tick
        /// gives 0.4.
        /// </summary>
        public void UpdateTweenPos(float dt)
        {
            this.tweenAmount += (dt * tweenSpeed) * tweenDir;
            if (tweenAmount > 1 || tweenAmount < 0)
            {
                tweenDir = -tweenDir;
                tweenAmount = Mathf.Clamp01(tweenAmount);
            }

            Vector2 lerpPos = Vector2.LerpUnclamped(tweenPosFrom, tweenPosTo, tweenAmount);

            Sprite_T.localPosition = lerpPos;
        }

        public void UpdateShadowSprite()
        {
            // Mismatched lists skip the whole update and leave the previous shadow sprite in
            // place.
            if (currentDef.shadowData.sprites.Count != currentDef.shadowData.distances.Count)
                return;

            float heightY = Sprite_T.localPosition.y;
            Shadow_SpriteRenderer.sprite = null;
            Shadow_T.localPosition = currentDef.shadowData.offset;

            // The last distance greater than the height wins. With distances [0.5, 1, 2] and
            // height 0.8, both 1 and 2 match and sprite 2 is used; a height at or above every
            // distance leaves no shadow.
            for (int i = 0; i < currentDef.shadowData.distances.Count; i++)
            {
                float distance = currentDef.shadowData.distances[i];
                if (heightY < distance)
                {
                    Shadow_SpriteRenderer.sprite = currentDef.shadowData.sprites[i];
                }
            }
            Game.SetSortOrderDepending(Shadow_SpriteRenderer, Shadow_T, currentDef.shadowData.sortOrderOffset);
        }

        /// <summary>
        /// Kills each non-null element but leaves the array entries as they are.
        /// </summary>
        public static void IfNotNullKill(GenEffect[] effects)
        {

            for (int i = 0; i < effects.Length; i++)
            {
                IfNotNullKill(effects[i]);
            }
        }

        /// <summary>
        /// Kills each non-null element but leaves the list entries as they are.
        /// </summary>
        public static void IfNotNullKill(List<GenEffect> effects)
        {
            for (int i = 0; i < effects.Count; i++)
            {
                IfNotNullKill(effects[i]);
            }
        }

        /// <summary>
        /// Does not assign genEffect variable to NULL, to do so, Call IfNotNullKill(ref genEffect) instead.
        /// </summary>
        public static void IfNotNullKill(GenEffect effect)
        {
            // Unity's overloaded equality also treats a destroyed object as null here. Both
            // callbacks are cleared first so a forced kill does not fire idle or finish logic.
            if (effect != null)
            {
                effect.OnStartIdle = null;
                effect.finishedCallback = null;
                effect.Kill();
                effect = null;
            }
        }

        /// <summary>
        /// Same as the non-ref overload, and also clears the caller's variable.
        /// </summary>
        public static void IfNotNullKill(ref GenEffect effect)
        {
            IfNotNullKill(effect);
            effect = null;
        }

        /// <summary>
        /// Fades the sprite out and sets dead at the end; it skips dying, onKill and the death
        /// sound, and does nothing on an inactive object.
        /// </summary>
        public void FadeKill(float fadeTime)
        {
            if(gameObject.activeSelf)
                StartCoroutine(Coroutines.Fade(Sprite_SpriteRenderer, 1, 0, fadeTime, currentDef.fadesOutCurve, 0, () => dead = true));
        }

        /// <summary>
        /// Moves the root up by upAmount while fading the sprite out over the same time, then sets
        /// dead.
        /// </summary>
        public void UpAndFadeKill(float time, float upAmount, AnimationCurve moveCurve = null)
        {
            if(gameObject.activeSelf)
            {
                Vector2 newLocalPos = GenEffect_T.localPosition.ModY(upAmount);
                StartCoroutine(Coroutines.Move(GenEffect_T, GenEffect_T.localPosition,newLocalPos, time, moveCurve));
                StartCoroutine(Coroutines.Fade(Sprite_SpriteRenderer, 1, 0, time, currentDef.fadesOutCurve, 0, () => dead = true));
            }
        }

        /// <summary>
        /// The parameterless overload lets Kill be used as an Action, as PlayAnim does for
        /// auto-dispose.
        /// </summary>
        public void Kill()
        {
            Kill(false);
        }

        /// <summary>
        /// Ends the effect in one of three ways, tried in order. An "endAnim" clip plays and sets
        /// dead when it finishes; otherwise a fade-out runs unless fadeOverride is set; otherwise
        /// dead is set at once.
        /// </summary>
        public void Kill(bool fadeOverride = false)
        {
            dying = true;
            // Cleared so an auto-dispose or earlier callback cannot call Kill again once the
            // current clip ends.
            Sprite_TinyAnimator.onFinished = null;
            Audio.PlaySound(currentDef.onDeathSound, 0, 0, 0, null, GenEffect_T);

            if (onKill != null)
                onKill();
            
            if (currentDef != null && currentDef.endClip != null && Sprite_TinyAnimator.HasClip("endAnim"))
            {
                PlayAnim("endAnim", () => dead = true, speedMultiplier);
            }
            else if (currentDef.fadesOut && !fadeOverride)
            {
                if(gameObject.activeSelf)
                    StartCoroutine(Coroutines.Fade(Sprite_SpriteRenderer, 1, 0, currentDef.fadeTime, currentDef.fadesOutCurve, 0, () => dead = true));
            }
            else
            {
                dead = true;
            }
        }

        /// <summary>
        /// Also resets both renderers' RGB to white, not only their alpha.
        /// </summary>
        public void SetAlpha(float alpha)
        {
            Color color = new Color(1, 1, 1, alpha);
            Sprite_SpriteRenderer.color = color;
            Shadow_SpriteRenderer.color = color;
        }

        /// <summary>
        /// Plays the end clip without setting dying or dead; if autoDisposeWhenFinished is set,
        /// PlayAnim makes it call Kill when it finishes.
        /// </summary>
        public void PlayDeathAnim()
        {
            if (currentDef.endClip != null)
            {
                Sprite_TinyAnimator.onFinished = null;
                PlayAnim("endAnim");
            }
        }

        /// <summary>
        /// Plays the first clip, then the second once the first finishes. callback is attached only
        /// to the second, and OnStartIdle fires only when the second key is "idleAnim".
        /// </summary>
        public void PlayAnims(string animationKey1, string animationKey2, System.Action callback, float speedMultiplier = 1)
        {
            this.PlayAnim(animationKey1, () => {
                if(animationKey2 == "idleAnim" && OnStartIdle != null)
                {
                    OnStartIdle();
                }
                PlayAnim(animationKey2, callback, speedMultiplier);
            }, speedMultiplier);
        }

        /// <summary>
        /// A given callback replaces the animator's onFinished; with no callback, auto-dispose sets
        /// it to Kill, and otherwise the previous onFinished is kept.
        /// </summary>
        public void PlayAnim(string animationKey, System.Action callback = null, float speedMultiplier = 1, bool forcePlay = false)
        {
            TinyAnimationClip clip = null;
            Sprite_TinyAnimator.PlayAnimationName(animationKey, out clip, forcePlay, speedMultiplier, flipOnX, flipOnY);

            if (callback != null)
                Sprite_TinyAnimator.onFinished = callback;
            else if(autoDisposeWhenFinished)
                Sprite_TinyAnimator.onFinished = Kill;
        }

        

        /// <summary>
        /// Fires the finish callback once and detaches the animator's callback.
        /// </summary>
        public void DeathCleanup()
        {
            if (finishedCallback != null)
            {
                finishedCallback();
                finishedCallback = null;
            }

            Sprite_TinyAnimator.onFinished = null;
        }

        private void OnAnimationEnterFrame(TinyAnimationClip clip, TinyAnimationFrame frame, int frameIndex)
        {
            // A frame's enter string names a method on this GameObject, such as ACTION;
            // DontRequireReceiver means a name with no matching method is ignored.
            string sendMsg = frame.enterData.stringValue;
            if (!string.IsNullOrEmpty(sendMsg))
            {
                SendMessage(sendMsg, SendMessageOptions.DontRequireReceiver);
            }
        }

        private void OnAnimationExitFrame(TinyAnimationClip clip, TinyAnimationFrame frame, int frameIndex)
        {
            // Same dispatch as on enter, using the frame's exit string.
            string sendMsg = frame.exitData.stringValue;
            if (!string.IsNullOrEmpty(sendMsg))
            {
                SendMessage(sendMsg, SendMessageOptions.DontRequireReceiver);
            }
        }

        // To be used in TinyAnimationFrame "Enter" or "Exit"
        private void ACTION()
        {
            if (onActionTinyAnimationClip != null)
                onActionTinyAnimationClip();
        }

      
    }

    /// <summary>
    /// Settings for one spinner: how many layers to spawn, how many effects each holds, how far
    /// apart layers start, and the radius and rotation ranges eased by curve over the spin.
    /// </summary>
    [System.Serializable]
    public class GenEffectSpinnerData : System.ICloneable
    {
        public GenEffectType genEffectType;
        public AnimationCurve curve;
        public Vector2 positionOffset;
        public float startRotation;
        public int countPerLayer = 2;
        public int layerCount = 3;
        public float layerStaggerTime = .1f;
        public float startRadius = .5f;
        public float endRadius = 2.5f;
        public float endRotation = 360f;
        public float totalSpinTime = 3;
        

        /// <summary>
        /// Swaps start and end radius and rotation so a spin outward runs inward instead, e.g.
        /// 0.5→2.5 becomes 2.5→0.5.
        /// </summary>
        public void Flip()
        {
            float sRad = startRadius;
            startRadius = endRadius;
            endRadius = sRad;

            float sRot = startRotation;
            startRotation = endRotation;
            endRotation = sRot;
        }

        /// <summary>
        /// Shallow copy: the curve object is shared with the original, so only the value fields can
        /// be flipped or changed without affecting the source.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }

    /// <summary>
    /// One ring of effects that live for totalTime and move around a center given on each tick.
    /// </summary>
    public class GenEffectSpinnerLayer
    {
        public List<GenEffect> effects = new List<GenEffect>();
        public List<Vector3> positions = new List<Vector3>();
        public GenEffectSpinnerData data;
        public float curTime;
        public float totalTime;

        public bool dead;

        /// <summary>
        /// Spawns countPerLayer effects at the offset center and adds one position slot per effect,
        /// since SetPositions indexes both lists with the same index.
        /// </summary>
        public GenEffectSpinnerLayer(Vector3 centorPos, float totalTime, GenEffectSpinnerData data)
        {
            this.data = data;
            this.totalTime = totalTime;
            for (int i = 0; i < data.countPerLayer; i++)
            {
                effects.Add(Game.CreateGenEffect(centorPos.AddOffset(data.positionOffset), data.genEffectType));
                positions.Add(new Vector3());
            }
        }

        public void Tick(Vector3 centorPos, float dt)
        {
            if (dead || effects.Count == 0)
                return;

            curTime += dt;
            
            // t is clamped, but the curve output is used with unclamped lerps, so curve values
            // outside 0..1 overshoot the radius and rotation ranges; with radius 0.5→2.5, ct 0.5
            // gives 1.5.
            float t = Mathf.Clamp01( curTime / totalTime);
            float ct = data.curve != null ? data.curve.Evaluate(t) : t; 

            float curRadius = Mathf.LerpUnclamped(data.startRadius, data.endRadius, ct);
            float curRotation = Mathf.LerpUnclamped(data.startRotation, data.endRotation, ct);

            SetPositions(centorPos.AddOffset(data.positionOffset),curRadius, curRotation);

            // The layer ends at full time or once its first effect has died, and then kills every
            // effect in it.
            if(t >= 1f || effects[0].dead)
            {
                dead = true;

                GenEffect.IfNotNullKill(effects);
            }
        }

        /// <summary>
        /// Game.GetCirclePositions fills the positions list for the given radius and rotation; each
        /// effect is then moved to its slot.
        /// </summary>
        public void SetPositions(Vector3 centerPos, float radius, float rotation)
        {
            Game.GetCirclePositions(positions,centerPos, radius, rotation);

            for (int i = 0; i < effects.Count; i++)
            {
                effects[i].GenEffect_T.position = positions[i];
            }
        }
    }

    /// <summary>
    /// Runs one spin around master's position by creating and ticking staggered layers.
    /// </summary>
    public class GenEffectSpinner
    {
        public List<GenEffectSpinnerLayer> layers = new List<GenEffectSpinnerLayer>();
        public Transform master;
        public bool finished;
        public GenEffectSpinnerData data;

        public GenEffectSpinner(GenEffectSpinnerData data, Transform master)
        {
            this.master = master;
            this.data = data;
        }

        /// <summary>
        /// Each layer lives totalSpinTime / layerCount, e.g. 3 s over 3 layers gives 1 s each. The
        /// first layer starts at once, and one more starts every layerStaggerTime until layerCount
        /// exist.
        /// </summary>
        public IEnumerator SpinEffectCR()
        {
            float time = data.totalSpinTime;
            float totalLayerTime = data.totalSpinTime / data.layerCount;
            float newLayerTime = data.layerStaggerTime;
            float curNewLayerTime = newLayerTime;

            layers.Add(new GenEffectSpinnerLayer(master.transform.position, totalLayerTime, data));

            // The loop measures time in Game.dt and ends after totalSpinTime, or sooner once every
            // layer is dead.
            for (float i = 0; i < time; i += Game.dt)
            {
                curNewLayerTime -= Game.dt;
                if (curNewLayerTime <= 0 && layers.Count < data.layerCount)
                {
                    layers.Add(new GenEffectSpinnerLayer(master.transform.position, totalLayerTime, data));
                    curNewLayerTime = newLayerTime;
                }

                int deadLayerCount = 0;
                for (int j = 0; j < layers.Count; j++)
                {
                    var layer = layers[j];
                    if (!layer.dead)
                    {
                        layer.Tick(master.transform.position, Game.dt);
                    }
                    else
                    {
                        deadLayerCount++;
                    }
                }

                // Only layers already created count, so the early exit cannot happen before all
                // layerCount layers have been spawned.
                if (deadLayerCount == data.layerCount)
                    break;

                // Resumes in a later frame and waits while the game is paused, so layers neither
                // age nor move during a pause.
                yield return new WaitWhile(Game.IsPaused);
            }
        }
    }

    /// <summary>
    /// Asset holding the two spinner configurations.
    /// </summary>
    [CreateAssetMenu(fileName = "GenEffectSpinnerDefs", menuName = "DQ2/Defs/GenEffectSpinnerDefs")]
    public class GenEffectSpinnerDefs : ScriptableObject
    {
        public GenEffectSpinnerData orbSpinningOut;
        public GenEffectSpinnerData orbSpinningIn;
    }
}
