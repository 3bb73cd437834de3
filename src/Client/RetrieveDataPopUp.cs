/*
 * Drives the popup that lets a player recover or link saved progress through a platform game
 * account, Facebook or a link code. Init looks up the scene objects, wires the clicks and hides
 * the popup. Show attaches the Facebook and platform login handlers and lays out the buttons for
 * either the tutorial or another state. A button click starts a login, the login handler schedules
 * a timer, and the timer callback sends the server request once the network reports a connection.
 * The isCanExit flag gates Hide, so while it is false the popup stays open and its login handlers
 * stay attached.
 */
namespace CockFighter.Client
{

    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    public class RetrieveDataPopUp : UIElement
    {
        private GameObject _canvas;
        public GameObject _popup;

        private Button _buttonAcc;
        private Button _buttonFB;
        private Button _buttonLinkCode;
        private Button _buttonClose;

        private Image _imageFade;
        private Image _imageGC;
        private Image _imageGPG;
        private Text _textAccButtonDescription;
        private Text _textFBButtonDescription;
        private Text _textPrivacyPolicy;
        private Text _textTermsAndConditions;
        private Text _textLabel;

        /// <summary>
        /// The mover is built in Init from the three dot transforms and these six waypoints, so the
        /// dot array must be filled before it is created.
        /// </summary>
        private RectsMoover _dotsMoover;
        private RectTransform[] _imagesDots = new RectTransform[3];
        private Vector2[] _dotsMovesPoint = new Vector2[6]
        {
            new Vector2(-688, 365),
            new Vector2(-620, 431),
            new Vector2(689, 431),
            new Vector2(689, -364),
            new Vector2(621, -431),
            new Vector2(-688, -431)
        };

        private string _androidSaveData = "Use this if you used Google Play Games to save your game data.";
        private string _iosSaveData = "Use this if you used Game Center to save your game data.";
        private string _fbSaveData = "Use this if you used Facebook to save your game data.";

        /// <summary>
        /// Gate for Hide: while false, Hide neither closes the popup nor detaches the login
        /// handlers. It starts true so the Hide at the end of Init runs. The login buttons set it
        /// false, and Show and failed logins set it back to true.
        /// </summary>
        public bool isCanExit = true;

        public void Init()
        {
            _canvas = GameObject.Find("Canvas");
            _popup = Utilites.Find("RetrieveDataPopUp");

            _imageFade = _popup.transform.Find("Image_Fade").GetComponent<Image>();
            // Clicking the dimmed background goes through Hide, so it is ignored while isCanExit
            // is false.
            EventTrigger eventTrigger = _imageFade.gameObject.AddComponent<EventTrigger>();
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerClick;
            entry.callback.AddListener(delegate (BaseEventData eventData)
            {
                Hide();
            });
            eventTrigger.triggers.Add(entry);


            _buttonAcc = _popup.transform.Find("Panel_Cloud/Button_GC_GPGacc").GetComponent<Button>();
            _buttonFB = _popup.transform.Find("Panel_Cloud/Button_Facebook").GetComponent<Button>();
            _buttonLinkCode = _popup.transform.Find("Panel_Cloud/Button_LinkCode").GetComponent<Button>();
            _buttonClose = _popup.transform.Find("Panel_Cloud/Button_Close").GetComponent<Button>();

            _imageGC = _buttonAcc.transform.Find("Image_GC").GetComponent<Image>();
            _imageGPG = _buttonAcc.transform.Find("Image_GPG").GetComponent<Image>();

            _textAccButtonDescription = _buttonAcc.transform.Find("Text_Description").GetComponent<Text>();
            _textFBButtonDescription = _buttonFB.transform.Find("Text_Description").GetComponent<Text>();

            _textPrivacyPolicy = _popup.transform.Find("Panel_Cloud/Text_PrivacyPolicy").GetComponent<Text>();
            _textTermsAndConditions = _popup.transform.Find("Panel_Cloud/Text_TermsAndConditions").GetComponent<Text>();
            _textLabel = _popup.transform.Find("Panel_Cloud/Text_Label").GetComponent<Text>();
            EventTrigger eventOPPTrigger = _textPrivacyPolicy.gameObject.AddComponent<EventTrigger>();
            EventTrigger.Entry entryPP = new EventTrigger.Entry();
            entryPP.eventID = EventTriggerType.PointerClick;
            entryPP.callback.AddListener(delegate (BaseEventData eventData)
            {
                OnClickPP();
            });
            eventOPPTrigger.triggers.Add(entryPP);

            EventTrigger eventTOATrigger = _textTermsAndConditions.gameObject.AddComponent<EventTrigger>();
            EventTrigger.Entry entryTOA = new EventTrigger.Entry();
            entryTOA.eventID = EventTriggerType.PointerClick;
            entryTOA.callback.AddListener(delegate (BaseEventData eventData)
            {
                OnClickTermsAndConditions();
            });
            eventTOATrigger.triggers.Add(entryTOA);

            _buttonAcc.onClick.AddListener(OnClickButtonAcc);
            _buttonFB.onClick.AddListener(OnClickButtonFB);
            _buttonLinkCode.onClick.AddListener(OnClickButtonLinkCode);
            _buttonClose.onClick.AddListener(OnClickButtonClose);

            _imageGC.gameObject.SetActive(false);
            _textAccButtonDescription.text = _androidSaveData;

            _imagesDots[0] = _popup.transform.Find("Image_BluePoint").GetComponent<RectTransform>();
            _imagesDots[1] = _popup.transform.Find("Image_BluePoint (2)").GetComponent<RectTransform>();
            _imagesDots[2] = _popup.transform.Find("Image_BluePoint (3)").GetComponent<RectTransform>();

            _dotsMoover = new RectsMoover(_imagesDots, _dotsMovesPoint);

            // Starts hidden. Because isCanExit is initially true, this also removes the login
            // handlers, which has no effect when none are attached yet.
            Hide();
        }

        public void Update()
        {
            if (_popup.activeInHierarchy)
            {
                _dotsMoover.MoveRectsBetweenPoints();
            }
        }

        /// <summary>
        /// Each call attaches both login handlers, and only Hide or Dispose removes them, so calls
        /// should alternate with Hide.
        /// </summary>
        public void Show()
        {
            ((FacebookManager)MM_Client.FacebookManager).onLogIn += OnLoginFB;
            MM_Client.SocialManager.IsLoginSuccess += OnGPG_GCLogin;
            isCanExit = true;
            _popup.SetActive(true);

            // In the tutorial, all three buttons are stacked at y 200, 0 and -200 with Facebook
            // visible. Otherwise Facebook is hidden, the other two sit at y 145 and -145, and the
            // title becomes LINK DEVICE.
            if (MM_Client.StateManager.AppState == Enumerators.ApplicationState.STATE_TUTORIAL)
            {
                _buttonAcc.transform.localPosition = new Vector3(-488, 200, 0);
                _buttonFB.transform.localPosition = new Vector3(-488, 0, 0);
                _buttonFB.gameObject.SetActive(true);
                _buttonLinkCode.transform.localPosition = new Vector3(-488, -200, 0);

                _textAccButtonDescription.text = _androidSaveData;
                _textAccButtonDescription.color = Color.white;

                _textFBButtonDescription.text = _fbSaveData;
                _textFBButtonDescription.color = Color.white;
            }
            else
            {
                _textLabel.text = "LINK DEVICE";
                _buttonAcc.transform.localPosition = new Vector3(-488, 145, 0);
                _buttonFB.gameObject.SetActive(false);
                _buttonLinkCode.transform.localPosition = new Vector3(-488, -145, 0);

                // A null or empty stored androidID makes the button offer linking. Any other value
                // shows it as already linked in green.
                if (string.IsNullOrEmpty(MM_Client.PlayerManager.GetPlayerData.androidID))
                {
                    _textAccButtonDescription.text = "Link via Google Play Games";
                    _textAccButtonDescription.color = Color.white;
                }
                else
                {
                    _textAccButtonDescription.text = "ALREADY LINKED";
                    _textAccButtonDescription.color = Color.green;
                }
            }
        }

        /// <summary>
        /// Does nothing at all while isCanExit is false. Otherwise it removes the login handlers
        /// before hiding, so later login results no longer reach this popup.
        /// </summary>
        public void Hide()
        {
            if (isCanExit)
            {
                ((FacebookManager)MM_Client.FacebookManager).onLogIn -= OnLoginFB;
                MM_Client.SocialManager.IsLoginSuccess -= OnGPG_GCLogin;
                _popup.SetActive(false);
            }
        }

        /// <summary>
        /// Removes the handlers regardless of isCanExit and stops all three request timers this
        /// class may have started.
        /// </summary>
        public void Dispose()
        {
            ((FacebookManager)MM_Client.FacebookManager).onLogIn -= OnLoginFB;
            MM_Client.SocialManager.IsLoginSuccess -= OnGPG_GCLogin;
            MM_Client.TimerManager.StopTimer(TimerToSendRequestLogIn);
            MM_Client.TimerManager.StopTimer(TimerToSendRequestLogInFB);
            MM_Client.TimerManager.StopTimer(TimerToSendRequest_Android_IOSIntegration);
        }

        /// <summary>
        /// When Main.IsUseSever is false, only the click sound plays. Otherwise it logs out of the
        /// platform account and logs in again. isCanExit is false only across these two calls, and
        /// the outcome is handled by OnGPG_GCLogin when IsLoginSuccess is raised.
        /// </summary>
        public void OnClickButtonAcc()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);

