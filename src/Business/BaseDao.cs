using System.Collections.Generic;
using Melsatra;
using QUARENEX.Services;
using SQLite4Unity3d;

namespace QUARENEX.Business
{
	/// <summary>
	/// Table access over the save database's connection. Save updates the row with the same
	/// primary key and inserts it when there is none yet.
	/// </summary>
	public abstract class BaseDao<T> where T : new()
	{
		protected static SQLiteConnection Connection
		{
			get { return SC.Resolve<ProjectSQLiteDatabaseService>().Connection; }
		}

		public static IEnumerable<T> GetAll()
		{
			return Connection.Table<T>();
		}

		public static void Create(T item)
		{
			Connection.Insert(item);
		}

		public static void Save(T item)
		{
			if (Connection.Update(item) == 0)
				Connection.Insert(item);
		}
	}
}
