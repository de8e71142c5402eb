using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// The starter pack currently offered to the player, or its cooldown.
	/// </summary>
	public class UserStarterPack
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		public int StarterPackConfigId { get; set; }
		public string ActionType { get; set; }
		public int ActionRemainTime { get; set; }
		public bool Purchased { get; set; }
		public bool AutoPopupShown { get; set; }
		[Ignore]
		public float LastUpdateTime { get; set; }
		[Ignore]
		public StoreProduct StoreProduct { get; set; }
	}
}
