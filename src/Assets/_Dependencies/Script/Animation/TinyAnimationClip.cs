using System.Collections.Generic;
using UnityEngine;
using System;

namespace PRIDALIN {
    /// <summary>
    /// stores a list of TinyAnimationFrames that TinyAnimator can play.
    /// </summary>
    [CreateAssetMenu(fileName = "TinyAnimationClip", menuName = "DQ2/Tiny Animation Clip")]
    public class TinyAnimationClip : ScriptableObject {
        //******************************************************************************************INSPECTOR
        #region properties
        //******************************************************************************************PUBLIC
        public List<TinyAnimationFrame> frames = new List<TinyAnimationFrame>();

        public bool loop = true;
		public bool holdLastFrame = false; //if last frame plays twice
		public bool doesntEffectPosition = false; //disable the offset feature

		/// <summary>
		/// TinyAnimator holds a looping clip on its last frame for this many seconds. Later loops
		/// wait a random time between half of it and all of it.
		/// </summary>
		public float loopEndDelay = 0;

		/// <summary>
		/// When set, TinyAnimator blanks the sprite on every frame but still applies offset and
		/// flip. It skips the sound and shake.
		/// </summary>
		public bool hideSprites;

		//******************************************************************************************PRIVATE
		[NonSerialized]
		float _totalTime; // time that this takes

		[NonSerialized]
		public string Name;

		//this is for changing the animation to another one based on some game state
		//this is more simple than using animator code which if an animator should be used instead probably.
		[NonSerialized]
		public System.Func<bool> alternateAnimationCheck;
		/// <summary>
		/// Only read when alternateAnimationCheck returns true. If the returned key is not in the
		/// animator's clips, the requested clip plays.
		/// </summary>
		[NonSerialized]
		public System.Func<string> alternateAnimation;

		//******************************************************************************************CALCULATED
		public int FrameLength { get { return frames.Count; } }
		public float TotalTime { get { return _totalTime; } }
		#endregion

		//******************************************************************************************METHODS
		//******************************************************************************************MONOBEHAVIOURS
		#region MonoBehaviours
		#endregion
		//******************************************************************************************OTHER

		//******************************************************************************************STATIC

		//utility function for when you need a clip with one sprite whic	h is a real rarity
		public static TinyAnimationClip MakeOneFrameAnim(Sprite sprite) {
			// CreateInstance runs OnEnable right away, while frames is still empty, so that pass
			// leaves TotalTime at 0.
			var clip = ScriptableObject.CreateInstance<TinyAnimationClip>();
			clip.name = sprite.name;
			clip.loop = true;
			clip.doesntEffectPosition = true;
			clip.frames.Add(new TinyAnimationFrame() { time = 0.1f, sprite = sprite });
			// Runs OnEnable again now that the frame exists. TotalTime becomes 0.1 and Name takes
			// the sprite's name.
			clip.OnEnable();
			return clip;
		}

		/// <summary>
		/// Name falls back to the asset name only when nothing set it before. TotalTime is
		/// recomputed only here, so frames changed later leave it stale.
		/// </summary>
		public void OnEnable() {
			if (string.IsNullOrEmpty(Name)) {
				Name = name;
			}

			// The total is the sum of frame times and leaves out loopEndDelay. For example, frames
			// of 0.1, 0.1 and 0.2 give 0.4.
			_totalTime = 0;
			for(int i = 0; i < frames.Count; i++) {
				var frame = frames[i];
				_totalTime += frame.time; 
			}
		}
	}
}
