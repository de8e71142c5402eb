/*
 * Manages the chef challenge slots the player fills before the diner levels up, along with data
 * checks and shared database commit helpers. Challenge definitions and the player's slot rows are
 * loaded lazily from their DAOs, and each slot row is linked to the definition for the next diner
 * level and its own slot number. InitUserChefChallengeRecipe creates any missing slot rows, then
 * UpdateChefChallengeRecipeList picks each slot's target recipe. When a dish is made,
 * CheckAssignChefChallengeRecipe marks the first matching open slot complete, and
 * CanCompleteChefChallenge tells whether CompleteChefChallenge may level the diner up. Both commit
 * helpers take _dbLock, so callers using them cannot commit at the same time.
 */
using UnityEngine;
using System;
using System.IO;
using System.Linq;
using SQLite4Unity3d;
using System.Collections.Generic;
using Melsatra.Data;
using QUARENEX.Managers;
using QUARENEX.Business;
using QUARENEX.Models;
using Melsatra;

namespace QUARENEX.Services
{
	public partial class UserService
	{
        #region properties

		/// <summary>
		/// Loaded once on first access and then cached, so later reads return the same list even if
		/// the table changes afterwards.
		/// </summary>
		[Preload]
		public List<ChefChallengeRecipe> ChefChallengeRecipeList {
			get {
				if (_ChefChallengeRecipeList == null) {
					_ChefChallengeRecipeList = ChefChallengeRecipeDao.GetAll ().ToList ();
				}
				return _ChefChallengeRecipeList;
			}
		}

		/// <summary>
		/// On first load each slot row gets its definition looked up for DinerLevel+1 and its own
		/// slot number. Its Recipe is resolved from the stored RecipeId.
		/// </summary>
		[Preload]
		public List<UserChefChallengeRecipe> UserChefChallengeRecipeList {
			get {
				if (_UserChefChallengeRecipeList == null) {
					_UserChefChallengeRecipeList = UserChefChallengeRecipeDao.GetAll ().ToList ();
					foreach (var userChefChallengeRecipe in _UserChefChallengeRecipeList) {
						userChefChallengeRecipe.ChefChallengeRecipe = GetChefChallengeRecipe(UserData.DinerLevel+1, userChefChallengeRecipe.Slot);
						userChefChallengeRecipe.Recipe = GetRecipe(userChefChallengeRecipe.RecipeId);
					}
				}
	
				return _UserChefChallengeRecipeList;
			}
		}

		/// <summary>
		/// The service getters below share one pattern: resolve from SC on first use and cache the
		/// result. If TryResolve yields null, the getter returns null and tries again on the next
		/// access.
		/// </summary>
		protected TenjinService TenjinService {
			get {
				if (_TenjinService == null) {
					SC.TryResolve<TenjinService>(out _TenjinService);
				}
				return _TenjinService;
			}
		}

		protected Melsatra.AdsService.IAdsService AdsService {
			get {
				if (_AdsService == null) {
					SC.TryResolve<Melsatra.AdsService.IAdsService>(out _AdsService);
				}
				return _AdsService;
			}
		}

		public IAPService IAPService {
			get {
				if (_IAPService == null) {
					SC.TryResolve<IAPService>(out _IAPService);
				}
				return _IAPService;
			}
		}

		protected SocialService SocialService {
			get {
				if (_SocialService == null) {
					SC.TryResolve<SocialService>(out _SocialService);
				}
				return _SocialService;
			}
		}

		protected QUARENEXFacebookService FacebookService {
			get {
				if (_FacebookService == null) {
					SC.TryResolve<QUARENEXFacebookService>(out _FacebookService);
				}
				return _FacebookService;
			}
		}

		public ServerMailService ServerMailService {
			get {
				if (_ServerMailService == null) {
					_ServerMailService = SC.Resolve<ServerMailService>();
				}
				return _ServerMailService;
			}
		}

		protected Melsatra.Data.IUnitOfWork UnitOfWork {
			get {
				if (_UnitOfWork == null) {
					SC.TryResolve<IUnitOfWork>(out _UnitOfWork);
				}
				return _UnitOfWork;
			}
		}

