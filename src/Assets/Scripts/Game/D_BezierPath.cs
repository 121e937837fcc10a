/*
 * BouncyThing moves an object along a flat direction while its icon child hops up and down under
 * gravity. A shadow sprite is picked by height, and the object is flagged dead once its bounces
 * come too close together. BouncyThingData holds the tunable values for this. Cache keeps assets
 * loaded by resource path, so later requests for a path return the same object without loading it
 * again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using PRIDALIN;

namespace CALNEVEL
{
    public class BouncyThing
    {
        public Transform mainT;
        public Transform iconT;
        public SpriteRenderer shadowSpriteRenderer;
        public BouncyThingData data;

        public float currentBounceTime;

        public float curYVelocity;
        public Vector2 dir;

        public bool dead;

        public BouncyThing(Transform mainT, Transform iconT, SpriteRenderer shadowSpriteRenderer)
        {
            this.mainT = mainT;
            this.iconT = iconT;
            this.shadowSpriteRenderer = shadowSpriteRenderer;
        }

        public void Init(BouncyThingData data)
        {
            this.data = data;

            // A deadFall object falls straight down, with zero direction, until it first touches
            // the ground.
            dir = data.deadFall ? Vector2.zero : RandDirection();
            dead = false;
            this.currentBounceTime = 0;

            this.curYVelocity = data.initialYVelocity;
        }

        public void Tick(float dt)
        {
            currentBounceTime += dt;

            float xMove = dir.x * dt * data.speed;
            float yMove = dir.y * dt * data.speed;
            mainT.position = new Vector3(mainT.position.x + xMove, mainT.position.y + yMove);

            // Gravity
            curYVelocity += data.gravity * dt;

            // Icon movement.
            iconT.localPosition = iconT.localPosition.ModY(curYVelocity);
            float height = iconT.localPosition.y;

            if (shadowSpriteRenderer != null)
            {
                shadowSpriteRenderer.sprite = null;
                shadowSpriteRenderer.transform.localPosition = shadowSpriteRenderer.transform.localPosition.SetY(data.shadowYOffset);

                // Shadow

                int shadowLen = data.shadowDist.Length;
                if (Game.SanityCheck(data.shadowDist.Length == data.shadowSprites.Length))
                {
                    // Every threshold the height is below passes, and the last one in the array
                    // wins. If the height is at or above every threshold, the shadow has no
                    // sprite.
                    for (int i = 0; i < shadowLen; i++)
                    {
                        if (height < data.shadowDist[i])
                        {
                            var sprite = data.shadowSprites[i];
                            shadowSpriteRenderer.sprite = sprite;
                        }
                    }
                }
            }
            if (iconT.localPosition.y <= 0)
            {
                if (data.deadFall && dir == Vector2.zero)
                {
                    dir = RandDirection();
                }
                iconT.localPosition = iconT.localPosition.SetY(0);
                // On landing, the vertical speed flips and is scaled by the restitution. For
                // example, -0.2 with 0.5 becomes 0.1.
                curYVelocity = -(curYVelocity * data.coefficientOfRestitution);
                if (currentBounceTime > .1f)
                {
                    Audio.PlaySound(data.bounceSoundFX);
                }

                // A bounce that comes within finishingBounceTime of the previous one ends the
                // motion. For example, with 0.05, a landing 0.03 after the last bounce sets dead.
                if (currentBounceTime > data.finishingBounceTime)
                {
                    currentBounceTime = 0;
                }
                else
                {
                    dead = true;
                }
            }
        }

        private Vector2 RandDirection()
        {
            float xDir = UnityEngine.Random.Range(.3f, 1f);
            float yDir = UnityEngine.Random.Range(.3f, 1f);

            // Each component has a magnitude from 0.3 to 1, so the object always moves a little on
            // both axes.
            return new Vector2((xDir).RandFlip(), (yDir).RandFlip());
        }
    }

    [System.Serializable]
    public class BouncyThingData
    {
        public SoundFXType bounceSoundFX;
        public bool deadFall = false;

        public float initialYHeight;
        public float initialYVelocity = .15f; // .15f

        public Sprite[] shadowSprites;
        public float[] shadowDist;
        public float speed = .75f;
        public float gravity = -.32f; // -.32f;
        public float coefficientOfRestitution = .5f; // .5f;
        public float finishingBounceTime = .05f; // .05

        [Header("Shadow")]
        public float shadowYOffset = -.26f;
    }

    public static class Cache
    {
        static Dictionary<string, UnityEngine.Object> cache = new Dictionary<string, UnityEngine.Object>();

        public static T Get<T>(string resourcePath) where T : UnityEngine.Object
        {
            UnityEngine.Object t;
            // The key is the path alone, whatever T is asked for. A failed load isn't stored, so
            // it is tried again on the next call, and a cached object of another type comes back
            // as null.
            if (!cache.TryGetValue(resourcePath, out t))
            {
                t = Game.LoadRes<T>(resourcePath);
                if (t != null)
                {
                    cache.Add(resourcePath, t);
                }
            }

            return t as T;
        }
    }
}
