/*
 * Bundles a particle definition, spawn position and wind settings for one spawn.
 */
using UnityEngine;

namespace CALNEVEL
{
    public struct EnviroParticleSpawnRequest
    {
        public EnviroParticleDef particleDef;
        public Vector2 windForce;
        public float windAccel;
        public float windMaxAccel;
        public Vector2 pos;
    }
}
