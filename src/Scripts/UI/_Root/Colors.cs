using UnityEngine;

namespace CALNEVEL
{
	// colours shared by the UI code
	public static class Colors
	{
		public static readonly Color WHITE_CLEAR = new Color(1f, 1f, 1f, 0f);
		public static readonly Color NORMAL_COLOR = Color.white;
		public static readonly Color DISABLED_COLOR = new Color(0.5f, 0.5f, 0.5f, 1f);
		public static readonly Color BIGTIME_DISABLED_COLOR = new Color(0.35f, 0.35f, 0.35f, 1f);
		public static readonly Color MASSIVELY_DISABLED_COLOR = new Color(0.2f, 0.2f, 0.2f, 1f);
		public static readonly Color darkGreyHalfA = new Color(0.25f, 0.25f, 0.25f, 0.5f);
		public static readonly Color lightGreyHalfA = new Color(0.75f, 0.75f, 0.75f, 0.5f);

		// NGUI colour codes ("rrggbb") of each Rarity, for [rrggbb]text[-] markup
		public static string[] HEX_Rarity;

		public static void Init()
		{
			HEX_Rarity = new string[(int)Rarity.Count];
			for (int i = 0; i < HEX_Rarity.Length; i++)
			{
				Color c = ((Rarity)i).GetRarityColor();
				HEX_Rarity[i] = ToHex(c.r) + ToHex(c.g) + ToHex(c.b);
			}
		}

		static string ToHex(float channel)
		{
			return Mathf.RoundToInt(Mathf.Clamp01(channel) * 255f).ToString("x2");
		}
	}
}
