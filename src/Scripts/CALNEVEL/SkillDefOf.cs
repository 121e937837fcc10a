namespace CALNEVEL
{
    public enum SkillDefOf
    {
        Root = -1
    }
}
