/*
 * Runs a fishing bobber through its cast, float, bite, fight and return. CastToPoint resets the
 * flags and starts CastToPointCR, which flies the bobber along a Bezier arc and then either
 * deploys it in water or calls PullIn. Tick runs each frame with dt. It keeps a rolling record of
 * reel-in time, drifts and reels the deployed bobber, and during a fight drains rod tension until
 * the fish is caught, flees or breaks the line. Tick and the coroutines share the flags _deployed,
 * bite, _fightsOn and _returning. SetContent and RodReference must run before casting or ticking,
 * because they set _data and _rod.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PRIDALIN;
using PRIDALIN.DQ2;

namespace CALNEVEL {
    public class Bobber : MonoBehaviour {
        /// <summary>
        /// Clip names passed to the TinyAnimators. SetShadowSizeFromHeight also compares
        /// _shadowClip.Name against the three shadow names, so they must match the clip names
        /// exactly.
        /// </summary>
        public const string ANIM_AIRBORNE              = "bobber_airborne";
        public const string ANIM_BITE                  = "bobber_bite";
        public const string ANIM_FLOAT                 = "bobber_float";
        public const string ANIM_FIGHT                 = "bobber_hooked_fight";
        public const string ANIM_NOFIGHT               = "bobber_hooked_nofight";
        public const string ANIM_LAND                  = "bobber_land";
        public const string ANIM_NIBBLE                = "bobber_nibble";
        public const string ANIM_PULL_IN               = "bobber_pullIn";
        public const string ANIM_REELINSTART           = "bobber_reelInStart";
        public const string ANIM_REELINLOOP            = "bobber_reelInLoop";
        public const string ANIM_REELINEND             = "bobber_reelInEnd";
        public const string ANIM_SMALL_SHADOW          = "bobber_shadow_small";
        public const string ANIM_MEDIUM_SHADOW         = "bobber_shadow_medium";
        public const string ANIM_LARGE_SHADOW          = "bobber_shadow_large";
        
        /// <summary>
        /// These component references are filled in Awake through InstaFinderUtils lookups on this
        /// GameObject, and NonSerialized keeps them out of saved data.
        /// </summary>
        [System.NonSerialized]
        public Transform            Bobber_T;

        [System.NonSerialized]
        public Transform            Sprite_T;
        [System.NonSerialized]
        public SpriteRenderer       Sprite_SpriteRenderer;
        [System.NonSerialized]
        public TinyAnimator         Sprite_TinyAnimator;
        
        [System.NonSerialized]
        public Transform            Shadow_T;
        [System.NonSerialized]
        public SpriteRenderer       Shadow_SpriteRenderer;
        [System.NonSerialized]
        public TinyAnimator         Shadow_TinyAnimator;

        [System.NonSerialized]
        public Bobber               Bobber_Bobber;

        [System.NonSerialized]
        public TrailEmitter         Bobber_TrailEmitter;

        /// <summary>
        /// The fish interested in or hooked on the bobber, or null when the bobber is free.
        /// CanSeeBobber refuses every fish while this is set, and Tick's fight branch runs only
        /// while it is non-null.
        /// </summary>
        public Fish                 currentOccupier;
        public bool                 bite;

        /// <summary>
        /// The rate is the share of the recorded window spent reeling. For example, 0.5 s of
        /// reeling out of 2 s recorded gives 0.25, which is Low if lowMovement is 0.3. A ratio of
        /// exactly 1 means every frame in the window was reeling, which gives Constant.
        /// </summary>
        public BobberMovementRates CurrentMovementRate {
            get {
                // This guard avoids dividing by zero before any time is recorded, and it reports
                // Still when nothing in the window was reeling.
                if (_actualTotal == 0 || _activeTotal == 0) return BobberMovementRates.Still;
                float percentage = _activeTotal / _actualTotal;
                if (percentage <= _data.lowMovement) return BobberMovementRates.Low;
                if (percentage < _data.highMovement) return BobberMovementRates.Mid;
                if (percentage < 1) return BobberMovementRates.High;
                return BobberMovementRates.Constant;
            }
        }

        /// <summary>
        /// Holds the clip returned by the last PlayAnimationName call. BiteCR and PullInCR wait for
        /// its TotalTime.
        /// </summary>
        private TinyAnimationClip _currentClip;
        private TinyAnimationClip _shadowClip;
        private LureInstance _attachedLure;
        private FishingBehaviorData     _data;
        private FishingRod              _rod;
        private bool                    _deployed;
        private bool                    _fightsOn;
        private bool                    _pulling;
        /// <summary>
        /// True only while the bite clip plays in BiteCR. During that span Tick turns a click into
        /// a nice reel.
        /// </summary>
        private bool                    _bonusIsOpen;
        /// <summary>
        /// Starts at _rodTensionMax and drops while a pulling fish is reeled. Reaching zero breaks
        /// the line.
        /// </summary>
        private float                   _rodTension;
        private float                   _rodTensionMax;
        private bool                    _reelingIn;
        /// <summary>
        /// Progress along the cast arc, from 0 to 1. It drives the whiz sound's pitch and volume
        /// and the line drawing while airborne.
        /// </summary>
        private float                   _bezierPercent;
        private bool                    _inTheAir;
        private bool                    _returning;
        public bool                     inWater;

        public bool                     niceCast;
        public bool                     niceReel;

        public float                    intrigueBonus;

        /// <summary>
        /// Running sums of dt inside the record window: seconds spent reeling and total seconds.
        /// They rise in Tick and fall as old samples leave _bobberMovements.
        /// </summary>
        private float                   _activeTotal;
        private float                   _actualTotal;

        private float                   _pullTime;

        /// <summary>
        /// Holds one sample per Tick, oldest first. Each sample carries the amount to subtract from
        /// the running totals when it expires.
        /// </summary>
        Queue<BobberMovement>           _bobberMovements;

        struct BobberMovement {
            public float timeStamp;
            public float amount;
            public bool active;

            public BobberMovement(float ts, float am, bool act) {
                amount = am;
                timeStamp = ts;
                active = act;
            }
        }

        /// <summary>
        /// The queue must exist before Tick enqueues or CastToPointCR clears it.
        /// </summary>
        private void Awake() {
            Dictionary<string, Component> cache;
            InstaFinderUtils.DicAll(gameObject, out cache);
            Bobber_Bobber =                 InstaFinderUtils.SetField<Bobber> ("Bobber",                      "Bobber_Bobber",          cache);
            Sprite_SpriteRenderer =         InstaFinderUtils.SetField<SpriteRenderer> ("Bobber",              "Sprite_SpriteRenderer",  cache);
            Shadow_SpriteRenderer =         InstaFinderUtils.SetField<SpriteRenderer> ("Bobber",              "Shadow_SpriteRenderer",  cache);
            Sprite_TinyAnimator =           InstaFinderUtils.SetField<TinyAnimator> ("Bobber",                "Sprite_TinyAnimator",    cache);
            Shadow_TinyAnimator =           InstaFinderUtils.SetField<TinyAnimator> ("Bobber",                "Shadow_TinyAnimator",    cache);
            Bobber_TrailEmitter =           InstaFinderUtils.SetField<TrailEmitter> ("Bobber",                "Bobber_TrailEmitter",    cache);
            Bobber_T =                      InstaFinderUtils.SetField<Transform> ("Bobber",                   "Bobber_T",               cache);
            Sprite_T =                      InstaFinderUtils.SetField<Transform> ("Bobber",                   "Sprite_T",               cache);
            Shadow_T =                      InstaFinderUtils.SetField<Transform> ("Bobber",                   "Shadow_T",               cache);
            _bobberMovements = new Queue<BobberMovement>();
        }

        /// <summary>
        /// Loads the fishing tuning data into _data, which nearly every other method reads. It also
        /// hides the shadow, applies the shadow alpha, and turns off and initialises the ripple
        /// trail.
        /// </summary>
        public void SetContent() {
            _data = Game.def.fishingBehavior;
            Shadow_T.SetActive(false);
            Shadow_SpriteRenderer.color = new Color(1,1,1, _data.bobberShadowAlpha);
            Bobber_TrailEmitter.EmitEnabled(false);
            Bobber_TrailEmitter.Init(_data.rippleData);
        }

        /// <summary>
        /// Stores the rod and passes the bobber transform to it. Tick calls _rod every frame, so
        /// this must come first.
        /// </summary>
        public void RodReference(FishingRod rod) {
            _rod = rod;
            _rod.SyncWithBobber(Bobber_T);
        }

        /// <summary>
        /// Computes 1 − (tension/max)². For example, with max 10: tension 10 gives 0, tension 5
        /// gives 1 − 25/100 = 0.75, and tension 0 gives 1. The result rises faster as the remaining
        /// tension drains.
        /// </summary>
        public float TensionPercent(){
            return 1.0f - (_rodTension * _rodTension) / (_rodTensionMax * _rodTensionMax);
        }

        public Vector3 Position(){
            return Bobber_T.position;
        }

        /// <summary>
        /// Returns true only for a bobber that is in water and unoccupied, lies within
        /// bobberIntrigueRadius of pos, and is within bobberAngleThreshold degrees of the heading
        /// eulerZ.
        /// </summary>
        public bool CanSeeBobber(Vector3 pos, float eulerZ) {
            if (!inWater) return false;
            if (currentOccupier != null) return false;
            float distance = Vector3.Distance(pos, Bobber_T.position);

            if (distance <= _data.bobberIntrigueRadius) {
                float angleBetween = TT_Vector3Extension.DegreesToVec3(pos, Bobber_T.position);
                // DeltaAngle gives the signed shortest difference, so headings across the
                // wrap-around compare correctly. For example, DeltaAngle(350, 10) is 20, not −340.
                float angleDif = Mathf.DeltaAngle(angleBetween, eulerZ);

                if (Mathf.Abs(angleDif) <= _data.bobberAngleThreshold) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Marks the bite and starts the tension loop sound, whose continue, volume and pitch
        /// callbacks read _deployed and TensionPercent. It also turns on the fight HUD and starts
        /// BiteCR, which later sets _fightsOn. currentOccupier must be set here because it is
        /// dereferenced.
        /// </summary>
        public void Bitten(bool startPulling) {
            bite = true;
            Audio.PlaySound(SoundFXType.FishingBite);
            Audio.PlaySound(SoundFXType.FishingTensionLoop, loopContinue: TensionLoopContinue,
                volumeFunction: TensionVolume, pitchFunction: TensionPitch);
            Bobber_TrailEmitter.EmitEnabled(true, true);
            ScreenHUD.instance.SetFishControl(FishControlState.Release);
            ScreenHUD.instance.SetFishInfoPosition(currentOccupier.HpBarPosition());
            // The shown distance is how far the fish is beyond reelDistanceMinimum, floored at
            // zero. Tick uses the same threshold to decide when the fish is caught.
            ScreenHUD.instance.SetFishDistance(Mathf.Max(0, currentOccupier.FishDistance() - _data.reelDistanceMinimum));
            ScreenHUD.instance.SetFishFightControls(true);
            CameraController.CameraShake(_data.biteShakeAmnt, _data.biteShakeTime);
            Game.StartCR(BiteCR(startPulling));
        }

        public void LostInterest() {
            currentOccupier = null;
        }

        /// <summary>
        /// Tick drains rod tension only while _pulling is true and the player is reeling.
        /// </summary>
        public void Wrangle(bool pulling) {
            _pulling = pulling;

            if (_pulling) {
                CameraController.CameraShake(_data.fightShakeAmnt, _data.fightShakeTime);
                Sprite_TinyAnimator.PlayAnimationName(ANIM_FIGHT, out _currentClip);
            }
            else {
                Sprite_TinyAnimator.PlayAnimationName(ANIM_NOFIGHT, out _currentClip);
            }
        }

        /// <summary>
        /// The ripple and camera shake run after nibbleShakeDelay through Game.DelayedFunction. The
        /// float clip is queued to follow the nibble clip.
        /// </summary>
        public void Nibbled() {
            Audio.PlaySound(SoundFXType.FishingNibble);
            Sprite_TinyAnimator.PlayAnimationName(ANIM_NIBBLE, out _currentClip);
            Game.DelayedFunction(() => {
                Ripple(true);
                CameraController.CameraShake(_data.nibbleShakeAmnt, _data.nibbleShakeTime);
            }, _data.nibbleShakeDelay);
            Sprite_TinyAnimator.PlayQueuedAnimationName(ANIM_FLOAT);
        }

        public void Ripple(bool forceEmit = false){
            Bobber_TrailEmitter.Dispense(forceEmit);
        }

        public void CaughtInterestOf(Fish byThisGuy) {
            currentOccupier = byThisGuy;
        }

        public void Tick(float dt) {
            bool hasReeled = _reelingIn;
            // The player is reeling while the mouse is held, or automatically once a bitten fish
            // is exhausted. Either way, an open popup or a click on a UI element blocks it.
            _reelingIn = (Input.GetMouseButton(0) || (currentOccupier != null && currentOccupier.Exhausted() && bite)) && UI.activePopup == null && !ScreenHUD.DidClickUiElement();
            // The reel loop sound starts only on the frame reeling begins. It then keeps playing
            // while ReelingLoopContinue returns true.
            if (!hasReeled && _reelingIn) {
                Audio.PlaySound(SoundFXType.FishingReelInLoop, loopContinue: ReelingLoopContinue);
            }

            if (_reelingIn) _activeTotal += dt;
            _actualTotal += dt;

            _bobberMovements.Enqueue(new BobberMovement(Time.timeSinceLevelLoad, dt, _reelingIn));
            // Drops samples older than the record duration. For example, with a duration of 3 at
            // time 10, a sample stamped 6.9 is removed and one stamped 7.1 stays.
            while (_bobberMovements.Count > 0 && _bobberMovements.Peek().timeStamp + _data.bobberMoveRecordDuration < Time.timeSinceLevelLoad) {
                BobberMovement bm = _bobberMovements.Dequeue();
                _actualTotal -= bm.amount;
                if (bm.active) _activeTotal -= bm.amount;
            }


            // This branch covers the time before the fight: a drifting or reeling bobber, or the
            // bonus-click window after a bite.
            if (!_fightsOn) {
                if (_deployed && !bite) {
                    // The bobber drifts with the current scaled by dt and is then clamped back
                    // inside the world bounds.
                    Bobber_T.position = Bobber_T.position.AddOffset(FishingManager.current * dt);
                    Bobber_T.position =  FishingManager.worldBounds.ClampedPositionInBounds(Bobber_T.position);

                    if (_reelingIn) {
                        // Outside reelDistanceMinimum from the player, the bobber moves toward the
                        // player at bobberReelInSpeed. Inside it, PullIn is called, and its
                        // _returning guard ignores repeats on later frames.
                        float distToShore = Vector2.Distance(Game.player.transform.position, Bobber_T.position);
                        if (distToShore > _data.reelDistanceMinimum) {
                            Vector2 distInVec2 = (Game.player.transform.position - Bobber_T.position).normalized;
                            Bobber_T.position = Bobber_T.position.AddOffset(distInVec2 * _data.bobberReelInSpeed * dt);
                            // Places the ripple offset toward the player, at
                            // trollingBobberRippleDistance from the bobber.
                            Bobber_TrailEmitter.trailData.emitPosition = distInVec2 * _data.trollingBobberRippleDistance;
                        }
                        else {
                            PullIn();
                        }

                        // On the press frame, the queue is cleared so the reel-in start clip plays
                        // at once, with the loop queued after it.
                        if (Input.GetMouseButtonDown(0)) {
                            Bobber_TrailEmitter.EmitEnabled(true, true);
                            Ripple();
                            Audio.PlaySound(SoundFXType.FishingBobberBloop);
                            Sprite_TinyAnimator.ClearQueued();
                            Sprite_TinyAnimator.PlayAnimationName(ANIM_REELINSTART, out _currentClip);
                            Sprite_TinyAnimator.PlayQueuedAnimationName(ANIM_REELINLOOP);
                        }
                    }
                    else {
                        // On the release frame, the bobber plays the reel-in end clip, settles
                        // back to float, and stops the trail.
                        if (Input.GetMouseButtonUp(0)) {
                            Sprite_TinyAnimator.ClearQueued();
                            Sprite_TinyAnimator.PlayAnimationName(ANIM_REELINEND, out _currentClip);
                            Sprite_TinyAnimator.PlayQueuedAnimationName(ANIM_FLOAT);

                            Bobber_TrailEmitter.EmitEnabled(false, false);
                        }
                    }
                }

                else if (bite && _bonusIsOpen && !niceReel && Input.GetMouseButtonDown(0)) {
                    // A click during BiteCR's bonus window counts as a nice reel. The niceReel
                    // check blocks a second one.
                    FishingManager.NiceReel();
                    currentOccupier.BonusBite();
                }
            }

            else if (currentOccupier != null) {
                // The HUD follows the hooked fish every frame of the fight.
                ScreenHUD.instance.SetFishInfoPosition(currentOccupier.HpBarPosition());
                ScreenHUD.instance.SetFishDistance(Mathf.Max(0, currentOccupier.FishDistance() - _data.reelDistanceMinimum));

                if (currentOccupier.state == FishBehavior.Fleeing) {
                    // currentOccupier is cleared before PullIn, so PullIn does not call Flee a
                    // second time on a fish that is already fleeing.
                    currentOccupier = null;
                    PullIn();
                }
                
                else if (_reelingIn) {
                    if (_pulling) {
                        float tensionFactor = 1;
                        // The drain per frame is strengthCache × dt. For example, strength 2 over
                        // dt 0.5 lowers tension from 10 to 9.
                        _rodTension -= currentOccupier.strengthCache * dt * tensionFactor;
                        currentOccupier.GetReeledIn(dt);
                        if (_rodTension <= 0) {
                            // BreakLine runs FinishWithoutPullin, which nulls currentOccupier.
                            // That is why the catch check below tests for null first.
                            currentOccupier.Flee(FleeingReason.LineBroke);
                            BreakLine();
                        }
                    }

                    else{
                        currentOccupier.GetReeledIn(dt);
                    }

                    if (currentOccupier != null && currentOccupier.FishDistance() <= _data.reelDistanceMinimum) {
                        PopupCaughtAFish.admiringCatch = true;
                        Audio.PlaySound(SoundFXType.FishingPullFish);
                        // PullIn runs while currentOccupier is still set, so it also switches the
                        // music and calls Flee with PulledOut on this fish before clearing it.
                        _reelingIn = false;
                        currentOccupier.GetCaught();
                        PullIn();
                        currentOccupier = null;
                    }
                }
            }

            // Tension recovers at rodRecoveryRate while deployed and not reeling, capped at the
            // maximum. It snaps to the maximum whenever the bobber is not deployed.
            if (_deployed && !_reelingIn) {
                _rodTension += _data.rodRecoveryRate * dt;
                _rodTension = Mathf.Min(_rodTension, _rodTensionMax);
            }

            else if (!_deployed) {
                _rodTension = _rodTensionMax;
            }

            if (Bobber_TrailEmitter.enabled) Bobber_TrailEmitter.Tick(dt);

            float pct = TensionPercent();
            // The line amount comes from _bezierPercent through Inverse01 while airborne, from the
            // tension percent after a bite, and is 0 otherwise. Reeling without a bite overrides
            // it with 0.11.
            float amount = _inTheAir ? _bezierPercent.Inverse01() : bite ? pct : 0f;
            amount = _reelingIn && !bite ? 0.11f : amount;
            _rod.DrawAndUpdateFishingLine(amount);
            FishingManager.UpdateRodTension(pct);
        }

        /// <summary>
        /// Callbacks for the looping sounds started in Bitten. The tension loop ends once the
        /// bobber is no longer deployed.
        /// </summary>
        public bool TensionLoopContinue(float time){
            return _deployed;
        }

        public float TensionVolume(){
            return TensionPercent();
        }

        public float TensionPitch(){
            return Mathf.Lerp(_data.lowTensionPitch, _data.highTensionPitch, TensionPercent());
        }

        public bool ReelingLoopContinue(float time){
            return _reelingIn && _deployed;
        }

        // ---------------------------------------------------------------------
        //  Casting
        // ---------------------------------------------------------------------
        
        public void CastToPoint(Bezier2 castArc) {
            // Sets the rod's tension capacity from the current upgrade level and starts at full
            // tension. It clears every fight flag and _returning before the cast coroutine starts.
            RodUpgradeDef data = FishingManager.GetRodUpgradeLevel();
            _rodTensionMax = data.tensionRating;
            _rodTension = _rodTensionMax;
            niceCast = false;
            niceReel = false;

            _deployed = false;
            _fightsOn = false;
            _pulling = false;
            bite = false;
            _returning = false;

            _attachedLure = FishingManager.anglerData.equippedLureInstance;
            
            Game.StartCR(CastToPointCR(castArc));
        }


        /// <summary>
        /// The _returning guard makes repeated calls harmless until PullInCR finishes and clears
        /// it. It also refills tension, sends off any occupying fish, and disables the fight
        /// controls.
        /// </summary>
        public void PullIn() {
            if (!_returning) {
                _returning = true;
                Bobber_TrailEmitter.EmitEnabled(false, false);
                ScreenHUD.instance.SetFishFightControls(false);
                _rodTension = _rodTensionMax;
                if (currentOccupier != null){
                    Audio.PlayMusic(MusicType.Fishing);
                    currentOccupier.Flee(FleeingReason.PulledOut);
                }
                currentOccupier = null;

                Game.StartCR(PullInCR());
            }
        }

        /// <summary>
        /// Snaps the line: costs rod durability, loses the lure, and resets through
        /// FinishWithoutPullin with no return flight. It then reports the bobber as returned.
        /// </summary>
        public void BreakLine() {
            inWater = false;
            FishingManager.ReturnMusicFromFight();

            Audio.PlaySound(SoundFXType.FishingLineSnap);

            FishingManager.DamageRod(_data.lineBreakDurabilityPenalty, true);

            FishingManager.LostLure();

            ScreenHUD.instance.SetFishFightControls(false);

            FinishWithoutPullin();

            FishingManager.ReturnedBobber();
        }

        /// <summary>
        /// Hides the bobber and line and clears the fight flags. It leaves inWater and _returning
        /// unchanged.
        /// </summary>
        public void FinishWithoutPullin() {
            _rod.UpdateDynamicVisual(0);
            _rod.SetLineVisibility(false);
            currentOccupier = null;
            Bobber_T.SetActive(false);
            _deployed = false;
            _fightsOn = false;
            bite = false;
            _pulling = false;
            Bobber_TrailEmitter.EmitEnabled(false, false);
        }
        // ---------------------------------------------------------------------
        //  Coroutines
        // ---------------------------------------------------------------------
        public IEnumerator BiteCR(bool startPulling) {
            // The bonus window lasts the bite clip's TotalTime under the Game.NotPaused condition.
            // After it, the fight or no-fight clip plays and _fightsOn is set, which moves Tick to
            // its fight branch.
            _rodTension = _rodTensionMax;

            Audio.PlayMusic(MusicType.FishingFightsOn, true, 0.001f);


            Sprite_TinyAnimator.ClearQueued();
            Sprite_TinyAnimator.PlayAnimationName(ANIM_BITE, out _currentClip);

            _bonusIsOpen = true;
            yield return new WaitUntil(_currentClip.TotalTime, Game.NotPaused);
            _bonusIsOpen = false;
            
            Sprite_TinyAnimator.PlayAnimationName(startPulling ? ANIM_FIGHT : ANIM_NOFIGHT, out _currentClip);
            _pulling = startPulling;

            _fightsOn = true;
            yield return null;
        }

        /// <summary>
        /// Flies the bobber from startPos to destination over distance / castSpeed seconds, so 6
        /// units at speed 3 takes 2 s. bobberArcCurve × arcHeight is added to Y, and the shadow is
        /// moved down by the same amount to stay on the ground track.
        /// </summary>
        IEnumerator CastPullIn(Vector3 startPos, Vector3 destination, float arcHeight, AnimationCurve castCurve){
            
            Bobber_T.position = startPos;
            Audio.PlaySound(SoundFXType.FishingPullInBobber);
            float time  = Vector2.Distance(destination, startPos) / _data.castSpeed;
            float t     = 0.0f;
            Shadow_TinyAnimator.PlayAnimationName(ANIM_LARGE_SHADOW, out _shadowClip);
            Shadow_T.SetActive(true);
            while (t < time){
                t += Time.deltaTime;
                // The clamp makes the last frame land exactly on t/time = 1, which ends the loop.
                t = Mathf.Clamp(t, 0, time);
                // A null or empty curve falls back to linear progress.
                float moveVal =  (castCurve != null && castCurve.length > 0) ? castCurve.Evaluate(t / time) : t / time;
                float arcVal = (_data.bobberArcCurve.length > 0) ? _data.bobberArcCurve.Evaluate(t / time) : t / time;

                Vector3 curPos = Vector3.Lerp(startPos, destination, moveVal);
                float arcY = arcHeight * arcVal;

                Bobber_T.position = curPos; 
                Bobber_T.position = Bobber_T.position.SetY(arcY + Bobber_T.position.y); 

                Shadow_T.SetLocalY(-arcY);
                SetShadowSizeFromHeight(arcY);
                
                if (Game.IsPaused()) yield return new WaitWhile(Game.IsPaused);
                yield return null;
            }

            // Snaps to the exact destination in case of float drift, then hides the shadow and
            // line.
            Bobber_T.position = destination;
            Audio.PlaySound(SoundFXType.FishingBobberReturned);
            Shadow_T.SetActive(false);
            _rod.SetLineVisibility(false);
            yield return null;
        }

        IEnumerator MoveAlongBezier(Bezier2 bez, AnimationCurve castCurve){
            Bobber_T.position = bez.A;
            // The flight lasts the arc length divided by castSpeed.
            float time  = bez.Length / _data.castSpeed;
            float t     = 0.0f;
            Shadow_TinyAnimator.PlayAnimationName(ANIM_LARGE_SHADOW, out _shadowClip);
            _bezierPercent = 0;
            Shadow_T.SetActive(true);

            while (t < time){
                // move along the arc
                t += Time.deltaTime;
                t = Mathf.Clamp(t, 0, time);
                _bezierPercent = t / time;
                Bobber_T.position = bez.Evaluate(_bezierPercent);

                // The shadow travels straight from A to C. The bobber's height above it sets the
                // shadow size.
                Shadow_T.position = Vector3.Lerp(bez.A, bez.C, _bezierPercent);
                float arcY = Bobber_T.position.y - Shadow_T.position.y;
                SetShadowSizeFromHeight(arcY);
  
                if (Game.IsPaused()) yield return new WaitWhile(Game.IsPaused);
                yield return null;
            }

            Bobber_T.position = bez.C;
            Shadow_T.SetActive(false);
            yield return null;
        }

        /// <summary>
        /// For example, with bobberMidHeight 1 and bobberMaxHeight 2: height 0.8 gives large, 1.5
        /// gives medium and 2.5 gives small. The Name checks keep the same clip from restarting
        /// every frame.
        /// </summary>
        void SetShadowSizeFromHeight(float height){
            if (height <= _data.bobberMidHeight) {
                if (_shadowClip.Name != ANIM_LARGE_SHADOW) Shadow_TinyAnimator.PlayAnimationName(ANIM_LARGE_SHADOW, out _shadowClip);
            }
            else if (height <= _data.bobberMaxHeight) {
                if (_shadowClip.Name != ANIM_MEDIUM_SHADOW) Shadow_TinyAnimator.PlayAnimationName(ANIM_MEDIUM_SHADOW, out _shadowClip);
            }
            else if (_shadowClip.Name != ANIM_SMALL_SHADOW) {
                Shadow_TinyAnimator.PlayAnimationName(ANIM_SMALL_SHADOW, out _shadowClip);
            }
        }

        public float CastPitch(){
            // Pitch and volume move from their high values at launch to their low values at
            // landing.
            return Mathf.Lerp(_data.highCastArcPitch, _data.lowCastArcPitch, _bezierPercent);
        }

        public float CastVolume() {
            return Mathf.Lerp(_data.highCastArcVolume, _data.lowCastArcVolume, _bezierPercent);
        }

        public bool ContinueCastWhizLoop(float time){
            return _inTheAir;
        }

        /// <summary>
        /// The whiz loop runs while _inTheAir is true, which lasts exactly as long as
        /// MoveAlongBezier.
        /// </summary>
        public IEnumerator CastToPointCR(Bezier2 castArc) {
            Bobber_TrailEmitter.EmitEnabled(false);
            Bobber_T.SetActive(true);
            _rod.SetLineVisibility(true);
            Sprite_TinyAnimator.PlayAnimationName(ANIM_AIRBORNE, out _currentClip);
            _inTheAir = true;
            Audio.PlaySound(SoundFXType.FishingCastingWhiz, loopContinue: ContinueCastWhizLoop, 
                volumeFunction: CastVolume, pitchFunction: CastPitch);
            yield return MoveAlongBezier(castArc, _data.castCurve);
            _inTheAir = false;

            Audio.PlaySound(SoundFXType.FishingBobberHitWater);
            // Only a landing inside the fishing nook deploys the bobber; any other landing is
            // pulled straight back.
            bool inbounds = FishingManager.PointWithinNook(Bobber_T.position);
            
            if (inbounds) {
                Sprite_TinyAnimator.ClearQueued();
                Sprite_TinyAnimator.PlayAnimationName(ANIM_LAND, out _currentClip);
                Sprite_TinyAnimator.PlayQueuedAnimationName(ANIM_FLOAT);
                FishingManager.StartleCheck();
                Bobber_TrailEmitter.trailData.emitPosition = Vector2.zero;
                Ripple(true);
                intrigueBonus = _data.bobberLandIntrigueBonus;
                _deployed = true;
                inWater = true;
                ScreenHUD.instance.SetFishControl(FishControlState.PullIn);
                // Restarts the movement window, so CurrentMovementRate reflects only the time
                // since landing.
                _actualTotal = 0;
                _activeTotal = 0;
                _bobberMovements.Clear();
                // Keeps the landing intrigue bonus for bobberLandIntrigueTime, then clears it.
                yield return new WaitUntil(_data.bobberLandIntrigueTime, Game.NotPaused);
                intrigueBonus = 0;
            }
            else {
                // _deployed is still false here, so PullInCR skips the pull-in clip.
                PullIn();
            }
            yield return null;    
        }

        /// <summary>
        /// Takes the bobber out of the water and disables control. It then flies the bobber back to
        /// the player, reports the return, and hides it.
        /// </summary>
        public IEnumerator PullInCR() {
            inWater = false;
            Bobber_TrailEmitter.trailData.emitPosition = Vector2.zero;
            Ripple();
            Bobber_TrailEmitter.EmitEnabled(false, false);
            ScreenHUD.instance.SetFishControl(FishControlState.Disabled);

            // Only a bobber that was deployed plays the pull-in clip before going airborne.
            if (_deployed) {
                Sprite_TinyAnimator.ClearQueued();
                Sprite_TinyAnimator.PlayAnimationName(ANIM_PULL_IN, out _currentClip);
                yield return new WaitUntil(_currentClip.TotalTime, Game.NotPaused);
                Sprite_TinyAnimator.PlayAnimationName(ANIM_AIRBORNE, out _currentClip);
            }

            _deployed = false; _fightsOn = false; _pulling = false;
            float time  = Vector2.Distance(Bobber_T.position, Game.player.transform.position) / _data.castSpeed;
            // The return flight uses linear movement because the curve is null, and it peaks at
            // bobberPullInPeakY.
            yield return CastPullIn(Bobber_T.position, Game.player.transform.position, _data.bobberPullInPeakY, castCurve: null);
            bite = false;
            FishingManager.ReturnedBobber();
            Bobber_T.SetActive(false);
            _rod.UpdateDynamicVisual(0);
            // _returning is cleared last, so PullIn cannot start a second return while this one
            // runs.
            _returning = false;
            yield return null;
        }
    }
}
