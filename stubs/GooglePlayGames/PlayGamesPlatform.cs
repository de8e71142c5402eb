// Stand-in for GooglePlayGames (the sign-in and achievements platform): not signed in until the player asks.
using System;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		/// <summary>
		/// Whether a sign-in attempt succeeds. False unless set.
		/// </summary>
		public static bool AnswerSignedIn = false;

		static PlayGamesPlatform _instance;

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (_instance == null)
					_instance = new PlayGamesPlatform();
				return _instance;
			}
		}

		public PlayGamesLocalUser localUser = new PlayGamesLocalUser();

		public void Authenticate(Action<bool> callback, bool silent)
		{
			localUser.authenticated = AnswerSignedIn;
			callback(localUser.authenticated);
		}

		public void ReportProgress(string achievementId, double progress, Action<bool> callback)
		{
			callback(localUser.authenticated);
		}

		public void ShowAchievementsUI()
		{
			Console.WriteLine("Achievements shown");
		}
	}

	public class PlayGamesLocalUser
	{
		public bool authenticated;
	}
}
