/*
 * Drives the settings panel: it loads the music and sound volumes from PlayerPrefs, mirrors them
 * into SoundManager and the on/off buttons, shows the Facebook link state, and lets the player
 * pick one of six languages. Init has to run before the panel is used, because it fills
 * _musicVolume and _soundVolume and resets the scroll position. Each toggle writes the new volume
 * back to PlayerPrefs through UpdateMusicVolume or UpdateSoundVolume, so the stored value and the
 * value SoundManager uses stay the same. Language buttons store the choice in UserService,
 * re-highlight the picker and then call ViewManager.RefreshLanguage, while this panel rebuilds its
 * own labels in its RefreshLanguage override.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Melsatra;
using QUARENEX.Business;
using QUARENEX.Services;

namespace QUARENEX.Views
{
    public class SettingPanelView : BasePanelView
    {
        /// <summary>
        /// Backing field for FacebookService; it stays null until the first read resolves it.
        /// </summary>
        QUARENEXFacebookService _FacebookService;
        public QUARENEXFacebookService FacebookService
        {
            get
            {
                // Resolved lazily from SC on first access; if TryResolve finds nothing the field
                // stays null and the next read tries again, so the service must be registered
                // before the handlers below read IsLoggedIn or IsFBHadLogined on it.
                if (_FacebookService == null)
                    SC.TryResolve(out _FacebookService);
                return _FacebookService;
            }
        }

        public Text MusicText;
        public Button MusicOnButton;
        public Button MusicOffButton;
        public Text SoundText;
        public Button SoundOnButton;
        public Button SoundOffButton;
        public Button CloudSaveButton;
        public Button RestoreButton;
        public Text FacebookConnectText;
        public GameObject LanguageContainer;
        public Image ENBackground;
        public Image ZHTWBackground;
        public Image ZHCNBackground;
        public Image FRBackground;
        public Image JPBackground;
        public Image KRBackground;
        public Text ENText;
        public Text ZHTWText;
        public Text ZHCNText;
        public Text FRText;
        public Text JPText;
        public Text KRText;

        /// <summary>
        /// Volumes act as a two-state switch: the click handlers flip only between 0 and 1, and the
        /// labels show On only at exactly 1.
        /// </summary>
        float _musicVolume;
        float _soundVolume;

        public void Init()
        {
            // CheckFirstLaunch writes 1 for both at the first start; a missing key would read 0.
            _musicVolume = PlayerPrefs.GetFloat("music_volume");
            _soundVolume = PlayerPrefs.GetFloat("sound_volume");

            // Re-saves the loaded values and pushes them into SoundManager and the on/off buttons
            // before the panel is shown.
            UpdateMusicVolume();
            UpdateSoundVolume();

            InvokeCommitDatabase();

            // Cloud save and restore are hidden on every Init, so their click handlers only run if
            // something else makes these buttons active again.
            CloudSaveButton.gameObject.SetActive(false);
            RestoreButton.gameObject.SetActive(false);
            UpdateFacebookConnectText();

            // The language picker starts closed; OnLanguageButtonClick opens it.
            LanguageContainer.SetActive(false);

            // Scrolls the content back to the top by zeroing the y of the layout group's anchored
            // position and keeping x; a VerticalLayoutGroup must exist among the children, or
            // layoutGroup is null and the next line throws.
            var layoutGroup = GetComponentInChildren<VerticalLayoutGroup>();
            var rectTransform = layoutGroup.GetComponent<RectTransform>();
            rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, 0);

            // Fills the music, sound and Facebook labels in the current language.
            RefreshLanguage();
        }

        public void UpdateMusicVolume()
        {
            // Persists before applying, so the stored value always matches what SoundManager is
            // given.
            PlayerPrefs.SetFloat("music_volume", _musicVolume);
            SoundManager.MusicVolume = _musicVolume;
            // For 0 or any positive value exactly one of the two buttons is active; a negative
            // value would hide both.
            MusicOnButton.gameObject.SetActive(_musicVolume > 0);
            MusicOffButton.gameObject.SetActive(_musicVolume == 0);

            UpdateMusicText();
        }

        public void UpdateMusicText()
        {
            // OnText is chosen only for exactly 1; every other value, 0 included, gets OffText.
            MusicText.text = UserService.GetUIText("MusicText")
                + ": " + (_musicVolume == 1 ? UserService.GetUIText("OnText") : UserService.GetUIText("OffText"));
        }

        public void UpdateSoundVolume()
        {
            PlayerPrefs.SetFloat("sound_volume", _soundVolume);
            SoundManager.SoundVolume = _soundVolume;
            SoundOnButton.gameObject.SetActive(_soundVolume > 0);
            SoundOffButton.gameObject.SetActive(_soundVolume == 0);

            UpdateSoundText();
        }

        public void UpdateSoundText()
        {
            SoundText.text = UserService.GetUIText("SoundText")
                + ": " + (_soundVolume == 1 ? UserService.GetUIText("OnText") : UserService.GetUIText("OffText"));
        }

        public void OnMusicButtonClick()
        {
            SoundManager.PlayButtonGeneral();

            // Turns 0 into 1 and 1 into 0; a value that is neither, such as 0.5 read from
            // PlayerPrefs, is left as it is but is still saved and applied again below.
            if (_musicVolume == 0)
                _musicVolume = 1;
            else if (_musicVolume == 1)
                _musicVolume = 0;

            UpdateMusicVolume();
        }

        public void OnSoundButtonClick()
        {
            SoundManager.PlayButtonGeneral();

            if (_soundVolume == 0)
                _soundVolume = 1;
            else if (_soundVolume == 1)
                _soundVolume = 0;

            UpdateSoundVolume();
        }

        public void OnFollowUsButtonClick()
        {
            SoundManager.PlayButtonGeneral();

            ViewManager.OpenFacebookLink();
        }

        public void OnMelsatraButtonClick()
        {
            SoundManager.PlayButtonGeneral();

            Application.OpenURL("http://www.studio.example");
        }

        public void OnCloudSaveButtonClick()
        {
            SoundManager.PlayButtonGeneral();

            ViewManager.CloudActionPanelView.Init(false, null);
            ViewManager.CloudActionPanelView.Show(true);
        }

        public void OnRestoreButtonClick()
        {
            SoundManager.PlayButtonGeneral();

            // Restore reports back through a callback; each branch shows the alert before Init
            // sets its message, and only the text key differs between success and failure.
            SC.Resolve<IAPService>().Restore(success =>
            {
                if (success)
                {
                    ViewManager.AlertPanelView.Show(true);
                    ViewManager.AlertPanelView.Init(UserService.GetUIText("RestoreSuccessText"), null);
                }
                else
                {
                    ViewManager.AlertPanelView.Show(true);
                    ViewManager.AlertPanelView.Init(UserService.GetUIText("RestoreFailText"), null);
                }
            });
        }

        public void OnFacebookConnectButtonClick()
        {
            SoundManager.PlayButtonGeneral();

            // When not logged in, this opens the connect panel and passes a callback that
            // refreshes the label once that panel calls it; when logged in, it logs out behind a
            // loading overlay.
            if (!FacebookService.IsLoggedIn)
            {
                ViewManager.FacebookConnectPanelView.Show(true);
                ViewManager.FacebookConnectPanelView.Init(() =>
                {
                    UpdateFacebookConnectText();
                });
            }
            else
            {
                ViewManager.LoadingTextView.Show(true);
                ViewManager.LoadingTextView.Init();

                // The overlay closes and the label refreshes inside the callback, after logout
                // finishes, whatever value is passed in as logout.
                FacebookService.Logout(logout =>
                {
                    Debug.Log("IsFBHadLogined: " + FacebookService.IsFBHadLogined);
                    Debug.Log("IsLoggedIn: " + FacebookService.IsLoggedIn);

                    ViewManager.LoadingTextView.Close();
                    UpdateFacebookConnectText();
                });
            }
        }

        public void UpdateFacebookConnectText()
        {
            // The label follows IsFBHadLogined, while OnFacebookConnectButtonClick chooses between
            // connect and logout by IsLoggedIn, so the label and the action can disagree when
            // those two flags differ.
            if (FacebookService.IsFBHadLogined)
                FacebookConnectText.text = UserService.GetUIText("FacebookConnectedText");
            else
                FacebookConnectText.text = UserService.GetUIText("FacebookNotConnectedText");
        }

        /// <summary>
        /// Only plays the click sound; no panel is opened here.
        /// </summary>
        public void OnCreditsButtonClick()
        {
            SoundManager.PlayButtonGeneral();
        }

        public void OnMailButtonClick()
        {
            SoundManager.PlayButtonGeneral();

            ViewManager.SendSupportMail();
        }

        public void OnLanguageButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            // The current language is highlighted again each time the picker opens.
            LanguageContainer.SetActive(true);
            UpdateLanguageBackground();
        }

        public void OnCloseLanguageButtonClick()
        {
            SoundManager.PlayButtonClose();

            LanguageContainer.SetActive(false);
        }

        public void OnENButtonClick()
        {
            SoundManager.PlayButtonGeneral();

            // Each language handler uses the same order: store the code in UserService,
            // re-highlight the picker, then refresh text through ViewManager. The codes EN, zhTW,
            // zhCN, FR, JP and KR must match the strings UpdateLanguageBackground compares
            // against.
            UserService.SetLanguage("EN");
            UpdateLanguageBackground();
            ViewManager.RefreshLanguage();
        }

        public void OnZHTWButtonClick()
        {
            SoundManager.PlayButtonGeneral();

            UserService.SetLanguage("zhTW");
            UpdateLanguageBackground();
            ViewManager.RefreshLanguage();
        }

        public void OnZHCNButtonClick()
        {
            SoundManager.PlayButtonGeneral();

            UserService.SetLanguage("zhCN");
            UpdateLanguageBackground();
            ViewManager.RefreshLanguage();
        }

        public void OnFRButtonClick()
        {
            SoundManager.PlayButtonGeneral();

            UserService.SetLanguage("FR");
            UpdateLanguageBackground();
            ViewManager.RefreshLanguage();
        }

        public void OnJPButtonClick()
        {
            SoundManager.PlayButtonGeneral();

            UserService.SetLanguage("JP");
            UpdateLanguageBackground();
            ViewManager.RefreshLanguage();
        }

        public void OnKRButtonClick()
        {
            SoundManager.PlayButtonGeneral();

            UserService.SetLanguage("KR");
            UpdateLanguageBackground();
            ViewManager.RefreshLanguage();
        }

        public void UpdateLanguageBackground()
        {
            // The button whose code equals UserService.CurrentLanguage gets the blue sprite and
            // the other five get green; if the current code matches none of the six, all six stay
            // green.
            ENBackground.sprite = UserService.CurrentLanguage == "EN" ? ViewManager.UIAtlas.GetSprite("button_blue_s") : ViewManager.UIAtlas.GetSprite("button_green_s");
            ZHTWBackground.sprite = UserService.CurrentLanguage == "zhTW" ? ViewManager.UIAtlas.GetSprite("button_blue_s") : ViewManager.UIAtlas.GetSprite("button_green_s");
            ZHCNBackground.sprite = UserService.CurrentLanguage == "zhCN" ? ViewManager.UIAtlas.GetSprite("button_blue_s") : ViewManager.UIAtlas.GetSprite("button_green_s");
            FRBackground.sprite = UserService.CurrentLanguage == "FR" ? ViewManager.UIAtlas.GetSprite("button_blue_s") : ViewManager.UIAtlas.GetSprite("button_green_s");
            JPBackground.sprite = UserService.CurrentLanguage == "JP" ? ViewManager.UIAtlas.GetSprite("button_blue_s") : ViewManager.UIAtlas.GetSprite("button_green_s");
            KRBackground.sprite = UserService.CurrentLanguage == "KR" ? ViewManager.UIAtlas.GetSprite("button_blue_s") : ViewManager.UIAtlas.GetSprite("button_green_s");

            // Every Shadow component on each label gets the blue or green effect color to match
            // its button; in Unity UI, Outline derives from Shadow, so outlines are recolored too.
            foreach (var shadow in ENText.GetComponents<Shadow>())
                shadow.effectColor = UserService.CurrentLanguage == "EN" ? OutlineColor.BlueOutline : OutlineColor.GreenOutline;
            foreach (var shadow in ZHTWText.GetComponents<Shadow>())
                shadow.effectColor = UserService.CurrentLanguage == "zhTW" ? OutlineColor.BlueOutline : OutlineColor.GreenOutline;
            foreach (var shadow in ZHCNText.GetComponents<Shadow>())
                shadow.effectColor = UserService.CurrentLanguage == "zhCN" ? OutlineColor.BlueOutline : OutlineColor.GreenOutline;
            foreach (var shadow in FRText.GetComponents<Shadow>())
                shadow.effectColor = UserService.CurrentLanguage == "FR" ? OutlineColor.BlueOutline : OutlineColor.GreenOutline;
            foreach (var shadow in JPText.GetComponents<Shadow>())
                shadow.effectColor = UserService.CurrentLanguage == "JP" ? OutlineColor.BlueOutline : OutlineColor.GreenOutline;
            foreach (var shadow in KRText.GetComponents<Shadow>())
                shadow.effectColor = UserService.CurrentLanguage == "KR" ? OutlineColor.BlueOutline : OutlineColor.GreenOutline;
        }

        /// <summary>
        /// Rebuilds this panel's three language-dependent labels before calling the base
        /// implementation.
        /// </summary>
        public override void RefreshLanguage()
        {
            UpdateMusicText();
            UpdateSoundText();
            UpdateFacebookConnectText();

            base.RefreshLanguage();
        }
    }
}
