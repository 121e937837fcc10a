/*
 * Plays sprite animations on the required SpriteRenderer by stepping through the frames of a
 * TinyAnimationClip chosen by string key from a per-instance library. Tick adds dt times speed to
 * a timer, and when the timer passes the current frame's time it moves to the next frame, loops,
 * holds the last frame, or stops and starts the next queued key. SetFrame fires exit callbacks,
 * applies the new frame in Reset (position offset, flip scale, sprite, sound, shake, alpha), then
 * fires enter callbacks, doing the same first for each synced animator. Enabled animators that are
 * not marked as synced join a static list that UpdateActiveAnimators ticks with one shared delta.
 * Awake caches the Transform and SpriteRenderer, which every call to Reset uses.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using CALNEVEL;

namespace PRIDALIN
{
	namespace DQ2
	{
		/// <summary>
		/// Tiny Animation lets you setup and manage simple sprite animations.
		/// 
		/// Stores a list of TinyAnimationClips in a SerializableDictionaty. Allows  adding clips to the library at runtime if needed
		/// 
		/// This is used for UI and pixel art most of the time.
		/// 
		/// This requires a SpriteRenderer component so is added via Require Component.
		/// </summary>
		[AddComponentMenu("ZalriRel/Tiny Animation"), RequireComponent(typeof(SpriteRenderer))]
		public class TinyAnimator : MonoBehaviour {
			//******************************************************************************************INSPECTOR
			#region properties
			//******************************************************************************************PUBLIC
			public TinyAnimationClip clip;
			public bool playOnAwake;
			/// <summary>
			/// When true, OnEnable does not add this animator to activeAnimators, so
			/// UpdateActiveAnimators never ticks it; another animator that lists it in
			/// syncedAnimators changes its frame through SetFrame.
			/// </summary>
			public bool syncedWithOtherAnimator = false;
			[NonSerialized]
			public List<TinyAnimator> syncedAnimators;

			public SDictionaryStringTinyAnimationClip clips = new SDictionaryStringTinyAnimationClip();
			/// <summary>
			/// Scales dt in Tick, and PlayAnimationName overwrites it with speedMultiplier on every
			/// clip switch; at speed 2 a frame with time 0.1 ends after about 0.05 seconds of dt.
			/// </summary>
			public float speed = 1f; // use this to adjust the speed
			bool _isPlaying;
            public bool IsPlaying { get { return _isPlaying;} }

			/// <summary>
			/// Raised from Tick with the current clip name and key whenever the last frame's time
			/// runs out, whether the clip then loops, holds or stops.
			/// </summary>
			public event Action<string, string> onFinishedPlayingClip;

			[NonSerialized]
			public Action<TinyAnimationClip, TinyAnimationFrame, int> onEnterFrame;
			[NonSerialized]
			public Action<TinyAnimationClip, TinyAnimationFrame, int> onExitFrame;
			[NonSerialized]
			public Action onFinished; //called once per loop if the clip is set to loop

			[NonSerialized]
			public bool useFrameIndexes = false;
			/// <summary>
			/// When set, Reset takes each sprite from this sheet by the frame's frame number
			/// instead of frame.sprite, and skips the sound, screen shake and alpha steps.
			/// </summary>
			[NonSerialized]
			public SpriteSheet spriteSheet;
			/// <summary>
			/// While true, Tick leaves the playing clip alone; Tick sets it when a non-looping clip
			/// with holdLastFrame ends, and Stop and PlayAnimationName clear it.
			/// </summary>
			[NonSerialized]
			public bool holdFrame = false;

			int _frameIndex;	// -1 = -stop; 0+ = currently playing index
			public int FrameIndex { get { return _frameIndex; } }

			public bool flipX;
			public bool flipY;

			string _currentAnimationKey;
			string _currentAnimationName;
			public string CurrentAnimationKey { get { return _currentAnimationKey; } }
			public string CurrentAnimation { get { return _currentAnimationName; } }
			public float CurrentClipTotalTime {
				get {
					float time = 0f;
					if (clip != null) {
						time = clip.TotalTime;
					}
					return time;
				}
			}

			float _time;
			/// <summary>
			/// Play loads it with the full loopEndDelay, Tick subtracts unscaled dt while on the
			/// last frame, and each delayed loop restart reloads it with a random value between
			/// half and all of the delay.
			/// </summary>
			float _loopHoldTime; //if there is a delay for loop, this is when that happend
			//*custom accessor for spriterenderer bc its the only draw component i will probably use
			SpriteRenderer _spriteRenderer;
			Transform _transform;
			/// <summary>
			/// Set only by SetWorldPosition; for an unparented transform, Reset adds each frame's
			/// offset to this base instead of to the current position.
			/// </summary>
			Vector3 _worldPosition;
			float _lastTime;
			[NonSerialized]
			public bool onActiveList = false;

			//for chaining animations
			Queue<TinyAnimationClip> _queuedAnimation = new Queue<TinyAnimationClip>();
			/// <summary>
			/// Filled and emptied together with _queuedAnimation, but UpdateQueuedAnimation plays
			/// by the key, so this queue decides which clip starts.
			/// </summary>
			Queue<string> _queuedAnimationKeys = new Queue<string>();

			//******************************************************************************************CALCULATED
            #endregion

            //******************************************************************************************METHODS
            //******************************************************************************************MONOBEHAVIOURS
            #region MonoBehaviours

			//for animated characters this lets the unit manager call tick in a way that works well for saving a bunch of pointless GetComponent calls.
			public static List<TinyAnimator> activeAnimators = new List<TinyAnimator>();

			void Awake() {
				_transform = GetComponent<Transform>();
				_spriteRenderer = GetComponent<SpriteRenderer>();
				if (playOnAwake) {
					Play();
				}
				
			}

			/// <summary>
			/// Clears the flips, reapplies frame 0, and calls Play, which does nothing if Awake
			/// already started playback. onActiveList is reset because UpdateActiveAnimators
			/// removes inactive objects from the list without clearing the flag.
			/// </summary>
			void OnEnable() {
				onActiveList = false;
				flipX = false;
				flipY = false;

				Reset(0);
				if (playOnAwake) {
					Play();
				}
				if (!syncedWithOtherAnimator) {
					RegisterActiveAnimator();
				}
			}

			/// <summary>
			/// Checks both the flag and Contains, so repeated calls never add the same animator
			/// twice.
			/// </summary>
			public void RegisterActiveAnimator() {
				if (!onActiveList) {
					onActiveList = true;

					if (!activeAnimators.Contains(this))
						activeAnimators.Add(this);
				}
			}

			/// <summary>
			/// Steps i back after RemoveAt so the element that moves into slot i is still ticked.
			/// An animator that is destroyed or inactive is dropped here and is ticked again only
			/// after RegisterActiveAnimator, which OnEnable calls.
			/// </summary>
			public static void UpdateActiveAnimators(float dt) {
				for (int i = 0; i < activeAnimators.Count; i++) {
					var animator = activeAnimators[i];
					if (animator == null || !animator.gameObject.activeInHierarchy || !animator.gameObject.activeSelf) {
						activeAnimators.RemoveAt(i); i--;
					}
					else {
						animator.Tick(dt);
					}
				}
			}
            #endregion
            //******************************************************************************************OTHER

            //******************************************************************************************INIT
            public void ClearClips() {
				clips.Clear();
				clip = null;
			}

			/// <summary>
			/// Pairs keys and clips by position and skips null clips; if the arrays differ in
			/// length, nothing is added.
			/// </summary>
			public void AddClipsIfNotNull(string[] keysToAdd, params TinyAnimationClip[] clipsToAdd) {
				//restart all the per playthrough thingies.
				flipX = false;
				flipY = false;

				if (keysToAdd.Length != clipsToAdd.Length) {
				}
				else {
					for (int i = 0, count = keysToAdd.Length; i < count; ++i) {
						var _clip = clipsToAdd[i];
						if (_clip != null) {
							AddClip(keysToAdd[i], _clip);
						}
					}
				}
			}

			/// <summary>
			/// Empties both animators, then gives each key the bg clip on one and the fg clip on
			/// the other, so both libraries share the same keys; a length mismatch leaves both
			/// empty.
			/// </summary>
			public static void AddBgFgClips(string[] keysToAdd, List<FgBgClips> clipsToAdd, TinyAnimator bgAnimator, TinyAnimator fgAnimator) {
				bgAnimator.ClearClips();
				fgAnimator.ClearClips();
				if (keysToAdd.Length != clipsToAdd.Count) {
				}
				else {
					for (int i = 0, count = clipsToAdd.Count; i < count; ++i) {
						var key = keysToAdd[i];
						var combo = clipsToAdd[i];
						bgAnimator.AddClip(key, combo.bg);
						fgAnimator.AddClip(key, combo.fg);
					}
				}
			}

			public void AddClip(string key, TinyAnimationClip clip) {
				clips.Add(key, clip);
			}

			public void RemoveClip(string key) {
				clips.Remove(key);
			}

			public bool HasClip(string key) {
				return clips.ContainsKey(key);
			}

			/// <summary>
			/// Returns null for a missing key, which PlayAnimationName uses to reject an alternate
			/// name that is not in the library.
			/// </summary>
			public TinyAnimationClip GetClip(string key) {
				if (clips.ContainsKey(key)) {
					return clips[key];
				}
				else {
					return null;
				}
			}

			/// <summary>
			/// Replaces any earlier sync list instead of adding to it.
			/// </summary>
			public void AddAnimatorsToSyncWith(params TinyAnimator[] animators) {
				syncedAnimators = new List<TinyAnimator>();
				for (int i = 0; i < animators.Length; i++) {
					syncedAnimators.Add(animators[i]);
				}
			}


			/// <summary>
			/// Fires onExitFrame before setting the index to -1, because OnExitFrame ignores
			/// negative indexes.
			/// </summary>
			public void Stop() {
				if (_isPlaying) {
					holdFrame = false;
					_isPlaying = false;
					OnExitFrame();
					_frameIndex = -1;
				}
			}

			public bool PlayAnimationName(string key, bool forcePlay = false, float speedMultiplier = 1f, bool flipOnX = false, bool flipOnY = false) {
				TinyAnimationClip _;
				return PlayAnimationName(key, out _, forcePlay, speedMultiplier, flipOnX, flipOnY);
			}

			/// <summary>
			/// Returns true when the key maps to a non-null clip, even if that clip is already
			/// playing and is not restarted; the flips and holdFrame are set on every call, whether
			/// the key is found or not.
			/// </summary>
			public bool PlayAnimationName(string key, out TinyAnimationClip newClip, bool forcePlay = false, float speedMultiplier = 1f, bool flipOnX = false, bool flipOnY = false, bool ignoreAlt = false) {
				flipX = flipOnX;
				flipY = flipOnY;
				holdFrame = false;
				bool found = false;
				if (!clips.TryGetValue(key, out newClip)) {
					if (Application.isPlaying) {
					}
				} else if (newClip == null) {
					if (Application.isPlaying) {
					}
				} else {
					// Swaps to the alternate only when ignoreAlt is false, the check passes, and
					// the returned name is non-empty and present in this library; otherwise the
					// requested clip plays.
					if (newClip.alternateAnimationCheck != null && !ignoreAlt && newClip.alternateAnimationCheck() && newClip.alternateAnimation != null) {
						var alt = newClip.alternateAnimation();
						if (!string.IsNullOrEmpty(alt) && GetClip(alt) != null) {
							newClip = GetClip(alt);
						}
					}

					// Stop must come first because Play does nothing while _isPlaying is true. The
					// stored key is the one requested, even when an alternate clip was swapped in,
					// while the name comes from the clip that actually plays.
					if (clip != newClip || forcePlay) {
						Stop();
						clip = newClip;
						speed = speedMultiplier;
						_currentAnimationKey = key;
						_currentAnimationName = clip.name;

						Play();
					}
					found = true;
				}
				return found;
			}

			#region editor
			//called from a context menu for the inspector only. play the TinyAnimationClips anim directly even if the animation list never include the clip
			[ContextMenu("PlayClip")]
			public void PlayFromEditor() {
				// Replaces the whole library with this one clip under its Name, so the play call
				// finds it by that key.
				if (clip != null) {
					clips.Clear();
					AddClip(clip.Name, clip);
					TinyAnimationClip da;
					PlayAnimationName(clip.Name, out da, false, 1);
				}
			}
			#endregion editor

			/// <summary>
			/// Resets time and the loop delay and applies frame 0; does nothing while already
			/// playing or when there is no clip.
			/// </summary>
			public void Play() {
				if (!_isPlaying && clip != null) {
					_isPlaying = true;

					_time = 0;
					_loopHoldTime = clip.loopEndDelay;
					SetFrame(0);
				}
			}

			/// <summary>
			/// Only queues the clip; it starts when Tick finds no usable clip, or when a
			/// non-looping clip without holdLastFrame ends. A missing key logs an error, queues
			/// nothing and returns null.
			/// </summary>
			public TinyAnimationClip PlayQueuedAnimationName(string name) {
				TinyAnimationClip result;
				if (clips.TryGetValue(name, out result)) {
					_queuedAnimation.Enqueue(result);
					_queuedAnimationKeys.Enqueue(name);
					return result;
				}
				else {
					Debug.LogError("unable to PlayQueued " + name + " clip. It was not found in " + gameObject.name + " TinyAnimation monobehaviour.", this);
				}
				return null;
			}

			public void ClearQueued() {
				_queuedAnimation.Clear();
				_queuedAnimationKeys.Clear();
			}

			/// <summary>
			/// onShowCallback is set to null after it runs, so it fires once per assignment, not
			/// every time the frame is shown.
			/// </summary>
			void OnEnterFrame() {
				if (clip != null && clip.FrameLength > 0) {
					TinyAnimationFrame frame = clip.frames[Mathf.Clamp(_frameIndex, 0, clip.FrameLength - 1)];
					if (frame.onShowCallback != null) {
						frame.onShowCallback();
						frame.onShowCallback = null;
					}
					if (onEnterFrame != null) {
						onEnterFrame(clip, frame, _frameIndex);
					}
				}
			}

			/// <summary>
			/// Unlike the enter callback, this fires only for an index inside the frame list, so
			/// after Stop sets -1 it stays silent.
			/// </summary>
			void OnExitFrame() {
				if (onExitFrame != null && clip != null && _frameIndex >= 0 && _frameIndex < clip.frames.Count) {
					TinyAnimationFrame frame = clip.frames[Mathf.Clamp(_frameIndex, 0, clip.FrameLength - 1)];
					onExitFrame(clip, frame, _frameIndex);
				}
			}

			/// <summary>
			/// Synced animators get the same index on their own clips, and Reset clamps it there:
			/// index 5 on a three-frame synced clip shows that clip's frame 2.
			/// </summary>
			public void SetFrame(int frameIndex) {
				if (syncedAnimators != null && syncedAnimators.Count > 0) {
					for (int i = 0; i < syncedAnimators.Count; i++) {
						var syncedAnimator = syncedAnimators[i];
						syncedAnimator.OnExitFrame();
						syncedAnimator.Reset(frameIndex);
						syncedAnimator.OnEnterFrame();
					}
				}
				OnExitFrame();
				Reset(frameIndex);
				OnEnterFrame();
			}

			/// <summary>
			/// Leaves _frameIndex and the display unchanged when there is no clip or the clip has
			/// no frames.
			/// </summary>
			void Reset(int frameIndex) {
				if (clip == null || clip.FrameLength == 0) {
					return;
				}

				_frameIndex = frameIndex;

				TinyAnimationFrame frame = clip.frames[Mathf.Clamp(_frameIndex, 0, clip.FrameLength - 1)];
				// With a parent, the offset replaces the local position; without one it is added
				// to the stored base, so base (3,2,0) with offset (1,-1) gives (4,1,0).
				if (!clip.doesntEffectPosition) {
					if (_transform.parent != null) {
						_transform.localPosition = frame.offset;
					} else {
						var pos = _worldPosition;
						pos.x += frame.offset.x;
						pos.y += frame.offset.y;
						_transform.localPosition = pos;
					}
				}
				// The axis is mirrored if either the frame's flag or the animator's flag is set;
				// scale is always written as ±1, which replaces any other scale on this transform.
				float flipXM = (frame.flipX) || flipX ? -1f : 1f;
				float flipYM = (frame.flipY) || flipY ? -1f : 1f;
				_transform.localScale = new Vector3(flipXM, flipYM, 1f);


				if (clip.hideSprites) {
					_spriteRenderer.sprite = null;
				} else if (spriteSheet != null) {
					if (frame.frame == -1) {
						_spriteRenderer.sprite = null;
					} else {
						_spriteRenderer.sprite = spriteSheet.GetFrameIndex(frame.frame);
					}
				}
				else {
					Audio.PlaySound(frame.soundEffect);
					if (frame.camShakeType != CameraShakeType.None) {
						CameraController.ScreenShake(frame.camShakeType);
					}
					_spriteRenderer.sprite = frame.sprite;

					// frame.alpha works as transparency, so 0.25 gives a color alpha of 0.75; a
					// value of 0 leaves the color as it was, so an earlier fade stays.
					if (frame.alpha > 0) {
						_spriteRenderer.color = _spriteRenderer.color.SetAlpha(1f - frame.alpha);
					}
				}
			}

			/// <summary>
			/// Stores the base for later unparented offsets and places the object at once using
			/// frame 0's offset, so clip must be set and have at least one frame.
			/// </summary>
			public void SetWorldPosition(Vector3 pos) {
				_worldPosition = pos;
				TinyAnimationFrame frame = clip.frames[0];
				Vector3 position = _worldPosition;
				position.x += frame.offset.x;
				position.y += frame.offset.y;
				_transform.position = position;
			}

			//if there is an animation queued we are playing it. if not just finish the current one. if there is no current one that means we are finished
			TinyAnimationClip UpdateQueuedAnimation() {
				// The key and clip are dequeued together to keep the queues aligned; if the key is
				// no longer in the library, nothing plays and the entry is lost.
				if (_queuedAnimation.Count > 0) {
					TinyAnimationClip currentClip = _queuedAnimation.Dequeue();
					string currentKey = _queuedAnimationKeys.Dequeue();
					TinyAnimationClip result;
					if (PlayAnimationName(currentKey, out result)) {
						return result;
					}
				}
				return null;
			}
			
			
			/// <summary>
			/// Builds each key from the PlayerAnimations value name for indexes 0 to 75, looks up
			/// folder/key in AnimationCache, and adds only the clips that are found.
			/// </summary>
			public static void AppendPlayerAnimations(TinyAnimator tinyAnimation, string folder) {
				for (int i = 0; i < 76; ++i) {
					var key = ((PlayerAnimations)i).ToString();
					var clip = AnimationCache.GetClip(folder + "/" + key);
					if (clip != null) {
						tinyAnimation.AddClip(key, clip);
					}
				}
			}

			/// <summary>
			/// Copies only the time spent in the current frame, not the frame index.
			/// </summary>
			public void SyncTime(TinyAnimator otherAnimator) {
				this._time = otherAnimator._time;
			}

			public void Tick(float dt) {
				if (clip == null || clip.FrameLength == 0) {
					//if theres a queued animation start that next
					UpdateQueuedAnimation();
				} else if (_isPlaying && !holdFrame) {
					// _time is reset to 0 when a frame ends, so leftover time is dropped: with
					// frame time 0.1 and steps of 0.06, the frame changes at 0.12 and the extra
					// 0.02 is lost.
					_time += dt * speed;

					var frame = clip.frames[Mathf.Clamp(_frameIndex, 0, clip.FrameLength - 1)];
                    int nextIndex = _frameIndex + 1;
					// The loop delay counts down only while on the last frame.
					if(nextIndex > clip.frames.Count - 1) {
						_loopHoldTime -= dt; //count down on the last frame if there is a delay at the end of the loop
					}

					if (_time > frame.time) {
						_time = 0;


						if ((nextIndex) > clip.frames.Count - 1) {
							if (clip.loop) {
								// With a delay, the last frame stays until the countdown reaches
								// zero, and the next wait is random between half and all of
								// loopEndDelay, so a delay of 2 gives 1 to 2 seconds.
								if (clip.loopEndDelay > 0) {
                                    if (_loopHoldTime <= 0f) {
										SetFrame(0);
										_loopHoldTime = UnityEngine.Random.Range(clip.loopEndDelay / 2f, clip.loopEndDelay);
									}
								} else {
									SetFrame(0);
								}
							} else {
								//--- not looping ---
								if (clip.holdLastFrame) { //lets hold the last frame
									holdFrame = true;
								}
								else {
									// Stops first so that the queued clip starts from a stopped
									// state through PlayAnimationName.
									Stop();
									UpdateQueuedAnimation();
								}
							}

							// These run each time the last frame's time runs out, so a looping
							// clip waiting on loopEndDelay raises them several times per loop;
							// after a queued clip has started, the name and key passed belong to
							// the new clip.
							if (onFinished != null) {
								onFinished();
							}
							if (onFinishedPlayingClip != null) {
								onFinishedPlayingClip(_currentAnimationName, _currentAnimationKey);
							}
						} else {
							SetFrame(nextIndex);
						}
					}
				}
            }
        }
    }
}
