// Stand-in for UnityEngine (engine core): Random, backed by System.Random; InitState makes it repeatable.

namespace UnityEngine
{
	public static class Random
	{
		static System.Random rng = new System.Random();

		/// <summary>
		/// A seed gives System.Random's sequence, not the numbers the engine yields for that seed.
		/// </summary>
		public static void InitState(int seed) { rng = new System.Random(seed); }

		static float Next01() { return (float)rng.NextDouble(); }

		// Inclusive of both ends, like the engine.
		public static float value { get { return (float)(rng.Next(0, 16777217) / 16777216.0); } }

		public static float Range(float minInclusive, float maxInclusive)
		{
			return minInclusive + (maxInclusive - minInclusive) * value;
		}

		public static int Range(int minInclusive, int maxExclusive)
		{
			if (minInclusive == maxExclusive) return minInclusive;
			if (minInclusive < maxExclusive) return rng.Next(minInclusive, maxExclusive);
			return maxExclusive + 1 + rng.Next(0, minInclusive - maxExclusive);
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				float angle = Next01() * 2f * Mathf.PI;
				float radius = Mathf.Sqrt(Next01());
				return new Vector2(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius);
			}
		}
	}
}
