/*
 * The options menu panel. Its navigation buttons record a first-open stat and then open another
 * panel, often behind a fast black-out overlay whose callback closes this panel first. It also has
 * a Google Play Games sign-in button, a mail badge, a two-tap game reset, and a grid of developer
 * cheats that is active only when the project details enable cheats. Init must run each time the
 * panel opens: it drops old subscriptions, disarms the reset button and refreshes the cheat
 * labels. Most cheat handlers call UserService.UpdateUsedCheat, then change UserService.UserData
 * or per-item records and save them through the matching DAO.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using QUARENEX.Business;
using QUARENEX.Models;
using QUARENEX.Services;
using System.Linq;
using Melsatra;
using GooglePlayGames;

namespace QUARENEX.Views
{
    public class OptionPanelView : BasePanelView
    {

        /// <summary>
        /// Backing field for SocialService; filled lazily from the service container.
        /// </summary>
        protected SocialService _SocialService;

        protected QUARENEXFacebookService _FacebookService;

        /// <summary>
        /// Resolves from SC on first read and caches the result; if TryResolve finds nothing the
        /// field stays null and resolution is retried on the next read.
        /// </summary>
        protected SocialService SocialService
        {
            get
            {
                if (_SocialService == null)
                {
                    SC.TryResolve<SocialService>(out _SocialService);
                }
                return _SocialService;
            }
        }

        /// <summary>
        /// Same lazy resolve-and-cache as SocialService; this one can stay null, which is why the
        /// share handler checks it before use.
        /// </summary>
        protected QUARENEXFacebookService FacebookService
        {
            get
            {
                if (_FacebookService == null)
                {
                    SC.TryResolve<QUARENEXFacebookService>(out _FacebookService);
                }
                return _FacebookService;
            }
        }

        /// <summary>
        /// Cheat-only widgets; CheatGrid is shown or hidden in Init according to
        /// ProjectApplicationDetails.CurrentDetails.EnableCheat.
        /// </summary>
        [Header("Cheat")]
        public GameObject CheatGrid;
        public Text CurrentLevelText;
        public Text CheatIAPText;
        public Text CheatForceShinyText;
        public Text CheatShowHintText;
        public Text CheatSkipVideoText;
        public Text CheatEventSeatCooldownText;
        public Text ToggleEventIdText;
        public Text ResetText;
        public GameObject MailNotice;
        public Button GooglePlayButton;


        /// <summary>
        /// Reset taps since the last Init: 0 means the next tap only arms the reset, and any other
        /// value makes the next tap reset the game.
        /// </summary>
        protected int _resetCount;

        public void Init()
        {
            // Subscriptions from an earlier Init are disposed first, so reopening the panel does
            // not stack duplicate mail-badge handlers.
            ClearDisposables();
            
            ViewManager.ShowAnimatedBackground("Blue", 2);
            // Disarms the two-tap reset so a tap from an earlier opening cannot carry over.
            _resetCount = 0;
            ResetText.text = "Reset Game!";

            InvokeCommitDatabase();
            CheatGrid.SetActive(ProjectApplicationDetails.CurrentDetails.EnableCheat);
            RefreshCurrentDinerLevelText();
            RefreshCheatIAPText();
            RefreshCheatForceShinyText();
            RefreshCheatShowHintText();
            RefreshCheatEventSeatCooldownText();

            // The subscription is registered with AddDisposable, so the next ClearDisposables call
            // removes it; a change to HasUserRefund re-evaluates the badge.
            AddDisposable(PropertyWeakSubscription.Subscribe<UserData, bool>(UserService.UserData, () => UserService.UserData.HasUserRefund, UpdateMailNotice));
            // Syncs the badge with the current flags now, independent of any later change
            // notification.
            UpdateMailNotice();
            AddDisposable(PropertyWeakSubscription.Subscribe<UserData, bool>(UserService.UserData, () => UserService.UserData.HasServerMail, UpdateMailNotice));
            UpdateMailNotice();

            // Moves the first VerticalLayoutGroup found in the children back to y = 0, so the
            // option list opens scrolled to its top.
            var rectTransform = GetComponentInChildren<VerticalLayoutGroup>().GetComponent<RectTransform>();
            rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, 0);

            UpdateGooglePlayButton();

            RefreshLanguage();
        }

        /// <summary>
        /// The button stays visible until SocialService reports Inited; this method is also passed
        /// as the callback to SocialService.Init so the button hides once sign-in setup finishes.
        /// </summary>
        public void UpdateGooglePlayButton(bool inited = false)
        {
            GooglePlayButton.gameObject.SetActive(!SocialService.Inited);
        }

        /// <summary>
        /// The badge is shown when either a refund or a server mail is pending.
        /// </summary>
        public void UpdateMailNotice()
        {
            MailNotice.SetActive(UserService.UserData.HasUserRefund || UserService.UserData.HasServerMail);
        }

        public void OnStoreProductButtonClick()
        {
            SoundManager.PlayButtonGeneral();

            UserService.TrackFirstOpenStats("firstopen_option_store");
            // The panel swap runs inside the overlay callback, so this panel closes and the store
            // opens while the screen is blacked out.
            ViewManager.GameOverlayView.ShowFastBlackOutOverlay(() =>
               {
                   Close();
                   ViewManager.StoreProductPanelView.Init("Store");
                   ViewManager.StoreProductPanelView.Show(true);
               });
        }

        public void OnCookbookButtonClick()
        {
            SoundManager.PlayButtonGeneral();

            UserService.TrackFirstOpenStats("firstopen_option_recipe");

            ViewManager.GameOverlayView.ShowFastBlackOutOverlay(() =>
               {
                   Close();
                   ViewManager.RecipeIndexPanelView.Show(true);
                   ViewManager.RecipeIndexPanelView.Init();
                   ViewManager.HUDView.ToggleMenu("Cook", true);
               });
        }

        public void OnProfileButtonClick()
        {
            SoundManager.PlayButtonGeneral();

            UserService.TrackFirstOpenStats("firstopen_option_profile");

            // Profile, mailbox, settings and what's-new panels open on top of this one without an
            // overlay and without closing it.
            ViewManager.ProfilePanelView.Show(true);
            ViewManager.ProfilePanelView.Init();
        }

        public void OnIngredientButtonClick()
        {
            SoundManager.PlayButtonGeneral();

            UserService.TrackFirstOpenStats("firstopen_option_ingredient");

            ViewManager.GameOverlayView.ShowFastBlackOutOverlay(() =>
               {
                   Close();
                   ViewManager.HUDView.ToggleMenu("None", true);
                   ViewManager.IngredientPanelView.Show(true);
                   ViewManager.IngredientPanelView.Init();
               });
        }

        public void OnToolButtonClick()
        {
            SoundManager.PlayButtonGeneral();

            UserService.TrackFirstOpenStats("firstopen_option_tool");

            ViewManager.GameOverlayView.ShowFastBlackOutOverlay(() =>
               {
                   Close();
                   ViewManager.HUDView.ShowToolPanel();
               });
        }

        public void OnServeMailButtonClick()
        {
            SoundManager.PlayButtonGeneral();

            UserService.TrackFirstOpenStats("firstopen_option_mailbox");
            ViewManager.ServerMailPanelView.Show(true);
            ViewManager.ServerMailPanelView.Init();
        }

        public void OnSettingButtonClick()
        {
            SoundManager.PlayButtonGeneral();

            UserService.TrackFirstOpenStats("firstopen_option_setting");

            ViewManager.SettingPanelView.Show(true);
            ViewManager.SettingPanelView.Init();
        }

        public void OnWhatsNewButtonClick()
        {
            SoundManager.PlayButtonGeneral();

            UserService.TrackFirstOpenStats("firstopen_option_whatsnew");

            ViewManager.WhatsNewPanelView.Show(true);
            ViewManager.WhatsNewPanelView.Init();
        }

        public void OnLeaderboardButtonClick()
        {
            SoundManager.PlayButtonGeneral();
        }

        public void OnGooglePlayButtonClick()
        {
            SoundManager.PlayButtonGeneral();

            // Not yet authenticated: authenticate first, and in either outcome still run
            // SocialService.Init with UpdateGooglePlayButton so the button state is re-evaluated.
            if (!PlayGamesPlatform.Instance.localUser.authenticated)
                PlayGamesPlatform.Instance.Authenticate((success) =>
                    {
                        if (success)
                        {
                            Debug.Log("sign in play services");
                        }
                        else
                        {
                            Debug.Log("not sign in play services");
                        }
                        SocialService.Init(UpdateGooglePlayButton);
                    }, true);
            else
            {
                Debug.Log("We're already signed in play services");
                // Already authenticated, so SocialService.Init runs straight away with the same
                // button callback.
                SocialService.Init(UpdateGooglePlayButton);
            }
        }

        /// <summary>
        /// Cheat grants use fixed amounts: 50000 coins, 10000 gems, 10000 cash and 5 magic powder.
        /// </summary>
        public void OnEarnCoinButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            UserService.UpdateUsedCheat();
            UserService.EarnCoin(50000);
        }

        public void OnEarnGemButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            UserService.UpdateUsedCheat();
            UserService.EarnGem(10000);
        }

        public void OnEarnCashButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            UserService.UpdateUsedCheat();
            UserService.EarnCash(10000);
        }

        public void OnEarnMagicPowderButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            UserService.UpdateUsedCheat();
            UserService.EarnMagicPowder(5);
        }
        /// <summary>
        /// Adds 100 event points only while a server event runs and a next reward exists. If the
        /// total then reaches that reward's requirement (for example 450 + 100 = 550 against 500),
        /// the event panel opens and the reward panel shows the IDs returned by
        /// CheckCollectEventReward.
        /// </summary>
        public void OnEarnEventPointButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            if (!UserService.HasServerEvent())
            {
                return;
            }

            if (UserService.UserData.NextEventReward == null)
            {
                return;
            }

            UserService.UpdateUsedCheat();
            UserService.EarnEventPoint(100);

            if (UserService.UserData.UserEventPoint >= UserService.UserData.NextEventReward.RequireEventPoint)
            {
                ViewManager.EventPanelView.Show(true);
                ViewManager.EventPanelView.Init(null);
                var rewardIdList = UserService.CheckCollectEventReward();
                ViewManager.EventRewardPanelView.Show(true);
                ViewManager.EventRewardPanelView.Init(rewardIdList);
            }
        }

        public void OnCompleteEventQuestButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            if (!UserService.HasServerEvent())
            {
                return;
            }

            UserService.UpdateUsedCheat();

            // Picks the first unlocked recipe that belongs to the current server event, either
            // directly or through the event recipe pool; First throws when no such recipe exists.
            var eventRecipe = UserService.UserRecipeDict.Values.Where(x => x.IsUnlocked && (x.Recipe.EventId == UserService.UserData.ServerEventId || UserService.EventRecipePoolList.Any(y => y.RecipeId == x.RecipeId && y.EventId == UserService.UserData.ServerEventId))).First();
            // Every uncompleted challenge that has a challenge recipe gets that same recipe
            // assigned.
            foreach (var userChallenge in UserService.UserEventChallengeRecipeList.Where(x => x.EventChallengeRecipe != null && x.Completed == false))
            {
                UserService.AssignEventChallengeRecipe(userChallenge, eventRecipe, false);
            }
        }

        /// <summary>
        /// Zeroes all four currencies in memory and saves UserData once at the end.
        /// </summary>
        public void OnResetCurrencyButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            UserService.UpdateUsedCheat();

            UserService.UserData.UserCoin = 0;
            UserService.UserData.UserGem = 0;
            UserService.UserData.UserCash = 0;
            UserService.UserData.UserMagicPowder = 0;

            UserDataDao.Save(UserService.UserData);
        }

        /// <summary>
        /// Flips which trigger event ID the trigger cheat uses and shows the new value on the
        /// button label.
        /// </summary>
        public void OnToggleEventIdButtonClick()
        {
            UserService.UpdateUsedCheat();

            UserService.ToggleCheatTriggerEventId();
            RefreshToggleEventIdText();
        }

        public void RefreshToggleEventIdText()
        {
            ToggleEventIdText.text = "Toggle Event Current: " + UserService.CheatTriggerEventId;
        }

        public void OnTriggerEventButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            UserService.UpdateUsedCheat();

            // Looks up the event for the currently toggled cheat ID; nothing but a log happens
            // when CanTriggerEvent rejects it.
            var triggerEvent = UserService.GetTriggerEvent(UserService.CheatTriggerEventId);

            if (UserService.CanTriggerEvent(triggerEvent))
            {
                Close();
                Debug.Log("trigger event " + UserService.CheatTriggerEventId);
                var triggerEventSceneList = UserService.GetTriggerEventSceneList(triggerEvent.TriggerEventId);
                // Switches to the map of the event's scene whose SceneType is "Intro", then opens
                // the trigger event panel in the callback; First throws if the event has no Intro
                // scene.
                ViewManager.GameOverlayView.ShowSwitchSceneOverlay(
                    () => { ViewManager.TriggerEventPanelView.Show(true); ViewManager.TriggerEventPanelView.Init(triggerEvent); },
                    triggerEventSceneList.First(x => x.SceneType == "Intro").MapType, true);

            }
            else
            {
                Debug.Log("can not trigger event " + UserService.CheatTriggerEventId);
            }
        }

        public void OnTriggerFoodQuizButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            UserService.UpdateUsedCheat();

            // Forces NPC 1 to appear at once and saves UserData before CanStartFoodQuiz is
            // checked, so the check sees the forced NPC.
            UserService.UserData.CurrentNpcId = 1;
            UserService.UserData.CurrentNpc = UserService.GetNpc(UserService.UserData.CurrentNpcId);
            UserService.UserData.NpcAppearRemainTime = 0;
            UserDataDao.Save(UserService.UserData);

            if (UserService.CanStartFoodQuiz())
            {
                Close();
                ViewManager.FoodQuizPanelView.Show(true);
                ViewManager.FoodQuizPanelView.Init(1);
            }
            else
            {
                Debug.LogWarning("no record found in FoodQuizConfig after missing the chance to trigger npc event/no npc event at current diner level " + UserService.UserData.DinerLevel);
            }
        }

        public void OnShowNpcButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            UserService.UpdateUsedCheat();

            UserService.UserData.CurrentNpc = UserService.GetRandomNpc();
            // A null random NPC is stored as ID 0.
            UserService.UserData.CurrentNpcId = UserService.UserData.CurrentNpc == null ? 0 : UserService.UserData.CurrentNpc.NpcId;
            UserService.UserData.NpcAppearRemainTime = 0;

            UserDataDao.Save(UserService.UserData);
        }

        /// <summary>
        /// Adds one unit to each ingredient whose unlock level is at or below the current diner
        /// level, saving each changed record.
        /// </summary>
        public void OnAddIngredientButtonClick()
        {
            UserService.UpdateUsedCheat();

            foreach (var userIngredient in UserService.UserIngredientList)
            {
                if (userIngredient.Ingredient.UnlockDinerLevel <= UserService.UserData.DinerLevel)
                {
                    userIngredient.Quantity += 1;
                    UserIngredientDao.Save(userIngredient);
                }
            }
        }

        /// <summary>
        /// Raises the diner level by one without the level-up panel. It then refills every shop
        /// gacha's energy, unlocks recipes while the new level is 4 or lower, unlocks and assigns
        /// customization 1701 at exactly level 5, and refreshes the level label and HUD notices. At
        /// the last level (NextDinerLevel null) nothing happens.
        /// </summary>
        public void OnForceNextDinerLevelButtonClick()
        {
            if (UserService.UserData.NextDinerLevel == null)
            {
                return;
            }
            UserService.UpdateUsedCheat();

            var userData = UserService.UserData;
            UserService.DinerLevelUp();

            // Cleared here so no level-up panel is flagged; OnNextDinerLevelButtonClick sets it
            // back to true after calling this method.
            userData.ShowDinerLevelUp = false;

            UserDataDao.Save(userData);

            // Refill all shopping gacha energy.
            foreach (UserShopGacha uShopGacha in UserService.UserShopGachaDict.Values)
            {
              UserService.ResetShopGachaEnergy(uShopGacha);
            }

            // unlock new unlocked recipes by current level 
            if (userData.DinerLevel <= 4)
            {
                // Only non-event recipes at or below the new level. A recipe with Rating 0 is
                // raised to 1 and gets matching FV and rating records. Every unlock is saved.
                foreach (var userRecipe in UserService.UserRecipeDict.Values.Where(x => x.Recipe.UnlockDinerLevel <= userData.DinerLevel && x.IsUnlocked == false && x.Recipe.EventId == 0))
                {
                    userRecipe.ShowHint = true;
                    userRecipe.IsUnlocked = true;
                    if (userRecipe.Rating < 1)
                    {
                        userRecipe.Rating += 1;
                        userRecipe.FV = UserService.GetRecipeRating(userRecipe.Rating).RequireFV;
                        userRecipe.CurrentRecipeRating = UserService.GetRecipeRating(userRecipe.Rating);
                        userRecipe.NextRecipeRating = UserService.GetRecipeRating(userRecipe.Rating + 1);
                    }
                    UserRecipeDao.Save(userRecipe);
                }
            }

            // Only when the level reached is exactly 5.
            if (userData.DinerLevel == 5)
            {
                // unlock new event staff
                var userCustomization = UserService.GetUserCustomization(1701) ;
                UserService.UnlockUserCustomization(userCustomization, true);
                UserService.AssignUserCustomization(userCustomization);
            }

            RefreshCurrentDinerLevelText();

            ViewManager.HUDView.RefreshNewUpgradeNotice();
            ViewManager.HUDView.RefreshNewCustomizationNotice();
        }

        /// <summary>
        /// Runs the forced level-up above, then closes this panel, flags and saves
        /// ShowDinerLevelUp, and shows the level-up panel; at the last level it returns early like
        /// the forced version.
        /// </summary>
        public void OnNextDinerLevelButtonClick()
        {
            if (UserService.UserData.NextDinerLevel == null)
            {
                return;
            }

            UserService.UpdateUsedCheat();

            OnForceNextDinerLevelButtonClick();

            Close();

            UserService.UserData.ShowDinerLevelUp = true;
            UserDataDao.Save(UserService.UserData);

            ViewManager.DinerLevelUpPanelView.Show(true);
            ViewManager.DinerLevelUpPanelView.Init();
        }



        /// <summary>
        /// Every chef challenge with a challenge recipe gets a random recipe unlocked at or below
        /// the current level, is marked completed and is saved, then the game switches to the
        /// Kitchen scene to show the transition overlay.
        /// </summary>
        public void OnCompleteChefChallengeButtonClick()
        {
            UserService.UpdateUsedCheat();

            foreach (var userChefChallenge in UserService.UserChefChallengeRecipeList)
            {
                if (userChefChallenge.ChefChallengeRecipe != null)
                {
                    // Ordering by a fresh SecureRandom value and taking First picks one random
                    // eligible recipe; First throws if no recipe is at or below the level.
                    userChefChallenge.Recipe = UserService.RecipeDict.Values.Where(x => x.UnlockDinerLevel <= UserService.UserData.DinerLevel).OrderBy(x => SecureRandom.value).First();
                    userChefChallenge.RecipeId = userChefChallenge.Recipe.RecipeId;
                    userChefChallenge.Completed = true;
                    UserChefChallengeRecipeDao.Save(userChefChallenge);
                }
            }

            ViewManager.GameOverlayView.ShowSwitchSceneOverlay(() =>
                {
                    Close();
                    ViewManager.ChefChallengeTransitionOverlayView.Show(true);
                    ViewManager.ChefChallengeTransitionOverlayView.Init();
                }, "Kitchen", false);
        }

        public void RefreshCurrentDinerLevelText()
        {
            // The \r\n puts the current level on a second line of the button label.
            CurrentLevelText.text = "Diner Level +1(No Panel)\r\nNow: Lv " + UserService.UserData.DinerLevel;
        }

        /// <summary>
        /// For each recipe at or below the current level: unlock it if locked, and raise its rating
        /// by one while it is below 5. For example, rating 3 becomes 4, FV becomes rating 4's
        /// RequireFV, and the next rating points to 5's record; a recipe already at 5 keeps its
        /// rating.
        /// </summary>
        public void OnAllRecipeRatingUpButtonClick()
        {
            UserService.UpdateUsedCheat();

            foreach (var userRecipe in UserService.UserRecipeDict.Values.Where(x => x.Recipe.UnlockDinerLevel <= UserService.UserData.DinerLevel))
            {
                if (userRecipe.IsUnlocked == false)
                {
                    userRecipe.ShowHint = true;
                    userRecipe.IsUnlocked = true;
                }
                if (userRecipe.Rating < 5)
                {
                    userRecipe.Rating += 1;
                    userRecipe.FV = UserService.GetRecipeRating(userRecipe.Rating).RequireFV;
                    userRecipe.CurrentRecipeRating = UserService.GetRecipeRating(userRecipe.Rating);
                    userRecipe.NextRecipeRating = UserService.GetRecipeRating(userRecipe.Rating + 1);
                    UserRecipeDao.Save(userRecipe);
                }
            }
        }

        /// <summary>
        /// Sets every ingredient quantity to zero, saving each record.
        /// </summary>
        public void OnResetFoodButtonClick()
        {
            UserService.UpdateUsedCheat();
            foreach (var userIng in UserService.UserIngredientList)
            {
                userIng.Quantity = 0;
                UserIngredientDao.Save(userIng);
            }
        }

        public void OnRefreshShopButtonClick()
        {
            UserService.UpdateUsedCheat();
            UserService.RefreshShop();
        }

        public void OnSkipStarterPackButtonClick()
        {
            UserService.UpdateUsedCheat();
            UserService.TimeoutUserStarterPack(false);
        }

        /// <summary>
        /// Unlocks each locked customization at or below the current level and clears IsNew so it
        /// does not raise a new-item badge, then refreshes the HUD notice.
        /// </summary>
        public void OnUnlockAllCustomizationButtonClick()
        {
            UserService.UpdateUsedCheat();
            foreach (var userCustomization in UserService.UserCustomizationDict.Values)
            {
                if (userCustomization.IsUnlocked == false && userCustomization.Customization.UnlockDinerLevel <= UserService.UserData.DinerLevel)
                {
                    UserService.UnlockUserCustomization(userCustomization, true);
                    userCustomization.IsNew = false;
                    UserCustomizationDao.Save(userCustomization);
                }
            }
            ViewManager.HUDView.RefreshNewCustomizationNotice();
        }

        /// <summary>
        /// Each cheat toggle flips a flag on UserService and rewrites its own label; Init refreshes
        /// the IAP, force-shiny, show-hint and event-seat labels.
        /// </summary>
        public void OnCheatIAPButtonClick()
        {
            UserService.UpdateUsedCheat();

            UserService.ToggleCheatBuyIAP();
            RefreshCheatIAPText();
        }

        public void RefreshCheatIAPText()
        {
            CheatIAPText.text = UserService.CheatBuyIAP ? "Cheat buy IAP: on" : "Cheat buy IAP: off";
        }

        public void OnCheatSkipVideoButtonClick()
        {
            UserService.UpdateUsedCheat();

            UserService.ToggleCheatSkipVideo();
            RefreshCheatSkipVideoText();
        }

        public void RefreshCheatSkipVideoText()
        {
            CheatSkipVideoText.text = UserService.CheatSkipVideo ? "Skip Video: on" : "Skip Video: off";
        }

        public void OnCheatEventSeatCooldownText()
        {
            UserService.UpdateUsedCheat();

            UserService.ToggleCheatEventSeatCooldown();
            RefreshCheatEventSeatCooldownText();
        }

        public void RefreshCheatEventSeatCooldownText()
        {
            CheatEventSeatCooldownText.text = UserService.CheatEventSeatCooldown ? "Event Seat Fast Cooldown: on" : "Event Seat Fast Cooldown: off";
        }

        public void OnCheatForceShinyButtonClick()
        {
            UserService.UpdateUsedCheat();

            UserService.ToggleCheatForceShiny();
            RefreshCheatForceShinyText();
        }

        public void RefreshCheatForceShinyText()
        {
            CheatForceShinyText.text = UserService.CheatForceShiny ? "Force Shiny: on" : "Force Shiny: off";
        }

        public void OnCheatShowHintButtonClick()
        {
            UserService.UpdateUsedCheat();

            UserService.ToggleCheatShowHint();
            RefreshCheatShowHintText();
        }

        public void RefreshCheatShowHintText()
        {
            CheatShowHintText.text = UserService.CheatShowHint ? "Recipe show hint: on" : "Recipe show hint: off";
        }

        /// <summary>
        /// Does nothing without a resolved FacebookService. When logged in it shares a post and
        /// grants the FacebookShareGem config amount (cast to int) once the post succeeds;
        /// otherwise it logs in and grants the same reward and earn panel after a successful login.
        /// </summary>
        public void OnFacebookShareButtonClick()
        {
            Debug.Log("cheat facebook share!");

            if (FacebookService != null && FacebookService.IsLoggedIn)
            {
                FacebookService.SharePost("http://www.studio.example/game/quarenex/share.html", posted =>
                        {
                            if (posted)
                            {
                                Close();
                                UserService.UpdateFacebookShared();
                                UserService.EarnGem((int)UserService.GetGeneralConfig("FacebookShareGem"));
                                ViewManager.EarnPanelView.Show(true);
                                ViewManager.EarnPanelView.Init("Gem", (int)UserService.GetGeneralConfig("FacebookShareGem"));
                            }
                        });

            }
            else if (FacebookService != null)
            {
                // not logged into Facebook, so log in first
                FacebookService.Login(loggedIn =>
                        {
                            if (loggedIn)
                            {
                                Close();
                                UserService.UpdateFacebookShared();
                                UserService.EarnGem((int)UserService.GetGeneralConfig("FacebookShareGem"));
                                ViewManager.EarnPanelView.Show(true);
                                ViewManager.EarnPanelView.Init("Gem", (int)UserService.GetGeneralConfig("FacebookShareGem"));
                            }
                        });
            }
        }

        /// <summary>
        /// Two-tap confirmation: the first tap arms the reset and changes the label, and the second
        /// finds the ProjectRoot object and calls ResetGame. Only Init sets the counter back to
        /// zero.
        /// </summary>
        public void OnResetButtonClick()
        {
            SoundManager.PlayButtonGeneral();

            if (_resetCount == 0)
            {
                _resetCount += 1;
                ResetText.text = "Tap again to Reset!";
            }
            else
            {
                GameObject.Find("ProjectRoot").GetComponent<ProjectRoot>().ResetGame();
            }

        }

        /// <summary>
        /// Hides the animated background that Init showed before running the base close.
        /// </summary>
        public override void Close()
        {
            ViewManager.HideAnimatedBackground();
            base.Close();
        }
    }
}
