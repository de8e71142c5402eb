using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// One named tuning value.
	/// </summary>
	public class GeneralConfig
	{
		[PrimaryKey]
		public string Key { get; set; }
		public float Value { get; set; }
	}
}
