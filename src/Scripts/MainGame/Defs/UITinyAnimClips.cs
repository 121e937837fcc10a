using System;

namespace CALNEVEL
{
    [Serializable]
    public class UITinyAnimClips
    {
        public UITinyAnimClip coinsClip;
    }
}
