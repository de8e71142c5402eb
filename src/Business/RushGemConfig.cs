using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// One tier of the rush price: up to RemainTime seconds at SecondPerGem seconds per gem.
	/// </summary>
	public class RushGemConfig
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		public int RemainTime { get; set; }
		public int SecondPerGem { get; set; }
	}
}
