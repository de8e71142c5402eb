using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// One slot of the chef challenge that leads to a diner level.
	/// </summary>
	public class ChefChallengeRecipe
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		public int DinerLevel { get; set; }
		public int Slot { get; set; }
		public string ChefChallengeType { get; set; }
		public int ReferenceId { get; set; }
		public string ToolType { get; set; }
		public int Rating { get; set; }
	}
}
