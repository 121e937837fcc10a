/*
 * Turns raw touches, or the left mouse button on non-handheld devices, into player input: lane
 * changes, weapon use, blocking, special attacks, and cast or super-mode taps. A lookup keeps one
 * pooled FingerAction per active finger id. ProcessTouches creates one when a finger first appears
 * and feeds it on each later frame; the finger returns itself to the pool when its touch ends.
 * Positions are stored normalized to 0–1 of the screen, and the half where a touch starts decides
 * between weapon and block. StaticInitialize must run before any other static member is used, and
 * ScreenDebug.useNewMovement picks one of two update modes each frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
    public class FingerAction
    {
        /// <summary>
        /// A drag within this many degrees of horizontal counts as a left or right swipe.
        /// </summary>
        const float DRAG_ANGLE_THRESHOLD = 15f;
        const int INITIAL_POOL_SIZE = 3;
    
        static Queue<FingerAction> _touchPool;
        static Dictionary<int, FingerAction> _activeLookup;
        static Camera _mainCam;
        static Player _player;

        static Touch _touchImpersonator;
        static bool _touchSupported;

        int _fingerId;
        /// <summary>
        /// Normalized screen point that lane drags are measured from; classic mode moves it after
        /// each lane change.
        /// </summary>
        Vector2 _dragToMoveAnchorScreenPosition;
        bool _uiTouch;
        float _touchTime;
        /// <summary>
        /// True when the touch began on the right half of the screen; it stays fixed for the whole
        /// touch.
        /// </summary>
        bool _rightStart;
        public Vector2 curScreenPosition;
        public Vector2 lastScreenPosition;
        TouchPhase _phase;
        public static bool absolutePositioning;
        bool _absoluteLocked;
        public float touchStartTimeStamp;
    
        private FingerAction()
        {
            
        }

        /// <summary>
        /// Fills a small pool, caches the camera and player, and decides once whether to read real
        /// touches or the mouse.
        /// </summary>
        public static void StaticInitialize()
        {
            _mainCam = CameraController.mainCam;
            _touchPool = new Queue<FingerAction>();
            _activeLookup = new Dictionary<int, FingerAction>();
            _player = Game.player;

            for (int i = 0; i < INITIAL_POOL_SIZE; i++)
                Repool(new FingerAction());
            
            _touchSupported = SystemInfo.deviceType == DeviceType.Handheld;
            
            if (!_touchSupported)
            {
                _touchImpersonator = new Touch();
                _touchImpersonator.fingerId = -1;//-1 will always represent the mouse
            }
        }
    
        /// <summary>
        /// Takes a pooled instance, growing the pool if it is empty, and registers it under the
        /// touch's finger id. The first frame of a touch only initializes it; Update runs from the
        /// next frame.
        /// </summary>
        public static void Unpool(Touch thisTouch)
        {
            if (_touchPool.Count == 0)
            {
                Repool(new FingerAction());
            }
        
            var newFinger = _touchPool.Dequeue().Initialize(thisTouch);
            _activeLookup.Add(thisTouch.fingerId, newFinger);
        }
    
        /// <summary>
        /// Unregisters the finger and queues it for reuse, so the instance must not be used after
        /// this call.
        /// </summary>
        public static void Repool(FingerAction finishedFinger)
        {
            _activeLookup.Remove(finishedFinger._fingerId);
            _touchPool.Enqueue(finishedFinger);
        }

        public static void ProcessTouches(float dt)
        {
            if (_touchSupported)
            {
                for (int touchIndex = 0; touchIndex < Input.touchCount; touchIndex++)
                {
                    // A finger id that isn't tracked yet is treated as a new touch, whatever phase
                    // it reports.
                    if (!_activeLookup.ContainsKey(Input.touches[touchIndex].fingerId))
                    {
                        Unpool(Input.touches[touchIndex]);
                        continue;
                    }

                    _activeLookup[Input.touches[touchIndex].fingerId].Update(Input.touches[touchIndex], dt);
                }
            }
            else
            {
                ProcessClicksAsTouches(dt);
            }
        }

        /// <summary>
        /// Mouse down starts the impersonated touch, mouse up sends it an Ended update so it
        /// repools, and holding the button keeps updating it. While the button is held the phase
        /// stays Began, which both update modes treat as an ongoing hold.
        /// </summary>
        public static void ProcessClicksAsTouches(float dt)
        {
            _touchImpersonator.position = Input.mousePosition;
            if (Input.GetMouseButtonDown(0) && !_activeLookup.ContainsKey(_touchImpersonator.fingerId))
            {
                _touchImpersonator.phase = TouchPhase.Began;
                Unpool(_touchImpersonator);
            }
            else if(Input.GetMouseButtonUp(0) && _activeLookup.ContainsKey(_touchImpersonator.fingerId))
            {
                _touchImpersonator.phase = TouchPhase.Ended;
                _activeLookup[_touchImpersonator.fingerId].Update(_touchImpersonator, dt);
            }
            else if (Input.GetMouseButton(0) && _activeLookup.ContainsKey(_touchImpersonator.fingerId))
            {
                _activeLookup[_touchImpersonator.fingerId].Update(_touchImpersonator, dt);
            }
        }
    
        float SquareMagnitude => ((Vector2)(curScreenPosition - _dragToMoveAnchorScreenPosition)).sqrMagnitude;
        Vector2 DragAnchorDirectionNormal => (curScreenPosition - _dragToMoveAnchorScreenPosition).normalized;
        Vector2 DragAnchorVelocity => curScreenPosition - _dragToMoveAnchorScreenPosition;
        /// <summary>
        /// Movement since the previous frame, unlike the anchor-based values above.
        /// </summary>
        Vector2 DragVelocity => curScreenPosition - lastScreenPosition;
        
        /// <summary>
        /// Angle in degrees, from 0 to 180, between the screen's right direction and the drag from
        /// the anchor; up and down drags both read near 90. For a drag of (0.2, 0.04) the angle is
        /// about 11.3, under the 15-degree threshold, so it counts as rightward. A zero drag
        /// normalizes to zero and reads 90, so it never moves the player.
        /// </summary>
        float DragAngle
        {
            get
            {
                var dot = Vector2.Dot(Vector2.right, DragAnchorDirectionNormal);
                var rads = Mathf.Acos(dot);
                var degs = rads * Mathf.Rad2Deg;
                return degs;
            }
        }
        /// <summary>
        /// A special can start only for a non-UI touch that began on the right half, is still held
        /// and has lasted past the special start time.
        /// </summary>
        bool CanStartSpecial => !_uiTouch && _player.CanStartSpecial && _phase != TouchPhase.Ended && _rightStart && _touchTime > Game.Def.specialAttackDefs.specialAttackStartTime;
        
        /// <summary>
        /// Resets all per-touch state, because instances are reused from the pool.
        /// </summary>
        FingerAction Initialize(UnityEngine.Touch myTouch)
        {
            _fingerId = myTouch.fingerId;
            
            curScreenPosition = myTouch.position;
            // The position is normalized and clamped, so (540, 960) on a 1080x1920 screen is
            // stored as (0.5, 0.5).
            curScreenPosition.x = Mathf.Clamp01(curScreenPosition.x / Screen.width);
            curScreenPosition.y = Mathf.Clamp01(curScreenPosition.y / Screen.height);

            _dragToMoveAnchorScreenPosition = curScreenPosition;
            lastScreenPosition = curScreenPosition;
            // Whether the touch began on a UI element is decided once; such touches never drive
            // gameplay.
            _uiTouch = ScreenHUD.DidClickUiElement();
            _rightStart = curScreenPosition.x >= 0.5f;
            _touchTime = 0f;
            _phase = TouchPhase.Began;
            _actionTriggered = false;
            _absoluteLocked = false;
            touchStartTimeStamp = Time.timeSinceLevelLoad;
            return this;
        }

        public void Update(Touch myTouch, float dt)
        {
            if(ScreenDebug.useNewMovement)
                NewUpdate(myTouch, dt);
            else
                ClassicUpdate(myTouch, dt);
        }
        
        /// <summary>
        /// In the new mode, an action fires once per touch while it is still held, after
        /// holdTimeToActThreshold. A release only confirms an active special attack.
        /// </summary>
        void NewUpdate(Touch myTouch, float dt)
        {
            _phase = myTouch.phase;
            _touchTime += dt;

            lastScreenPosition = curScreenPosition;
            curScreenPosition = myTouch.position;
            curScreenPosition.x = Mathf.Clamp01(curScreenPosition.x / Screen.width);
            curScreenPosition.y = Mathf.Clamp01(curScreenPosition.y / Screen.height);

            // World position is computed from the raw pixel position, not the normalized one.
            Vector3 currentWorldPosition = _mainCam.ScreenToWorldPoint(myTouch.position);

            if (!_uiTouch)
            {
                //We have released our finger
                if (_phase == TouchPhase.Ended)
                {
                    //the player inputted an action, so trigger or input system
                    if (Game.playerCanUseInput)
                    {
                        _player.CausedInput();

                        if (_player.specialAttack.active && !_player.specialAttack.stoppedSpecial)
                        {
                            _player.UseSpecialAttack();
                        }
                    }

                    // Tutorial handling sees the touch before it returns to the pool.
                    Game.HandleTutorialTouch(this);
                    Repool(this);
                }
                //we are continuing to listen for input or hold down
                else
                {
                    if (Game.playerCanUseInput)
                    {
                        _player.CausedInput();
                        // _actionTriggered limits this to once per touch; after it is set, later
                        // frames can start holding a special instead.
                        if (!_actionTriggered && _touchTime >= Game.def.holdTimeToActThreshold)
                        {
                            _actionTriggered = true;
                            
                            var laneSwitched = false;
                            // A fast enough horizontal move on this frame is tried as a swipe
                            // first. If the angle isn't near horizontal, the tap action runs
                            // instead.
                            if (Mathf.Abs(DragVelocity.x) >= Game.def.dragToMoveDistance)
                            {
                                laneSwitched = CheckForSwipeMovement();
                            }

                            if (!laneSwitched)
                            {
                                PerformActions(currentWorldPosition);
                            }
                        }
                        else if(CanStartSpecial)
                        {
                            _player.specialAttack.StartHoldingSpecial();
                        }
                    }

                    // Absolute movement is considered only after a longer hold, and only when the
                    // debug flag allows it.
                    if (_touchTime >= Game.def.absoluteMoveHoldThreshold)
                    {
                        if(ScreenDebug.enableAbsoluteMovement)
                            CheckForAbsoluteMovement();
                    }
                }
            }
            else
            {
                if (_phase == TouchPhase.Ended)
                {
                    Repool(this);
                }
            }
        }

        bool _actionTriggered;
        
        /// <summary>
        /// Checked in priority order: cast mode, super mode, active special, then weapon for a
        /// right-side touch or block for a left-side one.
        /// </summary>
        void PerformActions(Vector3 currentWorldPosition)
        {
            if (_player.IsInCastMode())
            {
                _player.HandleActiveActionInCastMode(currentWorldPosition);
            }
            else if (_player.IsSuperActive())
            {
                _player.SuperHandleTouch(currentWorldPosition);
            }
            else if (_player.specialAttack.active && !_player.specialAttack.stoppedSpecial)
            {
                _player.UseSpecialAttack();
            }
            else if (_rightStart)
            {
                _player.UseWeapon();
            }
            else if (!_rightStart && _player.IsSuperNotActive())
            {
                _player.Block();
            }
        }
        
        /// <summary>
        /// Returns true only when a lane move was issued, which lets the caller skip the tap
        /// action.
        /// </summary>
        bool CheckForSwipeMovement()
        {
            bool laneSwitched = false;
            
            var angle = DragAngle;

            if (angle <= DRAG_ANGLE_THRESHOLD)
            {
                laneSwitched = true;
                _player.MoveRightOneLane();
            }
            else if(angle >= 180 - DRAG_ANGLE_THRESHOLD)
            {
                laneSwitched = true;
                _player.MoveLeftOneLane();
            }

            return laneSwitched;
        }
        
        /// <summary>
        /// Once the drag from the anchor passes dragToMoveDistance, the touch stays locked in this
        /// mode. In the left margin, leftward motion steps left unless the player is already in the
        /// left lane, and in the right margin rightward motion steps right. In the middle, leftward
        /// motion from the right lane steps left, and rightward motion from any non-center lane
        /// steps right.
        /// </summary>
        void CheckForAbsoluteMovement()
        {
            if (SquareMagnitude > Game.def.dragToMoveDistance || _absoluteLocked)
            {
                _absoluteLocked = true;
                if (curScreenPosition.x < Game.def.absoluteMargin)
                {
                    if (_player.currentLane != LanePosition.LeftLane)
                    {
                        if (DragVelocity.x < 0)
                        {
                            _player.MoveLeftOneLane();
                        }
                    }
                }
                else if(curScreenPosition.x > 1 - Game.def.absoluteMargin)
                {
                    if (_player.currentLane != LanePosition.RightLane)
                    {
                        if (DragVelocity.x > 0)
                        {
                            _player.MoveRightOneLane();
                        }
                    }
                }
                else
                {
                    if (_player.currentLane != LanePosition.CenterLane)
                    {
                        if (_player.currentLane == LanePosition.RightLane)
                        {
                            if (DragVelocity.x < 0)
                            {
                                _player.MoveLeftOneLane();
                                return;
                            }
                        }

                        if (DragVelocity.x > 0)
                        {
                            _player.MoveRightOneLane();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Classic tap window: a release before classicHoldTimeToActThreshold can use the weapon.
        /// </summary>
        bool CanAct => _touchTime < Game.def.classicHoldTimeToActThreshold;
        /// <summary>
        /// A release before inputBlockTime can block.
        /// </summary>
        bool CanBlock => _touchTime < Game.def.inputBlockTime;
        /// <summary>
        /// Classic mode acts on release rather than after a hold. While a touch is held it can
        /// start a special and, after classicHoldTimeToMoveThreshold, drag between lanes.
        /// </summary>
        public void ClassicUpdate(Touch myTouch, float dt)
        {
            _phase = myTouch.phase;
            _touchTime += dt;
            curScreenPosition = myTouch.position;
            curScreenPosition.x = Mathf.Clamp01(curScreenPosition.x / Screen.width);
            curScreenPosition.y = Mathf.Clamp01(curScreenPosition.y / Screen.height);

            Vector3 currentWorldPosition = _mainCam.ScreenToWorldPoint(myTouch.position);
        
            if (!_uiTouch)
            {
                //We have released our finger
                if (_phase == TouchPhase.Ended)
                {
                    //the player inputted an action, so trigger or input system
                    _player.CausedInput();
                    // Unlike the new mode, CausedInput is reported on release even when input is
                    // disabled.
                    if (Game.playerCanUseInput)
                    {
                        // Once past both windows, a release can only fire an active special
                        // attack.
                        if(CanAct || CanBlock)
                        {
                            if (_player.IsInCastMode())
                            {
                                _player.HandleActiveActionInCastMode(currentWorldPosition);
                            }
                            else if (_player.IsSuperActive())
                            {
                                _player.SuperHandleTouch(currentWorldPosition);
                            }
                            else if(_player.specialAttack.active && !_player.specialAttack.stoppedSpecial)
                            {
                                _player.UseSpecialAttack();
                            }
                            else if(CanAct && _rightStart)
                            {
                                _player.UseWeapon();
                            }
                            else if(CanBlock && !_rightStart && _player.IsSuperNotActive())
                            {
                                _player.Block();
                            }
                        }
                        else if(_player.specialAttack.active && !_player.specialAttack.stoppedSpecial)
                        {
                            _player.UseSpecialAttack();
                        }
                    }

                    Game.HandleTutorialTouch(this);
                    Repool(this);
                }
                else
                {
                    //we are continuing to listen for input or hold down
                    if (CanStartSpecial && Game.playerCanUseInput && !Game.player.isSleepingOrStunned)
                    {
                        _player.CausedInput();
                        _player.specialAttack.StartHoldingSpecial();
                    }
                
                    // Lane dragging only starts after the move hold threshold.
                    if (_touchTime >= Game.def.classicHoldTimeToMoveThreshold)
                    {
                        ClassicCheckForLaneMovement();
                    }
                }
            }
            else
            {
                // UI touches are ignored, except that they return to the pool when they end.
                if (_phase == TouchPhase.Ended)
                {
                    Repool(this);
                }
            }
        }

        /// <summary>
        /// Each lane move resets the anchor to the current position. A long drag can therefore
        /// change several lanes, each needing another dragToMoveDistance of travel.
        /// </summary>
        void ClassicCheckForLaneMovement()
        {
            if (SquareMagnitude >= Game.def.dragToMoveDistance)
            {
                var angle = DragAngle;

                if (angle <= DRAG_ANGLE_THRESHOLD)
                {
                    _player.MoveRightOneLane();
                    _dragToMoveAnchorScreenPosition = curScreenPosition;
                }
                else if(angle >= 180 - DRAG_ANGLE_THRESHOLD)
                {
                    _player.MoveLeftOneLane();
                    _dragToMoveAnchorScreenPosition = curScreenPosition;
                }
            }
        }
    }
}
