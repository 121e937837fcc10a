using PRIDALIN;
using UnityEngine;

namespace CALNEVEL
{
	public static class RarityExtensions
	{
		public static UILabelColorType GetRarityColorType(this Rarity rarity)
		{
			switch (rarity)
			{
				case Rarity.Magical:
					return UILabelColorType.RarityMagical;
				case Rarity.Rare:
					return UILabelColorType.RarityRare;
				case Rarity.Mythic:
					return UILabelColorType.RarityMythic;
				case Rarity.Legendary:
					return UILabelColorType.Orange;
				default:
					return UILabelColorType.White;
			}
		}

		public static UILabelStrokeType GetRarityStrokeType(this Rarity rarity)
		{
			switch (rarity)
			{
				case Rarity.Magical:
					return UILabelStrokeType.RarityMagical;
				case Rarity.Rare:
					return UILabelStrokeType.RarityRare;
				case Rarity.Mythic:
					return UILabelStrokeType.RarityMythic;
				case Rarity.Legendary:
					return UILabelStrokeType.Brown;
				default:
					return UILabelStrokeType.Black;
			}
		}

		public static Color GetRarityColor(this Rarity rarity)
		{
			switch (rarity)
			{
				case Rarity.Magical:
					return new Color(0.4f, 0.85f, 0.3f);
				case Rarity.Rare:
					return new Color(0.3f, 0.6f, 1f);
				case Rarity.Mythic:
					return new Color(0.75f, 0.4f, 1f);
				case Rarity.Legendary:
					return new Color(1f, 0.6f, 0.15f);
				default:
					return Color.white;
			}
		}

		public static Color GetRarityStrokeColor(this Rarity rarity)
		{
			switch (rarity)
			{
				case Rarity.Magical:
					return new Color(0.1f, 0.3f, 0.05f);
				case Rarity.Rare:
					return new Color(0.05f, 0.15f, 0.4f);
				case Rarity.Mythic:
					return new Color(0.25f, 0.05f, 0.35f);
				case Rarity.Legendary:
					return new Color(0.4f, 0.2f, 0.05f);
				default:
					return Color.black;
			}
		}

		public static string GetRarityFrameName(this Rarity rarity)
		{
			return "slot_" + rarity.ToString().ToLower();
		}

		public static string GetRarityIcon(this Rarity rarity)
		{
			return "icon_rarity_" + rarity.ToString().ToLower();
		}

		public static string LocalizedName(this Rarity rarity)
		{
			return LocalizationManager.GetText("ui_common_rarity_" + ((int)rarity).ToString());
		}

		public static SoundFXType GetRarityEquipSound(this Rarity rarity)
		{
			switch (rarity)
			{
				case Rarity.Magical:
					return SoundFXType.UiEquipGearMagical;
				case Rarity.Rare:
					return SoundFXType.UiEquipGearRare;
				case Rarity.Mythic:
					return SoundFXType.UiEquipGearMythic;
				case Rarity.Legendary:
					return SoundFXType.UiEquipGearLegendary;
				default:
					return SoundFXType.UiEquipGearBasic;
			}
		}

		public static TinyAnimationClip GetChestDropletClip(this Rarity rarity)
		{
			return AnimationCache.GetClip("Animations/Droplets/chest_" + rarity.ToString().ToLower());
		}

		public static TinyAnimationClip GetChestDropletBounceClip(this Rarity rarity)
		{
			return AnimationCache.GetClip("Animations/Droplets/chest_" + rarity.ToString().ToLower() + "_bounce");
		}
	}
}
