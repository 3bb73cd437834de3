/*
 * Runs a code-entry popup with two modes, picked by which panel is active. On the old panel it
 * asks the server for a link code and shows it with a countdown. On the new panel the user types a
 * ten-character code, which is sent to the server. Init looks up the UI, wires the buttons and
 * three network events, then hides the popup. ShowForOldDevice or ShowForNewDevice must be called
 * before Show, because Show branches on _panelOld.activeSelf. Both countdowns share _timerTime,
 * which Show and expiry reset to 90.
 */
namespace CockFighter.Client
{
    #region Using

    using static CockFighter.Client.MM_Client;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    #endregion using

    public class CodePopUp : UIElement
    {
        /*          $$$$$$\                            
                   $$  __$$\                           
                   $$ /  \__| $$$$$$\  $$$$$$$\   $$$$$$$\ 
                   $$ |      $$  __$$\ $$  __$$\ $$  _____|
                   $$ |      $$ /  $$ |$$ |  $$ |\$$$$$$\  
                   $$ |  $$\ $$ |  $$ |$$ |  $$ | \____$$\ 
                   \$$$$$$  |\$$$$$$  |$$ |  $$ |$$$$$$$  |
                    \______/  \______/ \__|  \__|\_______/*/

        private GameObject _canvas;
        /// <summary>
        /// Root object of the popup; Show and Hide toggle it, and Update animates only while it is
        /// active in the hierarchy.
        /// </summary>
        private GameObject _popup;

        private GameObject _panelOld;
        private GameObject _panelNew;

        private Image _imageFade;

        private Text _textOldCode;
        private Text _textOldTimer;
        private Text _textNewTimer;

        private InputField _inputFieldNewCode;

        private Button _buttonOldDone;
        private Button _buttonNewDone;
        private Button _buttonClose;

        private RectsMoover _dotsMoover;

        private RectTransform[] _imagesDots = new RectTransform[3];

        /// <summary>
        /// Six waypoint positions handed to RectsMoover together with the three dot rects.
        /// </summary>
        private Vector2[] _dotsMovesPoint = new Vector2[]
        {
            new Vector2(-316, 154),
            new Vector2(-272, 197),
            new Vector2(321, 197),
            new Vector2(321, -160),
            new Vector2(278, -203),
            new Vector2(-316, -203),
        };

        /// <summary>
        /// Seconds left on whichever countdown is running; both panels decrement this same field.
        /// </summary>
        private int _timerTime = 90;

        /*         $$$$$$\             $$\     $$\ $$\                 
                  $$  __$$\            $$ |    $$ |\__|                
                  $$ /  $$ |$$\   $$\ $$$$$$\   $$ |$$\  $$$$$$$\     
                  $$$$$$$$ |$$ |  $$ |\_$$  _|  $$ |$$ |$$  _____|    
                  $$  __$$ |$$ |  $$ |  $$ |    $$ |$$ |$$ /          
                  $$ |  $$ |$$ |  $$ |  $$ |$$\ $$ |$$ |$$ |          
                  $$ |  $$ |\$$$$$$  |  \$$$$  |$$ |$$ |\$$$$$$$\     
                  \__|  \__| \______/    \____/ \__|\__| \_______|*/

