/*
 * Drives a details popup for one training stat. Init looks up the popup's child widgets, wires the
 * fade backdrop and close button to Hide, builds a bird panel and a dot mover, and subscribes
 * UpdateDetaledInfo to TrainingPopUp's SetDetailedInfoToMoreInfoPopup event. Each time that event
 * fires, the texts are refilled from the DetaildInfo it carries, while Show fills the bird panel
 * with the player's current bird. Init must run before Update, Show or Hide, because all fields
 * start null, and Dispose must be called to remove the event subscription that Init adds.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CockFighter.Client
{
    public class MoreInfoPopUp : UIElement
    {
        //---------------------------------------------------------------------
        // Variables
        //---------------------------------------------------------------------
        private GameObject _canvas;
        private GameObject _page;

        private Text _textNameParameter;
        private Text _textParameterScore;
        private Text _trainingTimeValue;
        private Text _trainingTimeTillMax;
        private Text _trainingCost;
        private Text _textNameParameterLabel;
        private Text _textMoreInfo;

        private Image _imageFade;

        private Button _buttonClose;

        /// <summary>
        /// Built in Init from the Panel_Bird child and refreshed on every Show.
        /// </summary>
        private BirdsPanel _panelBirdPlayer;

        private RectsMoover _dotsMoover;
        private RectTransform[] _imagesDots = new RectTransform[3];
        /// <summary>
        /// Six points in the page's UI coordinates, handed to RectsMoover together with the three
        /// dot rects.
        /// </summary>
        private Vector2[] _dotsMovesPoint = new Vector2[6]
        {
            new Vector2(-646, 377),
            new Vector2(-600, 421),
            new Vector2(644, 422),
            new Vector2(645, -346),
            new Vector2(602, -391),
            new Vector2(-645, -390)
        };

        //---------------------------------------------------------------------
        // PUBLIC FUNCTIONS
        //---------------------------------------------------------------------
        public void Init()
        {
            _canvas = GameObject.Find("Canvas");
            _page = Utilites.Find("MoreInfoPopUp", false);

            _imageFade = _page.transform.Find("Image_Fade").GetComponent<Image>();

            // Adds a click handler to the fade backdrop, so a tap outside the content closes the
            // page the same way the close button does.
            EventTrigger imageTrigger = _imageFade.gameObject.AddComponent<EventTrigger>();
            EventTrigger.Entry pointerClick = new EventTrigger.Entry();
            pointerClick.eventID = EventTriggerType.PointerClick;
            pointerClick.callback.AddListener((eventData) => { Hide(); });
            imageTrigger.triggers.Add(pointerClick);

            _buttonClose = _page.transform.Find("Button_Close").GetComponent<Button>();

            _panelBirdPlayer = new BirdsPanel(_page.transform.Find("Image_BirdBackYou/Panel_Bird").gameObject, false, false, false);

            _textNameParameter = _page.transform.Find("Text_NameParameter").GetComponent<Text>();
            _textParameterScore = _page.transform.Find("Text_ParameterScore").GetComponent<Text>();
            _trainingTimeValue = _page.transform.Find("Text_TrainingTimePerPointScore").GetComponent<Text>();
            _trainingTimeTillMax = _page.transform.Find("Text_TimeTillMaxScore").GetComponent<Text>();
            _trainingCost = _page.transform.Find("Text_CostScore").GetComponent<Text>();
            _textNameParameterLabel = _page.transform.Find("Text_NameParameterLabel").GetComponent<Text>();
            _textMoreInfo = _page.transform.Find("Text_MoreInfo").GetComponent<Text>();

            _buttonClose.onClick.AddListener(OnClickButtonClose);

            _imagesDots[0] = _page.transform.Find("Image_BluePoint").GetComponent<RectTransform>();
            _imagesDots[1] = _page.transform.Find("Image_BluePoint (2)").GetComponent<RectTransform>();
            _imagesDots[2] = _page.transform.Find("Image_BluePoint (3)").GetComponent<RectTransform>();

            // The mover keeps the dot rects and the points, and is stepped from Update.
            _dotsMoover = new RectsMoover(_imagesDots, _dotsMovesPoint);

            // The event is reached through the TrainingPopUp type, so it holds this handler until
            // Dispose removes it; calling Init twice would add it twice.
            TrainingPopUp.SetDetailedInfoToMoreInfoPopup += UpdateDetaledInfo;

            // Leaves the page inactive after setup, so it stays hidden until Show is called.
            Hide();
        }

        public void Update()
        {
            // Moves the dots only while the page is active in the hierarchy, so a hidden page does
            // no per-call work.
            if(_page.activeInHierarchy)
            {
                _dotsMoover.MoveRectsBetweenPoints();
            }
        }

        public void Show()
        {
            _page.SetActive(true);
            // The bird stats are read again on each Show, so they reflect whichever bird is
            // current at that moment.
            _panelBirdPlayer.SetBirdStat(MM_Client.PlayerManager.GetCurrentBird, -1, false, false);
        }

        public void Hide()
        {
            _page.SetActive(false);
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);
        }

        public void Dispose()
        {
            TrainingPopUp.SetDetailedInfoToMoreInfoPopup -= UpdateDetaledInfo;
        }

        /// <summary>
        /// Turns one DetaildInfo into display strings; fields not covered by the switch keep their
        /// values from the previous call.
        /// </summary>
        private void UpdateDetaledInfo(TrainingPopUp.DetaildInfo skillInfo)
        {
            _textNameParameter.text = skillInfo.StatType.ToString();
            _textParameterScore.text = skillInfo.CurrentAndNextScore;
            // Zero days or hours are dropped but minutes always appear, so 2 days, 0 hours, 7
            // minutes gives "2D 7M", and 0, 0, 0 gives "0M"; seconds are never shown.
            string days = skillInfo.TrainingTillPoint.Days == 0 ? string.Empty : skillInfo.TrainingTillPoint.Days.ToString() + "D ";
            string hours = skillInfo.TrainingTillPoint.Hours == 0 ? string.Empty : skillInfo.TrainingTillPoint.Hours + "H ";
            _trainingTimeValue.text = days + hours + skillInfo.TrainingTillPoint.Minutes + "M";

            days = skillInfo.TimeToMax.Days == 0 ? string.Empty : skillInfo.TimeToMax.Days.ToString() + "D ";
            hours = skillInfo.TimeToMax.Hours == 0 ? string.Empty : skillInfo.TimeToMax.Hours + "H ";
            _trainingTimeTillMax.text = days + hours + skillInfo.TimeToMax.Minutes + "M";

            // "f2" fixes two decimals, so a cost of 0.5 shows as "0.50 PER SECOND".
            _trainingCost.text = skillInfo.CostPerSecond.ToString("f2") + " PER SECOND";


            switch (skillInfo.StatType)
            {
                case Enumerators.StatType.SPEED:
                    _textNameParameterLabel.text = skillInfo.StatType + " SKILL";

                    _textMoreInfo.text = "How fast your bird executes attack / defense moves.\n" +
                        "This skill also determines how fast your bird recovers after taking a hit.";

                    break;
                case Enumerators.StatType.POWER:
                    _textNameParameterLabel.text = skillInfo.StatType + " SKILL";

                    _textMoreInfo.text = "How many power units this bird has to run ﬁght programs.";

                    break;
                case Enumerators.StatType.ENDURANCE:
                    _textNameParameterLabel.text = skillInfo.StatType + " SKILL";

                    _textMoreInfo.text = "Amount of damage this bird can take before being KO’d or stunned.";
                    break;
                case Enumerators.StatType.ACCURACY:
                    _textNameParameterLabel.text = skillInfo.StatType + " SKILL";

                    _textMoreInfo.text = "The chances of your attacks hitting your opponent.";
                    break;
                // Any other stat type leaves the label and description unchanged from the last
                // call.
                default:
                    break;
            }
        }

        //---------------------------------------------------------------------
        // EVENT HANDLERS
        //---------------------------------------------------------------------
        public void OnClickButtonClose()
        {
            // Hide already plays the closeout sound before this line plays it again.
            Hide();

            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);
        }
    }
}
