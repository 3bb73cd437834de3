/*
 * Shows a training reward popup whose text names the reward source, which SetData sets before
 * Show. Collect enables the click animation and hides the popup after a 0.2 second timer, while
 * Close and the background hide it at once. Hide also closes the auto-replenish popup when the
 * current bird's currentPower equals its power.
 */
namespace CockFighter.Client
{
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    public class RewardTrainingPopup : UIElement
    {
        private GameObject _canvas;
        private GameObject _popup;
        private Image _imageFade;
        private Text _textInformation;
        private Button _buttonCollect;
        private Button _buttonClose;
        private RectsMoover _dotsMoover;
        private RectTransform[] _imagesDots = new RectTransform[3];

        private Vector2[] _dotsMovesPoint = new Vector2[6]
            {
                new Vector2(-389,244),
                new Vector2(-347,287),
                new Vector2(389,287),
                new Vector2(389,-247),
                new Vector2(345,-291),
                new Vector2(-393,-291)
            };
        /// <summary>
        /// Rich-text pieces wrapped around the caller name. The colour tag opened here is closed at
        /// the start of TRAINING.
        /// </summary>
        private const string SECCESS = "1 HOUR SPEED-UP TOWARDS <color=#00ffffff>";
        private const string TRAINING = "</color> TRAINING";

        public void Init()
        {
            _canvas = GameObject.Find("Canvas");
            _popup = Utilites.Find("ReplanishRewardPopUp");
            _imageFade = _popup.transform.Find("Image_Fade").GetComponent<Image>();
            EventTrigger eventTrigger = _imageFade.gameObject.AddComponent<EventTrigger>();
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerClick;
            entry.callback.AddListener(delegate (BaseEventData eventData)
            {
                OnClickClose();
            });
            eventTrigger.triggers.Add(entry);

            _buttonClose = _popup.transform.Find("Button_Close").GetComponent<Button>();
            _buttonCollect = _popup.transform.Find("Button_Collect").GetComponent<Button>();

            _textInformation = _popup.transform.Find("Text_Information").GetComponent<Text>();

            _buttonCollect.onClick.AddListener(OnClickCollect);
            _buttonClose.onClick.AddListener(OnClickClose);

            // Disabled until Collect is clicked, so the click animation plays only when
            // collecting.
            _buttonCollect.GetComponent<ButtonClickAnim>().enabled = false;

            _imagesDots[0] = _popup.transform.Find("Image_BluePoint").GetComponent<RectTransform>();
            _imagesDots[1] = _popup.transform.Find("Image_BluePoint (2)").GetComponent<RectTransform>();
            _imagesDots[2] = _popup.transform.Find("Image_BluePoint (3)").GetComponent<RectTransform>();

            _dotsMoover = new RectsMoover(_imagesDots, _dotsMovesPoint);

            Hide();
        }

        /// <summary>
        /// Uses the enum name in upper case. For example, GET_FC_ADS gives 1 HOUR SPEED-UP TOWARDS
        /// GET_FC_ADS TRAINING, with the name drawn in the tag's colour.
        /// </summary>
        public void SetData(Enumerators.AdsCaller type)
        {
            _textInformation.text = SECCESS + type.ToString().ToUpper() + TRAINING;
        }

        /// <summary>
        /// Moves the three dots along the six waypoints only while the popup is visible.
        /// </summary>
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

        /// <summary>
        /// First closes the auto-replenish popup when currentPower has reached power, then hides
        /// this one.
        /// </summary>
        public void Hide()
        {
            if (MM_Client.PlayerManager.GetCurrentBird.currentPower == MM_Client.PlayerManager.GetCurrentBird.power)
            {
                MM_Client.UIManager.HidePopup(Enumerators.UIElementEnum.POPUP_UNIT_AUTO_REPLENISH);
            }
            _popup.SetActive(false);
        }

        /// <summary>
        /// Stops the pending delayed-collect timer so Hide is not called after teardown.
        /// </summary>
        public void Dispose()
        {
            MM_Client.TimerManager.StopTimer(OnClickCollectCont);
        }

        private void OnClickCollect()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);
            _buttonCollect.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickCollectCont, null, 0.2f, false);
        }

        private void OnClickCollectCont(object[] param)
        {
            Hide();
        }

        private void OnClickClose()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);
            Hide();
        }
    }

}
