using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// One challenge slot of an event quest.
	/// </summary>
	public class EventChallengeRecipe
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		public int EventQuestId { get; set; }
		public int Slot { get; set; }
		public string ChefChallengeType { get; set; }
		public string ToolType { get; set; }
		public int Rating { get; set; }
	}
}
