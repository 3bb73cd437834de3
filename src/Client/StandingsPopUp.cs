/*
 * Shows the later tournament bracket of the colony the player has entered as eight head-to-head
 * pairs: four from standings[4], two from standings[5], one from standings[6] and a final pair of
 * challenger and holder. Init builds the eight VSGroup rows from sixteen player cells and
 * subscribes FillElements to PlayerManager.ChangeTournamentEvent, so the bracket refreshes on Show
 * and whenever that colony's tournament changes. Each row hides its empty slots, tints names by
 * win state and round, and opens matchup stats after a short timer. Scrolling fades the top and
 * bottom shadows, and globe swiping stays locked from Show until Hide.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static CockFighter.Client.MM_Client;

namespace CockFighter.Client
{
    public class StandingsPopUp : UIElement
    {
        /// <summary>
        /// One matchup row holds two bird panels, two name texts and a stats button, and it keeps
        /// the players from the last FillData call so the button can open their stats.
        /// </summary>
        public class VSGroup
        {
            /// <summary>
            /// The row's position, 0 to 7, in _vsGroups; it decides which round's colour rule
            /// applies and which stats call the button makes.
            /// </summary>
            private int groupNum;

            private Button _buttonViewMatchUpStats;

            private List<Text> _textPlayersNames = new List<Text>();

            private List<BirdsPanel> _birdsPanels = new List<BirdsPanel>();

            private List<CanvasGroup> _panelsCellsPlayers = new List<CanvasGroup>();

            /// <summary>
            /// Filled by the standings overload of FillData; the stats continuation reads entries 0
            /// and 1.
            /// </summary>
            private List<TournStandingPlayer> _standingsPlayers = new List<TournStandingPlayer>();

            private List<PlayerLight> _finalStandingsPlayers = new List<PlayerLight>();

            public VSGroup(GameObject p1PanelBird, GameObject p2PanelBird, GameObject p1Text, GameObject p2Text, GameObject buttonViewMatchUpStats, int groupNum)
            {
                _birdsPanels = new List<BirdsPanel>()
                {
                    new BirdsPanel(p1PanelBird),
                    new BirdsPanel(p2PanelBird)
                };
                _textPlayersNames = new List<Text>() { p1Text.GetComponent<Text>(), p2Text.GetComponent<Text>() };
                _buttonViewMatchUpStats = buttonViewMatchUpStats.GetComponent<Button>();

                this.groupNum = groupNum;

                _buttonViewMatchUpStats.onClick.AddListener(OnClickViewMatchUpStats);
                _buttonViewMatchUpStats.GetComponent<ButtonClickAnim>().enabled = false;

                _panelsCellsPlayers = new List<CanvasGroup>()
                {
                    p1PanelBird.GetComponent<CanvasGroup>(),
                    p2PanelBird.GetComponent<CanvasGroup>()
                };
            }

            /// <summary>
            /// Slot j shows players[j], so the list must hold at most two entries. A null entry
            /// hides its slot and the stats button, but only while that slot's name text is active,
            /// so repeated nulls change nothing.
            /// </summary>
            public void FillData(List<TournStandingPlayer> players)
            {
                _standingsPlayers.Clear();
                _standingsPlayers.AddRange(players);
                for (int j = 0; j < players.Count; j++)
                {
                    if (players[j] == null)
                    {
                        if (_textPlayersNames[j].gameObject.activeSelf)
                        {
                            _buttonViewMatchUpStats.gameObject.SetActive(false);
                            _birdsPanels[j].SetActive(false);
                            _textPlayersNames[j].gameObject.SetActive(false);
                        }
                        continue;
                    }
                    _textPlayersNames[j].text = players[j].playerName;

                    // The round is read from the entered colony again for every player.
                    int curRound = MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].tournament.round;
                    // Winners are green and all others gray. The name turns white when curRound is
                    // 5 for groups 0 to 3, 6 for groups 4 and 5, or 7 for group 6. For example,
                    // group 5 at round 6 is white whatever isWin holds.
                    _textPlayersNames[j].color = (players[j].isWin == 1) ? Color.green : Color.gray;

                    if (groupNum < 4)
                    {
                        if (curRound == 5)
                        {
                            _textPlayersNames[j].color = Color.white;
                        }

                    } else if (groupNum < 6)
                    {
                        if (curRound == 6)
                        {
                            _textPlayersNames[j].color = Color.white;
                        }
                    }
                    else if (groupNum < 7)
                    {
                        if (curRound == 7)
                        {
                            _textPlayersNames[j].color = Color.white;
                        }
                    }

                    // Cells of players whose isWin is not 1 are drawn at half opacity.
                    _panelsCellsPlayers[j].alpha = (players[j].isWin == 1) ? 1f : 0.5f;
                    _birdsPanels[j].SetBirdStat(players[j]);
                    // A slot is shown again only if it was hidden. The button then appears only
                    // when no entry is null, so a pair becomes viewable once both players are
                    // present.
                    if (!_textPlayersNames[j].gameObject.activeSelf)
                    {
                        _buttonViewMatchUpStats.gameObject.SetActive(!players.Contains(null));
                        _birdsPanels[j].SetActive(true);
                        _textPlayersNames[j].gameObject.SetActive(true);
                    }
                }
            }

            /// <summary>
            /// The challenger-and-holder version walks from the last slot down and sets the name
            /// and holding bird without changing colour or alpha. It follows the same rules for
            /// hiding null slots and showing them again.
            /// </summary>
            public void FillData(List<PlayerLight> players)
            {
                _finalStandingsPlayers.Clear();
                _finalStandingsPlayers.AddRange(players);

                for (int i = players.Count - 1; i >= 0; i--)
                {
                    if (players[i] == null)
                    {
                        if (_textPlayersNames[i].gameObject.activeSelf)
                        {
                            _buttonViewMatchUpStats.gameObject.SetActive(false);
                            _birdsPanels[i].SetActive(false);
                            _textPlayersNames[i].gameObject.SetActive(false);
                        }
                        continue;
                    }
                    _textPlayersNames[i].text = players[i].playerName;
                    _birdsPanels[i].SetBirdStat(players[i].holdingBirdExemplar);
                    if (!_textPlayersNames[i].gameObject.activeSelf)
                    {
                        _buttonViewMatchUpStats.gameObject.SetActive(!players.Contains(null));
                        _birdsPanels[i].SetActive(true);
                        _textPlayersNames[i].gameObject.SetActive(true);
                    }
                }
            }

            /// <summary>
            /// Plays the click sound and animation, then runs the continuation after 0.2 seconds.
            /// The continuation is public so that the outer class's Dispose can stop this timer.
            /// </summary>
            private void OnClickViewMatchUpStats()
            {
				MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
				_buttonViewMatchUpStats.GetComponent<ButtonClickAnim>().enabled = true;
				MM_Client.TimerManager.AddTimer(OnClickViewMatchUpStatsCont, null, 0.2f);
			}

			/// <summary>
			/// Groups 0 to 6 compare their two standing players, and group 7 compares the holding
			/// birds of the challenger and the holder. Both paths need two entries from an earlier
			/// FillData call.
			/// </summary>
			public void OnClickViewMatchUpStatsCont(object[] param)
			{
				if (groupNum < 7)
				{
                    MM_Client.PlayerManager.ShowStandingMatchupStuts(_standingsPlayers[0], _standingsPlayers[1]);
                }
				else
				{
					MM_Client.PlayerManager.ShowMatchupStuts(_finalStandingsPlayers[0].holdingBirdExemplar, _finalStandingsPlayers[1].holdingBirdExemplar, true);
				}
			}
		}

        private GameObject _canvas;

        private GameObject _page;

        private Button _buttonClose;

        private RectsMoover _dotsMoover;

        private CanvasGroup _topShadow;

        private CanvasGroup _botShadow;

        private Text _textColonyName;

        private ScrollRect _scrollRect;

        /// <summary>
        /// Eight rows, filled in the order FillElements assigns them.
        /// </summary>
        private VSGroup[] _vsGroups = new VSGroup[8];

        private RectTransform[] _imagesDots = new RectTransform[3];

        /// <summary>
        /// The points passed with the three dots to RectsMoover, in the order listed.
        /// </summary>
        private Vector2[] _dotsMovesPoint = new Vector2[]
        {
            new Vector2(-706f, 481f),

            new Vector2(-661f, 525f),

            new Vector2(705f, 525f),

            new Vector2(705f, -479f),

            new Vector2(660f, -525f),

            new Vector2(-707f, -525f)
        };

        /// <summary>
        /// Finds every child by a fixed path, so changing the scene hierarchy breaks the lookup
        /// here. The ChangeTournamentEvent subscription is added here and removed only in Dispose.
        /// </summary>
        public void Init()
        {
            _canvas = GameObject.Find("Canvas");
            _page = Utilites.Find("StandingsPopUp");

            _buttonClose = _page.transform.Find("Button_Close").GetComponent<Button>();

            _topShadow = _page.transform.Find("Image_CenterBack/ScrollRect_Players/Panel_ShadowTop").GetComponent<CanvasGroup>();
            _botShadow = _page.transform.Find("Image_CenterBack/ScrollRect_Players/Panel_ShadowBtm").GetComponent<CanvasGroup>();
            _textColonyName = _page.transform.Find("Image_CenterBack/ScrollRect_Players/Image_Back/Image_ColonyWestworeIcon/Image_ColonyWestworeIconMask/Text_ColonyName").GetComponent<Text>();
            _scrollRect = _page.transform.Find("Image_CenterBack/ScrollRect_Players").GetComponent<ScrollRect>();
            _scrollRect.onValueChanged.AddListener(OnRectChange);

            // Grows by two per row, so row i uses cells 2i+1 and 2i+2 and button i+1; for example,
            // i = 3 uses cells 7 and 8 with button 4.
            int iteration = 0;
            for (int i = 0; i < 8; i++)
            {
                int index = i;
                var p1panelBird = _page.transform.Find($"Image_CenterBack/ScrollRect_Players/Image_Back/Panel_CellPlayer{iteration + 1}/Panel_Bird").gameObject;
                var p2panelBird = _page.transform.Find($"Image_CenterBack/ScrollRect_Players/Image_Back/Panel_CellPlayer{iteration + 2}/Panel_Bird").gameObject;
                var p1Text = _page.transform.Find($"Image_CenterBack/ScrollRect_Players/Image_Back/Panel_CellPlayer{iteration + 1}/Text_NamePlayer").gameObject;
                var p2Text = _page.transform.Find($"Image_CenterBack/ScrollRect_Players/Image_Back/Panel_CellPlayer{iteration + 2}/Text_NamePlayer").gameObject;
                var buttonViewMatchupStats = _page.transform.Find($"Image_CenterBack/ScrollRect_Players/Image_Back/Button_ViewMatchupStats{i + 1}").gameObject;

                _vsGroups[i] = new VSGroup(p1panelBird,
                    p2panelBird,
                    p1Text,
                    p2Text,
                    buttonViewMatchupStats,
                    index);

                iteration = iteration + 2;
            }

            _imagesDots[0] = _page.transform.Find("Image_BluePoint").GetComponent<RectTransform>();
            _imagesDots[1] = _page.transform.Find("Image_BluePoint (2)").GetComponent<RectTransform>();
            _imagesDots[2] = _page.transform.Find("Image_BluePoint (3)").GetComponent<RectTransform>();

            _dotsMoover = new RectsMoover(_imagesDots, _dotsMovesPoint);

            _buttonClose.onClick.AddListener(OnClickButtonClose);

            // Init calls Hide, so the globe view element must already be available from the UI
            // manager at this point.
            Hide();
            MM_Client.PlayerManager.ChangeTournamentEvent += FillElements;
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
            // The top shadow starts transparent because OnRectChange has not yet reported a scroll
            // position for this showing.
            _topShadow.alpha = 0;
            _textColonyName.text = MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].name;
            FillElements(MM_Client.GameManager.EnteredColonyID);
            _page.SetActive(true);
            // Locks globe swiping while the bracket is open; Hide unlocks it.
            MM_Client.GameManager.isLockSwipeForGlobe = true;
        }

        public void Hide()
        {
            ((GlobeViewPage)GameClient.Get<IUIManager>().GetElement(Enumerators.UIElementEnum.PAGE_GLOBE_VIEW)).RotateToAngle();
            MM_Client.GameManager.isLockSwipeForGlobe = false;
            _page.SetActive(false);
        }

        /// <summary>
        /// The y value is ScrollRect's vertical normalized position, where 1 is the top. The top
        /// shadow alpha is 1 − (y − 0.8) × 5, so y = 1 gives 0 and y = 0.8 gives 1. The bottom
        /// shadow alpha is (y − 0.1) × 10, so y = 0.1 gives 0 and y = 0.2 gives 1.
        /// </summary>
        private void OnRectChange(Vector2 coordinates)
        {
            _topShadow.alpha = 1 - ((coordinates.y - 0.8f) * 5);
            _botShadow.alpha = (coordinates.y - 0.1f) * 10;
        }

        #endregion

        #region private functions

        /// <summary>
        /// The event payload is the colony id as a boxed int; the cast throws for any other type.
        /// </summary>
        private void FillElements(object param)
        {
            int colonyId = (int)param;
            // check if event belongs to current page
            if (colonyId != MM_Client.GameManager.EnteredColonyID)
            {
                return;
            }

            Tournament curTournament = MM_Client.PlayerManager.GetPlayerData.Colonies[colonyId].tournament;
            // Before round 4 an open page is closed instead of filled, while a closed page is
            // still filled.
            if (curTournament.round < 4 &&
                _page.activeInHierarchy)
            {
                Hide();
                return;
            }

            if (_vsGroups == null || _vsGroups.Length == 0)
            {
                return;
            }

            // Round 4 standings supply pairs (0,1), (2,3), (4,5) and (6,7) for groups 0 to 3,
            // round 5 supplies two pairs for groups 4 and 5, and round 6 supplies one pair for
            // group 6.
            var tempData1 =  new List<TournStandingPlayer>() { curTournament.standings[4][0], curTournament.standings[4][1] };
            _vsGroups[0].FillData(tempData1);
            var tempData2 =  new List<TournStandingPlayer>() { curTournament.standings[4][2], curTournament.standings[4][3] };
            _vsGroups[1].FillData(tempData2);
            var tempData3 =  new List<TournStandingPlayer>() { curTournament.standings[4][4], curTournament.standings[4][5] };
            _vsGroups[2].FillData(tempData3);
            var tempData4 =  new List<TournStandingPlayer>() { curTournament.standings[4][6], curTournament.standings[4][7] };
            _vsGroups[3].FillData(tempData4);
            var tempData5 =  new List<TournStandingPlayer>() { curTournament.standings[5][0], curTournament.standings[5][1] };
            _vsGroups[4].FillData(tempData5);
            var tempData6 =  new List<TournStandingPlayer>() { curTournament.standings[5][2], curTournament.standings[5][3] };
            _vsGroups[5].FillData(tempData6);
            var tempData7 =  new List<TournStandingPlayer>() { curTournament.standings[6][0], curTournament.standings[6][1] };
            _vsGroups[6].FillData(tempData7);
            // The challenger comes first and the holder second, which is the order the final stats
            // call uses.
            var tempData8 =  new List<PlayerLight>() { curTournament.challenger, curTournament.holder };
            _vsGroups[7].FillData(tempData8);
        }

        public void OnClickButtonClose()
        {
            Hide();
			MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);
		}

        /// <summary>
        /// Removes the tournament handler and stops each row's pending stats timer, so no
        /// continuation runs after disposal.
        /// </summary>
        public void Dispose()
        {
            MM_Client.PlayerManager.ChangeTournamentEvent -= FillElements;
            foreach (VSGroup vs in _vsGroups)
            {
                MM_Client.TimerManager.StopTimer(vs.OnClickViewMatchUpStatsCont);
            }
        }
        #endregion
    }
}
