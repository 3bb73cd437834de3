/*
 * Runs the popup for the title the player has entered in a colony: it shows that title's income,
 * its holder's wager and bird, and a sub-panel for placing a wager paid in FC. Init finds every
 * widget by hierarchy path, wires the clicks and the input field, and leaves the popup hidden, so
 * it must run before Show or Update. Show subscribes to the wager-update and title-holder-change
 * events and refreshes from player data; Hide and Dispose remove those subscriptions. Button
 * clicks turn on a click animation and hand the real work to a TimerManager callback 0.2 seconds
 * later.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

namespace CockFighter.Client
{
    public class IncomePerHourPopUp: UIElement
    {
        private GameObject _canvas;
        private GameObject _popup; 
        private Image _imageFade;
        private Image _imageFade2;
        private Image _imageColonyTitleBorder;
        private Button _buttonSetWager;
        private Button _buttonSetRisk;
        private Button _buttonClose;
        private Text _textFbScore;
        private Text _textDollarScore;
        private BirdsPanel _panelBird;
        private GameObject _setWagerPanel;
        private GameObject _wagerPanel;
        private GameObject _imageSetWagerBack;
        private InputField _inputFieldRisk;

        private RectsMoover _dotsMoover;
        /// <summary>
        /// The three dot rects and these nine waypoints go to RectsMoover together in Init, and
        /// Update drives it each frame while the popup is visible.
        /// </summary>
        private RectTransform[] _imagesDots = new RectTransform[3];
        private Vector2[] _dotsMovesPoint =
        {
            new Vector2(-329, 388),
            new Vector2(-262, 455),
            new Vector2(342, 455),
            new Vector2(342, -432),
            new Vector2(275, -498),
            new Vector2(-329, -498),
            new Vector2(-329, -363),
            new Vector2(-352, -341),
            new Vector2(-329, -323)
        };

        /// <summary>
        /// One entry per child of the holder, in hierarchy order, so entry i is the logo shown for
        /// colony i in SetTargetTitleLogo.
        /// </summary>
        private List<GameObject> _titlesLogos;
        private Transform _titleLogoHolder;

        public IncomePerHourPopUp()
        {
        }

		public void Init()
        {
            _canvas = GameObject.Find("Canvas");
            _popup = Utilites.Find("IncomePerHourPopUp");
            _imageFade = _popup.transform.Find("Image_Fade").GetComponent<Image>();
            _setWagerPanel = _popup.transform.Find("Panel_SetWager").gameObject;
            _wagerPanel = _popup.transform.Find("Panel_Right/Panel_Wager").gameObject;
            _imageSetWagerBack = _popup.transform.Find("Panel_Right/Panel_MyColony/Image_SetWagerBack").gameObject;

            // A pointer-down on the dimmed background does what the close button does, without its
            // sound: it hides the popup and moves the colony view camera back to the origin.
            EventTrigger imageTrigger = _imageFade.gameObject.AddComponent<EventTrigger>();
            EventTrigger.Entry pointerEntryImage = new EventTrigger.Entry
            {
                eventID = EventTriggerType.PointerDown
            };
            pointerEntryImage.callback.AddListener((eventData) => {
                Hide();
                ((GameClient.Get<IUIManager>() as UIManager).GetElement(Enumerators.UIElementEnum.PAGE_COLONY_VIEW) as ColonyViewPage).MoveCamera(new Vector2(0, 0), 99);
            });
            imageTrigger.triggers.Add(pointerEntryImage);

            // The set-wager panel has its own fade, and a press on it closes only that panel,
            // leaving the popup open.
            _imageFade2 = _setWagerPanel.transform.Find("Image_Fade").GetComponent<Image>();
            EventTrigger imageTrigger2 = _imageFade2.gameObject.AddComponent<EventTrigger>();
            EventTrigger.Entry pointerEntryImage2 = new EventTrigger.Entry
            {
                eventID = EventTriggerType.PointerDown
            };
            pointerEntryImage2.callback.AddListener((eventData) => { _setWagerPanel.SetActive(false); });
            imageTrigger2.triggers.Add(pointerEntryImage2);


            _buttonSetWager = _popup.transform.Find("Panel_Right/Panel_Wager/Button_SetWager").GetComponent<Button>();
            _textFbScore = _popup.transform.Find("Panel_Right/Panel_Wager/Text_FbScore").GetComponent<Text>();
            _textDollarScore = _popup.transform.Find("Panel_Right/Text_DollarScore").GetComponent<Text>();
            _panelBird = new BirdsPanel(_popup.transform.Find("Panel_Right/Panel_Bird").gameObject, true, true, false);
            _inputFieldRisk = _setWagerPanel.transform.Find("InputField_Risk").GetComponent<InputField>();
            _buttonSetRisk = _setWagerPanel.transform.Find("Button_SetRisk").GetComponent<Button>();
            _buttonClose = _popup.transform.Find("Panel_Right/Button_Close").GetComponent<Button>();

            _buttonClose.onClick.AddListener(OnClickButtonClose);
            _buttonSetWager.onClick.AddListener(OnClickSetWager);
            _buttonSetRisk.onClick.AddListener(OnClickSetRisk);
            // Each finished edit goes through OnEndEditEvent, which caps values above 100.
            _inputFieldRisk.onEndEdit.AddListener((string x) => { OnEndEditEvent(x); });
            // The click animations start disabled, and OnClickSetWager and OnClickSetRisk enable
            // them when their buttons are pressed.
            _buttonSetWager.GetComponent<ButtonClickAnim>().enabled = false;
            _buttonSetRisk.GetComponent<ButtonClickAnim>().enabled = false;



            _imagesDots[0] = _popup.transform.Find("Panel_Right/Image_BluePoint").GetComponent<RectTransform>();
            _imagesDots[1] = _popup.transform.Find("Panel_Right/Image_BluePoint (2)").GetComponent<RectTransform>();
            _imagesDots[2] = _popup.transform.Find("Panel_Right/Image_BluePoint (3)").GetComponent<RectTransform>();
            _dotsMoover = new RectsMoover(_imagesDots, _dotsMovesPoint);

            _titleLogoHolder = _popup.transform.Find("Panel_Right/Panel_MyColony/Image_SponsorshipTitleIconHolder");

            _titlesLogos = new List<GameObject>();

            for (int i = 0; i < _titleLogoHolder.childCount; ++i)
            {
                _titlesLogos.Add(_titleLogoHolder.GetChild(i).gameObject);
            }

            // The popup starts hidden until Show is called.
            Hide();
        }

        public void Update() 
        {
            // activeInHierarchy is also false while a parent is inactive, so the dots stop
            // whenever the popup cannot be seen.
            if (_popup.activeInHierarchy)
            {
                _dotsMoover.MoveRectsBetweenPoints();
            }
            
        }

        public void Show()
        {
            // These subscriptions pair with the removals in Hide.
            MM_Client.PlayerManager.WagerUpdated += UpdateTexts; //for update after SetWager button press

            MM_Client.GameManager.Event_ChangeTitleHolder += OnEvent_ChangeTitleHolder;

            // Data is refreshed before the popup is activated, so stale values are never shown.
            CheckInfo();
            _popup.SetActive(true);
            SetTargetTitleLogo();
        }

        public void Hide()
        {
            _popup.SetActive(false);
            MM_Client.GameManager.Event_ChangeTitleHolder -= OnEvent_ChangeTitleHolder;
            MM_Client.PlayerManager.WagerUpdated -= UpdateTexts;
        }

        public void Dispose()
        {
            MM_Client.PlayerManager.WagerUpdated -= UpdateTexts;
            MM_Client.GameManager.Event_ChangeTitleHolder -= OnEvent_ChangeTitleHolder;
            MM_Client.TimerManager.StopTimer(OnClickSetRiskCont);
            MM_Client.TimerManager.StopTimer(OnClickSetWagerCont);
        }

        private void CheckInfo()
        {
            // EnteredColonyID and EnteredTitle must index an existing colony and title, or this
            // lookup fails.
            var colony = MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID];
            var title = colony.titles[MM_Client.GameManager.EnteredTitle];
            var titleHolder = title.titleHolder;

            _textDollarScore.text = title.income.ToString();
            _textFbScore.text = titleHolder.wager.ToString();

            // A wager of 0 means none is placed, so the Set Wager button is enabled; any other
            // value locks it and shows the back image.
            if (titleHolder.wager == 0)
            {
                _buttonSetWager.interactable = true;
                _imageSetWagerBack.SetActive(false);
            }
            else
            {
                _buttonSetWager.interactable = false;
                _imageSetWagerBack.SetActive(true);
            }

            _setWagerPanel.SetActive(false);
            // Title indices above 4 hide the wager panel: EnteredTitle 4 shows it, 5 hides it.
            if (MM_Client.GameManager.EnteredTitle > 4)
            {
                _wagerPanel.SetActive(false);
            }
            else
            {
                _wagerPanel.SetActive(true);
            }

            // The holder's bird is converted into a Bird through Parser in full mode, and its
            // health is raised to maximum, so the panel always shows it at full health.
            var serializedBird = Parser.Parse(titleHolder.holdingBirdExemplar, Parser.MODE_FULL);

            var bird = Parser.DeParse<Bird>(serializedBird, Parser.MODE_FULL);

            bird.currentHealth = bird.maxHealth;

            _panelBird.SetBirdStat(bird, -1, true);
        }

        private void SetTargetTitleLogo()
        {
            for (int i = 0; i < _titlesLogos.Count; ++i)
            {
                // When EnteredColonyID is below the logo count, only the matching logo is active;
                // otherwise every logo is hidden.
                if (MM_Client.GameManager.EnteredColonyID == i)
                {
                    _titlesLogos[i].SetActive(true);
                }
                else
                {
                    _titlesLogos[i].SetActive(false);
                }
            }
        }

        public void OnClickButtonClose()
        {
            Hide();
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);
            ((GameClient.Get<IUIManager>() as UIManager).GetElement(Enumerators.UIElementEnum.PAGE_COLONY_VIEW) as ColonyViewPage).MoveCamera(new Vector2(0, 0), 99);
        }

        private void OnClickSetWager()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            _buttonSetWager.GetComponent<ButtonClickAnim>().enabled = true;
            // The 0.2-second delay lets the click animation play before the wager panel opens.
            MM_Client.TimerManager.AddTimer(OnClickSetWagerCont, null, 0.2f);
        }

        private void OnClickSetWagerCont(object[] param)
        {
            // The input is cleared each time the panel opens, so an earlier amount is not reused.
            _inputFieldRisk.text = string.Empty;
            _setWagerPanel.SetActive(true);
        }

        void OnClickSetRisk()
        {
            _buttonSetRisk.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickSetRiskCont, null, 0.2f);
        }

        void OnClickSetRiskCont(object[] param)
        {
            // Empty input plays the cancel sound and returns, leaving the panel open.
            if (_inputFieldRisk.text == string.Empty)
            {
                MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);
                return;
            }

            // Zero or negative amounts return with no sound, and the panel stays open.
            if (int.Parse(_inputFieldRisk.text) < 0 || int.Parse(_inputFieldRisk.text) == 0)
            {
                return;
            }

            // Amounts above 100 are capped, so typing 150 places a wager of 100.
            if(int.Parse(_inputFieldRisk.text) > 100)
            {
                _inputFieldRisk.text = "100";
            }

            // The test is strict, so the wager must be below the current FC. With 50 FC a wager of
            // 50 fails and opens the get-more-FC popup.
            if (int.Parse(_inputFieldRisk.text) < MM_Client.PlayerManager.GetPlayerData.FC)
            {
                // The FC is deducted first, then the wager is recorded through SetTitleWager, and
                // the displayed score is set directly from the input.
                MM_Client.PlayerManager.ChangeFCCount(-int.Parse(_inputFieldRisk.text), false, false);
                MM_Client.PlayerManager.SetTitleWager(MM_Client.GameManager.EnteredColonyID, MM_Client.GameManager.EnteredTitle, int.Parse(_inputFieldRisk.text));
                _textFbScore.text = _inputFieldRisk.text;
                _imageSetWagerBack.SetActive(true);
                _setWagerPanel.SetActive(false);
                MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.start_training);
            }
            else
            {
                MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);
                MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_GET_MORE_FC);
            }

            // This runs after both branches, so even after an FC shortfall the Set Wager button
            // stays disabled until CheckInfo re-enables it on the next Show.
            _buttonSetWager.interactable = false;
        }

        void UpdateTexts(object[] param)
        {
            // The event carries the colony ID and title index as boxed ints, and only an update
            // for the title currently shown changes the view.
            if ((int)param[0] == MM_Client.GameManager.EnteredColonyID && (int)param[1] == MM_Client.GameManager.EnteredTitle)
            {
                var colony = MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID];
                var title = colony.titles[MM_Client.GameManager.EnteredTitle];
                // The stored wager is parsed from the input field rather than taken from the
                // event, and it is written into the player data.
                title.titleHolder.wager = int.Parse(_inputFieldRisk.text);
                _textFbScore.text = title.titleHolder.wager.ToString();
                _imageSetWagerBack.SetActive(true);
            }
        }

        void OnEvent_ChangeTitleHolder(PlayerLight oldHolder, PlayerLight newHolder)
        {
            // Only a change to a holder with a different player name opens the sponsorship fight
            // popup and closes this one.
            if (!string.Equals(newHolder.playerName, oldHolder.playerName))
            {
                MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_COLONY_SPONSORSHIP_FIGHT);
                Hide();
            }
        }

        void OnEndEditEvent(string newValue)
        {
            int value;
            // Only numbers above 100 are rewritten to "100"; any other text, including non-numeric
            // or negative input, is written back unchanged.
            if (int.TryParse(newValue, out value) && value > 100)
            {
                newValue = "100";
            }

            _inputFieldRisk.text = newValue;
        }
    }
}
