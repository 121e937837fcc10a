namespace CALNEVEL.Utils
{
	public static class Random
	{
		public static bool Bool()
		{
			return UnityEngine.Random.value < 0.5f;
		}

		// chance is a percentage, 0 to 100
		public static bool PassesRandomRoll(float chance)
		{
			return UnityEngine.Random.Range(0f, 100f) < chance;
		}
	}
}
