using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// Whether the player owns a customization.
	/// </summary>
	public class UserCustomization
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		public int CustomizationId { get; set; }
		public bool IsUnlocked { get; set; }
		public bool IsNew { get; set; }
		[Ignore]
		public Customization Customization { get; set; }
	}
}
