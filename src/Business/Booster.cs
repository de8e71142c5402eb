using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// A booster definition.
	/// </summary>
	public class Booster
	{
		[PrimaryKey]
		public int BoosterId { get; set; }
	}
}
