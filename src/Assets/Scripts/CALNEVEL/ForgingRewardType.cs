/*
 * Forging reward tiers: None 0, then Basic 1 up to Legendary 5.
 */
namespace CALNEVEL
{
    public enum ForgingRewardType
    {
        None,
        ForgingGearBasic,
        ForgingGearMagical,
        ForgingGearRare,
        ForgingGearMythic,
        ForgingGearLegendary,
    }
}
