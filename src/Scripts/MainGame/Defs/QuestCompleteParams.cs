using System;

namespace CALNEVEL
{
    // timing of the banner shown on screen
    [Serializable]
    public class QuestCompleteParams
    {
        public float fadeInTime = 0.3f;
        public float displayTime = 2f;
        public float fadeOutTime = 0.3f;
    }
}
