/*
 * Drives one shared pixel-art camera through static state, so any code can call Tick, MoveTo,
 * CameraShake or SetState without a reference to the component. Awake and OnEnable cache the
 * Camera and its Transform in static fields, and every static method depends on them, so the
 * component must be enabled before those methods are used. Each Tick recomputes worldBounds and
 * then acts according to state: following the player, focusing on the player, staying still, or a
 * touch-driven drag pan with momentum after release. A screen shake is layered on last.
 * SetToDraggablePan supplies the clamp region for panning, and currentPosition is the rest point
 * that a shake returns to.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CALNEVEL.Utils;

namespace CALNEVEL
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(Camera))]
    [DisallowMultipleComponent]
    public class CameraController : MonoBehaviour
    {
        /// <summary>
        /// The Layer the Render Camera will use to render the game
        /// </summary>
        [TooltipAttribute("The Layer the Render Camera will use to render the game")]
        [HideInInspector]
        public int renderLayer = 0;

        /// <summary>
        /// The resolution of the pixel art
        /// </summary>
        public int PixelArtHeight;

        /// <summary>
        /// The pixel-grid size in world units comes from this value: 1/32 = 0.03125, used for
        /// rounding and for the editor grid.
        /// </summary>
        public const int PIXELS_PER_UNIT = 32;

        /// <summary>
        /// The Camera that will render our final game image.
        /// </summary>
        [System.NonSerialized] public static Camera mainCam;

        /// <summary>
        /// The camera's visible rectangle in world space. It is recomputed every Tick, and its size
        /// shrinks pannableBounds in SetToDraggablePan.
        /// </summary>
        [System.NonSerialized] public static Bounds worldBounds;
        [System.NonSerialized]
        public Transform target;

        /// <summary>
        /// This is the rest position that shakes offset from and snap back to. MoveTo, InstantMove
        /// and Reset update it; dragging doesn't.
        /// </summary>
        public static Vector2 currentPosition;
        public static Transform camTransform;
        public static float speedMod = 1f;

        public static Vector3 homePosition = default;

        static float _shakeTimer;
        static float _shakeAmount;

        public enum DragState
        {
            Dragging,
            NotDragging
        }

        public static Bounds pannableBounds;
        /// <summary>
        /// These are the finger IDs that were down when the current drag started. If the set of
        /// touches changes, the grab restarts.
        /// </summary>
        public static List<GrabTouch> fingerGrabs = new List<GrabTouch>();
        public static Vector2 startClickPos;
        /// <summary>
        /// This holds per-frame samples of the drag, at most 20, and it is averaged on release to
        /// set the momentum.
        /// </summary>
        public static Queue<DragInfo> dragInfo = new Queue<DragInfo>();
        public static Vector2 finalPanDirection;
        public static float finalPanForce;

        public static DragState dragState;
        public static CameraState state;

        public static Vector3 Max { get { return worldBounds.max; } }
        public static Vector3 Min { get { return worldBounds.min; } }

        void Awake()
        {
            camTransform = GetComponent<Transform>();
            mainCam = GetComponent<Camera>();

            homePosition = new Vector3(0, 0, -10);

            worldBounds = mainCam.ToWorldBounds();
        }

        public static void Tick(float dt)
        {
            // The center's z is zeroed so that the bounds sit on the 2D game plane instead of at
            // the camera's depth.
            worldBounds = mainCam.ToWorldBounds();
            worldBounds.center = new Vector3(worldBounds.center.x, worldBounds.center.y, 0);

            // Overworld Camera Location & Behaviors.
            switch (state)
            {
                case CameraState.FollowPlayer:
                    {
                        FollowPlayer(Game.def.followDist, dt);
                    } break;
                case CameraState.FocusToPlayer:
                    {
                        // Stops below player.
                        Vector3 focusOnPlayerAmount = new Vector3(Game.player.transform.position.x, Game.player.transform.position.y + .8f);
                        MoveTo(focusOnPlayerAmount, dt);

                    }
                    break;
                case CameraState.StayStill:
                    {
                        // Nuffin Doin'
                    } break;
                case CameraState.FollowPlayerCenter:
                    {
                        FollowPlayer(Game.def.followCenterDist, dt);
                    } break;
                case CameraState.PlayerFishing:
                    {
                        FollowPlayer(Game.def.fishingBehavior.fishingCameraYOffset, dt);
                    } break;
                case CameraState.DraggablePan:
                    {
                        if (Game.IsPaused())
                            break;


                        Touch[] touches = GameInput.GetTouches();
                        if (touches.Length > 0)
                        {
                            bool firstTouchesBegan = true;
                            bool anyEnd = false;
                            // A touch that has just begun or was canceled, or a finger that wasn't
                            // part of the grab, counts as a changed gesture.
                            for (int i = 0; i < touches.Length && !anyEnd; i++)
                            {
                                Touch touch = touches[i];
                                if (touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Canceled)
                                {
                                    anyEnd = true;
                                    break;
                                }
                                else
                                {
                                    bool foundMatch = false;
                                    for (int j = 0; j < fingerGrabs.Count && !foundMatch; j++)
                                    {
                                        if (fingerGrabs[j].id == touch.fingerId)
                                        {
                                            foundMatch = true;
                                            break;
                                        }
                                    }
                                    if (!foundMatch)
                                    {
                                        firstTouchesBegan = false;
                                        break;
                                    }
                                }
                            }

                            // When the number of fingers changes, or any finger is new, dragging
                            // stops. The NotDragging branch below then grabs again at the new
                            // centroid in the same frame, so the camera doesn't jump.
                            if (touches.Length != fingerGrabs.Count || firstTouchesBegan == false || anyEnd)
                            {
                                dragState = DragState.NotDragging;
                            }

                            if (dragState == DragState.Dragging)
                            {
                                Vector2 centerScreenPos = new Vector2(0, 0);
                                for (int i = 0; i < touches.Length; i++)
                                {
                                    Touch touch = touches[i];
                                    centerScreenPos += touch.position;
                                }
                                centerScreenPos /= touches.Length;

                                Vector2 foo = mainCam.ScreenToWorldPoint(centerScreenPos);
                                Vector2 beginPos = camTransform.position;
                                // Moving the camera by the offset between the grabbed world point
                                // and the point now under the finger centroid puts the grabbed
                                // point back under the fingers. For example, a grab at (5,3) that
                                // now maps to (4,3) moves the camera by +1 in x.
                                Vector2 drag = startClickPos - foo;

                                var finalCamPos_unclamped = camTransform.position.AddOffset(drag);
                                float beforeClampX = finalCamPos_unclamped.x;
                                float beforeClampY = finalCamPos_unclamped.y;

                                // pannableBounds is already shrunk by the view size, so clamping
                                // the center keeps the whole view inside the region given to
                                // SetToDraggablePan.
                                float finalCamPos_clampedX = Mathf.Clamp(finalCamPos_unclamped.x, pannableBounds.min.x, pannableBounds.max.x);
                                float finalCamPos_clampedY = Mathf.Clamp(finalCamPos_unclamped.y, pannableBounds.min.y, pannableBounds.max.y);

                                Vector3 finalClampedPos = new Vector3(finalCamPos_clampedX, finalCamPos_clampedY, camTransform.position.z);

                                camTransform.position = finalClampedPos;

                                float movedDistance = Vector2.Distance(beginPos, camTransform.position);

                                if (beforeClampX != finalCamPos_clampedX)
                                {
                                    finalPanDirection.y = 0;
                                }
                                if (beforeClampY != finalCamPos_clampedY)
                                {
                                    finalPanDirection.x = 0;
                                }

                                finalPanDirection = (camTransform.position.Vec2() - beginPos).normalized;
                                // Each dragging frame records its frame time, the distance
                                // actually moved after clamping, and the direction, for the
                                // momentum worked out on release.
                                AddDragInfo(dt, movedDistance, finalPanDirection);
                            }
                            else if (dragState == DragState.NotDragging)
                            {
                                // The grab is restarted: the current fingers are recorded,
                                // startClickPos is set to the world point under their centroid,
                                // and old samples are discarded.
                                fingerGrabs.Clear();
                                Vector2 centerScreenPos = new Vector2(0, 0);
                                for (int i = 0; i < touches.Length; i++)
                                {
                                    Touch touch = touches[i];
                                    centerScreenPos += touch.position;
                                    fingerGrabs.Add(new GrabTouch { id = touch.fingerId });
                                }
                                centerScreenPos /= touches.Length;

                                Vector2 beginPos = mainCam.ScreenToWorldPoint(centerScreenPos);

                                dragState = DragState.Dragging;
                                startClickPos = beginPos;
                                dragInfo.Clear();
                            }
                        }
                        else
                        {
                            if (dragState == DragState.Dragging)
                            {
                                dragState = DragState.NotDragging;
                                int dragInfoLen = dragInfo.Count;
                                Vector2 dirAvg = Vector2.zero;
                                float timeTotal = 0;
                                float distTotal = 0;
                                while (dragInfo.Count > 0)
                                {
                                    var info = dragInfo.Dequeue();
                                    distTotal += info.dist;
                                    timeTotal += info.time;
                                    dirAvg += info.dir;
                                }

                                dirAvg /= dragInfoLen;

                                finalPanDirection = dirAvg;
                                // The release speed is the sampled distance over the sampled time,
                                // scaled by cameraDragPanForce. For example, 0.5 units over 0.16
                                // gives 3.125 times that factor.
                                finalPanForce = (distTotal * Game.Def.cameraDragPanForce) / timeTotal;
                            }

                            if (finalPanForce > 0)
                            {
                                // The momentum moves the camera by direction times force times dt
                                // each frame. The force drops by cameraDragPanDec per second until
                                // it reaches zero or less, which stops the glide.
                                Vector2 final_endVelocity = finalPanDirection * finalPanForce * dt;

                                Vector2 finalCamPos_unclamped = camTransform.position.AddOffset(final_endVelocity);
                                float beforeClampX = finalCamPos_unclamped.x;
                                float beforeClampY = finalCamPos_unclamped.y;

                                float finalCamPos_clampedX = Mathf.Clamp(finalCamPos_unclamped.x, pannableBounds.min.x, pannableBounds.max.x);
                                float finalCamPos_clampedY = Mathf.Clamp(finalCamPos_unclamped.y, pannableBounds.min.y, pannableBounds.max.y);

                                if (beforeClampX != finalCamPos_clampedX)
                                {
                                    finalPanDirection.y *= .5f * dt;
                                }
                                if (beforeClampY != finalCamPos_clampedY)
                                {
                                    finalPanDirection.x *= .5f * dt;
                                }

                                camTransform.position = new Vector3(finalCamPos_clampedX, finalCamPos_clampedY, camTransform.position.z);

                                finalPanForce -= dt * Game.Def.cameraDragPanDec;
                            }
                        }
                    }
                    break;
            }

            if (_shakeTimer > 0)
            {
                // The shake offset is a random point in a unit circle scaled by _shakeAmount,
                // added to currentPosition and rounded to the pixel grid.
                Vector2 shakePos = UnityEngine.Random.insideUnitCircle;
                shakePos *= _shakeAmount;
                Vector2 toPos = currentPosition + shakePos;
                camTransform.position = new Vector3(RoundToNearestPixel(toPos.x), RoundToNearestPixel(toPos.y), camTransform.position.z);
                _shakeTimer -= dt;
                if (_shakeTimer < 0)
                {
                    _shakeTimer = 0;
                    // When the timer runs out, the camera returns exactly to its pixel-rounded
                    // rest position.
                    camTransform.position = new Vector3(RoundToNearestPixel(currentPosition.x), RoundToNearestPixel(currentPosition.y), camTransform.position.z);
                }
            }
        }

        /// <summary>
        /// This queue works as a sliding window: adding a 21st sample drops the oldest one, so only
        /// the latest 20 frames affect the release momentum.
        /// </summary>
        public static void AddDragInfo(float time, float dist, Vector2 dir)
        {
            dragInfo.Enqueue(new DragInfo { time = time, dist = dist, dir = dir });
            // Only save the last 20 frames.
            if (dragInfo.Count > 20)
            {
                dragInfo.Dequeue();
            }
        }

        /// <summary>
        /// This applies the same pannableBounds clamp as dragging, and it keeps the camera's
        /// current z.
        /// </summary>
        public static Vector3 FinalClampedDraggableCamPos(Vector2 newPos)
        {
            float finalPosX = Mathf.Clamp(newPos.x, pannableBounds.min.x, pannableBounds.max.x);
            float finalPosY = Mathf.Clamp(newPos.y, pannableBounds.min.y, pannableBounds.max.y);

            Vector3 t = new Vector3(finalPosX, finalPosY, camTransform.position.z);
            return t;
        }

        public static void SnapToPlayer()
        {
            Game.player.PlayerPositionOnPath(LanePosition.CenterLane, LanePosition.CenterLane, out float dist, out Vector3 playerPos, 0f);
            // The x comes from the player's center-lane position on the path, and the y is
            // followDist above the player.
            playerPos = playerPos.SetY(Game.player.transform.position.y + Game.def.followDist);
            InstantMove(playerPos);
        }

        public static void FollowPlayer(float followDist, float dt)
        {
            float playerYPosition = Game.player.transform.position.y + followDist;
            // The camera only ever moves up while following. For example, with the player at y 10
            // and a followDist of 2, a camera at 11 moves toward 12, but a camera at 13 stays
            // where it is.
            if (camTransform.position.y < playerYPosition)
            {
                Game.player.PlayerPositionOnPath(LanePosition.CenterLane, LanePosition.CenterLane, out float dist, out Vector3 playerPos, 0f);
                float playerXPosition = playerPos.x;
                Vector2 camFollowPos = new Vector2(playerXPosition, playerYPosition);
                MoveTo(camFollowPos, dt);
            }
        }

        public static void SetState(CameraState newState)
        {
            state = newState;
        }

        public static void Reset()
        {
            // The home position puts the camera 10 units back on z, so it can see the z = 0 plane.
            camTransform.position = homePosition;
            currentPosition = homePosition;
            speedMod = 1;
            SetState(CameraState.FollowPlayer);

            worldBounds = mainCam.ToWorldBounds();
        }

        private void OnEnable()
        {
            // These fields are set here as well as in Awake, so they are filled in again whenever
            // the component is re-enabled, including in edit mode.
            mainCam = GetComponent<Camera>();
            camTransform = GetComponent<Transform>();
            currentPosition = camTransform.position;
        }

        public static float RoundToNearestPixel(float unityUnits)
        {
            return unityUnits.RoundToNearestPixel(PIXELS_PER_UNIT);
        }

        public static void CameraShake(float amount, float duration)
        {
            if (_shakeTimer <= 0)
            {
                // The rest point is captured only when no shake is running, so overlapping shakes
                // all return to where the first one started.
                currentPosition = camTransform.position;
            }
            _shakeAmount = amount;
            _shakeTimer = duration;
        }

        public static void SetToDraggablePan(Bounds bounds)
        {
            state = CameraState.DraggablePan;
            pannableBounds = bounds;
            // The region is shrunk by the current view size so that it describes the allowed
            // camera centers. For example, a 40×30 map with a 20×15 view leaves a 20×15 range of
            // centers. It uses worldBounds as they are at the time of the call.
            pannableBounds.size = new Vector2(pannableBounds.size.x - worldBounds.size.x, pannableBounds.size.y - worldBounds.size.y);
        }

        public void PanBottomTo(Vector3 worldPos, System.Action callback)
        {
            // Raising the target by half the view height puts the bottom edge of the view, not the
            // center, on worldPos.
            worldPos.y += worldBounds.extents.y;
            worldPos.z = camTransform.position.z;
            StartCoroutine(PanToCR(worldPos, callback));
        }

        public void PanTo(Vector3 worldPos, System.Action callback = null)
        {
            worldPos.z = camTransform.position.z;
            StartCoroutine(PanToCR(worldPos, callback));
        }

        static IEnumerator PanToCR(Vector3 worldPos, System.Action callback)
        {
            yield return Coroutines.Move(camTransform, camTransform.transform.position, worldPos, Game.Def.cameraPanSpeed, Game.Def.panCurve, callback: callback);
        }

        public static void MoveTo(Vector3 pos, float dt)
        {
            pos.z = camTransform.position.z;
            // The x moves toward the target by the fraction xSmoothingMod first. MoveTowards then
            // limits the whole step to twice the player's top speed, times speedMod, per second.
            float newX = Mathf.LerpUnclamped(camTransform.position.x, pos.x, Game.Def.xSmoothingMod);
            pos.x = newX;
            camTransform.position = Vector3.MoveTowards(camTransform.position, pos, Player.maxPlayerSpeed * 2 * speedMod * dt);
            currentPosition = camTransform.position;
        }

        public static void InstantMove(Vector3 pos)
        {
            pos = pos.SetZ(camTransform.position.z);
            camTransform.position = pos;
            currentPosition = pos;
        }

        public static Vector2 GetPixelSize()
        {
            // Both axes are 1/32, one art pixel in world units.
            Vector2 pixelSize = new Vector2(1f / (float)PIXELS_PER_UNIT, 1f / (float)PIXELS_PER_UNIT);
            return pixelSize;
        }

        /// <summary>
        /// Only Small, Medium and Large start a shake; any other value does nothing.
        /// </summary>
        public static void ScreenShake(CameraShakeType type)
        {
            switch (type)
            {
                case CameraShakeType.Small:
                    TinyScreenShake();
                    break;
                case CameraShakeType.Medium:
                    MediumScreenShake();
                    break;
                case CameraShakeType.Large:
                    LargeScreenShake();
                    break;
            }
        }

        public static void TinyScreenShake()
        {
            CameraController.CameraShake(0.03f, 0.07f);
        }
        public static void MediumScreenShake()
        {
            CameraController.CameraShake(0.1f, 0.2f);
        }
        public static void LargeScreenShake()
        {
            CameraController.CameraShake(0.2f, 0.30f);
        }

        private void OnDrawGizmos()
        {
            if (UI.CurrentSettings.UseGameGridSnapping)
            {
                Gizmos.color = UI.CurrentSettings.GameGridColor;
                var bounds = CameraController.worldBounds;
                Vector2 pixelSize = CameraController.GetPixelSize();
                // The editor draws one horizontal line per art pixel, PixelArtHeight lines spaced
                // 1/32 apart, starting from the bottom of the view.
                for (int i = 0; i < PixelArtHeight; i++)
                {
                    float y = bounds.min.y + (pixelSize.y * i);
                    Gizmos.DrawLine(new Vector2(bounds.min.x, y), new Vector2(bounds.max.x, y));
                }
            }
            Gizmos.color = Color.red;
            Gizmos.DrawWireCube(camTransform.position, Vector3.one);

            Gizmos.color = Color.magenta;
            Gizmos.DrawWireCube(pannableBounds.center, pannableBounds.size);
        }
    }
}
