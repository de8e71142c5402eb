using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// The player's state in one challenge slot of an event seat.
	/// </summary>
	public class UserEventChallengeRecipe
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		public int Seat { get; set; }
		public int Slot { get; set; }
		public int EventQuestId { get; set; }
		public int RecipeId { get; set; }
		public int TagId { get; set; }
		public int ShowHintRemainTime { get; set; }
		public bool Shiny { get; set; }
		public bool Completed { get; set; }
		[Ignore]
		public float LastUpdateTime { get; set; }
		[Ignore]
		public EventChallengeRecipe EventChallengeRecipe { get; set; }
		[Ignore]
		public Recipe Recipe { get; set; }
	}
}
