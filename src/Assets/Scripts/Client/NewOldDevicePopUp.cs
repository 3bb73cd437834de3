/*
 * Shows a popup that asks whether the player is on a new or an old device and sends them on to the
 * code popup. Each device button plays a sound, turns on its ButtonClickAnim and starts a 0.2
 * second timer, and the real action runs in the matching Cont callback when that timer fires. The
 * new-device path depends on whether the tutorial is complete: if not, it opens the
 * data-will-be-replaced popup instead. Dispose stops both timers, so a pending continuation does
 * not fire afterwards.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace CockFighter.Client
{
    public class NewOldDevicePopUp : UIElement
    {
        //---------------------------------------------------------------------
        // Variables
        //---------------------------------------------------------------------
        private GameObject _canvas;
        private GameObject _popup;

        private Button _buttonNewDevice;
        private Button _buttonOldDevice;
        private Button _buttonClose;

        private Image _imageFade;

        private RectsMoover _dotsMoover;
        private RectTransform[] _imagesDots = new RectTransform[3];

        /// <summary>
        /// Six points for RectsMoover in the popup's UI coordinates; NewOldDevicePopUp uses a
        /// smaller rectangle than MoreInfoPopUp.
        /// </summary>
        private Vector2[] _dotsMovesPoint = new Vector2[6]
        {
            new Vector2(-316, 154),
            new Vector2(-272, 197),
            new Vector2(321, 197),
            new Vector2(321, -160),
            new Vector2(278, -203),
            new Vector2(-316, -203)
        };

        //---------------------------------------------------------------------
        // PUBLIC FUNCTIONS
        //---------------------------------------------------------------------

        public void Init()
        {
            _canvas = GameObject.Find("Canvas");
            _popup = Utilites.Find("NewOldDevicePopUp", false);

            _imageFade = _popup.transform.Find("Image_Fade").GetComponent<Image>();

            EventTrigger imageTrigger = _imageFade.gameObject.AddComponent<EventTrigger>();
            EventTrigger.Entry pointerClick = new EventTrigger.Entry();
            pointerClick.eventID = EventTriggerType.PointerClick;
            // A tap on the fade backdrop hides the popup without the sound that the close button
            // plays.
            pointerClick.callback.AddListener((eventData) => { Hide(); });
            imageTrigger.triggers.Add(pointerClick);

            _buttonNewDevice = _popup.transform.Find("Button_NewDevice").GetComponent<Button>();
            _buttonOldDevice = _popup.transform.Find("Button_OldDevice").GetComponent<Button>();
            _buttonClose = _popup.transform.Find("Button_Close").GetComponent<Button>();

            _buttonNewDevice.onClick.AddListener(OnClickButtonNewDevice);
            _buttonOldDevice.onClick.AddListener(OnClickButtonOldDevice);
            _buttonClose.onClick.AddListener(OnClickButtonClose);

            // The click animations start disabled and are only switched on by the matching click
            // handler.
            _buttonNewDevice.GetComponent<ButtonClickAnim>().enabled = false;
            _buttonOldDevice.GetComponent<ButtonClickAnim>().enabled = false;

            _imagesDots[0] = _popup.transform.Find("Image_BluePoint").GetComponent<RectTransform>();
            _imagesDots[1] = _popup.transform.Find("Image_BluePoint (2)").GetComponent<RectTransform>();
            _imagesDots[2] = _popup.transform.Find("Image_BluePoint (3)").GetComponent<RectTransform>();

            _dotsMoover = new RectsMoover(_imagesDots, _dotsMovesPoint);

            Hide();
        }

        public void Update()
        {
            if(_popup.activeInHierarchy)
            {
                _dotsMoover.MoveRectsBetweenPoints();
            }
        }

        public void Show()
        {
            // The old-device option can only be pressed after the tutorial is complete; this is
            // checked again on every Show, not once in Init.
            _buttonOldDevice.interactable = MM_Client.PlayerManager.GetPlayerData.isTutorComplete ? true : false;

            _popup.SetActive(true);
        }

        public void Hide()
        {
            _popup.SetActive(false);
        }

        public void Dispose()
        {
            MM_Client.TimerManager.StopTimer(OnClickButtonOldDeviceCont);
            MM_Client.TimerManager.StopTimer(OnClickButtonNewDeviceCont);
        }

        //---------------------------------------------------------------------
        // EVENT HANDLERS
        //---------------------------------------------------------------------
        public void OnClickButtonOldDevice()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            _buttonOldDevice.GetComponent<ButtonClickAnim>().enabled = true;
            // The continuation runs from the timer after 0.2 seconds instead of at once, after the
            // button's click animation has been enabled.
            MM_Client.TimerManager.AddTimer(OnClickButtonOldDeviceCont, null, .2F);
        }

        /// <summary>
        /// Sets the code popup to its old-device mode before showing it; the order matters because
        /// ShowPopup displays whatever mode was set last. The cast needs the POPUP_CODE element to
        /// be a CodePopUp.
        /// </summary>
        private void OnClickButtonOldDeviceCont(object[] param)
        {
            ((CodePopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_CODE)).ShowForOldDevice();
            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_CODE);
        }

        public void OnClickButtonNewDevice()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            _buttonNewDevice.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickButtonNewDeviceCont, null, .2F);
        }

        public void OnClickButtonNewDeviceCont(object[] param)
        {
            // Without a finished tutorial the player is sent to the data-will-be-replaced popup
            // instead of the code popup.
            if (!MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
            {
                MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_DATA_WILL_REPLACED);
            }
            else
            {
                ((CodePopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_CODE)).ShowForNewDevice();
                MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_CODE);
            }
        }

        public void OnClickButtonClose()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            Hide();
        }

    }

}
