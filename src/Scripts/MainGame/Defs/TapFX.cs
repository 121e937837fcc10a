using System;

namespace CALNEVEL
{
    [Serializable]
    public class TapFX
    {
        public float speed = 1f;
        public float scale = 1f;
    }
}
