using System;
using UnityEngine;
using GooglePlayGames;

namespace QUARENEX.Services
{
	/// <summary>
	/// Achievements on the play services platform. Nothing is reported until the player has
	/// signed in and Init has run.
	/// </summary>
	public class SocialService
	{
		public bool Inited { get; private set; }

		/// <summary>
		/// Does not sign in by itself: Inited follows whether the player is signed in. The callback
		/// gets the new Inited.
		/// </summary>
		public void Init(Action<bool> callback = null)
		{
			Inited = PlayGamesPlatform.Instance.localUser.authenticated;
			if (callback != null)
			{
				callback(Inited);
			}
		}

		/// <summary>
		/// Returns whether the progress was sent; false while not inited.
		/// </summary>
		public bool ReportAchievementProgress(string achievementId, double progress)
		{
			if (!Inited)
			{
				return false;
			}
			PlayGamesPlatform.Instance.ReportProgress(achievementId, progress, success =>
			{
				Debug.Log("report achievement " + achievementId + " success: " + success);
			});
			return true;
		}

		public void ShowAchievements()
		{
			if (Inited)
			{
				PlayGamesPlatform.Instance.ShowAchievementsUI();
			}
		}
	}
}
