/*
 * Boots the game. Awake fills the service container, and Start loads and initialises the save over
 * several frames. Only after that does Update advance game time and progress each frame and
 * commit. Pausing or quitting saves the sign-out time, and resuming catches up from it. Started
 * gates all of these so none touches the save before loading ends or after ResetGame.
 */
using System;
using System.Collections;
using Melsatra;
using Melsatra.Data;
using QUARENEX.Managers;
using QUARENEX.Services;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace QUARENEX
{
	/// <summary>
	/// The object the engine starts. It registers the services, opens the save database, loads
	/// and initialises the player's state, catches up the time spent away and then advances the
	/// game every frame.
	/// </summary>
	public class ProjectRoot : MonoBehaviour
	{
		public ViewManager ViewManager;
		public SoundManager SoundManager;
		public UpdateManager UpdateManager;

		UserService _userService;
		ProjectSQLiteDatabaseService _databaseService;
		DateTime _sessionStartTime;

		/// <summary>
		/// True once the save is loaded and initialised and the game advances every frame.
		/// </summary>
		public bool Started { get; private set; }

		void Awake()
		{
			// Set before any service is built, so a service that reads the current details sees
			// this game's settings.
			ApplicationDetails.CurrentDetails = ProjectApplicationDetails.FromEnvironment();

			SC.Clear();
			_databaseService = new ProjectSQLiteDatabaseService();
			SC.Register(_databaseService);
			// The same database object is registered twice, under its own type and as IUnitOfWork,
			// so both lookups reach one instance.
			SC.Register<IUnitOfWork>(_databaseService);
			_userService = new UserService();
			SC.Register(_userService);
			SC.Register(ViewManager);
			SC.Register(SoundManager);
			SC.Register(UpdateManager);

			var adsService = new StandInAdsService();
			SC.Register<Melsatra.AdsService.IAdsService>(adsService);
			SC.Register<Pixio.AdsService.IAdsService>(adsService);
			SC.Register(new TenjinService());
			SC.Register(new ServerEventService());
			SC.Register(new ServerMailService());
			SC.Register(new IAPService());
			SC.Register(new SocialService());
			SC.Register(new QUARENEXFacebookService());
		}

		IEnumerator Start()
		{
			// Stepping the enumerator by hand and yielding each value lets the preload span frames
			// inside this coroutine.
			var preload = _userService.PreloadAsync();
			while (preload.MoveNext())
			{
				yield return preload.Current;
			}

			_userService.InitUserTag();
			_userService.InitUserRecipe();
			_userService.InitUserIngredient();
			_userService.InitUserTool();
			_userService.InitUserToolSpot();
			_userService.InitUserCookSpot();
			_userService.InitUserShopSlot();
			_userService.InitUserShopGacha();
			_userService.InitUserPlayerSkill();
			_userService.InitUserBuff();
			_userService.InitUserCustomization();
			_userService.InitUserCustomizationSpot();
			_userService.InitUserTriggerEvent();
			_userService.InitUserAchievement();
			_userService.InitUserChefChallengeRecipe();
			_userService.InitUserStoreProduct();
			_userService.InitUserStarterPack();
			_userService.InitUserFirstOpen();
			_userService.InitUserTutorial();
			_userService.InitUserEventSeat();
			_userService.InitUserEventChallengeRecipe();

			_userService.CheckFirstLaunch();
			// PlayerPrefs.GetFloat returns 0 for a key that was never saved.
			SoundManager.MusicVolume = PlayerPrefs.GetFloat("music_volume");
			SoundManager.SoundVolume = PlayerPrefs.GetFloat("sound_volume");
			_userService.InitLanguage();
			_userService.InitUpdateConstraints();
			_userService.UpdateServerEvent();
			_userService.UpdateHasServerMail(false, true);

			_sessionStartTime = DateTime.Now;
			GameTime.CurrentGameTime = _userService.UserData.GameTime;
			_userService.ResumeUpdateGameTime(_userService.UserData.SignOutTime, _sessionStartTime, false);
			// Everything changed while loading is committed before Started lets Update run.
			_userService.CommitUnitOfWork();
			Started = true;
		}

		void Update()
		{
			if (!Started)
				return;

			// Advances by the frame's delta only, so time spent in the background is counted on
			// resume instead.
			GameTime.CurrentGameTime += Time.deltaTime;
			_userService.UpdateGameProgress(Time.deltaTime);
			_userService.CommitUnitOfWork();
		}

		void OnApplicationPause(bool paused)
		{
			if (!Started)
				return;

			if (paused)
			{
				// Saves the sign-out time that the later resume measures from.
				SaveSignOutTime();
			}
			else
			{
				var now = DateTime.Now;
				_userService.ResumeUpdateGameTime(_userService.UserData.SignOutTime, now, true);
				// The session restarts at the resume time, so the next sign-out is saved from this
				// point.
				_sessionStartTime = now;
				_userService.CommitUnitOfWork();
			}
		}

		void OnApplicationQuit()
		{
			if (Started)
				SaveSignOutTime();
		}

		void SaveSignOutTime()
		{
			// UpdateSignOutTime receives the session start, CommitDatabase writes the change, and
			// PlayerPrefs.Save flushes the preferences.
			_userService.UpdateSignOutTime(_sessionStartTime);
			_userService.CommitDatabase();
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Wipes the save database and PlayerPrefs, then loads the scene again for a fresh start.
		/// </summary>
		public void ResetGame()
		{
			// Cleared first so Update and the pause and quit handlers stop touching the save while
			// it is deleted.
			Started = false;
			_databaseService.Delete();
			PlayerPrefs.DeleteAll();
			PlayerPrefs.Save();
			// LoadScene(0) loads the first scene in the build settings.
			SceneManager.LoadScene(0);
		}
	}
}
