using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// A character that takes part in a trigger event.
	/// </summary>
	public class TriggerEventCharacter
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		public int TriggerEventId { get; set; }
		public string CharacterType { get; set; }
	}
}
