namespace CALNEVEL
{
    public static class GearPerkId
    {
        public const int ShadowTouch = 252;
    }
}
