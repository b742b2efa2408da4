// Stand-in for UnityEngine.Random: a fixed default seed, so runs repeat.
namespace UnityEngine
{
	public sealed class Random
	{
		static System.Random generator = new System.Random(12345);

		// A new run starts the sequence again.
		internal static void Reset()
		{
			generator = new System.Random(12345);
		}

		// Float range: min and max both inclusive.
		public static float Range(float min, float max)
		{
			return min + (float)generator.NextDouble() * (max - min);
		}

		// Int range: max exclusive; an empty range gives min.
		public static int Range(int min, int max)
		{
			if (max <= min)
			{
				return min;
			}
			return generator.Next(min, max);
		}
	}
}