        public void Init()
        {
            _canvas = GameObject.Find("Canvas");
            _popup = Utilites.Find("CodePopUp");

            _imageFade = _popup.transform.Find("Image_Fade").GetComponent<Image>();
            // Pressing the fade image closes the popup through OnClickClose, so it behaves like
            // the close button, cancel sound included.
            EventTrigger eventTrigger = _imageFade.gameObject.AddComponent<EventTrigger>();
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerDown;
            entry.callback.AddListener((eventData) => { OnClickClose(); });
            eventTrigger.triggers.Add(entry);

            _panelOld = _popup.transform.Find("Panel_Old").gameObject;
            _panelNew = _popup.transform.Find("Panel_New").gameObject;
            _buttonClose = _popup.transform.Find("Button_Close").GetComponent<Button>();

            _textOldCode = _panelOld.transform.Find("Image_TextBack/Text_Code").GetComponent<Text>();
            _textOldTimer = _panelOld.transform.Find("Text_Timer").GetComponent<Text>();
            _buttonOldDone = _panelOld.transform.Find("Button_Done").GetComponent<Button>();

            _inputFieldNewCode = _panelNew.transform.Find("InputField_Code").GetComponent<InputField>();
            _textNewTimer = _panelNew.transform.Find("Text_Timer").GetComponent<Text>();
            _buttonNewDone = _panelNew.transform.Find("Button_Done").GetComponent<Button>();

            // Done on the new panel is enabled only once editing ends with exactly ten characters.
            _inputFieldNewCode.onEndEdit.AddListener((s) => { OnEndEditNewCode(s); });

            _buttonOldDone.onClick.AddListener(OnClickOldDone);
            // The click animation starts disabled and is enabled by the click handler, so it plays
            // only after a press.
            _buttonOldDone.GetComponent<ButtonClickAnim>().enabled = false; ;
            _buttonNewDone.onClick.AddListener(OnClickNewDone);
            _buttonNewDone.GetComponent<ButtonClickAnim>().enabled = false; ;
            _buttonClose.onClick.AddListener(OnClickClose);


            // These handlers are removed only in Dispose, so they also run while the popup is
            // hidden.
            MM_Client.NetworkManager.Event_GetCode += OnEvent_GetCode;
            MM_Client.NetworkManager.Event_GetDataForNewDevice += OnEvent_GetDataForNewDevice;
            MM_Client.NetworkManager.Event_SendWrongCode += OnEvent_SendWrongCode;

            // Anim dots init
            _imagesDots[0] = _popup.transform.Find("Image_Points/Image_BluePoint").GetComponent<RectTransform>();
            _imagesDots[1] = _popup.transform.Find("Image_Points/Image_BluePoint (2)").GetComponent<RectTransform>();
            _imagesDots[2] = _popup.transform.Find("Image_Points/Image_BluePoint (3)").GetComponent<RectTransform>();
            _dotsMoover = new RectsMoover(_imagesDots, _dotsMovesPoint);

            // The popup starts hidden; Hide also clears the input field and stops both countdowns.
            Hide();
        }

        public void Update()
        {
            if (_popup.activeInHierarchy)
            {
                _dotsMoover.MoveRectsBetweenPoints();
            }
        }

        #region Show/Hide/Dicponse

        public void Show()
        {
            _popup.SetActive(true);
            // Hide does not reset the counter, so each Show restarts it at 90.
            _timerTime = 90;
            // Old mode waits for the server: its countdown starts in OnEvent_GetCode. New mode
            // starts counting now and disables Done until a ten-character code is entered.
            if (_panelOld.activeSelf)
            {
                MM_Client.NetworkManager.Request_GenerateLinkCode();
            }
            else
            {
                _textNewTimer.text = _timerTime.ToString();
                // Interval 1 with the true flag, which TimerNewMinus relies on to keep firing
                // until it stops itself at zero.
                MM_Client.TimerManager.AddTimer(TimerNewMinus, null, 1, true);
                _buttonNewDone.interactable = false;
            }
        }

        public void Hide()
        {
            _popup.SetActive(false);

            MM_Client.TimerManager.StopTimer(TimerOldMinus);
            MM_Client.TimerManager.StopTimer(TimerNewMinus);
            _inputFieldNewCode.text = string.Empty;
            MM_Client.TimerManager.StopTimer(TimerOldMinus);
            MM_Client.TimerManager.StopTimer(TimerNewMinus);
        }

        /// <summary>
        /// Besides what Hide does, this stops the delayed Done continuations and unsubscribes the
        /// network events, so no callback reaches this object after disposal.
        /// </summary>
        public void Dispose()
        {
            
            MM_Client.TimerManager.StopTimer(TimerOldMinus);
            MM_Client.TimerManager.StopTimer(TimerNewMinus);
            _inputFieldNewCode.text = string.Empty;
            MM_Client.TimerManager.StopTimer(TimerOldMinus);
            MM_Client.TimerManager.StopTimer(TimerNewMinus);
            MM_Client.TimerManager.StopTimer(OnClickNewDoneCont);
            MM_Client.TimerManager.StopTimer(OnClickOldDoneCont);
            MM_Client.NetworkManager.Event_GetCode -= OnEvent_GetCode;
            MM_Client.NetworkManager.Event_GetDataForNewDevice -= OnEvent_GetDataForNewDevice;
            MM_Client.NetworkManager.Event_SendWrongCode -= OnEvent_SendWrongCode;
        }

