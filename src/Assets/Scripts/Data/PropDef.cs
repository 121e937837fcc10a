/*
 * Holds a prop's id, scene name, shadow, palette and timeline color, and its named animation
 * clips; every method walks the animations array directly, with no cache.
 */
using UnityEngine;
using System;
using PRIDALIN;
using PRIDALIN.DQ2;

namespace CALNEVEL
{
    [Serializable]
    public class PropDef
    {
        #region Data

        public int id;
        public string inSceneName;

        public TinyAnimationKey[] animations;
        public ActorShadowType shadow;        public float groundOffset;
        /// <summary>
        /// Channel values are written out of 255 and divided down to the 0–1 range; alpha is fully
        /// opaque.
        /// </summary>
        public Color timeLineColor = new Color(206.0f/255.0f, 151.0f/255.0f, 100.0f/255.0f, 1.0f);        public Sprite paletteSprite;
        public int paletteVariation;
        #endregion

        #region METHODS

        /// <summary>
        /// Passes every entry to AddClip, null clips included.
        /// </summary>
        public void SetTinyAnimatorClips(TinyAnimator animator)
        {
            animator.ClearClips();
            for (int i = 0; i < animations.Length; i++)
            {
                animator.AddClip(animations[i].name, animations[i].clip);
            }
        }

        /// <summary>
        /// The first entry with a matching name wins; returns null when none matches.
        /// </summary>
        public TinyAnimationClip GetAnimClipByName(string name)
        {
            for (int i = 0; i < animations.Length; i++)
            {
                if (animations[i].name == name)
                {
                    return animations[i].clip;
                }
            }
            return null;
        }

        /// <summary>
        /// This is for determining what animations actually exist on the prop
        /// </summary>
        public string[] GetAnimationNames()
        {
            // Builds a new array on each call, in the order of animations.
            string[] names = new string[animations.Length];
            for (int i = 0; i < animations.Length; i++)
            {
                names[i] = animations[i].name;
            }
            return names;
        }
        #endregion
    }
}
