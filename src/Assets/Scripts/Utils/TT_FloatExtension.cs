using UnityEngine;

namespace CALNEVEL
{
	public static class TT_FloatExtension
	{
		// the value or its negative, at random
		public static float RandFlip(this float value)
		{
			return Utils.Random.Bool() ? value : -value;
		}

		public static float RoundToNearestPixel(this float units, int pixelsPerUnit)
		{
			return Mathf.Round(units * pixelsPerUnit) / pixelsPerUnit;
		}

		// value is a percentage, 0 to 100
		public static bool PassesRandomRoll(this float chance)
		{
			return Utils.Random.PassesRandomRoll(chance);
		}

		public static float Inverse01(this float value)
		{
			return 1f - Mathf.Clamp01(value);
		}
	}
}