		/// <summary>
		/// The cached SQLite connection comes from ProjectSQLiteDatabaseService. ResetConnection
		/// clears the cache, so the next access fetches it again.
		/// </summary>
		protected SQLiteConnection Connection {
			get {
				if(_Connection == null) {
					_Connection = SC.Resolve<ProjectSQLiteDatabaseService>().Connection;
				}

				return _Connection;
			}
		}

		protected SoundManager SoundManager {
			get {
				if (_SoundManager == null) {
					SC.TryResolve<SoundManager>(out _SoundManager);
				}
				return _SoundManager;
			}
		}

        #endregion

        #region check methods
        /// <summary>
        /// Validation pass over all challenge definitions that only logs warnings and changes no
        /// data. Only NewDish, SpecificDish and Dish rows are checked; other types pass without any
        /// check.
        /// </summary>
        public void CheckChefChallenge() {
			foreach (var chefChallengeRecipe in ChefChallengeRecipeList) {
				switch (chefChallengeRecipe.ChefChallengeType) {
				// Valid when at least one recipe has UnlockDinerLevel exactly equal to this row's
				// DinerLevel.
				case "NewDish":
					{
						//validate parent ref
						if (!RecipeDict.Values.Any (x => x.UnlockDinerLevel == chefChallengeRecipe.DinerLevel)) 
							Debug.LogWarning ("ChefChallengeRecipe DinerLevel " + chefChallengeRecipe.DinerLevel + " slot " + chefChallengeRecipe.Slot + " no NewDish at that level");
						break;
					}
				// ReferenceId is a recipe id here. The recipe must exist and unlock at or below
				// the row's level, e.g. a recipe unlocking at 5 on a level-4 row warns.
				case "SpecificDish": //use reference id
					{
						//validate parent ref
						var recipe = GetRecipe (chefChallengeRecipe.ReferenceId);
						if (recipe == null || recipe.UnlockDinerLevel > chefChallengeRecipe.DinerLevel)
							Debug.LogWarning ("ChefChallengeRecipe DinerLevel " + chefChallengeRecipe.DinerLevel + " slot " + chefChallengeRecipe.Slot + " wrong SpecificDish level");
						break;
					}
				// ToolType is checked against the level-0 tool of that type. A non-zero
				// ReferenceId is treated as a tag id that some user recipe unlocked by this level
				// must carry.
				case "Dish": //optional reference id and tool type
					{
						//validate parent ref
						if (!string.IsNullOrEmpty(chefChallengeRecipe.ToolType)) {
							var tool = GetTool (chefChallengeRecipe.ToolType,0);
							if (tool == null || tool.UnlockDinerLevel > chefChallengeRecipe.DinerLevel)
								Debug.LogWarning ("ChefChallengeRecipe DinerLevel " + chefChallengeRecipe.DinerLevel + " slot " + chefChallengeRecipe.Slot + " wrong tool level");
						}
						if (chefChallengeRecipe.ReferenceId != 0){
							if (!UserRecipeDict.Values.Any (x => x.Recipe.UnlockDinerLevel <= chefChallengeRecipe.DinerLevel && x.TagList.Any(y=>y.TagId == chefChallengeRecipe.ReferenceId)))
								Debug.LogWarning ("ChefChallengeRecipe DinerLevel " + chefChallengeRecipe.DinerLevel + " slot " + chefChallengeRecipe.Slot + " wrong ingredient level");
						}
						break;
					}
				}
			}
		}
		/// <summary>
		/// Writes one line per empty translation field to translation_error.txt, a path relative to
		/// the process working directory, and logs the same text as a warning. The old file is
		/// deleted first, so each run starts a fresh report.
		/// </summary>
		public void CheckTranslation(){
			string writePath = "translation_error.txt";
			if (File.Exists (writePath)) {
				File.Delete(writePath);
			}
			StreamWriter writer = File.CreateText (writePath);
			// The six text sets below are checked the same way across the same six language
			// fields. Each message starts with the set name and the English text, which is blank
			// when TextEN itself is the empty field.
			foreach (var entry in RecipeTextList) {
				if (string.IsNullOrEmpty (entry.TextEN)) {
					writer.WriteLine ("RecipeText " + entry.TextEN + " TextEN empty");
					Debug.LogWarning ("RecipeText " + entry.TextEN + " TextEN empty");
				}
				if (string.IsNullOrEmpty (entry.TextZHTW)) {
					writer.WriteLine ("RecipeText " + entry.TextEN + " TextZHTW empty");
					Debug.LogWarning ("RecipeText " + entry.TextEN + " TextZHTW empty");
				}
				if (string.IsNullOrEmpty (entry.TextZHCN)) {
					writer.WriteLine ("RecipeText " + entry.TextEN + " TextZHCN empty");
					Debug.LogWarning ("RecipeText " + entry.TextEN + " TextZHCN empty");
				}
				if (string.IsNullOrEmpty (entry.TextFR)) {
					writer.WriteLine ("RecipeText " + entry.TextEN + " TextFR empty");
					Debug.LogWarning ("RecipeText " + entry.TextEN + " TextFR empty");
				}
				if (string.IsNullOrEmpty (entry.TextJP)) {
					writer.WriteLine ("RecipeText " + entry.TextEN + " TextJP empty");
					Debug.LogWarning ("RecipeText " + entry.TextEN + " TextJP empty");
				}
				if (string.IsNullOrEmpty (entry.TextKR)) {
					writer.WriteLine ("RecipeText " + entry.TextEN + " TextKR empty");
					Debug.LogWarning ("RecipeText " + entry.TextEN + " TextKR empty");
				}
			}
			foreach (var entry in TriggerEventTextList) {
				if (string.IsNullOrEmpty (entry.TextEN)) {
					writer.WriteLine ("TriggerEventText " + entry.TextEN + " TextEN empty");
					Debug.LogWarning ("TriggerEventText " + entry.TextEN + " TextEN empty");
				}
				if (string.IsNullOrEmpty (entry.TextZHTW)) {
					writer.WriteLine ("TriggerEventText " + entry.TextEN + " TextZHTW empty");
					Debug.LogWarning ("TriggerEventText " + entry.TextEN + " TextZHTW empty");
				}
				if (string.IsNullOrEmpty (entry.TextZHCN)) {
					writer.WriteLine ("TriggerEventText " + entry.TextEN + " TextZHCN empty");
					Debug.LogWarning ("TriggerEventText " + entry.TextEN + " TextZHCN empty");
				}
				if (string.IsNullOrEmpty (entry.TextFR)) {
					writer.WriteLine ("TriggerEventText " + entry.TextEN + " TextFR empty");
					Debug.LogWarning ("TriggerEventText " + entry.TextEN + " TextFR empty");
				}
				if (string.IsNullOrEmpty (entry.TextJP)) {
					writer.WriteLine ("TriggerEventText " + entry.TextEN + " TextJP empty");
					Debug.LogWarning ("TriggerEventText " + entry.TextEN + " TextJP empty");
				}
				if (string.IsNullOrEmpty (entry.TextKR)) {
					writer.WriteLine ("TriggerEventText " + entry.TextEN + " TextKR empty");
					Debug.LogWarning ("TriggerEventText " + entry.TextEN + " TextKR empty");
				}
			}
			foreach (var entry in TutorialTextDict.Values) {
				if (string.IsNullOrEmpty (entry.TextEN)) {
					writer.WriteLine ("TutorialText " + entry.TextEN + " TextEN empty");
					Debug.LogWarning ("TutorialText " + entry.TextEN + " TextEN empty");
				}
				if (string.IsNullOrEmpty (entry.TextZHTW)) {
					writer.WriteLine ("TutorialText " + entry.TextEN + " TextZHTW empty");
					Debug.LogWarning ("TutorialText " + entry.TextEN + " TextZHTW empty");
				}
				if (string.IsNullOrEmpty (entry.TextZHCN)) {
					writer.WriteLine ("TutorialText " + entry.TextEN + " TextZHCN empty");
					Debug.LogWarning ("TutorialText " + entry.TextEN + " TextZHCN empty");
				}
				if (string.IsNullOrEmpty (entry.TextFR)) {
					writer.WriteLine ("TutorialText " + entry.TextEN + " TextFR empty");
					Debug.LogWarning ("TutorialText " + entry.TextEN + " TextFR empty");
				}
				if (string.IsNullOrEmpty (entry.TextJP)) {
					writer.WriteLine ("TutorialText " + entry.TextEN + " TextJP empty");
					Debug.LogWarning ("TutorialText " + entry.TextEN + " TextJP empty");
				}
				if (string.IsNullOrEmpty (entry.TextKR)) {
					writer.WriteLine ("TutorialText " + entry.TextEN + " TextKR empty");
					Debug.LogWarning ("TutorialText " + entry.TextEN + " TextKR empty");
				}
			}
			foreach (var entry in UITextDict.Values) {
				if (string.IsNullOrEmpty (entry.TextEN)) {
					writer.WriteLine ("UIText " + entry.TextEN + " TextEN empty");
					Debug.LogWarning ("UIText " + entry.TextEN + " TextEN empty");
				}
				if (string.IsNullOrEmpty (entry.TextZHTW)) {
					writer.WriteLine ("UIText " + entry.TextEN + " TextZHTW empty");
					Debug.LogWarning ("UIText " + entry.TextEN + " TextZHTW empty");
				}
				if (string.IsNullOrEmpty (entry.TextZHCN)) {
					writer.WriteLine ("UIText " + entry.TextEN + " TextZHCN empty");
					Debug.LogWarning ("UIText " + entry.TextEN + " TextZHCN empty");
				}
				if (string.IsNullOrEmpty (entry.TextFR)) {
					writer.WriteLine ("UIText " + entry.TextEN + " TextFR empty");
					Debug.LogWarning ("UIText " + entry.TextEN + " TextFR empty");
				}
				if (string.IsNullOrEmpty (entry.TextJP)) {
					writer.WriteLine ("UIText " + entry.TextEN + " TextJP empty");
					Debug.LogWarning ("UIText " + entry.TextEN + " TextJP empty");
				}
				if (string.IsNullOrEmpty (entry.TextKR)) {
					writer.WriteLine ("UIText " + entry.TextEN + " TextKR empty");
					Debug.LogWarning ("UIText " + entry.TextEN + " TextKR empty");
				}
			}
			foreach (var entry in OtherTextList) {
				if (string.IsNullOrEmpty (entry.TextEN)) {
					writer.WriteLine ("OtherText " + entry.TextEN + " TextEN empty");
					Debug.LogWarning ("OtherText " + entry.TextEN + " TextEN empty");
				}
				if (string.IsNullOrEmpty (entry.TextZHTW)) {
					writer.WriteLine ("OtherText " + entry.TextEN + " TextZHTW empty");
					Debug.LogWarning ("OtherText " + entry.TextEN + " TextZHTW empty");
				}
				if (string.IsNullOrEmpty (entry.TextZHCN)) {
					writer.WriteLine ("OtherText " + entry.TextEN + " TextZHCN empty");
					Debug.LogWarning ("OtherText " + entry.TextEN + " TextZHCN empty");
				}
				if (string.IsNullOrEmpty (entry.TextFR)) {
					writer.WriteLine ("OtherText " + entry.TextEN + " TextFR empty");
					Debug.LogWarning ("OtherText " + entry.TextEN + " TextFR empty");
				}
				if (string.IsNullOrEmpty (entry.TextJP)) {
					writer.WriteLine ("OtherText " + entry.TextEN + " TextJP empty");
					Debug.LogWarning ("OtherText " + entry.TextEN + " TextJP empty");
				}
				if (string.IsNullOrEmpty (entry.TextKR)) {
					writer.WriteLine ("OtherText " + entry.TextEN + " TextKR empty");
					Debug.LogWarning ("OtherText " + entry.TextEN + " TextKR empty");
				}
			}
			foreach (var entry in ScheduleNotificationTextList) {
				if (string.IsNullOrEmpty (entry.TextEN)) {
					writer.WriteLine ("ScheduleNotificationText " + entry.TextEN + " TextEN empty");
					Debug.LogWarning ("ScheduleNotificationText " + entry.TextEN + " TextEN empty");
				}
				if (string.IsNullOrEmpty (entry.TextZHTW)) {
					writer.WriteLine ("ScheduleNotificationText " + entry.TextEN + " TextZHTW empty");
					Debug.LogWarning ("ScheduleNotificationText " + entry.TextEN + " TextZHTW empty");
				}
				if (string.IsNullOrEmpty (entry.TextZHCN)) {
					writer.WriteLine ("ScheduleNotificationText " + entry.TextEN + " TextZHCN empty");
					Debug.LogWarning ("ScheduleNotificationText " + entry.TextEN + " TextZHCN empty");
				}
				if (string.IsNullOrEmpty (entry.TextFR)) {
					writer.WriteLine ("ScheduleNotificationText " + entry.TextEN + " TextFR empty");
					Debug.LogWarning ("ScheduleNotificationText " + entry.TextEN + " TextFR empty");
				}
				if (string.IsNullOrEmpty (entry.TextJP)) {
					writer.WriteLine ("ScheduleNotificationText " + entry.TextEN + " TextJP empty");
					Debug.LogWarning ("ScheduleNotificationText " + entry.TextEN + " TextJP empty");
				}
				if (string.IsNullOrEmpty (entry.TextKR)) {
					writer.WriteLine ("ScheduleNotificationText " + entry.TextEN + " TextKR empty");
					Debug.LogWarning ("ScheduleNotificationText " + entry.TextEN + " TextKR empty");
				}
			}
			// Closing flushes the buffered lines, so the report file is complete only after this
			// call.
			writer.Close ();
		}
		/// <summary>
		/// Logs warnings for customizations whose bonus settings don't fit their BonusType. Types
		/// not listed in the switch are not checked.
		/// </summary>
		public void CheckCustomization(){
			foreach (var customization in CustomizationDict.Values) {
				switch (customization.BonusType) {
				case "ServeCoin":
					{
						if (customization.BonusAmount == 0f)
							Debug.LogWarning ("Customization " + customization.CustomizationId + " wrong bonus amount");
						break;
					}
				// Needs both a tag that GetTag finds by BonusReferenceId and a non-zero amount.
				case "TagServeCoin":
					{
						if(GetTag(customization.BonusReferenceId) == null)
							Debug.LogWarning ("Customization " + customization.CustomizationId + " wrong tag id");
						if (customization.BonusAmount == 0f)
							Debug.LogWarning ("Customization " + customization.CustomizationId + " wrong bonus amount");
						break;
					}
				// Needs a non-zero BonusReferenceId that equals UnlockReferenceId. BonusAmount is
				// not checked for this type.
				case "EventServeCoin":
					{
						if (customization.BonusReferenceId == 0)
							Debug.LogWarning ("Customization " + customization.CustomizationId + " wrong bonus reference id");
						if (customization.UnlockReferenceId != customization.BonusReferenceId)
							Debug.LogWarning ("Customization " + customization.CustomizationId + " wrong unlock reference id");
						break;
					}
				}
			}
		}
        #endregion

