// Stand-in for Melsatra's SecureRandom: random numbers from System.Security.Cryptography.RandomNumberGenerator.
using System.Security.Cryptography;

namespace Melsatra
{
	public static class SecureRandom
	{
		const int FloatSteps = 1 << 24;

		/// <summary>
		/// A float in [0, 1).
		/// </summary>
		public static float value
		{
			get { return RandomNumberGenerator.GetInt32(FloatSteps) / (float)FloatSteps; }
		}

		/// <summary>
		/// An int in [min, maxExclusive). Returns min when the range is empty.
		/// </summary>
		public static int Range(int min, int maxExclusive)
		{
			if (maxExclusive <= min)
				return min;
			return RandomNumberGenerator.GetInt32(min, maxExclusive);
		}
	}
}
