/*
 * Holds one dialogue character's portrait setup: mood-specific idle and talk clips, speech pacing
 * and sound, and localized names. Init builds the mood-to-clip-name lookups and the clip array,
 * which is paired index by index with the static clip name list. FillAnimatorWithClips loads that
 * pairing into an animator, and PlayIdleAnim or PlayTalkAnim then play the clip whose name the
 * mood maps to. Init has to run before any lookup, fill or play method, since the lookups and the
 * clip array are only created there.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace CALNEVEL
{
    [Serializable]
    public class CharDef
    {
        #region CONST

        public const float PERIOD_CHARACTER_WEIGHT = 5.0f;
        public const float CHARACTER_SPEED_TO_ANIM_SPEED_RATIO = 2.0f;

        #endregion

        #region DATA

        public Character        character;
        public UITinyAnimClip   idleAnimHappy;
        public UITinyAnimClip   talkAnimHappy;
        public UITinyAnimClip   idleAnimSad;
        public UITinyAnimClip   talkAnimSad;
        public UITinyAnimClip   idleAnimAngry;
        public UITinyAnimClip   talkAnimAngry;
        public UITinyAnimClip   idleAnimNormal;
        public UITinyAnimClip   talkAnim;
        public UITinyAnimClip   idleAnimScared;
        public UITinyAnimClip   talkAnimScared;
        public float            pauseLength = 0.1f;
        public UIAtlas          atlas;
        public SpeechSpeed      speechSpeed = SpeechSpeed.Medium;
        public SoundFXType      speechSound;

        public string Name
        {
            // The localization key is built from the enum's integer value, so a character whose
            // value is 3 reads "ui_char_name_3"; renumbering the enum changes which text is shown.
            get { return LocalizationManager.GetText("ui_char_name_" + ((int)character).ToString()); }
        }

        public string FullName
        {
            get { return LocalizationManager.GetText("ui_char_full_name_" + ((int)character).ToString()); }
        }
        #endregion

        #region Anim Names
        public const string ANIM_NORMAL_TALK    = "talkNormal";
        public const string ANIM_HAPPY_TALK     = "talkHappy";
        public const string ANIM_SAD_TALK       = "talkSad";
        public const string ANIM_ANGRY_TALK     = "talkAngry";
        public const string ANIM_SCARED_TALK    = "talkScared";
        /// <summary>
        /// Each name here is paired by position with the clip at the same index in the _clips array
        /// built in Init, so normal talk sits first and scared idle last in both; reordering one
        /// without the other binds names to the wrong clips. The idle constants can be used here
        /// before their declaration because they are constants.
        /// </summary>
        private static string[] _clipNames  =
        {
            ANIM_NORMAL_TALK,
            ANIM_HAPPY_TALK,
            ANIM_SAD_TALK,
	        ANIM_SCARED_TALK,
            ANIM_ANGRY_TALK,
            ANIM_HAPPY_IDLE,
            ANIM_SAD_IDLE,
            ANIM_ANGRY_IDLE,
            ANIM_NORMAL_IDLE,
	        ANIM_SCARED_IDLE
        };

        public const string ANIM_HAPPY_IDLE     = "idleHappy";
        public const string ANIM_SAD_IDLE       = "idleSad";
        public const string ANIM_ANGRY_IDLE     = "idleAngry";
        public const string ANIM_NORMAL_IDLE    = "idleNormal";
        public const string ANIM_SCARED_IDLE    = "idleScared";
        #endregion

        #region Mood Clip Lookups

        private UITinyAnimClip[] _clips;
        [NonSerialized] 
        private Dictionary<DialogMood, string> _clipMoodIdleLookup;
        [NonSerialized] 
        private Dictionary<DialogMood, string> _clipMoodTalkLookup;

        /// <summary>
        /// Returns the idle clip name for a mood, falling back to the Normal entry when the mood
        /// has none; Init adds all five moods including Normal, so after Init the result is one of
        /// the idle constants.
        /// </summary>
        public string GetMoodIdle(DialogMood mood)
        {
            string anim = string.Empty;

            if (_clipMoodIdleLookup.TryGetValue(mood, out anim)) { }
            else if (_clipMoodIdleLookup.TryGetValue(DialogMood.Normal, out anim)) { }
            else { }

            return anim;
        }

        /// <summary>
        /// Same fallback rule as GetMoodIdle, applied to the talk lookup.
        /// </summary>
        public string GetMoodTalk(DialogMood mood)
        {
            string anim = string.Empty;

            if (_clipMoodTalkLookup.TryGetValue(mood, out anim)) { }
            else if (_clipMoodTalkLookup.TryGetValue(DialogMood.Normal, out anim)) { }
            else { }

            return anim;
        }

        /// <summary>
        /// Clears first so clips from a previously shown character do not stay registered, then
        /// adds the paired names and clips.
        /// </summary>
        public void FillAnimatorWithClips(UITinyAnimator anim)
        {
            anim.ClearClips();
            anim.AddClipsIfNotNull(_clipNames, _clips);
        }

        /// <summary>
        /// Plays the clip registered under the mood's idle name and returns whatever clip the
        /// animator reports through its out parameter.
        /// </summary>
        public UITinyAnimClip PlayIdleAnim(UITinyAnimator anim, DialogMood mood)
        {
            UITinyAnimClip clip = null;
            anim.PlayAnimationName(GetMoodIdle(mood), out clip);
            return clip;
        }

        public UITinyAnimClip PlayTalkAnim(UITinyAnimator anim, DialogMood mood)
        {
            UITinyAnimClip clip = null;
            anim.PlayAnimationName(GetMoodTalk(mood), out clip);
            return clip;
        }

        public void Init()
        {
            // The lookups are built only once per instance, while the clip array below is rebuilt
            // on every call, so it picks up clip fields assigned since the last Init.
            if (_clipMoodIdleLookup == null)
            {
                _clipMoodIdleLookup = new Dictionary<DialogMood, string>();
                _clipMoodIdleLookup.Add(DialogMood.Happy, ANIM_HAPPY_IDLE);
                _clipMoodIdleLookup.Add(DialogMood.Sad, ANIM_SAD_IDLE);
                _clipMoodIdleLookup.Add(DialogMood.Angry, ANIM_ANGRY_IDLE);
                _clipMoodIdleLookup.Add(DialogMood.Normal, ANIM_NORMAL_IDLE);
                _clipMoodIdleLookup.Add(DialogMood.Scared, ANIM_SCARED_IDLE);
            }

            if (_clipMoodTalkLookup == null)
            {
                _clipMoodTalkLookup = new Dictionary<DialogMood, string>();
                _clipMoodTalkLookup.Add(DialogMood.Happy, ANIM_HAPPY_TALK);
                _clipMoodTalkLookup.Add(DialogMood.Sad, ANIM_SAD_TALK);
                _clipMoodTalkLookup.Add(DialogMood.Angry, ANIM_ANGRY_TALK);
                _clipMoodTalkLookup.Add(DialogMood.Normal, ANIM_NORMAL_TALK);
                _clipMoodTalkLookup.Add(DialogMood.Scared, ANIM_SCARED_TALK);
            }
            _clips = new UITinyAnimClip[] {
                talkAnim,
                talkAnimHappy,
                talkAnimSad,
                talkAnimScared,
                talkAnimAngry,

                idleAnimHappy,
                idleAnimSad,
                idleAnimAngry,
                idleAnimNormal,
                idleAnimScared
            };
        }
        #endregion
    }
}
