/*
 * Runs the tournament wager screen. It shows the two birds of a colony match side by side, works
 * out six sets of odds from their overall ratings, and lets the player stake FC on each outcome.
 * Init must run once to look up the UI and attach listeners. Show then orders the birds, reuses a
 * locked colony wager or starts a new one, and redraws every panel. A panel's risk button stores
 * its outcome in the static currentWagerType and opens the set-risk panel, whose confirm handler
 * reads that type to write the stake and payout into the wager.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace CockFighter.Client
{
    public class WagerPage : UIElement
    {
        public WagerPage()
        {
        }

        #region fields
        private GameObject _canvas;
        private GameObject _panelSetRisk;
        /// <summary>
        /// One entry per bet panel, indexed in PanelType order (0 PlayerWin through 5
        /// OpponentWinFightLength). Wager.GetLockedValue(i) is queried with the same index, so the
        /// two orders must stay aligned.
        /// </summary>
        private PanelInfoDescription[] panels = new PanelInfoDescription[6];
        //MID part of page
        private Button _buttonMoreInfo;
        private Button _buttonSetRisk;
        private Button _buttonClearAll;
        private Button _buttonDone;
        private Button _button_Close;
        
        private Text _textNamePlayer;
        private Text _textNameOpponent;
        private Text _textTime;
        private Text _textColony;
        private Text _leftPlayerTitle;
        private Text _rightPlayerTitle;
        private InputField _inputFieldRisk;

        private BirdsPanel _panelBirdPlayer;
        private BirdsPanel _panelBirdOpponent;
        private GameObject _page;
        private Image _imageFade;

        private PanelInfoDescription _panelUnderlogPlayerWin;
        private PanelInfoDescription _panelUnderlogOpponentWin;
        private PanelInfoDescription _panelUnderlogPlayerWinByKO;
        private PanelInfoDescription _panelUnderlogOpponentWinByKO;
        private PanelInfoDescription _panelUnderlogPlayerWinFightLength;
        private PanelInfoDescription _panelUnderlogOpponentWinFightLength;

        private RectTransform[] _imagesDots = new RectTransform[3];
        /// <summary>
        /// Six positions the three dot images travel between. RectsMoover steps them along this
        /// path each Update while the page is visible.
        /// </summary>
        private Vector2[] _dotsMovesPoint = new Vector2[]{
                new Vector2(-689.5f,432f),
                new Vector2(-621f,500f),
                new Vector2(695.7f,500f),
                new Vector2(695.7f,-433f),
                new Vector2(630f,-500f),
                new Vector2(-689.5f,-500f)
        };
        private RectsMoover _dotsMoover;

        /// <summary>
        /// Running FC balance for this visit. It starts from the player's FC and is reduced by each
        /// stake set, so overspending can be rejected before anything is confirmed.
        /// </summary>
        public float FCTempValue;


        public int id;
        /// <summary>
        /// Static, so the nested PanelInfoDescription and every WagerPage share one wager. Show
        /// replaces it with the colony's locked wager or a new one.
        /// </summary>
        public static Wager wager;
        public Bird[] birdsForWager;
        /// <summary>
        /// The six odds fields below are recomputed by CalculateOdd and read by the set-risk
        /// handler to derive payouts.
        /// </summary>
        public int oddPlayerWin;
        public int oddOpponentWin;
        public int oddPlayerWinByKO;
        public int oddOpponentWinByKO;
        public int oddPlayerWinFightLength;
        public int oddOpponentWinFightLength;
        /// <summary>
        /// Written by PanelInfoDescription.OnEnterRisk when a risk button is clicked. Read by
        /// OnClicButtonkSetRiskCont to pick which stake and payout to fill.
        /// </summary>
        private static PanelType currentWagerType;
        #endregion

        #region Init
        /// <summary>
        /// Page initialization.
        /// </summary>
        public void Init()
        {
            // Resolves every UI reference once and attaches the listeners. It must run before
            // Show, Update or any click handler, since they all use these fields.
            _canvas = GameObject.Find("Canvas");
            _page = Utilites.Find("WagerPage", false);
            wager = new Wager();
            _panelSetRisk = _page.transform.Find("Panel_SetRisk").gameObject;

            birdsForWager = new Bird[2];

            _panelBirdPlayer = new BirdsPanel(_page.transform.Find("Panel_Center/Image_BirdBackYou/Panel_Bird").gameObject, false, false, false); ;
            _panelBirdOpponent = new BirdsPanel(_page.transform.Find("Panel_Center/Image_BirdBackOpponent/Panel_Bird").gameObject, false, false, false); ;
            _imageFade = _panelSetRisk.transform.Find("Image_Fade").GetComponent<Image>();

            _leftPlayerTitle = _page.transform.Find("Panel_Center/Text_Chalenger").GetComponent<Text>();
            _rightPlayerTitle = _page.transform.Find("Panel_Center/Text_TitleHolger").GetComponent<Text>();

            // Clicking the fade image behind the set-risk panel closes that panel, as a way to
            // cancel entering a stake.
            var imgFadeEvent = _imageFade.gameObject.AddComponent<EventTrigger>();
            EventTrigger.Entry entryClickFade = new EventTrigger.Entry();
            entryClickFade.eventID = EventTriggerType.PointerClick;
            entryClickFade.callback.AddListener((eventData) => { OnClickHidePanel(false); });
            imgFadeEvent.triggers.Add(entryClickFade);
            _textNameOpponent = _page.transform.Find("Panel_Center/Text_NameOpponent").GetComponent<Text>();
            _textNamePlayer = _page.transform.Find("Panel_Center/Text_NameYou").GetComponent<Text>();

            _buttonSetRisk = _panelSetRisk.transform.Find("Button_SetRisk").GetComponent<Button>();
            _buttonMoreInfo = _page.transform.Find("Panel_Center/Button_MoreInfo").GetComponent<Button>();
            _buttonClearAll = _page.transform.Find("Panel_Center/Button_ClearAll").GetComponent<Button>();
            _buttonDone = _page.transform.Find("Panel_Center/Button_Done").GetComponent<Button>();
            _button_Close = _page.transform.Find("Panel_Center/Button_Close").GetComponent<Button>();

            _inputFieldRisk = _panelSetRisk.transform.Find("InputField_Name").GetComponent<InputField>();

            _panelUnderlogPlayerWin = new PanelInfoDescription(_page.transform.Find("Panel_Center/Image_BottonBack/Panel_Info/Panel_Win/Panel_UnderlogPlayer/Panel_InfoDescription").gameObject, PanelType.PlayerWin);
            _panelUnderlogOpponentWin = new PanelInfoDescription(_page.transform.Find("Panel_Center/Image_BottonBack/Panel_Info/Panel_Win/Panel_UnderlogOpponent/Panel_InfoDescription").gameObject, PanelType.OpponentWin);
            _panelUnderlogPlayerWinByKO = new PanelInfoDescription(_page.transform.Find("Panel_Center/Image_BottonBack/Panel_Info/Panel_WinByKO/Panel_UnderlogPlayer/Panel_InfoDescription").gameObject, PanelType.PlayerWinByKO);
            _panelUnderlogOpponentWinByKO = new PanelInfoDescription(_page.transform.Find("Panel_Center/Image_BottonBack/Panel_Info/Panel_WinByKO/Panel_UnderlogOpponent/Panel_InfoDescription").gameObject, PanelType.OpponentWinByKO);
            _panelUnderlogPlayerWinFightLength = new PanelInfoDescription(_page.transform.Find("Panel_Center/Image_BottonBack/Panel_Info/Panel_WinFightLength/Panel_UnderlogPlayer/Panel_InfoDescription").gameObject, PanelType.PlayerWinFightLength);
            _panelUnderlogOpponentWinFightLength = new PanelInfoDescription(_page.transform.Find("Panel_Center/Image_BottonBack/Panel_Info/Panel_WinFightLength/Panel_UnderlogOpponent/Panel_InfoDescription").gameObject, PanelType.OpponentWinFightLength);

            _textTime = _page.transform.Find("Panel_Center/Text_Time").GetComponent<Text>();

            _buttonSetRisk.onClick.AddListener(OnClicButtonkSetRisk);
            _buttonMoreInfo.onClick.AddListener(OnClicButtonMoreInfo);
            _buttonClearAll.onClick.AddListener(OnClickButtonClearAll);
            _buttonDone.onClick.AddListener(OnClickButtonDone);
            _button_Close.onClick.AddListener(OnClickButtonClose);

            // The click animation components start disabled. Each click handler enables its own
            // one just before deferring the real action by 0.2 s.
            _buttonSetRisk.GetComponent<ButtonClickAnim>().enabled = false;
            _buttonClearAll.GetComponent<ButtonClickAnim>().enabled = false;
            _buttonDone.GetComponent<ButtonClickAnim>().enabled = false;
            _buttonMoreInfo.GetComponent<ButtonClickAnim>().enabled = false;

            // Fills panels in the same order as the PanelType enum, so an index here maps to the
            // matching wager lock slot.
            panels[0] = _panelUnderlogPlayerWin;
            panels[1] = _panelUnderlogOpponentWin;
            panels[2] = _panelUnderlogPlayerWinByKO;
            panels[3] = _panelUnderlogOpponentWinByKO;
            panels[4] = _panelUnderlogPlayerWinFightLength;
            panels[5] = _panelUnderlogOpponentWinFightLength;

            _imagesDots[0] = _page.transform.Find("Panel_Center/Image_BluePoint").GetComponent<RectTransform>();
            _imagesDots[1] = _page.transform.Find("Panel_Center/Image_BluePoint (2)").GetComponent<RectTransform>();
            _imagesDots[2] = _page.transform.Find("Panel_Center/Image_BluePoint (3)").GetComponent<RectTransform>();
            _dotsMoover = new RectsMoover(_imagesDots, _dotsMovesPoint);
            
            _textColony = _page.transform.Find("Panel_Center/ColonyTitles/Text_ColonyName").GetComponent<Text>();
            
            // The page starts hidden. Hide also removes the server time handler, which is harmless
            // here because nothing has subscribed yet.
            Hide();
        }
        private void SetTargetTitleLogo()
        {
            // Shows the name of the colony the player has entered, indexed by
            // GameManager.EnteredColonyID.
            _textColony.text = MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].name;
        }
        #endregion

        public void Update()
        {
            // The dots only animate while the page is visible in the hierarchy, so a hidden page
            // costs no movement work.
            if (_page.activeInHierarchy)
            {
                _dotsMoover.MoveRectsBetweenPoints();
            }
        }

        /// <summary>
        /// Invokes whenever page will shown.
        /// </summary>
        public void Show()
        {
            // Draws the countdown immediately, so the player does not see a stale time before the
            // first tick. The handler is then subscribed for later ticks and removed again in
            // Hide.
            OnServerTimeUpdate(MM_Client.TimerManager.ServerTime);

            MM_Client.TimerManager.ServerTimeUpdate += new DateTimeUpdate(OnServerTimeUpdate);

            // Puts the lower or equal rated bird in slot 0 (left) and labels the sides. If slot 0
            // is rated higher, the birds are swapped and the left side becomes HOLDER. On equal
            // ratings no swap happens and the left stays CHALLENGER. CalculateOdd and the Player
            // or Opponent panels rely on this order.
            if (MM_Client.GameManager.birdsForWager[0].overallRating > MM_Client.GameManager.birdsForWager[1].overallRating)
            {
                birdsForWager[0] = MM_Client.GameManager.birdsForWager[1];
                birdsForWager[1] = MM_Client.GameManager.birdsForWager[0];
                _leftPlayerTitle.text = "HOLDER";
                _rightPlayerTitle.text = "CHALLENGER";
            }
            else
            {
                birdsForWager[0] = MM_Client.GameManager.birdsForWager[0];
                birdsForWager[1] = MM_Client.GameManager.birdsForWager[1];
                _leftPlayerTitle.text = "CHALLENGER";
                _rightPlayerTitle.text = "HOLDER";

            }

            // Each time the page opens, the challenger's holding bird exemplar has its reserved
            // flag cleared to NONE.
            MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].tournament.challenger.holdingBirdExemplar.isReserved = Enumerators.Reserved.NONE;

            // A locked colony wager is reused, so stakes already committed for this round are
            // shown and kept. Otherwise the page starts from an empty wager.
            if (MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].tournamentWager.GetLocked())
                wager = MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].tournamentWager;
            else
                wager = new Wager();

            FCTempValue = MM_Client.PlayerManager.GetPlayerData.FC;

            SetTargetTitleLogo();
            // Passing false resets the visuals of unlocked panels without zeroing any wager
            // values. CalculateOdd below then writes the wager's stake and payout texts, and
            // UpdatePanels applies the locked state last.
            OnClickButtonClearAll(false);

            DrawPanelsData();
            CalculateOdd();

            OnClickHidePanel(false);

            foreach (var item in panels)
            {
                item.panelPickOver.SetActive(false);
            }

            UpdatePanels();

            _page.SetActive(true);
        }

        private void UpdatePanels()
        {
            // Applies each slot's lock flag to its panel. A locked panel's risk button is not
            // interactable, and it shows the FC-on icon with the risk title and score. An unlocked
            // panel shows the "enter amount" prompt and the FC-off icon, because the last
            // imageFcOff call wins.
            for (int i = 0; i < 6; i++)
            {
                var lockedValue = wager.GetLockedValue(i);

                panels[i].buttonRiskBack.interactable = !lockedValue;

                panels[i].imageFcOff.SetActive(lockedValue);
                panels[i].textEnterRiskAmount.gameObject.SetActive(!lockedValue);
                panels[i].textRiskTitle.gameObject.SetActive(lockedValue);
                panels[i].textRiskScore.gameObject.SetActive(lockedValue);
                panels[i].imageFcOn.SetActive(lockedValue);
                panels[i].imageFcOff.SetActive(!lockedValue);

            }

            // Done and Clear All stay disabled until a new stake is set in this visit.
            ChangeButtonsIntractability(false);

        }

        /// <summary>
        /// Invokes whenever page will hides.
        /// </summary>
        public void Hide()
        {
            // Removing a new delegate works because delegates with the same target and method
            // compare equal. This stops further countdown ticks from reaching a hidden page.
            MM_Client.TimerManager.ServerTimeUpdate -= new DateTimeUpdate(OnServerTimeUpdate);
            _page.SetActive(false);
        }

        #region Page Elements
        /// <summary>
        /// Holds the UI references for one bet panel. Its risk button opens the shared set-risk
        /// panel for that panel's PanelType.
        /// </summary>
        public class PanelInfoDescription
        {
            public GameObject panelPickOver;
            public GameObject imageBack;
            public GameObject imageFcOn;
            public GameObject imageFcOff;
            public GameObject textRiskTitle;
            public GameObject textEnterRiskAmount;

            public Text textOverTime;
            public Text textToWinTitle;
            public Text textToWinTitleScore;
            public Text textOdds;
            public Text textRiskScore;

            public Button buttonRiskBack;

            /// <summary>
            /// Used only as a placeholder in OnClicButtonkSetRiskCont. Its fields stay null, so it
            /// must be replaced before any of them is touched.
            /// </summary>
            public PanelInfoDescription()
            {
            }

            public PanelInfoDescription(GameObject PanelInfoDescription, PanelType type)
            {
                panelPickOver = PanelInfoDescription.transform.Find("Panel_PickOver").gameObject;
                imageBack = PanelInfoDescription.transform.Find("Panel_ToWinPlayer/Image_Back").gameObject;
                imageFcOn = PanelInfoDescription.transform.Find("Panel_ToWinPlayer/Image_FcIcon").gameObject;
                imageFcOff = PanelInfoDescription.transform.Find("Panel_ToWinPlayer/Image_FcIconOff").gameObject;
                textRiskTitle = PanelInfoDescription.transform.Find("Panel_RiskPlayer/Text_RiskTitle").gameObject;
                textEnterRiskAmount = PanelInfoDescription.transform.Find("Panel_RiskPlayer/Text_EnterRiskAmount").gameObject;

                textOverTime = PanelInfoDescription.transform.Find("Panel_PickOver/Text_OverTime").GetComponent<Text>();
                textToWinTitle = PanelInfoDescription.transform.Find("Panel_ToWinPlayer/Text_ToWinTitle").GetComponent<Text>();
                textToWinTitleScore = PanelInfoDescription.transform.Find("Panel_ToWinPlayer/Text_ToWinTitleScore").GetComponent<Text>();
                textOdds = PanelInfoDescription.transform.Find("Panel_ToWinPlayer/Text_Odds").GetComponent<Text>();
                textRiskScore = PanelInfoDescription.transform.Find("Panel_RiskPlayer/Text_RiskScore").GetComponent<Text>();

                buttonRiskBack = PanelInfoDescription.transform.Find("Panel_RiskPlayer/Button_RiskBack").GetComponent<Button>();

                // The lambda captures this panel's type, so each of the six buttons reports its
                // own outcome.
                buttonRiskBack.onClick.AddListener(() => { OnEnterRisk(type); });
            }

            public void OnEnterRisk(PanelType type)
            {
                MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1, false);
                // The nested class has no reference to an outer WagerPage, so it fetches the page
                // from the UI manager. Passing true to OnClickHidePanel shows the set-risk panel.
                var wagerPage = (WagerPage)GameClient.Get<IUIManager>().GetElement(Enumerators.UIElementEnum.PAGE_WAGER);
                wagerPage.OnClickHidePanel(true);

                // Stored statically so the confirm step, which runs on the page, knows which
                // outcome the entered amount belongs to.
                WagerPage.currentWagerType = type;
            }
        }

        public enum PanelType
        {
            PlayerWin,
            OpponentWin,
            PlayerWinByKO,
            OpponentWinByKO,
            PlayerWinFightLength,
            OpponentWinFightLength
        }

        #endregion

        #region Panel Data

        /// <summary>
        /// Draws the panel data.
        /// </summary>
        private void DrawPanelsData()
        {
            //получаем значения ваших птиц
            var attackerStringData = Parser.Parse<Bird>(birdsForWager[0]);
            // The stat panel is given the Bird rebuilt by DeParse, not birdsForWager[0] itself. It
            // is set to full health before display.
            var attackerBird = Parser.DeParse<Bird>(attackerStringData);

            attackerBird.currentHealth = attackerBird.maxHealth;
            _panelBirdPlayer.SetBirdStat(attackerBird, -1, false, false);
            //получаем значения птиц соперника
            var defenderStringData = Parser.Parse<Bird>(birdsForWager[1]);
            var defenderBird = Parser.DeParse<Bird>(defenderStringData);
            defenderBird.currentHealth = defenderBird.maxHealth;
            _panelBirdOpponent.SetBirdStat(defenderBird, -1, false, false);

            // Owner names follow the slot order set in Show, so the left name belongs to the lower
            // or equal rated bird.
            _textNamePlayer.text = birdsForWager[0].ownerName;
            _textNameOpponent.text = birdsForWager[1].ownerName;
            

        }

        public void CalculateOdd()
        {
            // Odds come from the rating gap as a percentage of the lower rating, taken away from
            // 50. Example: ratings 80 and 100 give 20/80 = 25%, so tempResult is 25. That stays
            // non-negative, so addValue is 100, and 100/(25/100) = 400. This is scaled to about
            // 360 (×0.9) and 440 (×1.1).
            var minRating = birdsForWager[0].overallRating < birdsForWager[1].overallRating ? birdsForWager[0].overallRating : birdsForWager[1].overallRating;
            var tempResult = 50 - Math.Round((decimal)((float)Mathf.Abs(birdsForWager[0].overallRating - birdsForWager[1].overallRating) / (float)minRating * 100f), 2);
            // A gap above 50% makes tempResult negative and switches the divisor to 1000. Example:
            // ratings 50 and 100 give tempResult -50, and 100/(50/1000) = 2000 before scaling.
            var addValue = tempResult < 0 ? 1000 : 100;
            // The 0.01 floor keeps the division above away from zero when the gap is exactly 50%.
            // Odds there become very large (100/(0.01/100) = 1,000,000 before scaling).
            var deltaOdd = Mathf.Max(Mathf.Abs((float)tempResult), 0.01f);

            oddPlayerWin = (int)((100 / (deltaOdd / addValue)) * 0.9f);
            oddOpponentWin = (int)((100 / (deltaOdd / addValue)) * 1.1f);

            oddPlayerWinByKO = oddPlayerWin * 2;
            // The opponent's KO odds use integer division, so an odd value rounds down (441 gives
            // 220).
            oddOpponentWinByKO = oddOpponentWin / 2;

            // Fight-length odds are the win odds times or divided by 1.25, rounded to the nearest
            // integer. Example: 360 gives 450 and 440 gives 352.
            oddPlayerWinFightLength = Mathf.RoundToInt(oddPlayerWin * 1.25f);
            oddOpponentWinFightLength = Mathf.RoundToInt(oddOpponentWin / 1.25f);

            // Stake and payout texts are copied straight from the wager. After a reset or on a new
            // wager these show 0.
            panels[0].textRiskScore.text = wager.betByWinAttackerBird.ToString();
            panels[1].textRiskScore.text = wager.betByWinDefenderBird.ToString();
            panels[2].textRiskScore.text = wager.betByKOAttackerBird.ToString();
            panels[3].textRiskScore.text = wager.betByKODefenderBird.ToString();
            panels[4].textRiskScore.text = wager.betByFightLengthAttackerBird.ToString();
            panels[5].textRiskScore.text = wager.betByFightLengthDefenderBird.ToString();

            panels[0].textToWinTitleScore.text = wager.betBigByWinAttackerBird.ToString();
            panels[1].textToWinTitleScore.text = wager.betBigByWinDefenderBird.ToString();
            panels[2].textToWinTitleScore.text = wager.betBigByKOAttackerBird.ToString();
            panels[3].textToWinTitleScore.text = wager.betBigByKODefenderBird.ToString();
            panels[4].textToWinTitleScore.text = wager.betBigByFightLengthAttackerBird.ToString();
            panels[5].textToWinTitleScore.text = wager.betBigByFightLengthDefenderBird.ToString();

            // Player-side odds are shown with a plus sign and opponent-side odds with a minus
            // sign. This matches the two payout formulas used when a stake is set.
            _panelUnderlogPlayerWin.textOdds.text = "ODDS  +" + oddPlayerWin.ToString();
            _panelUnderlogOpponentWin.textOdds.text = "ODDS  -" + oddOpponentWin.ToString();
            _panelUnderlogPlayerWinByKO.textOdds.text = "ODDS  +" + oddPlayerWinByKO.ToString();
            _panelUnderlogOpponentWinByKO.textOdds.text = "ODDS  -" + oddOpponentWinByKO.ToString();
            _panelUnderlogPlayerWinFightLength.textOdds.text = "ODDS  +" + oddPlayerWinFightLength.ToString();
            _panelUnderlogOpponentWinFightLength.textOdds.text = "ODDS  -" + oddOpponentWinFightLength.ToString();
        }
        #endregion
        private void OnClicButtonMoreInfo()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1, false);
            ((ButtonClickAnim)_buttonMoreInfo.GetComponent<ButtonClickAnim>()).enabled = true;
            // The popup opens 0.2 s later, so the button's click animation can play first. Dispose
            // stops this timer.
            MM_Client.TimerManager.AddTimer(OnClicButtonMoreInfoCont, null, 0.2f);
        }

        private void OnClicButtonMoreInfoCont(object[] param)
        {
            ((InformationPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_INFORMATION)).SetCaller(InformationPopUp.CallerType.NONE);
            ((InformationPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_INFORMATION)).SetTextMessage("Wager");
            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_INFORMATION);
        }

        /// <summary>
        /// Clics the butt on set risk.
        /// </summary>
        private void OnClicButtonkSetRisk()
        {
            ((ButtonClickAnim)_buttonSetRisk.GetComponent<ButtonClickAnim>()).enabled = true;
            // The stake is applied after a 0.2 s delay, once the click animation has played.
            MM_Client.TimerManager.AddTimer(OnClicButtonkSetRiskCont, null, 0.2f);
        }

        private void OnClicButtonkSetRiskCont(object[] param)
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.start_training, false);
            // Empty input is ignored. Otherwise int.Parse expects integer text, and zero or
            // negative stakes are dropped with no message.
            if (String.IsNullOrEmpty(_inputFieldRisk.text))
                return;

            int orderNumber = int.Parse(_inputFieldRisk.text);

            if (orderNumber == 0 || orderNumber < 0)
                return;
            // Stakes are capped at 100 FC per outcome, so entering 250 stakes 100.
            if (orderNumber > 100)
                orderNumber = 100;

            // The balance must stay above zero after the stake. With 100 FC, a single stake of 100
            // is refused and the balance is restored before the error popup shows.
            FCTempValue -= orderNumber;

            if (FCTempValue <= 0)
            {
                FCTempValue += orderNumber;
                MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.NOT_ENOUGH_FC);
                return;
            }

            // Every PanelType value has a case below, so this placeholder is always replaced
            // before its fields are used.
            PanelInfoDescription currentPanel = new PanelInfoDescription();

            int bigTosmallValue = 0;

            switch (currentWagerType)
            {
                case PanelType.OpponentWin:
                    wager.betByWinDefenderBird = orderNumber;
                    // Opponent-side payout is 100/odds × stake. Example: with oddOpponentWin 440,
                    // a stake of 50 gives 11.36, which rounds to 11.
                    wager.betBigByWinDefenderBird = Mathf.RoundToInt((float)100 / oddOpponentWin * (float)(orderNumber));
                    bigTosmallValue = wager.betBigByWinDefenderBird;
                    currentPanel = _panelUnderlogOpponentWin;
                    break;

                case PanelType.OpponentWinByKO:
                    wager.betByKODefenderBird = orderNumber;
                    wager.betBigByKODefenderBird = Mathf.RoundToInt((float)100 / oddOpponentWinByKO * orderNumber);
                    bigTosmallValue = wager.betBigByKODefenderBird;
                    currentPanel = _panelUnderlogOpponentWinByKO;
                    break;

                case PanelType.OpponentWinFightLength:
                    wager.betByFightLengthDefenderBird = orderNumber;
                    wager.betBigByFightLengthDefenderBird = Mathf.RoundToInt((float)100 / oddOpponentWinFightLength * orderNumber);
                    bigTosmallValue = wager.betBigByFightLengthDefenderBird;
                    currentPanel = _panelUnderlogOpponentWinFightLength;
                    break;

                case PanelType.PlayerWin:
                    wager.betByWinAttackerBird = orderNumber;
                    // Player-side payout is odds/100 × stake. Example: with oddPlayerWin 360, a
                    // stake of 50 gives 180.
                    wager.betBigByWinAttackerBird = Mathf.RoundToInt((float)oddPlayerWin / (float)100 * (float)orderNumber);
                    bigTosmallValue = wager.betBigByWinAttackerBird;
                    currentPanel = _panelUnderlogPlayerWin;
                    break;

                case PanelType.PlayerWinByKO:
                    wager.betByKOAttackerBird = orderNumber;
                    wager.betBigByKOAttackerBird = Mathf.RoundToInt((float)oddPlayerWinByKO / (float)100 * (float)orderNumber);
                    bigTosmallValue = wager.betBigByKOAttackerBird;
                    currentPanel = _panelUnderlogPlayerWinByKO;
                    break;

                case PanelType.PlayerWinFightLength:
                    wager.betByFightLengthAttackerBird = orderNumber;
                    wager.betBigByFightLengthAttackerBird = Mathf.RoundToInt(((float)oddPlayerWinFightLength / (float)100) * (float)orderNumber);
                    bigTosmallValue = wager.betBigByFightLengthAttackerBird;
                    currentPanel = _panelUnderlogPlayerWinFightLength;
                    break;
            }

            // Switches the chosen panel to its "stake set" look: cyan payout text, FC-on icon, and
            // the entered risk amount shown in place of the prompt.
            currentPanel.imageBack.gameObject.SetActive(true);
            currentPanel.textToWinTitleScore.color = Color.cyan;
            currentPanel.textToWinTitle.color = Color.cyan;
            currentPanel.imageFcOn.SetActive(true);
            currentPanel.imageFcOff.SetActive(false);

            currentPanel.textEnterRiskAmount.gameObject.SetActive(false);
            currentPanel.textRiskTitle.gameObject.SetActive(true);
            currentPanel.textRiskScore.gameObject.SetActive(true);
            currentPanel.textRiskScore.text = orderNumber.ToString();
            currentPanel.textToWinTitleScore.text = bigTosmallValue.ToString();
            // Closes the set-risk panel, enables Done and Clear All, and empties the field ready
            // for the next entry.
            OnClickHidePanel(false);
            ChangeButtonsIntractability(true);
            _inputFieldRisk.text = String.Empty;
        }

        /// <summary>
        /// Clics the button clear all.
        /// </summary>
        private void OnClickButtonClearAll()
        {
            ((ButtonClickAnim)_buttonClearAll.GetComponent<ButtonClickAnim>()).enabled = true;
            // The reset runs 0.2 s later, after the click animation.
            MM_Client.TimerManager.AddTimer(OnClickButtonClearAllCont, null, 0.2f);
        }

        private void OnClickButtonClearAllCont(object[] param)
        {
            OnClickButtonClearAll(true);
        }

        /// <summary>
        /// Restores the FC balance and resets panels to their empty look. When withWagerClear is
        /// true, it also zeroes stake and payout for every panel whose risk button is still
        /// interactable, meaning not locked by the last UpdatePanels.
        /// </summary>
        public void OnClickButtonClearAll(bool withWagerClear)
        {
            FCTempValue = MM_Client.PlayerManager.GetPlayerData.FC;

            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1, false);

            if (withWagerClear)
            {
                if (panels[0].buttonRiskBack.interactable)
                {
                    wager.betByWinAttackerBird = 0;
                    wager.betBigByWinAttackerBird = 0;
                }

                if (panels[1].buttonRiskBack.interactable)
                {
                    wager.betByWinDefenderBird = 0;
                    wager.betBigByWinDefenderBird = 0;
                }

                if (panels[2].buttonRiskBack.interactable)
                {
                    wager.betByKOAttackerBird = 0;
                    wager.betBigByKOAttackerBird = 0;
                }

                if (panels[3].buttonRiskBack.interactable)
                {
                    wager.betByKODefenderBird = 0;
                    wager.betBigByKODefenderBird = 0;
                }

                if (panels[4].buttonRiskBack.interactable)
                {
                    wager.betBigByFightLengthAttackerBird = 0;
                    wager.betByFightLengthAttackerBird = 0;
                }

                if (panels[5].buttonRiskBack.interactable)
                {
                    wager.betBigByFightLengthDefenderBird = 0;
                    wager.betByFightLengthDefenderBird = 0;
                }
            }

            for (int i = 0; i < panels.Length; i++)
            {
                // Locked slots keep their committed look and values. Only unlocked panels go back
                // to grey text, FC-off icon and the "enter amount" prompt.
                if (wager.GetLockedValue(i)) continue;

                panels[i].textToWinTitleScore.text = 0.ToString();
                panels[i].textRiskScore.text = 0.ToString();


                panels[i].imageFcOn.SetActive(false);
                panels[i].imageFcOff.SetActive(true);
                panels[i].imageBack.gameObject.SetActive(false);
                panels[i].textToWinTitleScore.color = Color.grey;
                panels[i].textToWinTitle.color = Color.grey;

                panels[i].textEnterRiskAmount.gameObject.SetActive(true);
                panels[i].textRiskTitle.gameObject.SetActive(false);
                panels[i].textRiskScore.gameObject.SetActive(false);

            }

            // With every open stake cleared, Done and Clear All are disabled until a new stake is
            // set.
            ChangeButtonsIntractability(false);

        }

        private void OnClickButtonDone()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1, false);
            ((ButtonClickAnim)_buttonDone.GetComponent<ButtonClickAnim>()).enabled = true;
            // The done step runs after 0.2 s, following the click animation.
            MM_Client.TimerManager.AddTimer(OnClickButtonDoneCont, null, 0.2f);
        }

        /// <summary>
        /// Reapplies the wager's lock state to all six panels, for use after the wager has been
        /// locked.
        /// </summary>
        public void LockIn()
        {
            UpdatePanels();
        }

        private void OnClickButtonDoneCont(object[] param)
        {
            // Totals the six stakes and the six payouts. Locked slots are included, since their
            // values stay in the wager.
            var countWithWager = 0;
            var countWithOutWager = 0;

            countWithWager = wager.betByFightLengthAttackerBird
                            + wager.betByFightLengthDefenderBird
                            + wager.betByKOAttackerBird
                            + wager.betByKODefenderBird
                            + wager.betByWinAttackerBird
                            + wager.betByWinDefenderBird;

            countWithOutWager = wager.betBigByFightLengthAttackerBird
                            + wager.betBigByFightLengthDefenderBird
                            + wager.betBigByKOAttackerBird
                            + wager.betBigByKODefenderBird
                            + wager.betBigByWinAttackerBird
                            + wager.betBigByWinDefenderBird;

            // With nothing staked, Done behaves like Close: it hides the page and menu popup and
            // returns to the previous game state.
            if (countWithWager == 0 && countWithOutWager == 0)
            {

                Hide();
                MM_Client.UIManager.HidePopup(Enumerators.UIElementEnum.POPUP_MENU);
                MM_Client.GameManager.ChangeLastState();
            }
            else
            {

                // Otherwise the confirm popup receives the total stake, total payout and entered
                // colony, and this page stays open behind it.
                var confirmPopup = (WagerConfirmPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_WAGER_CONFIRM);
                confirmPopup.ShowWithValue(countWithWager, countWithOutWager, MM_Client.GameManager.EnteredColonyID);
            }
        }


        /// <summary>
        /// Clics the butt on close set risk.
        /// </summary>
        public void OnClickHidePanel(bool state)
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation, false);
            _panelSetRisk.SetActive(state);
        }

        private void OnClickButtonClose()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation, false);
            // Leaves without touching the wager, hiding the page and menu popup and returning to
            // the previous state.
            Hide();
            MM_Client.UIManager.HidePopup(Enumerators.UIElementEnum.POPUP_MENU);
            MM_Client.GameManager.ChangeLastState();
        }

        public void Dispose()
        {

            // Removes the countdown handler and stops the pending deferred actions for More Info,
            // Clear All and Done.
            MM_Client.TimerManager.ServerTimeUpdate -= new DateTimeUpdate(OnServerTimeUpdate);
            MM_Client.TimerManager.StopTimer(OnClicButtonMoreInfoCont);
            MM_Client.TimerManager.StopTimer(OnClickButtonClearAllCont);
            MM_Client.TimerManager.StopTimer(OnClickButtonDoneCont);
        }

        /// <summary>
        /// Invokes whenever the server time updated.
        /// </summary>
        private void OnServerTimeUpdate(DateTime serverTime)
        {
            // Counts down to the colony's next round start. While one second or more remains, the
            // text is refreshed on every tick.
            TimeSpan calculatedTime = MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].nextRoundStartTime - serverTime;
            if (calculatedTime.TotalSeconds >= 1)
            {
                _textTime.text = Utilites.GetTimersFormat(calculatedTime, 30);
            }
            else
            {
                // When the round is about to start, the page hides itself, which also unsubscribes
                // this handler so later ticks do nothing. It then silences audio and shows the
                // loading popup.
                Hide();
                MM_Client.SoundManager.StopAllMusicAndSound();
                MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1, false);
                MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_LOADING);
                // After 0.1 s, WaitLoad returns to the previous state and removes the loading
                // popup.
                MM_Client.TimerManager.AddTimer(WaitLoad, null, 0.1f);
            }
        }

        private void WaitLoad(object[] param)
        {
            MM_Client.GameManager.ChangeLastState();
            MM_Client.UIManager.HidePopup(Enumerators.UIElementEnum.POPUP_LOADING);
        }

        private void ChangeButtonsIntractability(bool state)
        {
            // Done and Clear All are always toggled together. They are enabled only after a stake
            // has been set in this visit.
            _buttonDone.interactable = state;
            _buttonClearAll.interactable = state;
        }
    }
}
