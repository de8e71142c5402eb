using System;
using UnityEngine;
using Facebook.Unity;

namespace QUARENEX.Services
{
	/// <summary>
	/// Facebook login and sharing. IsFBHadLogined remembers a successful login in PlayerPrefs
	/// until logout, so it can stay set in a later session that is not logged in.
	/// </summary>
	public class QUARENEXFacebookService
	{
		const string HadLoginedKey = "fb_had_logined";

		public bool IsLoggedIn
		{
			get { return FB.IsLoggedIn; }
		}

		public bool IsFBHadLogined
		{
			get { return PlayerPrefs.GetString(HadLoginedKey) == "true"; }
		}

		public void Login(Action<bool> callback = null)
		{
			FB.LogIn(loggedIn =>
			{
				if (loggedIn)
				{
					PlayerPrefs.SetString(HadLoginedKey, "true");
					PlayerPrefs.Save();
				}
				if (callback != null)
				{
					callback(loggedIn);
				}
			});
		}

		/// <summary>
		/// The callback gets whether the player is logged out.
		/// </summary>
		public void Logout(Action<bool> callback)
		{
			FB.LogOut();
			PlayerPrefs.SetString(HadLoginedKey, string.Empty);
			PlayerPrefs.Save();
			callback(!FB.IsLoggedIn);
		}

		public void SharePost(string url, Action<bool> callback)
		{
			FB.ShareLink(new Uri(url), callback);
		}

		/// <summary>
		/// The cloud save is kept by the game's server under the Facebook login; this build has no
		/// such server, so the save always reports false.
		/// </summary>
		public void SaveData(Action<bool> callback)
		{
			callback(false);
		}
	}
}
