using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// A shop slot and the diner level that unlocks it.
	/// </summary>
	public class ShopSlot
	{
		[PrimaryKey]
		public int Slot { get; set; }
		public int UnlockDinerLevel { get; set; }
	}
}
