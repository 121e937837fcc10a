/*
 * Declares a map node component: it can be reset and ticked each frame, reports whether it may
 * spawn (also during credits), and Spawn returns a GameObject.
 */
using UnityEngine;

namespace CALNEVEL
{
    public interface INodeComponent
    {
        #region public methods
        void Reset();

        bool CanSpawn();

        bool CanSpawnDuringCredits();

        GameObject Spawn();

        void Tick(float dt);
        #endregion
    }
}
