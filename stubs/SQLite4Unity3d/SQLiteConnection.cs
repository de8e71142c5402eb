// Stand-in for SQLite4Unity3d: its connection hands on to sqlite-net-pcl's (real SQLite).
namespace SQLite4Unity3d
{
	public class SQLiteConnection : SQLite.SQLiteConnection
	{
		/// <summary>
		/// Opens the database for reading and writing, creating the file when it is missing.
		/// </summary>
		public SQLiteConnection(string databasePath)
			: base(databasePath, SQLite.SQLiteOpenFlags.ReadWrite | SQLite.SQLiteOpenFlags.Create)
		{
		}
	}
}
