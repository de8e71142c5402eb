using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// A shop lucky draw.
	/// </summary>
	public class ShopGacha
	{
		[PrimaryKey]
		public int ShopGachaId { get; set; }
		public int Step { get; set; }
	}
}