        #region check user chef challenge recipe
        /// <summary>
        /// Returns the first definition matching both level and slot, or null when that level has
        /// no challenge in that slot.
        /// </summary>
        public ChefChallengeRecipe GetChefChallengeRecipe(int dinerLevel, int slot) {
			return ChefChallengeRecipeList.FirstOrDefault (x => x.DinerLevel == dinerLevel && x.Slot == slot);
		}

		/// <summary>
		/// Ensures a row exists for each slot from 1 to CHEF_CHALLENGE_RECIPE_COUNT, then assigns
		/// targets for the next diner level.
		/// </summary>
		public void InitUserChefChallengeRecipe() {
			bool added = false;
			for (int i = 1; i <= CHEF_CHALLENGE_RECIPE_COUNT; i++) {
				// Reading through GetUserChefChallengeRecipe loads _UserChefChallengeRecipeList
				// first, and the Add below depends on that list being loaded.
				var userChefChallengeRecipe = GetUserChefChallengeRecipe (i);
				if (userChefChallengeRecipe == null) {
					userChefChallengeRecipe = new UserChefChallengeRecipe () {
						Slot = i,
						RecipeId = 0
					};
					// New rows start with no definition or recipe; UpdateChefChallengeRecipeList
					// fills them in.
					userChefChallengeRecipe.ChefChallengeRecipe = null; 
					userChefChallengeRecipe.Recipe = null; 
					UserChefChallengeRecipeDao.Create (userChefChallengeRecipe);
					_UserChefChallengeRecipeList.Add (userChefChallengeRecipe);
					// Only a missing slot 1 selects the full reset below. If rows were added only
					// for higher slots, reset=false keeps the progress of the existing slots.
					if (i == 1)
						added = true;
				}
			}

			if(added)
				UpdateChefChallengeRecipeList (UserData.DinerLevel+1);
			else
				UpdateChefChallengeRecipeList (UserData.DinerLevel+1,false);
		}

