namespace QUARENEX.Services
{
	/// <summary>
	/// Seconds of play on this save: the stored game time plus the frames run since the start.
	/// </summary>
	public static class GameTime
	{
		public static float CurrentGameTime;
	}
}
