using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// One diner level: its level-up reward and the normal gacha's energy.
	/// </summary>
	public class DinerLevel
	{
		[PrimaryKey]
		public int Level { get; set; }
		public int RewardGroup { get; set; }
		public int NormalGachaEnergy { get; set; }
	}
}
