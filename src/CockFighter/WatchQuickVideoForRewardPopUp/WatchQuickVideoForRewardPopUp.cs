/*
 * Drives a pop-up that offers a rewarded video ad, switching between a "free" panel when an ad is
 * ready and a countdown panel while it is on cooldown. Init must run first, since every other
 * method uses the page objects it looks up. Show subscribes to server-time ticks, locks globe
 * swiping and chooses a panel through CheckAds. Each tick then goes through RefreshTime, which
 * rewrites the countdown text while the countdown panel is visible. Hide reverses the tick
 * subscription and the swipe lock, and Dispose also removes the cooldown-finished subscription
 * that Init added.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace CockFighter.Client
{
    public class WatchQuickVideoForRewardPopUp : UIElement
    {
        private GameObject _canvas;
        private GameObject _page;

        private Button _buttonClose;
        private Button _buttonWatchVideo;

        private Image _imageFade;

        private GameObject _panelFree;
        private GameObject _panelCountdown;

        private Text _textTimeCountdown;
        private float currentTime;

        private RectsMoover _dotsMoover;
        private int _fcForResore;
        private RectTransform[] _imagesDots = new RectTransform[3];
        private Vector2[] _dotsMovesPoint = { new Vector2(-422f, 185f), new Vector2(-379f, 230f), new Vector2(429f, 230f), new Vector2(427f, -191f), new Vector2(384f, -235f), new Vector2(-423f, -235f)};

        public WatchQuickVideoForRewardPopUp() { }

        public void Init()
        {

            _canvas = GameObject.Find("Canvas");
            _page = Utilites.Find("WatchQuickVideoForRewardPopUp", false);

            _imageFade = _page.transform.Find("Image_Fade").GetComponent<Image>();
            // UI Image has no click event, so an EventTrigger is added at runtime to make a click
            // on the dimmed backdrop close the pop-up.
            var trigger = _imageFade.gameObject.AddComponent<EventTrigger>();
            var pointerClick = new EventTrigger.Entry { eventID = EventTriggerType.PointerClick };
            pointerClick.callback.AddListener((eventData) => {
                Hide();
            });
            trigger.triggers.Add(pointerClick);


            _buttonWatchVideo = _page.transform.Find("Button_WatchVideo").GetComponent<Button>();
            _buttonClose = _page.transform.Find("Button_Close").GetComponent<Button>();

            _textTimeCountdown = _page.transform.Find("Button_WatchVideo/PanelCountdown/Text_TimeCountdown").GetComponent<Text>();
            _panelFree = _page.transform.Find("Button_WatchVideo/PanelFree").gameObject;
            _panelCountdown = _page.transform.Find("Button_WatchVideo/PanelCountdown").gameObject;

            _buttonWatchVideo.onClick.AddListener(OnClickWatchVideo);
            _buttonClose.onClick.AddListener(() => {
                Hide();
            });

            // Subscribed once here and removed only in Dispose, so the handler also fires while
            // the pop-up is hidden; the handler checks visibility itself.
            AdsController.CooldownFinishedEvent += CooldownFinishedEventHandler;

            _imagesDots[0] = _page.transform.Find("Image_BluePoint").GetComponent<RectTransform>();
            _imagesDots[1] = _page.transform.Find("Image_BluePoint (2)").GetComponent<RectTransform>();
            _imagesDots[2] = _page.transform.Find("Image_BluePoint (3)").GetComponent<RectTransform>();
            // Three dot rects and six points are handed to the mover; Update drives it every
            // frame, but only while the page is active.
            _dotsMoover = new RectsMoover(_imagesDots, _dotsMovesPoint);   

            // Starts hidden. Removing a delegate that was never added to a C# event does nothing,
            // so Hide's unsubscribe is harmless here.
            Hide();
        }

        public void Update()
        {
            if (_page.activeInHierarchy)
            {
                _dotsMoover.MoveRectsBetweenPoints();
            }
        }

        public void Show()
        {
            // Refreshing once before subscribing fills the text right away instead of waiting for
            // the first server-time tick.
            OnServerTimeUpdate(MM_Client.TimerManager.ServerTime);
            MM_Client.TimerManager.ServerTimeUpdate += OnServerTimeUpdate;
            MM_Client.GameManager.isLockSwipeForGlobe = true;
            _textTimeCountdown.text = MM_Client.ADManager.GetCooldownTime(Enumerators.AdsCaller.REPLENISH);
            _page.SetActive(true);
            UpdateView();
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.PowerUnitRequirementMet, false, null, 0);
            // The panel choice is made after UpdateView, so the RefreshTime call inside UpdateView
            // sees the panels as an earlier CheckAds left them.
            CheckAds();
        }

        public void Hide()
        {
            MM_Client.TimerManager.ServerTimeUpdate -= OnServerTimeUpdate;
            MM_Client.GameManager.isLockSwipeForGlobe = false;
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation, false, null, 0);
            _page.SetActive(false);
        }

        public void Dispose()
        {
            MM_Client.TimerManager.ServerTimeUpdate -= OnServerTimeUpdate;
            AdsController.CooldownFinishedEvent -= CooldownFinishedEventHandler;
        }

        private void OnClickWatchVideo()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1, false, null, 0);
            // The active free panel acts as the readiness flag, because CheckAds turns it on only
            // when IsAdsReady returns true for this caller.
            if (_panelFree.activeInHierarchy)
            {
                MM_Client.ADManager.ShowAD(Enumerators.AdsType.REWARDED,Enumerators.AdsCaller.GET_DOLLARS_ADS);
                Hide();
            }
            else
                MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.ADS_IS_IN_COOLDOWN);
        }

        public void UpdateView()
        {
            Bird currentBird = MM_Client.PlayerManager.GetCurrentBird;
            RefreshTime(MM_Client.TimerManager.ServerTime);
        }

        /// <summary>
        /// The bool argument is ignored; this only re-checks readiness and refreshes the view, and
        /// only when the page is active.
        /// </summary>
        private void CooldownFinishedEventHandler(bool data)
        {
            if (_page.activeInHierarchy)
            {
                CheckAds();
                UpdateView();
            }
        }

        private void RefreshTime(DateTime serverTime)
        {
            // The countdown text is written only while the countdown panel is showing, so ticks
            // cost nothing when an ad is ready.
            if (_panelCountdown.activeInHierarchy)
            {
                _textTimeCountdown.text = MM_Client.ADManager.GetCooldownTime(Enumerators.AdsCaller.GET_DOLLARS_ADS);
            }

            SetFC();
        }

        private void CheckAds()
        {
            if (MM_Client.ADManager.IsAdsReady(Enumerators.AdsType.REWARDED,Enumerators.AdsCaller.GET_DOLLARS_ADS))
            {
                _panelFree.SetActive(true);
                _panelCountdown.SetActive(false);
            }
            else
            {
                _panelFree.SetActive(false);
                _panelCountdown.SetActive(true);
            }
        }

        private void SetFC()
        {
            Bird bird = MM_Client.PlayerManager.GetCurrentBird;

            int powerVal = bird.power - bird.currentPower;
            int fcVal = powerVal % 10;
            
            // This is the power gap divided by ten, rounded up. For example, power 57 and
            // currentPower 30 give a gap of 27; 27 % 10 = 7 is non-zero, so 27 / 10 = 2 plus 1
            // gives 3. A gap of 20 gives exactly 2.
            int fc = (((powerVal / 10) + (fcVal != 0 ? 1 : 0)));

            _fcForResore = fc;

        }

        private void OnServerTimeUpdate(DateTime serverTime)
        {
            RefreshTime(serverTime);
        }
    }
}
