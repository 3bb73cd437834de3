/*
 * Store popup holding six coin panels and a list position control. Show sets
 * GameManager.isLockSwipeForGlobe and Hide clears it, so the two calls must stay paired. Closing
 * through the Close button or a press on the fade image plays a sound and hides at once, with no
 * delay. Update advances the three dots while the popup is active.
 */
using static CockFighter.Client.MM_Client;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CockFighter.Client
{
    public class FcStorePopUp : UIElement
    {
        GameObject _canvas;
        GameObject _popup;

        Image _imageFade;

        Button _buttonClose;

        CoinPanel[] _coinPanel = new CoinPanel[6];

        ListPositionCtrl _listControl;

        RectsMoover _dotsMoover;

        RectTransform[] _imagesDots = new RectTransform[3];
        Vector2[] _dotsMovesPoint = new Vector2[]{new Vector2(-647, 221), new Vector2(-579, 289), new Vector2(560, 289),
                                                    new Vector2(560, -222), new Vector2(491, -290), new Vector2(-647, -290)};
        public FcStorePopUp()
        {
        }

        public void Init()
        {
            _canvas = GameObject.Find("Canvas");
            _popup = Utilites.Find("FcStorePopUp");

            _imageFade = _popup.transform.Find("Image_Fade").GetComponent<Image>();

            EventTrigger trigger = _imageFade.gameObject.AddComponent<EventTrigger>();
            EventTrigger.Entry entry = new EventTrigger.Entry
            {
                eventID = EventTriggerType.PointerDown
            };
            entry.callback.AddListener((eventData) => { OnClickClose(); });
            trigger.triggers.Add(entry);

            // Builds one CoinPanel for each child Coin0 to Coin5 under ContentContainer, passing
            // its index; the loop bound must match the array length of 6.
            for (int i = 0; i < 6; i++)
            {
                _coinPanel[i] = new CoinPanel(_popup.transform.Find("ContentContainer/Coin" + i).gameObject, i);
            }

            _buttonClose = _popup.transform.Find("Button_Close").GetComponent<Button>();
            _buttonClose.onClick.AddListener(OnClickClose);

            _listControl = _popup.transform.Find("Panel_Coins").GetComponent<ListPositionCtrl>();

            _imagesDots[0] = _popup.transform.Find("Image_BluePoint").GetComponent<RectTransform>();
            _imagesDots[1] = _popup.transform.Find("Image_BluePoint (2)").GetComponent<RectTransform>();
            _imagesDots[2] = _popup.transform.Find("Image_BluePoint (3)").GetComponent<RectTransform>();

            _dotsMoover = new RectsMoover(_imagesDots, _dotsMovesPoint);

            // Calling Hide here also clears the swipe lock flag during initialization.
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
            // Locks swipe input for the globe while the store is open; Hide releases it.
            MM_Client.GameManager.isLockSwipeForGlobe = true;
            _popup.SetActive(true);
        }

        public void Hide()
        {
            MM_Client.GameManager.isLockSwipeForGlobe = false;

            // Resets the list control's positions before deactivating, so the next Show begins
            // with reset positions.
            _listControl.ResetPositions();
            _popup.SetActive(false);
        }

        void OnClickClose()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);
            Hide();
        }

        /// <summary>
        /// No timers are registered here, so there is nothing to stop.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
