/*
 * Declares what every loot drop supplies: its LootDropType and rarity, a display name with label
 * color, stroke and effect colors, and icon sprite names plus a big-icon atlas. Initialize is
 * declared alongside these queries.
 */
using UnityEngine;

namespace CALNEVEL
{
    public interface ILootDrop
    {
        #region public methods
        LootDropType GetLootDropType();

        void Initialize();

        string GetLootDropName();

        UILabelColorType GetLootDropNameColorType();

        UILabelStrokeType GetLootDropNameStrokeType();

        string GetLootDropIconSpriteName();

        string GetLootDropMiniLootName();

        /// <summary>
        /// Returns an actual UnityEngine.Sprite, unlike the other icon members, which return sprite
        /// names or an atlas.
        /// </summary>
        UnityEngine.Sprite ExtractSpriteInst();

        Rarity GetLootDropRarity();

        UIAtlas GetLootDropBigIconAtlas();

        string GetLootDropBigIconSpriteName();

        Color GetLootDropNameColor();

        Color GetLootDropNameEffectColor();
        #endregion
    }
}
