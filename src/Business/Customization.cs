using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// A decoration, player outfit or pet: how it unlocks and the bonus it gives.
	/// </summary>
	public class Customization
	{
		[PrimaryKey]
		public int CustomizationId { get; set; }
		public string CustomizationType { get; set; }
		public string Theme { get; set; }
		public bool Default { get; set; }
		public int UnlockDinerLevel { get; set; }
		public string UnlockType { get; set; }
		public int UnlockCurrencyAmount { get; set; }
		public int UnlockReferenceId { get; set; }
		public string BonusType { get; set; }
		public float BonusAmount { get; set; }
		public int BonusReferenceId { get; set; }
		public bool UpdateAchievement { get; set; }
		public int PetWaitTime { get; set; }
	}
}
