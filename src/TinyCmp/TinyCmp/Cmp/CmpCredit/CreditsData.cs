using System;
using UnityEngine;

namespace CALNEVEL
{
    [Serializable]
    public class CreditsData
    {
        public float fadeInTime;
        public float fadeOutTime;
        public AnimationCurve creditsInCurve;
        public AnimationCurve creditsOutCurve;
    }
}
