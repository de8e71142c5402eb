using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// A place in the kitchen where a dish is cooked.
	/// </summary>
	public class CookSpot
	{
		[PrimaryKey]
		public int Spot { get; set; }
	}
}
