using System.Collections.Generic;

namespace CALNEVEL.Utils
{
	public static class Array
	{
		/// <summary>
		/// Returns the index for chance array.
		/// Usage: Pass array of chances and use the returned index on another array for a weighted experience.
		/// </summary>
		/// <param name="chances"></param>
		/// <returns></returns>
		public static int Weights(IList<int> chances)
		{
			int sum = 0;
			int totalWeight = 0;
			for (int i = 0; i < chances.Count; i++)
			{
				totalWeight += chances[i];
			}
			var rnd = UnityEngine.Random.Range(0, totalWeight);

			for (int i = 0; i < chances.Count; i++)
			{
				sum += chances[i];
				if (rnd < sum)
					return i;
			}

			return 0;
		}
	}
}
