using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// The customization placed in the spot of one customization type.
	/// </summary>
	public class UserCustomizationSpot
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		public string CustomizationType { get; set; }
		public int CustomizationId { get; set; }
		public int RemainPetWaitTime { get; set; }
		[Ignore]
		public float LastUpdateTime { get; set; }
		[Ignore]
		public Customization Customization { get; set; }
	}
}
