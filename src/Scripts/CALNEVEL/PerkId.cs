namespace CALNEVEL
{
    // gear perk def ids that spawn a companion
    public enum PerkId
    {
        Val_She_Goes = 250,
        Ghoulish_Quirk = 251
    }
}
