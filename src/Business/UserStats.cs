/*
 * Stores the player's play counters, share flags and cached event level as one SQLite row; System
 * is imported for the DateTime column.
 */
using System;
using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// The player's play counters and tracking flags.
	/// </summary>
	public class UserStats
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		/// <summary>
		/// Plain counters and flags with no logic of their own; callers change and save them.
		/// </summary>
		public bool UsedCheat { get; set; }
		public int WinFoodQuizCount { get; set; }
		public int UseMagicPowderCount { get; set; }
		public int CookCount { get; set; }
		public int ShinyCookCount { get; set; }
		public int LevelDishCount { get; set; }
		public bool FacebookButtonShown { get; set; }
		public bool FacebookShared { get; set; }
		public int CacheEventId { get; set; }
		public int CacheEventLevel { get; set; }
		public DateTime CacheEventLevelStartTime { get; set; }
	}
}
