/*
 * Spawns obstacles around a parent transform, either each time a timer runs out or each time the
 * parent has travelled a set distance. Init turns a serialized template into a live copy, binds
 * the parent and resets the runtime counters. Tick is then called every frame on that copy and
 * calls EmitObstacle when a threshold is reached. EmitObstacle picks a random point on a line
 * across the parent and hands one of the configured obstacle types to Game.CreateObstacle.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace CALNEVEL
{
    [Serializable]
    public class ObstacleEmitter : ICloneable
    {
        [NonSerialized] public Transform parent;
        public Vec2 emitPosition;

        public float emitDelay;
        public float emitRate;
        public float emitWidth;

        public bool useEmitDistance;
        public float emitDist;
        public float emitDistMin;
        public float emitDistMax;

        public List<ObstacleType> obstacleTypes = new List<ObstacleType>();

        [NonSerialized] public float curEmitTime;
        [NonSerialized] public float curEmitDist;

        [NonSerialized] public Vector2 lastPos;

        [NonSerialized] public float curEmitDelay;

        public ObstacleEmitter() { }

        /// <summary>
        /// Returns null when no obstacle types are configured, so callers must check the result.
        /// MemberwiseClone makes a shallow copy, so the copy's obstacleTypes is the same list
        /// object as the template's.
        /// </summary>
        public ObstacleEmitter Init(Transform parent)
        {
            ObstacleEmitter retVal = null;

            if (obstacleTypes.Count > 0)
            {
                retVal = CloneIt();

                retVal.parent = parent;
                retVal.curEmitTime = emitRate;
                retVal.curEmitDelay = emitDelay;
                retVal.useEmitDistance = useEmitDistance;
                // With emitDistMax above zero, the threshold is drawn from emitDistMin to
                // emitDistMax, so 4 to 8 might give 6.3. Otherwise the fixed emitDist is kept.
                retVal.emitDist = emitDistMax > 0 ? UnityEngine.Random.Range(emitDistMin, emitDistMax) : emitDist;
                retVal.emitDistMin = emitDistMin;
                retVal.emitDistMax = emitDistMax;
                retVal.lastPos = parent.transform.position;
            }

            return retVal;
        }

        public void Tick(float dt)
        {
            if (obstacleTypes.Count == 0)
                return;

            if (useEmitDistance)
            {
                if (curEmitDelay <= 0)
                {
                    Vector2 currentPos = parent.transform.position;
                    // lastPos is not updated while the initial delay counts down. The first step
                    // counted after the delay therefore covers all movement since Init.
                    curEmitDist += Vector2.Distance(lastPos, currentPos);

                    if (curEmitDist >= emitDist)
                    {
                        emitDist = emitDistMax > 0 ? UnityEngine.Random.Range(emitDistMin, emitDistMax) : emitDist;
                        curEmitDist = 0;
                        EmitObstacle();
                        curEmitTime = emitRate;
                    }
                    lastPos = currentPos;
                }
                else
                {
                    curEmitDelay -= dt;
                }     
            }
            else if (curEmitDelay <= 0)
            {
                // In timer mode an obstacle is emitted when Game.DecrementTimer reports on
                // curEmitTime, and the timer is then refilled to emitRate.
                if (Game.DecrementTimer(ref curEmitTime, dt))
                {
                    EmitObstacle();
                    curEmitTime = emitRate;
                }
            }
            else
            {
                curEmitDelay -= dt;
            }      
        }

        public void EmitObstacle()
        {
            Vector2 parentRightRotated = parent.right;
            // Transform.right is a unit vector, so the emit line reaches emitWidth to each side, 2
            // × emitWidth in total. For example, center (5,0), right (1,0) and emitWidth 2 give
            // extents (3,0) and (7,0), and a scalar of 0.25 spawns at (4,0).
            Vector2 emitPointOffset = parentRightRotated * emitWidth;
            Vector2 sweepCenter = parent.position.AddOffset(emitPosition.ToVector2());
            Vector2 leftExtent = sweepCenter - emitPointOffset;
            Vector2 rightExtent = sweepCenter + emitPointOffset;
            float sweepScalar = UnityEngine.Random.Range(0f, 1f);
            Vector2 spawnPoint = Vector2.Lerp(leftExtent, rightExtent, sweepScalar);

            ObstacleType toEmit = obstacleTypes.RandElement();
            Game.CreateObstacle(spawnPoint, toEmit);
        }

        public ObstacleEmitter CloneIt()
        {
            return this.Clone() as ObstacleEmitter;
        }

        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