		public UserChefChallengeRecipe GetUserChefChallengeRecipe(int slot){
			return UserChefChallengeRecipeList.FirstOrDefault (x => x.Slot == slot);
		}

		/// <summary>
		/// Rebuilds every slot for the given level and saves each row. It requires every slot row
		/// to exist already, as InitUserChefChallengeRecipe ensures. Slots are handled in ascending
		/// order because a RandomOwnedDish pick avoids recipes chosen for lower slots. With
		/// reset=false, completed slots keep their recipe, hint time, shiny and completed state,
		/// and only open slots get a new target.
		/// </summary>
		public void UpdateChefChallengeRecipeList(int dinerLevel,bool reset = true){
			for (int i = 1; i <= CHEF_CHALLENGE_RECIPE_COUNT; i++) {
				var userChefChallengeRecipe = GetUserChefChallengeRecipe (i);
				var chefChallengeRecipe = GetChefChallengeRecipe (dinerLevel, i);
				if (chefChallengeRecipe != null) {
					userChefChallengeRecipe.ChefChallengeRecipe = chefChallengeRecipe;
					// Equivalent to reset || !Completed: a full reset picks a new target for every
					// slot, otherwise only for open ones.
					if (reset || (!reset && !userChefChallengeRecipe.Completed)) {
						//init recipeId
						switch (userChefChallengeRecipe.ChefChallengeRecipe.ChefChallengeType) {
						// SpecificDish targets the recipe named by ReferenceId. RandomOwnedDish
						// draws one and falls back to RecipeId 0 when none is available. Other
						// types match dishes at assign time, so they store no recipe.
						case "SpecificDish":
							userChefChallengeRecipe.Recipe = GetRecipe (userChefChallengeRecipe.ChefChallengeRecipe.ReferenceId);
							userChefChallengeRecipe.RecipeId = userChefChallengeRecipe.ChefChallengeRecipe.ReferenceId;
							break;
						case "RandomOwnedDish":
								userChefChallengeRecipe.Recipe = GetRandomOwnedDish(i);
							userChefChallengeRecipe.RecipeId = userChefChallengeRecipe.Recipe != null ? userChefChallengeRecipe.Recipe.RecipeId : 0;
							break;
						default:
							userChefChallengeRecipe.Recipe = null;
							userChefChallengeRecipe.RecipeId = 0;
							break;
						}
					}

					if (reset) {
						//init show hint remain time
						var userRecipe = GetUserRecipe (userChefChallengeRecipe.RecipeId);
						if (userRecipe != null && !userRecipe.ShowHint)
							userChefChallengeRecipe.ShowHintRemainTime = userRecipe.Recipe.ShowHintTime;
						else
							userChefChallengeRecipe.ShowHintRemainTime = 0;
						userChefChallengeRecipe.Shiny = false;
						userChefChallengeRecipe.Completed = false;
					}

					//update db
					UserChefChallengeRecipeDao.Save (userChefChallengeRecipe);
				} else {
					// With no definition for this level and slot, the row is cleared, so
					// assignment and completion checks skip it.
					userChefChallengeRecipe.ChefChallengeRecipe = null;
					userChefChallengeRecipe.RecipeId = 0;
					userChefChallengeRecipe.Recipe = null;
					userChefChallengeRecipe.ShowHintRemainTime = 0;
					userChefChallengeRecipe.Shiny = false;
					userChefChallengeRecipe.Completed = false;
					//update db
					UserChefChallengeRecipeDao.Save (userChefChallengeRecipe);
				}
			}
		}

