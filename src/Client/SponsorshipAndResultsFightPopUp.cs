/*
 * Shows the outcome of a finished fight in one pop-up with two layouts. The invite-a-fight layout
 * has the wager, the entry fee and one highlighted title icon; the tournament layout has the round
 * number, the colony name, the grand prize and a blue or red title image. An UpdateWindowData
 * overload picks the layout through SetUIType, caches the battle program and fills both bird
 * panels through SetBaseData. The Watch Fight and Skip To Results buttons later give that cached
 * program to GameManager as a replay and change the application state after a 0.2 second timer.
 * Init wires everything once and leaves the page hidden; Show and Hide pair the server-time
 * subscription, and Dispose removes it and cancels any pending button timers.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static CockFighter.Client.MM_Client;
using System.Linq;
using System;
using CockFighter.Client;

namespace CockFighter.Client
{
    public class SponsorshipAndResultsFightPopUp : UIElement
    {
        private GameObject _canvas;

        private GameObject _page;

        private GameObject _fightResultPrizeHolder;

        private GameObject _turnamentPrizeHolder;

        private Transform _titlesIconHolder;

        private Button _buttonWatchFight;

        private Button _buttonSkipToResults;

        private Button _buttonClose;

        private Button _buttonNext;

        private Image _imageColonyWestworeIcon;

        private Image _imageSponsorCard;

        private Image _imageTurnamentBlueTitle;

        private Image _imageTurnamentRedTitle;

        private Text _textSponsorCardScore;

        private Text _textDollarScore;

        private Text _textFcScore;

        private Text _textTitle;

        private Text _textPlayerName;

        private Text _textOpponentName;

        private Text _textColonyName;

        private Text _textTurnamentGrandPrize;

        private BirdsPanel _panelBirdPlayer;

        private BirdsPanel _panelBirdOpponent;

        /// <summary>
        /// Built in Init from the three dot images and _dotsMovesPoint, and driven from Update only
        /// while the page is active.
        /// </summary>
        private RectsMoover _dotsMoover;

        private const string INVITE_A_FIGHT_TITLE = "INVITE-A-FIGHT RESULTS";

        /// <summary>
        /// Opens rich-text size and colour tags that RESULTS closes, so a round number placed
        /// between them is drawn larger and coloured.
        /// </summary>
        private const string TURNAMENT_RESULT_TITLE = "TOURNAMENT <size=50><color=#00ffffff>ROUND ";

        private const string RESULTS = "</color></size> RESULTS";

        private const string COLONY_TITLE_FIGHT_RESULT = "SPONSORSHIP TITLE FIGHT RESULTS";

        /// <summary>
        /// Set by SetBaseData from the most recent UpdateWindowData call; both button continuations
        /// hand it to GameManager, so it must be set before either button is used.
        /// </summary>
        private BattleProgram _battleProgramCache;

        /// <summary>
        /// Holds one entry per child of TitleIconsPack, in child order; SetTitleType indexes it
        /// from 0 to 4, so the pack needs at least five children.
        /// </summary>
        private List<GameObject> _titlesIcons;

        private RectTransform[] _imagesDots = new RectTransform[3];

        private int _colonyIdCache;

        /// <summary>
        /// Set by the tournament overload before SetUIType(false), which reads it to build the
        /// title.
        /// </summary>
        private int _roundCache;

        /// <summary>
        /// The points passed with the three dots to RectsMoover, in the order listed.
        /// </summary>
        private Vector2[] _dotsMovesPoint = new Vector2[]
        {
            new Vector2(-430f, 387f),
        
            new Vector2(-360f, 455f),
        
            new Vector2(403f, 455f),
        
            new Vector2(403f, -183f),
        
            new Vector2(427f, -205f),
        
            new Vector2(403f, -224f),
        
            new Vector2(403f, -431f),
        
            new Vector2(338f, -497f),
        
            new Vector2(-429f, -497f)
        };

        /// <summary>
        /// Finds every child by a fixed path under the page, so renaming a child in the scene
        /// hierarchy breaks the lookup here. It must run once before any other member and ends with
        /// the page hidden.
        /// </summary>
        public void Init()
        {
            _canvas = GameObject.Find("Canvas");
            _page = Utilites.Find("SponsorshipAndResultsFightPopUp");

			_buttonWatchFight = _page.transform.Find("Panel_Right/Button_WatchFight").GetComponent<Button>();
			_buttonSkipToResults = _page.transform.Find("Panel_Right/Button_SkipToResults").GetComponent<Button>();
			_buttonClose = _page.transform.Find("Panel_Right/Button_Close").GetComponent<Button>();
			_buttonNext = _page.transform.Find("Panel_Right/Button_Next").GetComponent<Button>();

			_panelBirdPlayer = new BirdsPanel(_page.transform.Find("Panel_Right/Image_BirdBackYou/Panel_Bird").gameObject);
			_panelBirdOpponent = new BirdsPanel(_page.transform.Find("Panel_Right/Image_BirdBackOpponent/Panel_Bird").gameObject);
			_imageSponsorCard = _page.transform.Find("Panel_Right/InviteAFightPrize/Panel_Crystal/Image_CrystalOn").GetComponent<Image>();
			_fightResultPrizeHolder = _page.transform.Find("Panel_Right/InviteAFightPrize").gameObject;
			_turnamentPrizeHolder = _page.transform.Find("Panel_Right/TurnamentRoundPrize").gameObject;
            _imageTurnamentBlueTitle = _page.transform.Find("Panel_Right/ColonyTitles/Image_ColonyWestworeIcon").GetComponent<Image>();
            _imageTurnamentRedTitle = _page.transform.Find("Panel_Right/ColonyTitles/Image_ColonyWestworeIconRed").GetComponent<Image>();
			_textColonyName = _page.transform.Find("Panel_Right/ColonyTitles/Text_ColonyName").GetComponent<Text>();
			_textSponsorCardScore = _page.transform.Find("Panel_Right/InviteAFightPrize/Text_SponsorCardScore").GetComponent<Text>();
			_textDollarScore = _page.transform.Find("Panel_Right/InviteAFightPrize/Text_DollarScore").GetComponent<Text>();
			_textFcScore = _page.transform.Find("Panel_Right/InviteAFightPrize/Text_FcScore").GetComponent<Text>();
			_textTitle = _page.transform.Find("Panel_Right/Text_Title").GetComponent<Text>();
			_textPlayerName = _page.transform.Find("Panel_Right/Text_NameYou").GetComponent<Text>();
			_textOpponentName = _page.transform.Find("Panel_Right/Text_NameOpponent").GetComponent<Text>();
			_textTurnamentGrandPrize = _page.transform.Find("Panel_Right/TurnamentRoundPrize/Text_FcScore").GetComponent<Text>();
			_buttonWatchFight.onClick.AddListener(OnClickWatchFight);
			_buttonSkipToResults.onClick.AddListener(OnClickSkipToResults);
			_buttonClose.onClick.AddListener(OnClickClose);
			// Both click animations start disabled and are turned on only when their button is
			// pressed.
			_buttonSkipToResults.GetComponent<ButtonClickAnim>().enabled = false;
			_buttonWatchFight.GetComponent<ButtonClickAnim>().enabled = false;
			_buttonNext.onClick.AddListener(OnClickNex);
			_titlesIcons = new List<GameObject>();
            _titlesIconHolder = _page.transform.Find("Panel_Right/TitleIconsPack/");

            // Every title icon starts hidden until SetTitleType activates one.
            for (int i = 0; i < _titlesIconHolder.childCount; i++)
            {
                _titlesIcons.Add(_titlesIconHolder.GetChild(i).gameObject);
                _titlesIcons.LastOrDefault().SetActive(false);
            }

            _imagesDots[0] = _page.transform.Find("Panel_Right/Image_BluePoint").GetComponent<RectTransform>();
            _imagesDots[1] = _page.transform.Find("Panel_Right/Image_BluePoint (2)").GetComponent<RectTransform>();
            _imagesDots[2] = _page.transform.Find("Panel_Right/Image_BluePoint (3)").GetComponent<RectTransform>();

            _dotsMoover = new RectsMoover(_imagesDots, _dotsMovesPoint);

            // Hide also removes the server-time handler; removing a delegate that was never added
            // does nothing, so calling Hide here has no side effect on the event.
            Hide();
        }

        #region MonoBehavior functions
        public void Update()
        {
            if (_page.activeInHierarchy)
            {
                _dotsMoover.MoveRectsBetweenPoints();
            }
        }
        #endregion

        #region public functions
        public void Show()
        {
            // Calls the handler once with the current server time before subscribing, so it gets a
            // value immediately instead of on the next update.
            OnServerTimeUpdate(MM_Client.TimerManager.ServerTime);
            _page.SetActive(true);
            // Show and Hide must stay paired: two Show calls without a Hide add the handler twice,
            // and one Hide removes only one copy.
            MM_Client.TimerManager.ServerTimeUpdate += OnServerTimeUpdate;
        }

        public void Hide()
        {
            _page.SetActive(false);
            MM_Client.TimerManager.ServerTimeUpdate -= OnServerTimeUpdate;
        }

        public void Dispose()
        {
            MM_Client.TimerManager.ServerTimeUpdate -= OnServerTimeUpdate;
            // Cancels pending continuations so that a button pressed just before disposal does not
            // change the application state afterwards.
            MM_Client.TimerManager.StopTimer(OnClickWatchFightCont);
			MM_Client.TimerManager.StopTimer(OnClickSkipToResultsCont);
        }
        #endregion

        #region private functions

        private void OnClickWatchFight()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
			// Turns on the click animation and defers the state change by 0.2 seconds through
			// TimerManager; Dispose cancels this timer.
			_buttonWatchFight.GetComponent<ButtonClickAnim>().enabled = true;
			MM_Client.TimerManager.AddTimer(OnClickWatchFightCont, null, 0.2f);
		}

		/// <summary>
		/// Loads the cached program as a replay and enters the game state, so the stored fight is
		/// played back.
		/// </summary>
		private void OnClickWatchFightCont(object[] param)
		{
			MM_Client.GameManager.BattleProgram = _battleProgramCache;
			MM_Client.GameManager.IsReplay = true;
			MM_Client.StateManager.ChangeApplicationState(Enumerators.ApplicationState.STATE_GAME);
		}

		private void OnClickSkipToResults()
		{
			MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
			_buttonSkipToResults.GetComponent<ButtonClickAnim>().enabled = true;
			MM_Client.TimerManager.AddTimer(OnClickSkipToResultsCont, null, 0.2f);
		}

		/// <summary>
		/// Same as the watch path, but it goes straight to the victory menu state; the replay flag
		/// and the program are still set for that screen.
		/// </summary>
		private void OnClickSkipToResultsCont(object[] param)
		{
			MM_Client.GameManager.BattleProgram = _battleProgramCache;
			MM_Client.GameManager.IsReplay = true;
			MM_Client.StateManager.ChangeApplicationState(Enumerators.ApplicationState.STATE_MENU_VICTORY);
		}

		/// <summary>
		/// Opens the messages pop-up before it hides this one through the UI manager.
		/// </summary>
		private void OnClickClose()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);
			MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_MESSAGES);
			MM_Client.UIManager.HidePopup(Enumerators.UIElementEnum.POPUP_SPONSORSHIP_AND_RESULTS_FIGHT);
        }


        private void OnClickNex()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
        }

        /// <summary>
        /// True selects the invite layout and false the tournament layout. The false branch builds
        /// its title from _roundCache, so callers set that field first. It also turns on both title
        /// images, and the tournament overload then hides one of them.
        /// </summary>
        private void SetUIType(bool isInviteAfight)
        {
            if (isInviteAfight)
            {
                _textTitle.text = INVITE_A_FIGHT_TITLE;
                _textColonyName.gameObject.SetActive(false);
                _imageTurnamentBlueTitle.gameObject.SetActive(false);
                _imageTurnamentRedTitle.gameObject.SetActive(false);
                _titlesIconHolder.gameObject.SetActive(true);
                _fightResultPrizeHolder.SetActive(true);
                _turnamentPrizeHolder.SetActive(false);
            }
        else
            {
                _titlesIconHolder.gameObject.SetActive(false);
                _textColonyName.gameObject.SetActive(true);
                _imageTurnamentBlueTitle.gameObject.SetActive(true);
                _imageTurnamentRedTitle.gameObject.SetActive(true);
                _textColonyName.gameObject.SetActive(true);
                // With _roundCache 3 the title is TOURNAMENT, then ROUND 3 inside the size and
                // colour tags, then RESULTS.
                _textTitle.text = TURNAMENT_RESULT_TITLE + _roundCache + RESULTS;
                _fightResultPrizeHolder.SetActive(false);
                _turnamentPrizeHolder.SetActive(true);
            }
        }

        /// <summary>
        /// Stores the colony id and round before switching the layout, so the title shows this
        /// round. The GM message id is kept as a string on GameManager.
        /// </summary>
        public void UpdateWindowData(TurnamentRoundResult resultData)
        {
            _colonyIdCache = resultData.colonyId;
            _roundCache = resultData.currentRound;
            MM_Client.GameManager.MessageTournamentCache = resultData.gmMessageId.ToString();
            SetUIType(false);
            SetBaseData(resultData.battleProgram, true);
            
            // Colonies is indexed by the colonyId from the result. The blue image shows when the
            // local uniqID equals the tournament holder's uniqID; otherwise the red one shows.
            Colony colony = MM_Client.DataManager.GetData.Colonies[resultData.colonyId];
            if (colony.tournament.holder.uniqID == MM_Client.DataManager.GetData.uniqID)
            {
                _imageTurnamentBlueTitle.gameObject.SetActive(true);
                _imageTurnamentRedTitle.gameObject.SetActive(false);
            }else
            {
                _imageTurnamentBlueTitle.gameObject.SetActive(false);
                _imageTurnamentRedTitle.gameObject.SetActive(true);
            }
            _textColonyName.text = colony.name;
            _textTurnamentGrandPrize.text = resultData.prize.ToString();
        }

        /// <summary>
        /// For an invite result, the wager goes into the FC text as a plain number and the entry
        /// fee goes through GetComaFormat before the title icon is chosen.
        /// </summary>
        public void UpdateWindowData(GlobalInviteResult resultData)
        {
            SetUIType(true);
            SetBaseData(resultData.battleProgram, true);
            _textFcScore.text = resultData.wager.ToString();
            _textDollarScore.text = Utilites.GetComaFormat(resultData.entryFee);
            SetTitleType(resultData.titleType);
        }

        /// <summary>
        /// SetUIType(true) first sets the invite title, and the switch then replaces it by message
        /// type. CHALENGE_RESULT keeps the invite title, TURNAMENT_ROUND_RESULT uses
        /// TURNAMENT_RESULT_TITLE alone, and COLONY_TITLE_FIGHT_RESULT or any other type gets the
        /// colony title-fight text.
        /// </summary>
        public void UpdateWindowData(GlobalInviteResult resultData, Enumerators.GlobalMessageType type)
        {
            SetUIType(true);
            switch (type)
            {
                case Enumerators.GlobalMessageType.CHALENGE_RESULT:
                    SetBaseData(resultData.battleProgram, true);
                    break;
                case Enumerators.GlobalMessageType.TURNAMENT_ROUND_RESULT:
                    _textTitle.text = TURNAMENT_RESULT_TITLE;
                    SetBaseData(resultData.battleProgram, true);
                    break;
                case Enumerators.GlobalMessageType.COLONY_TITLE_FIGHT_RESULT:
                    _textTitle.text = COLONY_TITLE_FIGHT_RESULT;
                    SetBaseData(resultData.battleProgram, true);
                    break;
                default:
                    _textTitle.text = COLONY_TITLE_FIGHT_RESULT;
                    SetBaseData(resultData.battleProgram, true);
                    break;
            }
            _textFcScore.text = resultData.wager.ToString();
            _textDollarScore.text = Utilites.GetComaFormat(resultData.entryFee);
            SetTitleType(resultData.titleType);
        }

        /// <summary>
        /// Sorts the two birds by owner. The bird whose ownerName equals the local player's name
        /// goes to the "you" panel, and if neither name matches, birdPlayer goes there. For
        /// example, with birdPlayer owned by B, birdOpponent owned by A and a local player A,
        /// birdOpponent fills the "you" panel.
        /// </summary>
        void SetBaseData(BattleProgram battleProgram, bool isFullHP = false)
        {
            _battleProgramCache = battleProgram;
			var birdPlayer = battleProgram.birdPlayer.ownerName == MM_Client.PlayerManager.GetPlayerData.playerName ? battleProgram.birdPlayer : battleProgram.birdOpponent;
			var birdOpponent = battleProgram.birdPlayer.ownerName == MM_Client.PlayerManager.GetPlayerData.playerName ? battleProgram.birdOpponent : battleProgram.birdPlayer;

            // Health is changed on the results of the MODE_FULL Parse/DeParse round trip, not on
            // the bird objects inside the battle program that the replay buttons use later.
            Bird birdPlayerClone = Parser.DeParse<Bird>(Parser.Parse<Bird>(birdPlayer, Parser.MODE_FULL), Parser.MODE_FULL);
            Bird birdOpponentClone = Parser.DeParse<Bird>(Parser.Parse<Bird>(birdOpponent, Parser.MODE_FULL), Parser.MODE_FULL);

            // Every caller in this file passes true, so both panels show full health; maxHealth is
            // read from the birds the clones were made from.
            if (isFullHP)
            {
                birdPlayerClone.currentHealth = birdPlayer.maxHealth;
                birdOpponentClone.currentHealth = birdOpponent.maxHealth;
            }
            
            _panelBirdPlayer.SetBirdStat(birdPlayerClone, -1);
			_panelBirdOpponent.SetBirdStat(birdOpponentClone, -1);
			_textPlayerName.text = birdPlayer.ownerName;
			_textOpponentName.text = birdOpponent.ownerName;

            // If the local player owns either bird, its birdType becomes the current bird index
            // and the birds are refreshed. When both owners match, the second line wins; when
            // neither matches, the index is left unchanged.
            if (birdPlayer.ownerName == MM_Client.PlayerManager.GetPlayerData.playerName) { MM_Client.PlayerManager.GetPlayerData.currentBirdIndex = (int)birdPlayer.birdType; MM_Client.PlayerManager.RefreshBirds(); }
            if (birdOpponent.ownerName == MM_Client.PlayerManager.GetPlayerData.playerName) { MM_Client.PlayerManager.GetPlayerData.currentBirdIndex = (int)birdOpponent.birdType; MM_Client.PlayerManager.RefreshBirds(); }
        }

        /// <summary>
        /// Shows only the icon whose index equals titleType. For example, a value of 2 hides icons
        /// 0, 1, 3 and 4 and shows icon 2; a value outside 0 to 4 leaves all five hidden.
        /// </summary>
        void SetTitleType(Enumerators.TitlesColorType titleType)
        {
            for (int i = 0; i < 5; i++)
            {
                if (i != (int)titleType)
                {
                    _titlesIcons[i].SetActive(false);
                }else
                {
                    _titlesIcons[i].SetActive(true);
                }
            }
            
        }

        void OnServerTimeUpdate(DateTime serverTime)
        {

        }
        #endregion
    }
}