            if (!Main.IsUseSever)
                return;

            isCanExit = false;
            MM_Client.SocialManager.OnLogOut();
            MM_Client.SocialManager.LogIn();
            isCanExit = true;
        }

        public void OnClickButtonFB()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);

            if (!Main.IsUseSever)
                return;

            // Left false here. In the tutorial, only a failed Facebook login sets it back, so Hide
            // stays blocked until then.
            isCanExit = false;

            // With no stored Facebook account it logs straight in. With one, it logs out first and
            // then logs in.
            if (string.IsNullOrEmpty(MM_Client.PlayerManager.GetPlayerData.FBAcc))
            {
                MM_Client.FacebookManager.LogInFaceBook();
            }
            else
            {
                MM_Client.FacebookManager.LogOut();
                MM_Client.FacebookManager.LogInFaceBook();
            }
        }

        public void OnClickButtonLinkCode()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);

            // In the tutorial, the code popup is switched to its new-device mode before being
            // shown. From other states, the new/old device popup opens instead.
            if (MM_Client.StateManager.AppState == Enumerators.ApplicationState.STATE_TUTORIAL)
            {
                ((CodePopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_CODE)).ShowForNewDevice();
                MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_CODE);
            }
            else
            {
                MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_NEWOLD_DEVICE);
            }
        }

        public void OnClickButtonClose()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);
            Hide();
        }

        private void OnClickPP()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            Application.OpenURL(Main.Instance.PrivacyPolicy);
        }

        private void OnClickTermsAndConditions()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            Application.OpenURL(Main.Instance.TermsOfService);
        }

        /// <summary>
        /// Acts only in the tutorial state and ignores results in any other state. On success the
        /// server login is scheduled through a 0.5 second timer, and on failure isCanExit is
        /// restored so the popup can close.
        /// </summary>
        private void OnLoginFB(bool isSuccess)
        {
            if (MM_Client.StateManager.AppState == Enumerators.ApplicationState.STATE_TUTORIAL)
            {
                if (isSuccess)
                {
                    //Log In With Server
                    MM_Client.TimerManager.AddTimer(TimerToSendRequestLogInFB, null, 0.5f, true, false);

                }
                else
                {
                    //log in error
                    isCanExit = true;
                }
            }
        }

        /// <summary>
        /// In the tutorial, success schedules a server login and puts the client into its waiting
        /// state. In the globe menu, success schedules the platform integration request and marks
        /// the button as linked. Any failure restores the Android description in white and allows
        /// closing again.
        /// </summary>
        private void OnGPG_GCLogin(bool isSuccess)
        {
            if (isSuccess)
            {
                if (MM_Client.StateManager.AppState == Enumerators.ApplicationState.STATE_TUTORIAL)
                {
                    MM_Client.DebugManager.Log("Start Login using platform acc");
                    MM_Client.TimerManager.AddTimer(TimerToSendRequestLogIn, null, 0.1f, true, false);
                    MM_Client.NetworkManager.ClientWait(true);
                }
                if (MM_Client.StateManager.AppState == Enumerators.ApplicationState.STATE_MENU_GLOBE)
                {
                    MM_Client.TimerManager.AddTimer(TimerToSendRequest_Android_IOSIntegration, null, 0.1f, true, false);
                    _textAccButtonDescription.text = "ALREADY LINKED";
                    _textAccButtonDescription.color = Color.green;
                }
            }
            else
            {
                _textAccButtonDescription.text = _androidSaveData;
                _textAccButtonDescription.color = Color.white;
                isCanExit = true;
            }
        }


        /// <summary>
        /// While the network is not connected this does nothing. Once connected, it stops its own
        /// timer before sending, so the login request goes out once. The request carries the stored
        /// unique ID, the stored Facebook account and the Social.localUser ID.
        /// </summary>
        private void TimerToSendRequestLogIn(object[] param)
        {
            if (MM_Client.NetworkManager.IsConnected)
            {
                MM_Client.NetworkManager.ClientWait(true);
                MM_Client.TimerManager.StopTimer(TimerToSendRequestLogIn);
                MM_Client.NetworkManager.Request_LogIn(
                            MM_Client.PlayerManager.GetPlayerData.uniqID,
                            MM_Client.PlayerManager.GetPlayerData.FBAcc,
                            Social.localUser.id);
            }
        }

        /// <summary>
        /// Same connect-then-send pattern, but only the stored Facebook account is sent, with null
        /// for the unique ID and the platform user ID.
        /// </summary>
        private void TimerToSendRequestLogInFB(object[] param)
        {
            if (MM_Client.NetworkManager.IsConnected)
            {
                MM_Client.TimerManager.StopTimer(TimerToSendRequestLogInFB);
                MM_Client.NetworkManager.Request_LogIn(null,
                                                        MM_Client.PlayerManager.GetPlayerData.FBAcc,
                                                        null);
            }
        }

        /// <summary>
        /// Same pattern, sending the Social.localUser ID as an integration always tagged ANDROID.
        /// </summary>
        private void TimerToSendRequest_Android_IOSIntegration(object[] param)
        {
            if (MM_Client.NetworkManager.IsConnected)
            {
                MM_Client.TimerManager.StopTimer(TimerToSendRequest_Android_IOSIntegration);
                MM_Client.NetworkManager.Request_PlatformIntegration(Enumerators.PlatformIntegrationType.ANDROID, Social.localUser.id);
            }
        }

    }

}
