// Stand-in for the engine's random numbers: float ranges include max, int ranges exclude it.
using System;

namespace UnityEngine;

public static class Random {
	static System.Random rng = new System.Random();

	public static void InitState(int seed) { rng = new System.Random(seed); }

	public static float value => rng.Next(0x1000001) / (float)0x1000000;
	public static float Range(float min, float max) => min + (max - min) * value;
	public static int Range(int min, int max) => max > min ? rng.Next(min, max) : min;

	// uniform over all rotations
	public static Quaternion rotation {
		get {
			double u = rng.NextDouble(), a = 2 * Math.PI * rng.NextDouble(), b = 2 * Math.PI * rng.NextDouble();
			float p = (float)Math.Sqrt(1 - u), q = (float)Math.Sqrt(u);
			return new Quaternion(p * (float)Math.Sin(a), p * (float)Math.Cos(a), q * (float)Math.Sin(b), q * (float)Math.Cos(b));
		}
	}
}
