using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// A choice in a trigger event and what it gives.
	/// </summary>
	public class TriggerEventOption
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		public int TriggerEventId { get; set; }
		public string OptionType { get; set; }
		public string OutputType { get; set; }
		public float OutputAmount { get; set; }
		public int OutputReferenceId { get; set; }
	}
}
