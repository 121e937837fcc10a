using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
    // the splatters a monster can leave on the screen; monsters pick one by index (MonsterDef.screenSplatterVariants)
    [Serializable]
    public class ScreenSplatterSettings
    {
        public List<Sprite> variants = new List<Sprite>();
        public float displayTime = 1f;
        public float fadeOutTime = 0.5f;
    }
}
