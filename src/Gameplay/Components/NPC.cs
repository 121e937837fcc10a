/*
 * Wraps an existing scene prop as a non-player character. The constructor finds the first current
 * prop of the given type, binds its transform and animator, and loads the character's clips from
 * the cutscene data. PlayAnimation then plays named clips on that animator, optionally returning
 * to an idle clip afterwards.
 */
using UnityEngine;
using PRIDALIN;
using PRIDALIN.DQ2;

namespace CALNEVEL
{
    public class NPC
    {
        public Transform transform;
        public GenEffect visual;
        public TinyAnimator animator;
        public string CurrentAnimationKey { get { return animator.CurrentAnimationKey; } }

        public NPCDef currentDef;

        public NPC(GenEffectType propType, Character def)
        {
            InitFromProp(propType, def);
        }

        public void InitFromProp(GenEffectType propType, Character character)
        {
            visual = null;

            var props = Game.GetCurrentPropsOfType(propType);

            // When no prop of the type exists, only a log entry is made, and the transform,
            // animator and definition are not assigned.
            if (props.Count > 0)
            {
                visual = props[0];
                transform = visual.GenEffect_T;
                currentDef = Game.def.cutSceneData.GetNPCDef(character);

                animator = visual.Sprite_TinyAnimator;
                // Clearing first means the animator holds only this character's clips.
                animator.ClearClips();
                currentDef.SetTinyAnimatorClips(animator);
            }
            else
            {
                Game.Log(true, null, this);
            }
        }

        public void PlayAnimation(string animation, bool idleAfter = true, System.Action completeCallback = null)
        {
            // Nothing plays unless the animator is bound, the prop is active and the clip exists,
            // and the clip plays once at normal speed.
            if (animator != null
                && visual.isActiveAndEnabled
                && animator.HasClip(animation))
            {
                animator.onFinished = completeCallback;
                // The wrapper runs the caller's callback and then plays IdleDown with idleAfter
                // false, so the idle clip does not chain again.
                if (idleAfter) { 
                    animator.onFinished = () => { completeCallback?.Invoke(); PlayAnimation("IdleDown", false, null); };
                }
                float speed = 1f;
                bool loop = false;
                bool revert = false;

                TinyAnimationClip appliedClip;
                animator.PlayAnimationName(animation, out appliedClip, revert, speed, loop, false, false);
            }
            else
            {
                Game.Log(true);
            }
        }
    }
}
