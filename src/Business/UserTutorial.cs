using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// The player's progress in one tutorial step.
	/// </summary>
	public class UserTutorial
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		public string TutorialName { get; set; }
		public string RequireTutorialName { get; set; }
		public string ActionType { get; set; }
		public bool Recorded { get; set; }
	}
}
