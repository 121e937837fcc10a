namespace CALNEVEL
{
    public enum DialogueTreeId
    {
        // Put enum names here
        // for indexing the dialogue data list.
        None = 0,
        // Tutorial Stage
        MonaTutorial,
        // Dash Town Stage
        MoxyMerchant,
        MixyMerchant,
        AdelynMerchant,
        HalmonMerchant,
        GusMerchant,
        // Mini Bosses Stage
        GoblinQueenEncounter,
        GoblinQueenDefeat,
        DarkElfDruidEncounter,
        DarkElfDruidDefeat,
        ZaruEncounter,
        ZaruDefeat,
        GusEncounter,
        LudvigEncounter,
        RydianEncounter,
        CelinaQuest,
        Trimly_DashTown,
        Elder_DashTown,
        Merchant,
        Gus_House,
        Snux_Outpost,

        Halmon_DashTown,
        Adelyn_DashTown,

        /// <summary>
        /// Since names index the dialogue data list, inserting one mid-enum shifts later indexes;
        /// Count is 24, including None.
        /// </summary>
        Count
    }
}
