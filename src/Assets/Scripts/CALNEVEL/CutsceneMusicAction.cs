using System;

namespace CALNEVEL
{
    /// <summary>
    /// Action to be taken on the cutscene's music
    /// </summary>
	public enum CutsceneMusicAction
    {
        /// <summary>
        /// Play is 0, the value of a default-initialized field.
        /// </summary>
        Play,
        CrossFadeIn,
        FadeOut,
        FadeBack,
        Stop
    }
}
