namespace CALNEVEL
{
    public static class DefIDs
    {
        public const int XP_Bup = BlessingDef.XP_BONUS_ID;
    }
}