		/// <summary>
		/// Picks a random unlocked owned recipe not already targeted by slots 1 to index-1, or
		/// returns null with a warning when none is left. _ignoreRecipeList is a shared scratch
		/// list that is cleared on each call. For example, if slots 1 and 2 both hold recipe 7 and
		/// slot 3 is drawing, the list is {7} and any other unlocked recipe may be picked.
		/// </summary>
		private Recipe GetRandomOwnedDish(int index){
			_ignoreRecipeList.Clear ();
			for (int i = 1; i < index; i++) {
				var prevUserChefChallengeRecipe = GetUserChefChallengeRecipe (i);
				if(prevUserChefChallengeRecipe.RecipeId > 0 && !_ignoreRecipeList.Contains(prevUserChefChallengeRecipe.RecipeId))
					_ignoreRecipeList.Add (prevUserChefChallengeRecipe.RecipeId);
			}

			UserRecipe userRecipe = null;
				// Ordering by a fresh SecureRandom.value per element shuffles the candidates, so
				// FirstOrDefault takes a random one.
				userRecipe = UserRecipeDict.Values.Where (x => x.IsUnlocked && !_ignoreRecipeList.Contains(x.RecipeId)).OrderBy (x => SecureRandom.value).FirstOrDefault ();
			if (userRecipe == null) {
				Debug.LogWarning ("no recipe found for RandomOwnedDish");
				return null;
			}

			return userRecipe.Recipe;
		}

