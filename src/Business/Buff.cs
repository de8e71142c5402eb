using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// A timed buff definition.
	/// </summary>
	public class Buff
	{
		[PrimaryKey]
		public int BuffId { get; set; }
	}
}
