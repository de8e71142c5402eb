/*
 * Stores, as one SQLite row per cook spot, the tool, the two ingredients, the magic powder choice,
 * the action under way and its remaining time.
 */
using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// The cooking job at one cook spot.
	/// </summary>
	public class UserCookSpot
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		public int Spot { get; set; }
		public int ToolId { get; set; }
		public int Ingredient1Id { get; set; }
		public int Ingredient2Id { get; set; }
		public bool WithMagicPowder { get; set; }
		public string ActionType { get; set; }
		public int RemainTime { get; set; }
		public int RushGem { get; set; }
		/// <summary>
		/// The Ignore fields below have no table column and live in memory only.
		/// </summary>
		[Ignore]
		public float LastUpdateTime { get; set; }
		[Ignore]
		public CookSpot CookSpot { get; set; }
		[Ignore]
		public Tool Tool { get; set; }
	}
}
