using UnityEngine;
using System;
using System.Collections.Generic;

namespace CALNEVEL
{
    /// <summary>
    /// The def that holds ui prop data.
    /// </summary>
    [System.Serializable]
    public class UIPropDef
    {
        public Color timeLineColor = new Color(0.8f, 0.4f, 0.68235296f);
        /// <summary> the ID of the def.</summary>
        public int id;
        /// <summary> the name of the ui prop in the scene</summary>
        public string inSceneName;
        /// <summary> the animation defs for the prop.</summary>
        public UIAnimationKey[] animations;
        /// <summary> the initial sprite to be displayed. (Uses string as we don't want to control what sprites are designated.)</summary>
        public string initialSprite;
        /// <summary> the atlas to be used for all sprites on the prop</summary>
        public UIAtlas atlas;
        /// <summary> width value for placeholder in editor.</summary>
        public int width;
        ///<summary> height value for placeholder in editor.</summary>
        public int height;
        /// <summary>
        /// These fields are not serialized, so both tables are null until SetAnimations builds them
        /// at runtime.
        /// </summary>
        [NonSerialized]
        public Dictionary<string, UIAnimationType> legacyLookup;
        [NonSerialized]
        public Dictionary<string, UIAnimator> mixedLookup;
        
        /// <summary>
        /// This will iterate through the animators associated with the prop to generate the lookup table
        /// </summary>
        /// <param name="animator">The Tiny Animator we will generate clips on.</param>
        public void SetAnimations(UITinyAnimator animator)
        {

            // Both tables are rebuilt from scratch on each call, so a respawned prop never keeps
            // stale entries.
            legacyLookup = new Dictionary<string, UIAnimationType>();
            mixedLookup = new Dictionary<string, UIAnimator>();
            // A null animator only skips the clearing; a Clip entry still calls AddClip with it.
            if(animator != null)
            {
                animator.ClearClips();
            }
            for (int i = 0; i < animations.Length; i++)
            {
                if(animations[i].uiAnimator == UIAnimator.Legacy)
                {
                    // Names must be unique. A repeated Legacy name throws here, and any other
                    // repeated name throws at the mixedLookup.Add below.
                    legacyLookup.Add(animations[i].name, animations[i].legacyType);
                }
                else
                {
                    animations[i].AddClip(animator);
                }
                mixedLookup.Add(animations[i].name, animations[i].uiAnimator);
                
            }
        }

        /// <summary>
        /// A linear search that returns the first match, or null. It doesn't depend on
        /// SetAnimations having run.
        /// </summary>
        public UIAnimationKey GetAnimClipByName(string name)
        {
            for (int i = 0; i < animations.Length; i++)
            {
                if (animations[i].name == name)
                {
                    return animations[i];
                }
            }
            return null;
        }

        public string[] GetAnimationNames()
        {
            // Names come back in the same order as animations.
            string[] toReturn = new string[animations.Length];

            for (int i = 0; i < animations.Length; i++)
            {
                toReturn[i] = animations[i].name;
            }
            return toReturn;
        }
    }
}
