/*
 * Two small pooled UI animation sprites. CmpEmber starts its looping ember animation on every
 * Spawn and can fade itself out through a coroutine the caller runs. CmpParticle sets its sprite
 * depth on spawn and hooks the animation's finish callback to Destroy. A played animation
 * therefore returns itself to the pool once it ends. Both return to the pool in Destroy.
 */
namespace CALNEVEL
{
    using System.Collections;
    using CALNEVEL.Utils;
    using UnityEngine;

    public class CmpEmber : TinyCmp
    {
        public const string cmpName = "CmpEmber";
        public UISprite sprite;
        public TinyUIAnim uiAnim;
        public static GameObject prefab;

        public static CmpEmber Spawn(Transform parent)
        {
            CmpEmber anim = UIComponents.ObjFromPrefab<CmpEmber>(ref prefab, cmpName, parent) as CmpEmber;

            if (anim.sprite == null)
            {
                anim.name = cmpName;
                anim.sprite = anim.GetComponent<UISprite>();
                anim.uiAnim = anim.GetComponent<TinyUIAnim>();
            }

            anim.uiAnim.PlayAnimation(UIAnimationType.EmberOfLightLoop);
            return anim;
        }

        public void PlayAnimation(UIAnimationType animType)
        {
            // Alpha is reset to 1 because FadeOutCR leaves the sprite fully transparent.
            sprite.alpha = 1;
            uiAnim.PlayAnimation(animType);
        }

        /// <summary>
        /// Only builds the fade from alpha 1 to 0 over 0.5 seconds; the caller has to start it.
        /// </summary>
        public IEnumerator FadeOutCR()
        {
            return Coroutines.Fade(sprite, 1, 0, 0.5f);
        }

        public override void Destroy()
        {
            base.Destroy();
            ObjectPooling.Despawn(this, cmpName);
        }
    }

    public class CmpParticle : TinyCmp
    {
        public const string cmpName = "CmpParticle";
        public UISprite sprite;
        public TinyUIAnim uiAnim;
        public static GameObject prefab;

        public static CmpParticle Spawn(Transform parent, int depth)
        {
            CmpParticle anim = UIComponents.ObjFromPrefab<CmpParticle>(ref prefab, cmpName, parent) as CmpParticle;

            if (anim.sprite == null)
            {
                anim.name = cmpName;
                anim.sprite = anim.GetComponent<UISprite>();
                anim.uiAnim = anim.GetComponent<TinyUIAnim>();
            }

            // The callback is set again on every spawn because Destroy clears it before the object
            // goes back to the pool.
            anim.uiAnim.onAnimationFinished = anim.Destroy;
            anim.sprite.depth = depth;
            return anim;
        }

        public void PlayRandomAnimation(UIAnimationType[] animTypes)
        {
            // Random.Range with ints excludes the upper bound, so any entry of animTypes can be
            // picked.
            uiAnim.PlayAnimation(animTypes[UnityEngine.Random.Range(0, animTypes.Length)]);
        }

        public void PlayAnimation(UIAnimationType animType)
        {
            uiAnim.PlayAnimation(animType);
        }

        public override void Destroy()
        {
            base.Destroy();
            uiAnim.onAnimationFinished = null;
            ObjectPooling.Despawn(this, cmpName);
        }
    }
}