		/// <summary>
		/// Sets the priority for CheckAssignChefChallengeRecipe, where higher values are checked
		/// first. SpecificDish and RandomOwnedDish scale with the required rating: rating 3 gives
		/// 5, ahead of Dish at 1, so a matching dish fills a rated target slot before a generic
		/// Dish slot. Unknown types get 0 and are checked last.
		/// </summary>
		private int GetChefChallengeTypeCheckOrder (ChefChallengeRecipe chefChallengeRecipe){
			switch (chefChallengeRecipe.ChefChallengeType) {
			case "NewDish":
				return 12;
			case "ShinyDish": //ignore reference id and tool type
					return 11;
			case "MagicPowderDish": //ignore reference id and tool type
				return 10;
			case "SpecificDish": //use reference id
				return 2 + chefChallengeRecipe.Rating;
			case "RandomOwnedDish":
				return 2 + chefChallengeRecipe.Rating;
			case "Dish": //optional reference id and tool type
				return 1;
			default:
				return 0;
			}
		}

		/// <summary>
		/// Called with a dish the player made. It marks at most one open slot complete and returns
		/// it, or returns null when none matches. Open slots are tried in priority order, with ties
		/// going to the lower slot first. The first match wins, so one dish never fills two slots
		/// in one call.
		/// </summary>
		public UserChefChallengeRecipe CheckAssignChefChallengeRecipe(UserRecipe userRecipe, bool isNew, bool shiny, bool withMagicPowder){
			foreach (var userChefChallengeRecipe in UserChefChallengeRecipeList.Where (x => x.ChefChallengeRecipe != null && x.Completed == false).OrderByDescending(x=>GetChefChallengeTypeCheckOrder(x.ChefChallengeRecipe)).ThenBy(x=>x.Slot)) {
				switch (userChefChallengeRecipe.ChefChallengeRecipe.ChefChallengeType) {
				case "SpecificDish":
				case "RandomOwnedDish":
					// The dish must be the slot's exact target recipe at or above the required
					// rating.
					if(userRecipe.RecipeId == userChefChallengeRecipe.RecipeId && userRecipe.Rating >= userChefChallengeRecipe.ChefChallengeRecipe.Rating){
						AssignChefChallengeRecipe (userChefChallengeRecipe, userRecipe, shiny); 
						return userChefChallengeRecipe;
					}
					break;
				// Any shiny dish qualifies, whatever its recipe or rating.
				case "ShinyDish": //ignore reference id and tool type
					if(shiny){
						AssignChefChallengeRecipe (userChefChallengeRecipe, userRecipe, shiny); 
						return userChefChallengeRecipe;
					}
					break;
				case "MagicPowderDish": //ignore reference id and tool type
					if(withMagicPowder && userRecipe.Rating >= userChefChallengeRecipe.ChefChallengeRecipe.Rating){
						AssignChefChallengeRecipe (userChefChallengeRecipe, userRecipe, shiny); 
						return userChefChallengeRecipe;
					}
					break;
				// Only a newly made dish qualifies. It must carry the tag in ReferenceId and use
				// the ToolType when those are set, and its rating is not checked.
				case "NewDish":
					if(isNew){
						// Here continue moves on to the next open slot, the same effect as break,
						// since nothing follows the switch inside the loop.
						if(userChefChallengeRecipe.ChefChallengeRecipe.ReferenceId > 0 && !userRecipe.TagList.Any(x=>x.TagId  == userChefChallengeRecipe.ChefChallengeRecipe.ReferenceId))
							continue;
						if(!string.IsNullOrEmpty(userChefChallengeRecipe.ChefChallengeRecipe.ToolType) && userRecipe.Recipe.ToolType != userChefChallengeRecipe.ChefChallengeRecipe.ToolType)
							continue;
						AssignChefChallengeRecipe (userChefChallengeRecipe, userRecipe, shiny); 
						return userChefChallengeRecipe;
					}
					break;
				// Uses the same optional tag and tool filters as NewDish, plus the rating
				// requirement, without needing the dish to be new.
				case "Dish": //optional reference id and tool type
					if(userChefChallengeRecipe.ChefChallengeRecipe.ReferenceId > 0 && !userRecipe.TagList.Any(x=>x.TagId  == userChefChallengeRecipe.ChefChallengeRecipe.ReferenceId))
						continue;
					if(!string.IsNullOrEmpty(userChefChallengeRecipe.ChefChallengeRecipe.ToolType) && userRecipe.Recipe.ToolType != userChefChallengeRecipe.ChefChallengeRecipe.ToolType)
						continue;
					if(userRecipe.Rating >= userChefChallengeRecipe.ChefChallengeRecipe.Rating){
						AssignChefChallengeRecipe (userChefChallengeRecipe, userRecipe, shiny); 
						return userChefChallengeRecipe;
					}
					break;
				}
			}
			return null;
		}

