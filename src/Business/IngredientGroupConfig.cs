using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// One ingredient type belonging to an ingredient group.
	/// </summary>
	public class IngredientGroupConfig
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		public int IngredientGroup { get; set; }
		public string IngredientType { get; set; }
	}
}
