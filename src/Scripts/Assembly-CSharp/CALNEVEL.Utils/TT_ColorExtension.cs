using UnityEngine;

namespace CALNEVEL
{
	public static class TT_ColorExtension
	{
		public static Color SetAlpha(this Color c, float alpha)
		{
			return new Color(c.r, c.g, c.b, alpha);
		}
	}
}