		/// <summary>
		/// Records which dish filled the slot, overwriting any preset target, then marks the slot
		/// complete and saves the row.
		/// </summary>
		private void AssignChefChallengeRecipe(UserChefChallengeRecipe userChefChallengeRecipe,UserRecipe userRecipe,bool shiny){
			userChefChallengeRecipe.Recipe = userRecipe.Recipe;
			userChefChallengeRecipe.RecipeId = userRecipe.RecipeId;
			userChefChallengeRecipe.Shiny = shiny;
			userChefChallengeRecipe.Completed = true;
			UserChefChallengeRecipeDao.Save(userChefChallengeRecipe);
		}

		/// <summary>
		/// True only when at least one slot has a definition and every such slot is completed.
		/// Slots without a definition are ignored, and an empty list gives false.
		/// </summary>
		public bool CanCompleteChefChallenge(){
			if (UserChefChallengeRecipeList.Count(x=>x.ChefChallengeRecipe != null) == 0)
				return false;
			foreach (var userChefChallengeRecipe in UserChefChallengeRecipeList) {
				if (userChefChallengeRecipe.ChefChallengeRecipe != null && userChefChallengeRecipe.Completed == false)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Levels the diner up without calling CanCompleteChefChallenge itself, so callers decide
		/// when this applies.
		/// </summary>
		public void CompleteChefChallenge(){
            DinerLevelUp();
		}
        #endregion

        #region Common database methods 
        /// <summary>
        /// Only drops the cached reference; the next Connection access fetches it again.
        /// </summary>
        public void ResetConnection()
		{
			_Connection = null;
		}

        /// <summary>
        /// Starts a transaction if none is open, then lets the unit of work commit. All of this
        /// runs under _dbLock, so it cannot overlap CommitDatabase on another thread.
        /// </summary>
        public void CommitUnitOfWork()
        {
            lock (_dbLock)
            {
                if (Connection != null && Connection.IsInTransaction == false)
                    Connection.BeginTransaction();

                UnitOfWork.Commit();
            }
        }

        /// <summary>
        /// Opening a transaction first means Commit always has one to end. On any exception the
        /// message is logged, the transaction is rolled back, and the exception is not rethrown.
        /// </summary>
        public void CommitDatabase() {
			lock (_dbLock)
			{
				try
				{
					if (Connection != null)
					{
						if (!Connection.IsInTransaction)
							Connection.BeginTransaction();

						// save changes in database
						Connection.Commit();
					}
			    }
				catch(Exception e)
				{
					Debug.LogError("DB exception: " + e.Message);

					Connection.Rollback();
				}
			}
		}

        #endregion
    }
}
