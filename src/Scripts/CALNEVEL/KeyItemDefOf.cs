namespace CALNEVEL
{
    public enum KeyItemDefOf
    {
        KeyItemHeroChronicle = 21
    }
}
