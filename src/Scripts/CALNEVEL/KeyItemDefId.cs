namespace CALNEVEL
{
    public static class KeyItemDefId
    {
        public const int RenownedStone = (int)KeyItemTypes.RenownStone;
    }
}
