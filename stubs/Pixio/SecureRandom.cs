// Stand-in for Pixio's SecureRandom: the same numbers as Melsatra.SecureRandom.
namespace Pixio
{
	public static class SecureRandom
	{
		/// <summary>
		/// A float in [0, 1).
		/// </summary>
		public static float value
		{
			get { return Melsatra.SecureRandom.value; }
		}
	}
}
