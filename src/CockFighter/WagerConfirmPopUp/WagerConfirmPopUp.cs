/*
 * Shows a confirmation popup for a pending wager. It fills in the risked and payout totals, and
 * animates three dots around the popup's edge while it is open. Init must run first, because it
 * looks up every child object and wires the buttons. Cancel and lock-in defer their work by 0.2
 * seconds through the timer manager, while close hides at once. Locking in stores the wager from
 * WagerPage in the entered colony, charges the currency difference and sends twelve bet amounts to
 * the server.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CockFighter.Client
{
    public class WagerConfirmPopUp : UIElement
    {
        private GameObject _canvas;
        private GameObject _page;

        private Button _buttonCancel;
        private Button _buttonLockInWager;
        private Button _buttonClose;

        private Text _textTotalRiskedScore;
        private Text _textTotalPosibleWinScore;

        /// <summary>
        /// Set from the id argument of ShowWithValue.
        /// </summary>
        private int index;

        private RectsMoover _dotsMoover;
        private RectTransform[] _imagesDots = new RectTransform[3];
        /// <summary>
        /// The six positions the dots travel between, tracing the popup's outline with its top-left
        /// and bottom-right corners cut.
        /// </summary>
        private Vector2[] _dotsMovesPoint = { new Vector2(-425f, 203f), new Vector2(-359f, 268f), new Vector2(425f, 268f), new Vector2(425f, -204f), new Vector2(359f, -270f), new Vector2(-425f, -270f)};

        public WagerConfirmPopUp() { }

        public void Init()
        {
            _canvas = GameObject.Find("Canvas");
            _page = Utilites.Find("WagerConfirmPopUp", false);


            _buttonCancel = _page.transform.Find("Button_Cancel").GetComponent<Button>();
            _buttonLockInWager = _page.transform.Find("Button_LockInWager").GetComponent<Button>();
            _buttonClose = _page.transform.Find("Button_Close").GetComponent<Button>();

            _textTotalRiskedScore = _page.transform.Find("Text_TotalRiskedScore").GetComponent<Text>();
            _textTotalPosibleWinScore = _page.transform.Find("Text_TotalPosibleWinScore").GetComponent<Text>();

            _buttonCancel.onClick.AddListener(OnClickCancel);
            _buttonLockInWager.onClick.AddListener(OnClickLockInWager);
            _buttonClose.onClick.AddListener(OnClickClose);
            // Click animations stay off until their button is actually pressed.
            _buttonLockInWager.GetComponent<ButtonClickAnim>().enabled = false;
            _buttonCancel.GetComponent<ButtonClickAnim>().enabled = false;

            _imagesDots[0] = _page.transform.Find("Image_BluePoint").GetComponent<RectTransform>();
            _imagesDots[1] = _page.transform.Find("Image_BluePoint (2)").GetComponent<RectTransform>();
            _imagesDots[2] = _page.transform.Find("Image_BluePoint (3)").GetComponent<RectTransform>();
            _dotsMoover = new RectsMoover(_imagesDots, _dotsMovesPoint);          

            // The popup starts hidden, and ShowWithValue or Show reveals it later.
            Hide();
        }

        public void Update()
        {
            // The dots move only while the popup is visible, so a hidden popup does no animation
            // work.
            if (_page.activeInHierarchy)
            {
                _dotsMoover.MoveRectsBetweenPoints();
            }
        }

        public void Show()
        {
            _page.SetActive(true);
           
        }

        public void ShowWithValue(int totalRiskedScore,int totalPosibleWinScore,int id)
        {
            index = id;
            
            _textTotalRiskedScore.text = totalRiskedScore.ToString();
            // The payout field shows winnings plus stake, so risking 50 to win 120 displays 170.
            _textTotalPosibleWinScore.text = (totalPosibleWinScore+ totalRiskedScore).ToString();

            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_WAGER_CONFIRM);
        }

        public void Hide()
        {
            _page.SetActive(false);
        }

        private void OnClickCancel()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation, false, null, 0);
            _buttonCancel.GetComponent<ButtonClickAnim>().enabled = true;
            // Hiding waits 0.2 seconds, which gives the click animation just enabled time to play.
            MM_Client.TimerManager.AddTimer(OnClickCancelCont, null, 0.2f);

        }

        private void OnClickCancelCont(params object[] param)
        {
            Hide();
        }

        private void OnClickLockInWager()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1, false, null, 0);
            _buttonLockInWager.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickLockInWagerCont, null, 0.2f);
        }

        private void OnClickLockInWagerCont(params object[] param)
        {
            // Stores the wager held by WagerPage on the colony the player has entered.
            MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].tournamentWager = WagerPage.wager;

            // The charge is current FC minus the wager page's temporary FC. For example, FC 1000
            // and a temp value of 800 give 200, so ChangeFCCount receives -200.
            float fcMinus = MM_Client.PlayerManager.GetPlayerData.FC - ((WagerPage)GameClient.Get<IUIManager>().GetElement(Enumerators.UIElementEnum.PAGE_WAGER)).FCTempValue;

            MM_Client.PlayerManager.ChangeFCCount((-Mathf.RoundToInt(fcMinus)), false, false, false);

            Hide();
            ((WagerPage)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.PAGE_WAGER)).LockIn();
            // The order is fixed: attacker win, KO and fight length, then the same three for the
            // defender, then the six "big" bets in the same pattern.
            int[] wagers ={
                WagerPage.wager.betByWinAttackerBird,
                WagerPage.wager.betByKOAttackerBird,
                WagerPage.wager.betByFightLengthAttackerBird,
                WagerPage.wager.betByWinDefenderBird,
                WagerPage.wager.betByKODefenderBird,
                WagerPage.wager.betByFightLengthDefenderBird,
                WagerPage.wager.betBigByWinAttackerBird,
                WagerPage.wager.betBigByKOAttackerBird,
                WagerPage.wager.betBigByFightLengthAttackerBird,
                WagerPage.wager.betBigByWinDefenderBird,
                WagerPage.wager.betBigByKODefenderBird,
                WagerPage.wager.betBigByFightLengthDefenderBird
            };

            // Sent with the colony id and the index of that colony's current tournament.
            MM_Client.NetworkManager.Request_DoBid(MM_Client.GameManager.EnteredColonyID, MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].tournament.index, wagers);
        }

        private void OnClickClose()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation, false, null, 0);
            // Close skips the click animation and the timer, and hides immediately.
            Hide();
        }

        public void Dispose()
        {
            // Cancels any pending continuations so they cannot run after disposal.
            MM_Client.TimerManager.StopTimer(OnClickLockInWagerCont);
            MM_Client.TimerManager.StopTimer(OnClickCancelCont);
        }
    }
}
