using UnityEngine;

namespace CALNEVEL
{
    // our own internal representation of a force (since we arent using a physics engine, we just need to do the simplest jagged force method to match retro behaviour)
    public struct Force
    {
        public Vector2 forceVector;
        public Vector2 deccel;
        public float time;

        /// <summary>
        /// Adds deccel*dt to the force on each call. A component is clamped at zero instead of
        /// reversing once deccel pushes it past zero. For example, x=5, deccel.x=-20, dt=0.1 gives
        /// 3, 1, then 0. The return value is false, with the force unchanged, when deccel is zero.
        /// </summary>
        public bool TryApplyDecceleration(float dt)
        {
            bool hasDeccel = deccel != Vector2.zero;
            if (hasDeccel)
            {
                var change = deccel * dt;
                forceVector = new Vector2(forceVector.x + change.x, forceVector.y + change.y);

                if( deccel.x < 0)
                {
                    if (forceVector.x < 0)
                        forceVector.x = 0;
                }
                else if (deccel.x > 0)
                {
                    if (forceVector.x > 0)
                        forceVector.x = 0;
                }

                if (deccel.y < 0)
                {
                    if (forceVector.y < 0)
                        forceVector.y = 0;
                }
                else if (deccel.y > 0)
                {
                    if (forceVector.y > 0)
                        forceVector.y = 0;
                }
            }
            
            return hasDeccel;
        }

    }

}
