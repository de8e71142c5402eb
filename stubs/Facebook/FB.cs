// Stand-in for Facebook.Unity (login and sharing): not logged in until the player asks.
using System;

namespace Facebook.Unity
{
	public static class FB
	{
		/// <summary>
		/// Whether a login attempt succeeds. False unless set.
		/// </summary>
		public static bool AnswerLoggedIn = false;

		public static bool IsLoggedIn { get; private set; }

		public static void LogIn(Action<bool> callback)
		{
			IsLoggedIn = AnswerLoggedIn;
			callback(IsLoggedIn);
		}

		public static void LogOut()
		{
			IsLoggedIn = false;
		}

		/// <summary>
		/// A logged-in player's share is posted.
		/// </summary>
		public static void ShareLink(Uri contentURL, Action<bool> callback)
		{
			callback(IsLoggedIn);
		}
	}
}
