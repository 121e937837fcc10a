namespace CALNEVEL
{
    // item def ids, one per BattleItem_<id> class
    public enum ItemId
    {
        HpPotion = 0,
        ApPotion = 1,
        HpApPotion = 2,
        RevivePotion = 4,
        InvincibilityPotion = 5,
        RareCrystalHelm = 7,
        RareCrystalArmor = 8,
        RareCrystalOrb = 9,
        EpicCrystalHelm = 10,
        EpicCrystalArmor = 11,
        EpicCrystalOrb = 12,
        HpApPotionGroup = 13,
        SuperInvincibilityPotion = 14,
        LegendaryCrystalHelm = 15,
        LegendaryCrystalArmor = 16,
        LegendaryCrystalOrb = 17,
        PartyPopper = 19,
        SmallTreasureChest = 31,
        SadIceCreamSundae = 80,
        RagingYellowTail = 84,
        MegaMoneyPurple = 85,
        ArchFiend = 86,
        MegaPhoenix = 87,
        DemonOrb = 88,
        GuildPowerupRelic = 120,
        LightningRune = 128,
        ChaosRune = 129
    }
}
