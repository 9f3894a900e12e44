// Stand-in for UnityEngine's Random (Unity engine): random numbers from a System.Random with a settable seed.
using System;

namespace UnityEngine
{
	public static class Random
	{
		// Each start (EngineLoop.Reset) is seeded anew, as Unity does; InitState fixes the seed (the host's --seed N).
		static System.Random s_random = new System.Random();

		static Random() { EngineLoop.OnReset += () => s_random = new System.Random(); }

		public static void InitState(int seed) { s_random = new System.Random(seed); }

		// Both ends inclusive.
		public static float Range(float min, float max) { return min + (max - min) * value; }

		// max exclusive; returns min when the range is empty.
		public static int Range(int min, int max) { return max <= min ? min : s_random.Next(min, max); }

		public static float value { get { return (float)(s_random.Next(0, 16777217) / 16777216.0); } }

		public static Vector2 insideUnitCircle
		{
			get
			{
				double a = s_random.NextDouble() * 2.0 * Math.PI, r = Math.Sqrt(s_random.NextDouble());
				return new Vector2((float)(r * Math.Cos(a)), (float)(r * Math.Sin(a)));
			}
		}
	}
}
