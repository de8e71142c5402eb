using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// An item granted again that is refunded at its unlock price; an empty type marks a free row.
	/// </summary>
	public class UserRefund
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		public string RefundType { get; set; }
		public int RefundReferenceId { get; set; }
	}
}
