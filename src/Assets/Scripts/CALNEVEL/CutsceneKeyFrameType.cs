/*
 * Keyframe types each take one bit, from 1 to 8192, with None zero, so several can share one
 * integer mask.
 */
namespace CALNEVEL
{
    public enum CutsceneKeyFrameType
    {
        None = 0,
        Activation = 1,
        Animation = 2,
        Blocking = 4,
        Trail = 8,
        Fade = 16,
        REUSE_CHARLIE = 32,
        REUSE_BAKER = 64,
        Dialogue = 128,
        GenEffect = 256,
        REUSE_ALPHA = 512,
        SoundEffect = 1024,
        Music = 2048,
        Shake = 4096,
        ColorTint = 8192
    }
}
