/*
 * Shows a notice popup that leads on to the code popup. Init finds the popup, makes both its fade
 * backdrop and its Ok button call OnClickButtonOk, sets up the moving dots and hides the popup.
 * Confirming plays a sound and starts the Ok button's click animation. After a 0.2 timer it opens
 * the code popup in its new-device mode and hides this one.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace CockFighter.Client
{
    public class DataWillReplacedPopUp : UIElement
    {
        #region Private and protected variables

        private GameObject _canvas;
        private GameObject _popup;
        private Button _buttonOk;
        private Button _buttonClose;
        private Image _imageFade;
        private RectsMoover _dotsMoover;
        private RectTransform[] _imagesDots = new RectTransform[3];
        private Vector2[] _dotsMovesPoint = new Vector2[]
        {
            new Vector2(-316.0f, 154.0f),
            new Vector2(-272.0f, 197.0f),
            new Vector2( 321.0f, 197.0f),
            new Vector2( 321.0f,-160.0f),
            new Vector2( 278.0f,-203.0f),
            new Vector2(-316.0f,-203.0f)
        };

        #endregion

        #region Methods realization

        public void Init()
        {
            _canvas = GameObject.Find("Canvas");
            // The object looked up is named DataReplacedPopUp, which differs from the class name;
            // all child paths below are relative to it.
            _popup = Utilites.Find("DataReplacedPopUp");

            _imageFade = _popup.transform.Find("Image_Fade").GetComponent<Image>();
            // The EventTrigger is added at runtime, so a click on the fade backdrop acts like
            // pressing Ok, including the sound, the animation and the delayed continuation.
            EventTrigger trigger = _imageFade.gameObject.AddComponent<EventTrigger>();
            EventTrigger.Entry entry = new EventTrigger.Entry { eventID = EventTriggerType.PointerClick };
            entry.callback.AddListener(delegate (BaseEventData eventData) { OnClickButtonOk(); });
            trigger.triggers.Add(entry);

            _buttonOk = _popup.transform.Find("Button_Ok").GetComponent<Button>();

            _buttonOk.onClick.AddListener(OnClickButtonOk);

            _buttonOk.GetComponent<ButtonClickAnim>().enabled = false;

            _imagesDots[0] = _popup.transform.Find("Image_BluePoint").GetComponent<RectTransform>();
            _imagesDots[1] = _popup.transform.Find("Image_BluePoint (2)").GetComponent<RectTransform>();
            _imagesDots[2] = _popup.transform.Find("Image_BluePoint (3)").GetComponent<RectTransform>();
            _dotsMoover = new RectsMoover(_imagesDots, _dotsMovesPoint);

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
            _popup.SetActive(false);
        }

        #region Click events

        public void OnClickButtonOk()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            _buttonOk.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickButtonOkCont, null, 0.2f);
        }

        private void OnClickButtonOkCont(object[] param)
        {
            ((CodePopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_CODE)).ShowForNewDevice();
            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_CODE);
            Hide();
        }

        /// <summary>
        /// Hides at once with the cancel sound and schedules no timer, so Dispose has nothing to
        /// stop for it.
        /// </summary>
        public void OnClickButtonClose()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);
            Hide();
        }

        #endregion

        public void Dispose()
        {
            MM_Client.TimerManager.StopTimer(OnClickButtonOkCont);
        }

        #endregion
    }
}
