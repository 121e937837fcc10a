using UnityEngine;

namespace CALNEVEL
{
    /// <summary>
    /// This is the object that will hold the Key name to Clip relationship to
    /// each instance of a tiny animator.
    /// </summary>
    [System.Serializable]
    public class UIAnimationKey {

        /// <summary>
        /// The name of the clip, also used as the dictionary key to take you to this clip.
        /// </summary>
        public string name;
        
        /// <summary>
        /// This is the animator to be used for this specific clip.
        /// </summary>
        public UIAnimator uiAnimator;

        /// <summary>
        /// When Using the Legacy Animator this is the type you will use to animate the prop, do not change when Clip animator is used.
        /// </summary>
        [ConditionalDefField (variableToCheck="uiAnimator", watchValue="Legacy", underCondition = ConditionComparison.Equalto)]
        public UIAnimationType legacyType;

        /// <summary>
        /// Using the clip animator for the NGUI render, this is the clip that will be used to animator the prop.
        /// </summary>
        [ConditionalDefField (variableToCheck="uiAnimator", watchValue="Clip", underCondition = ConditionComparison.Equalto)]
        public UITinyAnimClip animClip;

        /// <summary>
        /// Used to add the clip to the animator on the prop, when that specific prop is spawned.
        /// </summary>
        /// <param name="animator">The Animator that will be used when the prop is spawned in.</param>
        public void AddClip(UITinyAnimator animator)
        {
            // Only Clip entries register a clip. Legacy entries are read from
            // UIPropDef.legacyLookup instead, and any other value adds nothing.
            switch(uiAnimator)
            {
                case(UIAnimator.Clip):
                    // The clip is registered under name. The animator must not be null here, or
                    // the call throws.
                    animator.AddClip(name, animClip);
                    break;
            }
        }
    }
}
