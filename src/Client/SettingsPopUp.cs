/*
 * Runs the settings popup. Init looks up the popup and its child buttons and texts by hierarchy
 * path, registers click handlers, subscribes to player-data events and builds a mover for three
 * dot images, then hides the popup. Show fills the labels from the current sound, player and
 * Facebook state, or hides the popup if it is already open. Hide closes it and releases the globe
 * swipe lock. Every button except Close plays a sound, enables its ButtonClickAnim and schedules a
 * matching continuation through TimerManager 0.2 seconds later. Dispose unsubscribes from the
 * events and passes those continuations to StopTimer.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

namespace CockFighter.Client
{
    public class SettingsPopUp : UIElement
    {
        private GameObject _canvas;

        private GameObject _popup;

        private Image _imageFade;

        private Button _buttonSupport;

        private Button _buttonMusic;

        private Button _buttonSFX;

        private Button _buttonLinkDevice;

        private Button _buttonChangeName;

        private Button _buttonFB;

        private Button _buttonLanguage;

        private Button _buttonPP;

        private Button _buttonTermsOfService;

        private Button _buttonOfficialRules;

        private Button _buttonClose;

        private Text _playerNameText;

        private Text _playerTagText;

        private Text _musicText;

        private Text _textVersion;

        private Text _soundText;

        private GameObject _textConnectNow;

        private GameObject _textConnected;

        /// <summary>
        /// Moves the three _imagesDots rects using _dotsMovesPoint; it is created at the end of
        /// Init and advanced from Update only while the popup is active.
        /// </summary>
        private RectsMoover _dotsMoover;

        /// <summary>
        /// Label color for the music and sound buttons when their volume reads exactly 1; _offColor
        /// is used for any other volume.
        /// </summary>
        private Color _onColor = new Color(0.06666667f, 0.9098039f, 0.06666667f, 1f);

        private Color _offColor = new Color(0.99215686f, 0.12156863f, 0.011764706f, 1f);

        /// <summary>
        /// Literal label texts set on the music and sound buttons by Show and by the two toggle
        /// continuations.
        /// </summary>
        private string _onString = "On";

        private string _offString = "Off";

        /// <summary>
        /// Filled in Init with the three Image_BluePoint rects, so its length has to match the
        /// three Find calls there.
        /// </summary>
        private RectTransform[] _imagesDots = new RectTransform[3];

        /// <summary>
        /// Six waypoints passed, in this order, with the three dots to RectsMoover in Init.
        /// </summary>
        private Vector2[] _dotsMovesPoint = new Vector2[6] {
            new Vector2(-595f,379f),
            new Vector2(-527f,443f),
            new Vector2(594,443f),
            new Vector2(594,-378f),
            new Vector2(528,-444),
            new Vector2(-595,-444)
        };

        private static Dictionary<string, int> age;

        /// <summary>
        /// Must run before Show, Hide, Update or Dispose, since they all dereference fields set
        /// here; a second call would add another EventTrigger and duplicate every click listener
        /// and event subscription.
        /// </summary>
        public void Init()
        {
            _canvas = GameObject.Find("Canvas");
            _popup = Utilites.Find("SettingsPopUp");

            _imageFade = _popup.transform.Find("Image_Fade").GetComponent<Image>();
            // Tapping the fade backdrop behind the popup closes it through Hide, like the close
            // button but without its sound.
            EventTrigger trigger = _imageFade.gameObject.AddComponent<EventTrigger>();
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerClick;
            entry.callback.AddListener((eventData) => { this.Hide(); });
            trigger.triggers.Add(entry);

            _buttonSupport = _popup.transform.Find("Button_PLayerSupport").GetComponent<Button>();
            _buttonMusic = _popup.transform.Find("Buton_Music").GetComponent<Button>();
            _buttonSFX = _popup.transform.Find("Buton_Sfx").GetComponent<Button>();
            _buttonLinkDevice = _popup.transform.Find("Buton_LinkDevice").GetComponent<Button>();
            _buttonChangeName = _popup.transform.Find("Buton_ChangeName").GetComponent<Button>();
            _buttonFB = _popup.transform.Find("Buton_FConnected").GetComponent<Button>();
            _buttonLanguage = _popup.transform.Find("Buton_Language").GetComponent<Button>();
            _buttonPP = _popup.transform.Find("Buton_PrivacyPolicy").GetComponent<Button>();
            _buttonTermsOfService = _popup.transform.Find("Buton_TermsOfService").GetComponent<Button>();
            _buttonOfficialRules = _popup.transform.Find("Buton_OfficialRules").GetComponent<Button>();
            _buttonClose = _popup.transform.Find("Button_Close").GetComponent<Button>();

            _playerNameText = _popup.transform.Find("Text_PlayerName").GetComponent<Text>();
            _playerTagText = _popup.transform.Find("Text_PlayerTag").GetComponent<Text>();
            // The music and SFX labels are the Text_NameButton children of their buttons, which
            // Show and the toggle continuations rewrite.
            _musicText = _buttonMusic.transform.Find("Text_NameButton").GetComponent<Text>();
            _soundText = _buttonSFX.transform.Find("Text_NameButton").GetComponent<Text>();
            _textVersion = _popup.transform.Find("Text_Version").GetComponent<Text>();
            // Both FB status texts sit under the FB button; ShowFBElements keeps exactly one of
            // them active for indexes 1 and 3.
            _textConnectNow = _popup.transform.Find("Buton_FConnected/Text_ConnectNow").gameObject;
            _textConnected = _popup.transform.Find("Buton_FConnected/Text_Connected").gameObject;

            _buttonSupport.onClick.AddListener(OnClickButtonSupport);
            _buttonMusic.onClick.AddListener(OnClickButtonMusic);
            _buttonSFX.onClick.AddListener(OnClickButtonSFX);
            _buttonLinkDevice.onClick.AddListener(OnClickButtonLinkDevice);
            _buttonChangeName.onClick.AddListener(OnClickButtonChangeName);
            _buttonFB.onClick.AddListener(OnClickButtonFB);
            _buttonLanguage.onClick.AddListener(OnClickButtonLanguage);
            _buttonPP.onClick.AddListener(OnClickButtonPP);
            _buttonTermsOfService.onClick.AddListener(OnClickButtonTermsOfServices);
            _buttonOfficialRules.onClick.AddListener(OnClickButtonOfficialRules);
            _buttonClose.onClick.AddListener(OnClickButtonClose);

            // Click animations start disabled, and each click handler enables its own before
            // scheduling the delayed action; the close button is left out because its handler
            // hides at once.
            _buttonSupport.GetComponent<ButtonClickAnim>().enabled = false;
            _buttonMusic.GetComponent<ButtonClickAnim>().enabled = false;
            _buttonSFX.GetComponent<ButtonClickAnim>().enabled = false;
            _buttonLinkDevice.GetComponent<ButtonClickAnim>().enabled = false;
            _buttonChangeName.GetComponent<ButtonClickAnim>().enabled = false;
            _buttonFB.GetComponent<ButtonClickAnim>().enabled = false;
            _buttonLanguage.GetComponent<ButtonClickAnim>().enabled = false;
            _buttonPP.GetComponent<ButtonClickAnim>().enabled = false;
            _buttonTermsOfService.GetComponent<ButtonClickAnim>().enabled = false;
            _buttonOfficialRules.GetComponent<ButtonClickAnim>().enabled = false;

            // These three subscriptions last for the popup's whole lifetime, unlike the Facebook
            // ones tied to Show and Hide, and are removed only in Dispose.
            MM_Client.PlayerManager.ChangeLanguageEvent += OnChangeLanguageEvent;
            MM_Client.PlayerManager.ChangePlayerNameEvent += OnChangePlayerNameEvent;
            MM_Client.PlayerManager.ChangePlayerUniqIDEvent += OnChangePlayerUniqIDEvent;

            _imagesDots[0] = _popup.transform.Find("Image_BluePoint").GetComponent<RectTransform>();
            _imagesDots[1] = _popup.transform.Find("Image_BluePoint (2)").GetComponent<RectTransform>();
            _imagesDots[2] = _popup.transform.Find("Image_BluePoint (3)").GetComponent<RectTransform>();
            _dotsMoover = new RectsMoover(_imagesDots, _dotsMovesPoint);

            // Starts hidden, which also clears the globe swipe lock and removes the Show-time
            // subscriptions.
            Hide();
        }

        public void Update()
        {
            // Dots only move while the popup is active in the hierarchy, so their positions stay
            // where they were while it is hidden.
            if (_popup.activeInHierarchy)
            {
                _dotsMoover.MoveRectsBetweenPoints();
            }
        }

        public void Show()
        {
            // The swipe lock and the two subscriptions are set before the toggle check; when the
            // popup is already open, the following Hide undoes all three, so Show acts as a
            // toggle. The as-cast requires FacebookManager to be the concrete FacebookManager
            // type, otherwise it yields null and the subscription throws.
            MM_Client.GameManager.isLockSwipeForGlobe = true;
            (MM_Client.FacebookManager as FacebookManager).onLogIn += ChangeFBButtonText;
            MM_Client.NetworkManager.Event_FBIntergrated += ShowPopupFreeTokents;

            if (_popup.activeInHierarchy)
            {
                Hide();
                return;
            }

            // Labels are refreshed from current state on every open, not kept from the last one.
            _popup.SetActive(true);

            _textVersion.text = Main.ClientVersion;
            // The first flag is true when the stored FBAcc is non-empty; together with the SDK
            // login state, Connected is chosen only when both hold.
            ChangeFBButtonTextSimple(!string.IsNullOrEmpty(MM_Client.PlayerManager.GetPlayerData.FBAcc), MM_Client.FacebookManager.IsLogedIn);
            // Volumes are compared exactly to 1: a stored 0.5, for example, shows Off with
            // _offColor.
            _musicText.text = MM_Client.SoundManager.GetVolume(true) == 1 ? _onString : _offString;
            _musicText.color = MM_Client.SoundManager.GetVolume(true) == 1 ? _onColor : _offColor;
            _soundText.text = MM_Client.SoundManager.GetVolume(false) == 1 ? _onString : _offString;
            _soundText.color = MM_Client.SoundManager.GetVolume(false) == 1 ? _onColor : _offColor;
            _playerNameText.text = MM_Client.PlayerManager.GetPlayerData.playerName;
            // The tag puts uniqID on the line after a fixed prefix; OnChangePlayerUniqIDEvent
            // builds the same string.
            _playerTagText.text = "Player Tag: \n" + MM_Client.PlayerManager.GetPlayerData.uniqID;
        }

        public void Hide()
        {
            // Removing a handler that was never added has no effect in C#, so Hide can run from
            // Init before any Show.
            MM_Client.GameManager.isLockSwipeForGlobe = false;
            _popup.SetActive(false);
            (MM_Client.FacebookManager as FacebookManager).onLogIn -= ChangeFBButtonText;
            MM_Client.NetworkManager.Event_FBIntergrated -= ShowPopupFreeTokents;
        }

        public void Dispose()
        {
            MM_Client.PlayerManager.ChangeLanguageEvent -= OnChangeLanguageEvent;
            MM_Client.PlayerManager.ChangePlayerNameEvent -= OnChangePlayerNameEvent;
            MM_Client.PlayerManager.ChangePlayerUniqIDEvent -= OnChangePlayerUniqIDEvent;
            (MM_Client.FacebookManager as FacebookManager).onLogIn -= ChangeFBButtonText;
            MM_Client.NetworkManager.Event_FBIntergrated -= ShowPopupFreeTokents;

            // Each of the ten continuations scheduled by the click handlers is passed to
            // StopTimer, matching the delegates given to AddTimer.
            MM_Client.TimerManager.StopTimer(OnClickButtonChangeNameCont);
            MM_Client.TimerManager.StopTimer(OnClickButtonFBCont);
            MM_Client.TimerManager.StopTimer(OnClickButtonLanguageCont);
            MM_Client.TimerManager.StopTimer(OnClickButtonLinkDeviceCont);
            MM_Client.TimerManager.StopTimer(OnClickButtonMusicCont);
            MM_Client.TimerManager.StopTimer(OnClickButtonOfficialRulesCont);
            MM_Client.TimerManager.StopTimer(OnClickButtonPPCont);
            MM_Client.TimerManager.StopTimer(OnClickButtonSFXCont);
            MM_Client.TimerManager.StopTimer(OnClickButtonSupportCont);
            MM_Client.TimerManager.StopTimer(OnClickButtonTermsOfServicesCont);
        }

        /// <summary>
        /// Plays the navigation sound and enables the press animation now, then has TimerManager
        /// run OnClickButtonSupportCont 0.2 seconds later with null parameters; the other buttons
        /// except Close follow the same two steps.
        /// </summary>
        private void OnClickButtonSupport()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            _buttonSupport.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickButtonSupportCont, null, 0.2f);
        }

        private void OnClickButtonSupportCont(object[] param)
        {
            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_CONTACT_US);
        }

        private void OnClickButtonMusic()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            _buttonMusic.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickButtonMusicCont, null, 0.2f);
        }

        private void OnClickButtonMusicCont(object[] param)
        {
            // Toggle keyed on an exact volume of 1: from 1 it goes to 0 and Off, from any other
            // value, say 0.5, it goes to 1 and On. The label is set alongside without re-reading
            // the volume.
            if (MM_Client.SoundManager.GetVolume(true) == 1)
            {
                MM_Client.SoundManager.VolumeMusic(0);
                _musicText.text = _offString;
                _musicText.color = _offColor;
            }
            else
            {
                MM_Client.SoundManager.VolumeMusic(1);
                _musicText.text = _onString;
                _musicText.color = _onColor;
            }
        }

        private void OnClickButtonSFX()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            _buttonSFX.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickButtonSFXCont, null, 0.2f);
        }

        private void OnClickButtonSFXCont(object[] param)
        {
            // Same toggle as music, using the false flag of GetVolume and VolumeSounds for
            // effects.
            if (MM_Client.SoundManager.GetVolume(false) == 1)
            {
                MM_Client.SoundManager.VolumeSounds(0);
                _soundText.text = _offString;
                _soundText.color = _offColor;
            }
            else
            {
                MM_Client.SoundManager.VolumeSounds(1);
                _soundText.text = _onString;
                _soundText.color = _onColor;
            }
        }

        private void OnClickButtonLinkDevice()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            _buttonLinkDevice.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickButtonLinkDeviceCont, null, 0.2f);
        }

        private void OnClickButtonLinkDeviceCont(object[] param)
        {
            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_RETRIEVE_DATA);
        }

        private void OnClickButtonChangeName()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            _buttonChangeName.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickButtonChangeNameCont, null, 0.2f);
        }

        private void OnClickButtonChangeNameCont(object[] param)
        {
            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_CHANGE_NAME);
        }

        private void OnClickButtonFB()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            _buttonFB.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickButtonFBCont, null, 0.2f);
        }

        private void OnClickButtonFBCont(object[] param)
        {
            // Logs in directly only when the SDK reports no session and no FBAcc is stored.
            // Otherwise, for example with FBAcc set but IsLogedIn false, it logs out and starts a
            // fresh login.
            if (!MM_Client.FacebookManager.IsLogedIn && string.IsNullOrEmpty(MM_Client.PlayerManager.GetPlayerData.FBAcc))
            {
                MM_Client.FacebookManager.LogInFaceBook();
            }
            else
            {
                MM_Client.FacebookManager.LogOut();
                MM_Client.FacebookManager.LogInFaceBook();
            }
        }

        /// <summary>
        /// Handler for the FacebookManager login event, subscribed only while shown; it selects
        /// Connected only when the event reports true and the manager also reports a session.
        /// </summary>
        private void ChangeFBButtonText(bool isLogged)
        {
            if (isLogged && MM_Client.FacebookManager.IsLogedIn)
            {
                ShowFBElements(3);
            }
            else
            {
                ShowFBElements(1);
            }
        }

        private void ShowPopupFreeTokents()
        {
        }

        /// <summary>
        /// Only both flags true selects Connected (3); every other combination, including a stored
        /// account without an SDK session, selects Connect Now (1).
        /// </summary>
        private void ChangeFBButtonTextSimple(bool isLogged, bool isFBLogedIn)
        {
            if (isLogged && isFBLogedIn)
            {
                ShowFBElements(3);
            }
            else if (!isLogged && !isFBLogedIn)
            {
                ShowFBElements(1);
            }
            else
            {
                ShowFBElements(1);
            }
        }

        /// <summary>
        /// Index 1 shows the connect prompt and 3 the connected text; any other index leaves both
        /// objects as they were.
        /// </summary>
        private void ShowFBElements(int index)
        {
            switch (index)
            {
                case 1:
                    {
                        _textConnectNow.SetActive(true);
                        _textConnected.SetActive(false);
                        break;
                    }
                case 3:
                    {
                        _textConnectNow.SetActive(false);
                        _textConnected.SetActive(true);
                        break;
                    }
            }
        }

        private void OnClickButtonLanguage()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            _buttonLanguage.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickButtonLanguageCont, null, 0.2f);
        }

        private void OnClickButtonLanguageCont(object[] param)
        {
            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_LANGUAGE);
        }

        private void OnClickButtonPP()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            _buttonPP.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickButtonPPCont, null, 0.2f);
        }

        private void OnClickButtonPPCont(object[] param)
        {
            Application.OpenURL(Main.Instance.PrivacyPolicy);
        }

        private void OnClickButtonTermsOfServices()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            _buttonTermsOfService.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickButtonTermsOfServicesCont, null, 0.2f);
        }

        private void OnClickButtonTermsOfServicesCont(object[] param)
        {
            Application.OpenURL(Main.Instance.TermsOfService);
        }

        private void OnClickButtonOfficialRules()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            _buttonOfficialRules.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickButtonOfficialRulesCont, null, 0.2f);
        }

        private void OnClickButtonOfficialRulesCont(object[] param)
        {
        }

        /// <summary>
        /// Closes at once, with no delayed continuation and no click animation.
        /// </summary>
        private void OnClickButtonClose()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            Hide();
        }

        /// <summary>
        /// Maps a two-letter code to the label on the language button. An unlisted code, a null or
        /// a non-string argument matches no case and leaves verboseLanguage empty, so the label is
        /// cleared.
        /// </summary>
        private void OnChangeLanguageEvent(object language)
        {
            string verboseLanguage = string.Empty;

            switch (language as string)
            {
                case "en":
                    {
                        verboseLanguage = "english"; break;
                    }
                case "fr":
                    {
                        verboseLanguage = "francais"; break;
                    }
                case "de":
                    {
                        verboseLanguage = "deutsch"; break;
                    }
                case "es":
                    {
                        verboseLanguage = "espanol"; break;
                    }
                case "it":
                    {
                        verboseLanguage = "italiano"; break;
                    }
                case "nl":
                    {
                        verboseLanguage = "nederlands"; break;
                    }
                case "no":
                    {
                        verboseLanguage = "norsk"; break;
                    }
                case "pt":
                    {
                        verboseLanguage = "portugues"; break;
                    }
                case "tr":
                    {
                        verboseLanguage = "turkce"; break;
                    }
                case "zh":
                    {
                        verboseLanguage = "中国"; break;
                    }
                case "ja":
                    {
                        verboseLanguage = "日本の"; break;
                    }
            }

            // The label Text is looked up by path on each event instead of being cached in Init.
            _buttonLanguage.transform.Find("Text_NameButton").GetComponent<Text>().text = verboseLanguage;
        }

        private void OnChangePlayerNameEvent(object newName)
        {
            // A non-string argument yields null through the as-cast.
            _playerNameText.text = newName as string;
        }

        private void OnChangePlayerUniqIDEvent(object newId)
        {
            // Concatenation calls ToString on the id, so a numeric id works; a null id leaves only
            // the prefix line.
            _playerTagText.text = "Player Tag: \n" + newId;
        }
    }
}