        /// <summary>
        /// Selects old mode for the next Show; it does not make the popup visible.
        /// </summary>
        public void ShowForOldDevice()
        {
            _panelOld.SetActive(true);
            _panelNew.SetActive(false);
        }

        public void ShowForNewDevice()
        {
            _panelOld.SetActive(false);
            _panelNew.SetActive(true);
        }

        #endregion Show/Hide/Dicponse

        #region Handlers

        private void OnClickOldDone()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            _buttonOldDone.GetComponent<ButtonClickAnim>().enabled = true;
            // The real action is deferred 0.2 s so the press animation can play first.
            MM_Client.TimerManager.AddTimer(OnClickOldDoneCont, null, 0.2f);
        }

        private void OnClickOldDoneCont(object[] param)
        {
            Hide();
        }

        private void OnClickNewDone()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            _buttonNewDone.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickNewDoneCont, null, 0.2f);
        }

        /// <summary>
        /// The length is checked again at send time; with any other length nothing is sent and the
        /// popup stays open.
        /// </summary>
        private void OnClickNewDoneCont(object[] param)
        {
            if (_inputFieldNewCode.text.Length == 10)
            {
                MM_Client.NetworkManager.Request_SendCodeForLink(_inputFieldNewCode.text);
            }
        }

        private void OnClickClose()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);
            Hide();
        }

        /// <summary>
        /// For example, "ABCDE12345" enables Done, while nine or eleven characters disable it.
        /// </summary>
        private void OnEndEditNewCode(string code)
        {
            if (code.Length == 10)
            {
                _buttonNewDone.interactable = true;
            }
            else
            {
                _buttonNewDone.interactable = false;
            }
        }

        /// <summary>
        /// param[0] holds the code to display. The countdown begins from the 90 set in Show, with
        /// the same one-tick timer as new mode.
        /// </summary>
        private void OnEvent_GetCode(params object[] param)
        {
            _textOldCode.text = param[0].ToString();
            _textOldTimer.text = _timerTime.ToString();
            MM_Client.TimerManager.AddTimer(TimerOldMinus, null, 1, true);
        }

        /// <summary>
        /// The server accepted the code: mark the tutorial as complete, flag player data for saving
        /// and switch to the globe menu state.
        /// </summary>
        private void OnEvent_GetDataForNewDevice()
        {
            MM_Client.PlayerManager.GetPlayerData.isTutorComplete = true;
            MM_Client.PlayerManager.NeedSaving = true;
            MM_Client.StateManager.ChangeApplicationState(Enumerators.ApplicationState.STATE_MENU_GLOBE);
        }

        private void OnEvent_SendWrongCode()
        {
            // The message replaces the typed code in the input field, so the user must clear it
            // before entering a new one; Done's interactable state is left as it was.
            _inputFieldNewCode.text = "You entered wrong code";

        }

        /// <summary>
        /// Each tick lowers and shows the counter. Starting from 90, the ninetieth tick shows 0,
        /// hides the popup and resets the counter to 90. The StopTimer call repeats what Hide
        /// already did.
        /// </summary>
        private void TimerOldMinus(object[] param)
        {
            _timerTime--;
            _textOldTimer.text = _timerTime.ToString();
            if (_timerTime == 0)
            {
                Hide();
                _timerTime = 90;
                MM_Client.TimerManager.StopTimer(TimerOldMinus);
            }
        }

        /// <summary>
        /// Same countdown as TimerOldMinus, but it writes to the new panel's timer text.
        /// </summary>
        private void TimerNewMinus(object[] param)
        {
            _timerTime--;
            _textNewTimer.text = _timerTime.ToString();
            if (_timerTime == 0)
            {
                Hide();
                _timerTime = 90;
                MM_Client.TimerManager.StopTimer(TimerNewMinus);
            }
        }

        #endregion Handlers
    }
}
