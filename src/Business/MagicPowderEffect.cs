using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// One possible effect of magic powder and its draw weight.
	/// </summary>
	public class MagicPowderEffect
	{
		[PrimaryKey]
		public int MagicPowderEffectId { get; set; }
		public string EffectType { get; set; }
		public float Amount { get; set; }
		public float Weight { get; set; }
	}
}
