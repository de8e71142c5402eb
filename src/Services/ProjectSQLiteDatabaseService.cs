using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text.Json;
using Melsatra.Data;
using QUARENEX.Business;
using SQLite4Unity3d;
using UnityEngine;

namespace QUARENEX.Services
{
	/// <summary>
	/// Opens the player's save database under Application.persistentDataPath. Every table that a
	/// DAO serves is created when missing; on the first run the config tables are filled from the
	/// shipped game data. The user tables are filled by UserService's Init methods.
	/// </summary>
	public class ProjectSQLiteDatabaseService : IUnitOfWork
	{
		public const string DatabaseName = "quarenex.db";
		const string GameDataResource = "GameData.json";

		public SQLiteConnection Connection { get; private set; }

		public static string DatabasePath
		{
			get { return Path.Combine(Application.persistentDataPath, DatabaseName); }
		}

		public ProjectSQLiteDatabaseService()
		{
			var firstRun = !File.Exists(DatabasePath);
			Connection = new SQLiteConnection(DatabasePath);

			var tableTypes = typeof(BaseDao<>).Assembly.GetTypes()
				.Where(x => x.BaseType != null && x.BaseType.IsGenericType && x.BaseType.GetGenericTypeDefinition() == typeof(BaseDao<>))
				.ToDictionary(x => x.BaseType.GetGenericArguments()[0].Name, x => x.BaseType.GetGenericArguments()[0]);
			foreach (var tableType in tableTypes.Values)
			{
				Connection.CreateTable(tableType);
			}

			if (!firstRun)
				return;

			using (var stream = typeof(ProjectSQLiteDatabaseService).Assembly.GetManifestResourceStream(GameDataResource))
			using (var gameData = JsonDocument.Parse(stream))
			{
				foreach (var table in gameData.RootElement.EnumerateObject())
				{
					var tableType = tableTypes[table.Name];
					var rows = (IEnumerable)JsonSerializer.Deserialize(table.Value.GetRawText(), typeof(System.Collections.Generic.List<>).MakeGenericType(tableType));
					Connection.InsertAll(rows, tableType);
				}
			}
		}

		/// <summary>
		/// Commits what the DAOs wrote since the last commit, and opens the transaction that holds
		/// the next writes.
		/// </summary>
		public void Commit()
		{
			Connection.Commit();
			Connection.BeginTransaction();
		}

		/// <summary>
		/// Closes the connection and deletes the save database.
		/// </summary>
		public void Delete()
		{
			Connection.Close();
			File.Delete(DatabasePath);
		}
	}
}
