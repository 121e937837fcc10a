/*
 * Conditions under which a halted cutscene continues; None is the zero default.
 */
namespace CALNEVEL
{
    public enum CutsceneResumeType
    {
        None,
        OnMonsterDeath,
        OnKeyItem,
        OnNodeWarp,
        FromIdle
    }
}
