using SQLite;

namespace QUARENEX.Business
{
	/// <summary>
	/// A scene of a trigger event and the map it plays on.
	/// </summary>
	public class TriggerEventScene
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		public int TriggerEventId { get; set; }
		public string SceneType { get; set; }
		public string MapType { get; set; }
	}
}
