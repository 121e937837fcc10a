/*
 * Maps each forging reward tier to the UI look of the matching gear rarity: label colour, frame
 * sprite name and blacksmith icon sprite name. The five gear tiers map in order from Basic to
 * Legendary. Unknown reward types are handled differently by each method.
 */
namespace CALNEVEL
{
    public static class ForgingRewardTypeExtensions
    {
        public static UILabelColorType GetRarityColorType(this ForgingRewardType type)
        {
            switch (type)
            {
                case ForgingRewardType.ForgingGearBasic:
                    return  Rarity.Basic.GetRarityColorType();
                case ForgingRewardType.ForgingGearMagical:
                    return Rarity.Magical.GetRarityColorType();
                case ForgingRewardType.ForgingGearRare:
                    return Rarity.Rare.GetRarityColorType();
                case ForgingRewardType.ForgingGearMythic:
                    return Rarity.Mythic.GetRarityColorType();
                case ForgingRewardType.ForgingGearLegendary:
                    return Rarity.Legendary.GetRarityColorType();
                // Any other reward type falls back to the Basic colour, so a colour is always
                // returned.
                default:
                    return Rarity.Basic.GetRarityColorType();
            }
        }

        public static string GetFrameName(this ForgingRewardType type)
        {
            switch (type)
            {
                case ForgingRewardType.ForgingGearBasic:
                    return Rarity.Basic.GetRarityFrameName();
                case ForgingRewardType.ForgingGearMagical:
                    return Rarity.Magical.GetRarityFrameName();
                case ForgingRewardType.ForgingGearRare:
                    return Rarity.Rare.GetRarityFrameName();
                case ForgingRewardType.ForgingGearMythic:
                    return Rarity.Mythic.GetRarityFrameName();
                case ForgingRewardType.ForgingGearLegendary:
                    return Rarity.Legendary.GetRarityFrameName();
                // Unlike the colour lookup, an unknown type gets no frame and returns an empty
                // name.
                default:
                    return string.Empty;
            }
        }

        public static string GetIconName(this ForgingRewardType type)
        {
            switch (type)
            {
                // Icon names follow tier order, 0 for Basic through 4 for Legendary. Unknown types
                // return an empty string.
                case ForgingRewardType.ForgingGearBasic:
                    return "blacksmith_icon_0";
                case ForgingRewardType.ForgingGearMagical:
                    return "blacksmith_icon_1";
                case ForgingRewardType.ForgingGearRare:
                    return "blacksmith_icon_2";
                case ForgingRewardType.ForgingGearMythic:
                    return "blacksmith_icon_3";
                case ForgingRewardType.ForgingGearLegendary:
                    return "blacksmith_icon_4";
                default:
                    return string.Empty;
            }
        }
    }
}
