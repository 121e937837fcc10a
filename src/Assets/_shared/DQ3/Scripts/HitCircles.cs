/*
 * Holds the circle colliders of one object and applies position updates, hit tests and enable
 * toggles across the whole list. The hit tests read each collider's stored worldPos and radius.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL 
{
    public class HitCircles
    {
        static System.Action<CircleCollisionObj> ben;
        public List<CircleCollisionObj> circleColliders = new List<CircleCollisionObj>();

        public void UpdatePositions()
        {
            if (circleColliders.Count > 0)
                circleColliders.RunFuncOnAll((x) => { x.UpdateWorldPos(); });
        }

        /// <summary>
        /// Reports whether any enabled circle is hit. Once one hits, the circles after it skip the
        /// check and keep their old lastHitId.
        /// </summary>
        public bool HitWithPlayerWeapon()
        {
            bool ret = false;
            if (circleColliders.Count > 0)
                circleColliders.RunFuncOnAll((x) => {
                if(!ret && x.enabled && Game.HitWithPlayerWeapon(x.worldPos, x.radius, x.lastHitId, out x.lastHitId))
                      ret = true;
                });

            return ret;
        }

        /// <summary>
        /// Becomes true once any enabled circle overlaps the given circle. Disabled circles are
        /// ignored, and an empty list returns false.
        /// </summary>
        public bool CheckCollision(Vector2 worldPos, float radius)
        {
            bool ret = false;
            if (circleColliders.Count > 0)
                circleColliders.RunFuncOnAll((x) => {
                    if (!ret && x.enabled)
                        ret = x.CheckCollision(worldPos, radius);
                });
            return ret;
        }


        public void SetCircleStatus(bool enabled)
        {
            circleColliders.RunFuncOnAll((x) => {x.enabled = enabled;});
        }

        public void SetCircleStatus(int index, bool enabled)
        {
            circleColliders.RunFuncOnIndex(index, (x) => { x.enabled = enabled; } );
        }

    }
}
