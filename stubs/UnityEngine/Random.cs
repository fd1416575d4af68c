// Stand-in for UnityEngine (engine core): Random, backed by System.Random; InitState makes it repeatable.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static System.Random rng = new System.Random();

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

		public static Vector3 onUnitSphere
		{
			get
			{
				float z = Next01() * 2f - 1f;
				float angle = Next01() * 2f * Mathf.PI;
				float r = Mathf.Sqrt(1f - z * z);
				return new Vector3(r * Mathf.Cos(angle), r * Mathf.Sin(angle), z);
			}
		}

		public static Vector3 insideUnitSphere
		{
			get { return onUnitSphere * (float)Math.Pow(Next01(), 1.0 / 3.0); }
		}

		public static Quaternion rotation
		{
			get
			{
				float u1 = Next01(), u2 = Next01() * 2f * Mathf.PI, u3 = Next01() * 2f * Mathf.PI;
				float a = Mathf.Sqrt(1f - u1), b = Mathf.Sqrt(u1);
				return new Quaternion(a * Mathf.Sin(u2), a * Mathf.Cos(u2), b * Mathf.Sin(u3), b * Mathf.Cos(u3));
			}
		}
	}
}
