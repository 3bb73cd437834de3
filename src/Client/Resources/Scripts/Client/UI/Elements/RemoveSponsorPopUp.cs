/*
 * Drives a confirmation popup for removing a sponsor. Init looks up the popup's children, wires
 * the fade overlay and close button to closing and the confirm button to a delayed confirmation,
 * then hides the popup. While the popup is active, Update moves three dot images using six fixed
 * points. Confirming enables the button's click animation and waits 0.2 seconds on the timer
 * manager. It then raises the static onConfirmSponsorDeleting event if anything has subscribed,
 * and hides the popup. Init must run before Update, Show or Hide, since they all use _popup.
 */
using Facebook.Unity;
using Ionic.Zlib;
using JsonFx.Json;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace CockFighter.Client
{
    public class RemoveSponsorPopUp : UIElement
    {
        private GameObject _canvas;
        private GameObject _popup;

        private Image _imageFade;
        private Button _buttonClose;
        private Button _confirmButton;

        RectsMoover _dotsMoover;
        private RectTransform[] _imagesDots = new RectTransform[3];
        /// <summary>
        /// Six positions handed to RectsMoover together with the three dot transforms.
        /// </summary>
        private Vector2[] _dotsMovesPoint = new Vector2[] {
        new Vector2(-423.5f, 187f),new Vector2(-379f, 231.5f), new Vector2(428.5f, 231.5f), new Vector2(428.5f, -192f), new Vector2(384.5f, -235f), new Vector2(-423.5f, -235f)
   };

        public delegate void ChangeData();
        /// <summary>
        /// Static, so subscribers are shared by every instance of the popup.
        /// </summary>
        public static event ChangeData onConfirmSponsorDeleting;

        public void Init()
        {
            _canvas = GameObject.Find("Canvas");
            _popup = Utilites.Find("RemoveSponsorCardPopUp");

            _imageFade = _popup.transform.Find("Image_Fade").GetComponent<Image>();
            // A click anywhere on the fade image closes the popup, just as the close button does.
            EventTrigger _imageFadeEventTrigger = _imageFade.gameObject.AddComponent<EventTrigger>();
            EventTrigger.Entry entry = new EventTrigger.Entry()
            {
                eventID = EventTriggerType.PointerClick
            };
            entry.callback.AddListener((eventData) => { OnClickClose(); });
            _imageFadeEventTrigger.triggers.Add(entry);

            _buttonClose = _popup.transform.Find("Button_Close").GetComponent<Button>();
            _confirmButton = _popup.transform.Find("Button_Confirm").GetComponent<Button>();

            _buttonClose.onClick.AddListener(OnClickClose);
            _confirmButton.onClick.AddListener(OnClickConfirm);

            // The animation stays off until confirm is clicked.
            _confirmButton.GetComponent<ButtonClickAnim>().enabled = false;

            _imagesDots[0] = _popup.transform.Find("Image_BluePoint").GetComponent<RectTransform>();
            _imagesDots[1] = _popup.transform.Find("Image_BluePoint (2)").GetComponent<RectTransform>();
            _imagesDots[2] = _popup.transform.Find("Image_BluePoint (3)").GetComponent<RectTransform>();
            _dotsMoover = new RectsMoover(_imagesDots, _dotsMovesPoint);
            // Hide plays the cancel sound, so Init plays it as well.
            Hide();
        }
        public void Update()
        {
            if (_popup.activeInHierarchy)
            {
                _dotsMoover.MoveRectsBetweenPoints();
            }
        }
        public void Show()
        {
            _popup.SetActive(true);
        }
        public void Hide()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation, false);
            _popup.SetActive(false);
        }
        private void OnClickClose()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation, false);

            this.Hide();
        }
        private void OnClickConfirm()
        {
            if (onConfirmSponsorDeleting != null)
            {
                MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1, false);
            }
            this._confirmButton.GetComponent<ButtonClickAnim>().enabled = true;

            // Confirmation finishes 0.2 seconds later in OnClickConfirmCont, after the click
            // animation has been enabled.
            MM_Client.TimerManager.AddTimer(OnClickConfirmCont, null, 0.2f);
        }
        private void OnClickConfirmCont(object[] param)
        {
            // The sound and the event run only when there are subscribers, but Hide always runs.
            if (onConfirmSponsorDeleting != null)
            {
                MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1, false);
                onConfirmSponsorDeleting();
            }
            Hide();
        }
        public void Dispose()
        {
            // Cancels a pending confirmation, so the event cannot fire after disposal.
            MM_Client.TimerManager.StopTimer(OnClickConfirmCont);
        }
    }
}
