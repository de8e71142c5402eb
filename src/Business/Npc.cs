using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// A visiting character and the diner level from which it comes by.
	/// </summary>
	public class Npc
	{
		[PrimaryKey]
		public int NpcId { get; set; }
		public int UnlockDinerLevel { get; set; }
	}
}
