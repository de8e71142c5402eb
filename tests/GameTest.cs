using System;
using System.IO;
using Facebook.Unity;
using GooglePlayGames;
using Melsatra;
using QUARENEX.Example;
using QUARENEX.Services;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QUARENEX.Tests
{
	/// <summary>
	/// Starts the game as the host does, on a save folder of its own, and removes it afterwards.
	/// </summary>
	public abstract class GameTest : IDisposable
	{
		protected readonly GameHost Host = new GameHost();
		readonly string _dataPath = Path.Combine(Path.GetTempPath(), "quarenex-test-" + Guid.NewGuid().ToString("N"));

		protected GameTest()
		{
			Environment.SetEnvironmentVariable("QUARENEX_DATA_PATH", _dataPath);
			Host.Start();
		}

		protected UserService UserService
		{
			get { return Host.UserService; }
		}

		/// <summary>
		/// Quits and starts the game again on the same save.
		/// </summary>
		protected void Restart()
		{
			EngineLoop.Quit();
			SC.Resolve<ProjectSQLiteDatabaseService>().Connection.Close();
			Host.Start();
		}

		public void Dispose()
		{
			SC.Resolve<ProjectSQLiteDatabaseService>().Connection.Close();
			EngineLoop.DestroyAll();
			StandInStore.AnswerPaid = false;
			PlayGamesPlatform.AnswerSignedIn = false;
			PlayGamesPlatform.Instance.localUser.authenticated = false;
			FB.AnswerLoggedIn = false;
			FB.LogOut();
			Environment.SetEnvironmentVariable("QUARENEX_SERVER_EVENT", null);
			Environment.SetEnvironmentVariable("QUARENEX_SERVER_MAIL", null);
			Directory.Delete(_dataPath, true);
		}
	}
}
