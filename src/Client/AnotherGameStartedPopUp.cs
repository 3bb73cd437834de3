/*
 * Shows a blocking pop-up whenever the network manager reports that this client cannot play. Init
 * finds the scene objects, subscribes to NetworkManager.Event_CheckIsCanPlay and starts hidden.
 * Each event then asks UIManager to show or hide this pop-up according to IsCanPlay. The Okay
 * button plays a sound, enables its click animation and, 0.2 s later, sends a new
 * Request_CheckIsCanPlay. Dispose removes the subscription and the pending timer.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace CockFighter.Client
{
    public class AnotherGameStartedPopUp : UIElement
    {
        private GameObject _canvas;
        private GameObject _popup;
        private Button _buttonReconnect;

        private RectsMoover _dotsMoover;
        private RectTransform[] _imagesDots = new RectTransform[3];

        /// <summary>
        /// The same six dot positions as AreYouSurePopUp, so both pop-ups share one dot path.
        /// </summary>
        private Vector2[] _dotsMovesPoint = new Vector2[]{new Vector2(-316f,154), new Vector2(-272,197), new Vector2(321,197), new Vector2(321,-160), new Vector2(278,-203), new Vector2(-316,-203) };


        public AnotherGameStartedPopUp()
        {
        }

        public void Init()
        {
            _canvas     = GameObject.Find("Canvas");
            _popup      = Utilites.Find("AnotherGameStartedPopUp", false);
            _buttonReconnect = _popup.transform.Find("Button_Okay").GetComponent<Button>();

            _buttonReconnect.onClick.AddListener(OnClickTryAgain);
            _buttonReconnect.GetComponent<ButtonClickAnim>().enabled = false;

            _imagesDots[0] = _popup.transform.Find("Image_BluePoint").GetComponent<RectTransform>();
            _imagesDots[1] = _popup.transform.Find("Image_BluePoint (2)").GetComponent<RectTransform>();
            _imagesDots[2] = _popup.transform.Find("Image_BluePoint (3)").GetComponent<RectTransform>();
            _dotsMoover = new RectsMoover(_imagesDots, _dotsMovesPoint);

            // Dispose must remove this subscription. Otherwise the handler keeps running after the
            // pop-up is torn down.
            MM_Client.NetworkManager.Event_CheckIsCanPlay += OnEvent_CheckIsCanPlay;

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
            _popup.SetActive(true);
        }

        public void Hide()
        {
            _popup.SetActive(false);
        }

        public void Dispose()
        {
            MM_Client.NetworkManager.Event_CheckIsCanPlay -= OnEvent_CheckIsCanPlay;

            // Stops a retry that is still waiting in its 0.2 s delay, so no request is sent after
            // disposal.
            MM_Client.TimerManager.StopTimer(OnClickTryAgainCont);
        }

        /// <summary>
        /// Show and hide go through UIManager with the pop-up's enum rather than calling Show or
        /// Hide directly.
        /// </summary>
        public void OnEvent_CheckIsCanPlay()
        {
            if(MM_Client.NetworkManager.IsCanPlay)
            {
                MM_Client.UIManager.HidePopup(Enumerators.UIElementEnum.POPUP_ANOTHER_GAME_STARTED);
            }
            else
            {
                MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_ANOTHER_GAME_STARTED);
            }
        }        


        private void OnClickTryAgain()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);

            _buttonReconnect.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickTryAgainCont, null, 0.2f);
        }

         /// <summary>
         /// Re-sends the can-play check. This pop-up changes only when Event_CheckIsCanPlay fires.
         /// </summary>
         private void OnClickTryAgainCont(object[] param)
        {
            MM_Client.NetworkManager.Request_CheckIsCanPlay();
        }
    }
}
