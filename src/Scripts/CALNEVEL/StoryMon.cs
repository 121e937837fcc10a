namespace CALNEVEL
{
    // monster def ids of the monsters the story bosses summon
    public enum StoryMon
    {
        ToughGoblin = 1001,
        RareGoblin = 1002,
        GrumpyGoblin = 1003
    }
}
