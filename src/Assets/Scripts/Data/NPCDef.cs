/*
 * Holds an NPC's look and movement settings and its animation clips, and pairs each clip with a
 * string key for an animator. CacheClips builds two parallel arrays: the sixteen fixed clips in
 * declaration order, followed by every entry of otherAnims. Each public method builds the cache on
 * first use and then reads it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using PRIDALIN;
using PRIDALIN.DQ2;

namespace CALNEVEL
{
    [Serializable]
    public class NPCDef
    {
        #region Data

        public Character        character;
        public ActorShadowType  shadow;
        public float            movementSpeed;
        public Color          thematicColor = Color.white;
        public Sprite paletteSprite;
        public int paletteVariation;

        public TinyAnimationClip WalkLeft;
        public TinyAnimationClip WalkRight;
        public TinyAnimationClip WalkUp;
        public TinyAnimationClip WalkDown;
        public TinyAnimationClip IdleDown;
        public TinyAnimationClip IdleUp;
        public TinyAnimationClip IdleLeft;
        public TinyAnimationClip IdleRight;
        public TinyAnimationClip Surprise;
        public TinyAnimationClip Cheer;
        public TinyAnimationClip Angry;
        public TinyAnimationClip Laugh;
        public TinyAnimationClip Whistle;
        public TinyAnimationClip Die;
        public TinyAnimationClip meleeAttack;
        public TinyAnimationClip distressed;

        /// <summary>
        /// Extra named clips appended after the fixed sixteen; this must not be null when the cache
        /// is built, since its Length is read.
        /// </summary>
        public TinyAnimationKey[] otherAnims;

        // For optimization
        private TinyAnimationClip[] _animationClips;
        /// <summary>
        /// Parallel to _animationClips: the key at an index names the clip at the same index.
        /// </summary>
        private string[] _animKeys;

        #endregion

        #region Anim Keys

        public const string ANIM_WALKLEFT = "WalkLeft";
        public const string ANIM_WALKRIGHT = "WalkRight";
        public const string ANIM_WALKUP = "WalkUp";
        public const string ANIM_WALKDOWN = "WalkDown";
        public const string ANIM_IDLEDOWN = "IdleDown";
        public const string ANIM_IDLEUP = "IdleUp";
        public const string ANIM_IDLELEFT = "IdleLeft";
        public const string ANIM_IDLERIGHT = "IdleRight";
        public const string ANIM_SURPRISE = "Surprise";
        public const string ANIM_CHEER = "Cheer";
        public const string ANIM_ANGRY = "Angry";
        public const string ANIM_LAUGH = "Laugh";
        public const string ANIM_WHISTLE = "Whistle";
        public const string ANIM_DIE = "Die";
        public const string ANIM_MELEEATTACK = "meleeAttack";
        /// <summary>
        /// The key for the distressed clip is "Distress", not the field name.
        /// </summary>
        public const string ANIM_DISTRESSED = "Distress";

        #endregion

        #region Methods

        private void CacheClips()
        {
            // Built only while no non-empty array exists, so clip fields or otherAnims changed
            // afterwards are not picked up.
            if(_animationClips==null || _animationClips.Length==0)
            {
                List<TinyAnimationClip> clips = new List<TinyAnimationClip>
                {
                    WalkLeft,
                    WalkRight,
                    WalkUp,
                    WalkDown,
                    IdleDown,
                    IdleUp,
                    IdleLeft,
                    IdleRight,
                    Surprise,
                    Cheer,
                    Angry,
                    Laugh,
                    Whistle,
                    Die,
                    meleeAttack,
                    distressed
                };

                List<string> keys = new List<string>
                {
                    ANIM_WALKLEFT,
                    ANIM_WALKRIGHT,
                    ANIM_WALKUP,
                    ANIM_WALKDOWN,
                    ANIM_IDLEDOWN,
                    ANIM_IDLEUP,
                    ANIM_IDLELEFT,
                    ANIM_IDLERIGHT,
                    ANIM_SURPRISE,
                    ANIM_CHEER,
                    ANIM_ANGRY,
                    ANIM_LAUGH,
                    ANIM_WHISTLE,
                    ANIM_DIE,
                    ANIM_MELEEATTACK,
                    ANIM_DISTRESSED
                };

                // Each extra clip goes in at the same index as its name, keeping the two lists
                // aligned; an extra with the same name as a fixed key lands after it.
                for(int i=0; i<otherAnims.Length;++i)
                {
                    clips.Add(otherAnims[i].clip);
                    keys.Add(otherAnims[i].name);
                }

                _animationClips = clips.ToArray();
                _animKeys = keys.ToArray();
            }
        }
        /// <summary>
        /// Clears the animator and passes it the cached pairs, with any unassigned fixed clip
        /// present as a null entry.
        /// </summary>
        public void SetTinyAnimatorClips(TinyAnimator animator)
        {
            CacheClips();

            animator.ClearClips();

            animator.AddClipsIfNotNull(_animKeys, _animationClips);
        }

        /// <summary>
        /// Linear search that returns the first match, so a fixed key shadows an otherAnims entry
        /// of the same name; returns null when no key matches.
        /// </summary>
        public TinyAnimationClip GetAnimClipByName(string name)
        {
            CacheClips();

            for(int i=0; i<_animKeys.Length; ++i)
                if(_animKeys[i]==name)
                    return _animationClips[i];

            return null;
        }

        /// <summary>
        /// This is for determining what animations actually exist on the npc
        /// </summary>
        public string[] GetAnimationNames()
        {
            // Returns the cached key array itself, not a copy, and it lists all sixteen fixed keys
            // whether or not their clips are assigned.
            CacheClips();

            return _animKeys;
        }
        #endregion
    }
}
