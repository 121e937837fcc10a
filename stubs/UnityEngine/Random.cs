// Part of the stand-in for the Unity engine: Random, the engine's seedable random number source.
using System;

namespace UnityEngine
{
	public static class Random
	{
		private static System.Random _rng = new System.Random();

		internal static void Seed(int seed)
		{
			_rng = new System.Random(seed);
		}

		public static float value { get { return (float)_rng.NextDouble(); } }

		public static float Range(float minInclusive, float maxInclusive)
		{
			return minInclusive + (maxInclusive - minInclusive) * (float)_rng.NextDouble();
		}

		public static int Range(int minInclusive, int maxExclusive)
		{
			if (maxExclusive <= minInclusive)
			{
				return minInclusive;
			}
			return _rng.Next(minInclusive, maxExclusive);
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				double angle = _rng.NextDouble() * Math.PI * 2.0;
				double radius = Math.Sqrt(_rng.NextDouble());
				return new Vector2((float)(Math.Cos(angle) * radius), (float)(Math.Sin(angle) * radius));
			}
		}
	}
}
