/*
 * A SQLite table row holding one notification type's text, one column per language.
 */
using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// A local notification text in each language.
	/// </summary>
	public class ScheduleNotificationText
	{
		/// <summary>
		/// SQLite assigns Id on insert.
		/// </summary>
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		public string ScheduleNotificationType { get; set; }
		public string TextEN { get; set; }
		public string TextZHTW { get; set; }
		public string TextZHCN { get; set; }
		public string TextJP { get; set; }
		public string TextKR { get; set; }
		public string TextFR { get; set; }
		public string TextRU { get; set; }
	}
}
