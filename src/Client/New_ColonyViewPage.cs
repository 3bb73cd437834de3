/*
 * Drives one colony's screen in a client for a bird-fighting game: it lays out ten
 * sponsorship-title buttons, the colony champion or boss panel and the tournament entry, wager and
 * next-round panels. Init looks up every UI object once through FillUI, subscribes to player,
 * game-manager and server-time events, and then hides the page. Show rebuilds the page from the
 * player data of the colony in MM_Client.GameManager.EnteredColonyID, which nearly every method
 * reads as shared state. A click on a title pans the page with a repeating timer (MoveCamera and
 * Move) and then opens a popup for that title. The nested SponsorshipTitle class wraps one title
 * button, and its dollar button collects that title's stored income.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Random = UnityEngine.Random;

#endregion

namespace CockFighter.Client
{
	/// <summary>
	/// UI element for the colony view. Init must run once before Show, Hide or any event can reach
	/// it, because every field below is filled by FillUI inside Init.
	/// </summary>
	public class ColonyViewPage : UIElement
	{
        //-----------------------------------------------
        private GameObject              _canvas;
        private GameObject              _panel_GrandPrize;
        private GameObject              _panel_Wager;
        private GameObject              _panel_NextRound;
        private GameObject              _panel_Entry;
        private GameObject              panel_BirdsImages;
        private GameObject              _page;
        
        private Transform               _btnFightTitlesHolder;        
        private Button                  _buttonEnterTournament;
        private Button                  _buttonExitTournament;
        private Button                  _buttonStandings;
        private Button                  _buttonWager;
        private Button                  _buttonFight;
        private List<GameObject>        _titlesLogo;
        private Image _imageColonyIcon;
        private Image                   _imageColonyIconRed;
        private Image                   _btnFightTitleOutline;
        private Image                   _image_HeldNameBackground;
        private Image                   _imageHolderNameCrown;
        private Text                    _textTimeEntryClosesIn;
        private Text                    _textTimeNextChampionat;
        private Text                    _textColonyName;
        private Text                    _textHolderName;
        private Text                    _textNextRoundIn;
        private Text                    _textNextRound;
        private Text                    _textHolding;
        private Text                    _textHoldingTime;
        private Text                    _textGrandPrizeValue;
        private Text                    _textBirdScore;
        private Text                    _textScoreCrown;

        /// <summary>
        /// One wrapper for each scene object Button_SponsorshipTitle1 to Button_SponsorshipTitle10;
        /// slot i matches titles[i] of the entered colony.
        /// </summary>
        private SponsorshipTitle[] _buttonsSponsorshipTitle = new SponsorshipTitle[10];
        /// <summary>
        /// Slot i holds Image_ColonyPicture(i+1), so the entered colony id must be 0 to 4.
        /// </summary>
        private GameObject[] _colonyPicture = new GameObject[5];

        /// <summary>
        /// Anchored positions of the ten title buttons, with the row chosen by colony id (0 to 4)
        /// and the column by title index (0 to 9). SetTitlesPositions applies a row when the page
        /// is shown, and SetLastCoordinates reads one cell from it.
        /// </summary>
        private Vector2[,] titlesCoordinates = new Vector2[,]
        {
            {
                new Vector2(-211,365),
                new Vector2(169, 388),
                new Vector2(414, 332),
                new Vector2(-400, 143),
                new Vector2(488, 39),
                new Vector2(-552, -162),
                new Vector2(-336, -340),
                new Vector2(-70, -361),
                new Vector2(183, -354),
                new Vector2(522, -361),
            },
            {
                new Vector2(-238, 401),
                new Vector2(225, 372),
                new Vector2(505, 388),
                new Vector2(-364, 122),
                new Vector2(488, 39),
                new Vector2(-581, -161),
                new Vector2(-412, -340),
                new Vector2(-70, -361),
                new Vector2(183, -354),
                new Vector2(522, -361),
            },
            {
                new Vector2(-227, 354),
                new Vector2(173, 401),
                new Vector2(372, 323),
                new Vector2(-400, 128),
                new Vector2(488, 39),
                new Vector2(-580, -194),
                new Vector2(-412, -340),
                new Vector2(-70, -361),
                new Vector2(183, -354),
                new Vector2(468, -354),
            },
            {
                new Vector2(-180, 383),
                new Vector2(240, 383),
                new Vector2(554, 367),
                new Vector2(-384, 138),
                new Vector2(426, 0),
                new Vector2(-611, -245),
                new Vector2(-384, -107),
                new Vector2(-204, -369),
                new Vector2(183, -354),
                new Vector2(468, -354),
            },
            {
                new Vector2(-260, 324),
                new Vector2(350, 296),
                new Vector2(613, 383),
                new Vector2(-374, 100),
                new Vector2(500, 0),
                new Vector2(-580, -194),
                new Vector2(-412, -340),
                new Vector2(-70, -361),
                new Vector2(183, -354),
                new Vector2(468, -354),
            }
        };

        /// <summary>
        /// Offsets added to a title position before the page pans to it, with one row for each
        /// screen-aspect bucket and columns x and y. It is public static so that the nested
        /// SponsorshipTitle can read it without an instance.
        /// </summary>
        public static int[,] incomeIndex = new int[,]
        {
            { 235, 305 },
            { 195, 305 },
            { 100, 305 },
            { 52, 305 },
            { -48, 305 }
        };

        /// <summary>
        /// The three blue dots, which RectsMoover carries along the six points in _dotsMovesPoint
        /// while the page is active.
        /// </summary>
        RectTransform[] _imagesDots = new RectTransform[3];
        Vector2[] _dotsMovesPoint = new Vector2[]
        {
            new Vector2(-287.5f, 150.5f),
            new Vector2(-243, 195),
            new Vector2(287, 195),
            new Vector2(287, -150),
            new Vector2(242, -194.5f),
            new Vector2(-287.5f, -194.5f)
        };
        /// <summary>
        /// Created in FillUI and advanced once a frame from Update, and only while the page is
        /// active in the hierarchy.
        /// </summary>
        RectsMoover                 _dotsMoover;
        BirdIconsPanel              _birdIconsPanel;

        /// <summary>
        /// Parallel arrays indexed like _buttonsSponsorshipTitle: the rotator on the first child of
        /// each title's dollar button, and that title's "tap" label.
        /// </summary>
        private ObjectRotator[] dolarRotator = new ObjectRotator[10];
        private GameObject[] textTap = new GameObject[10];
        /// <summary>
        /// timerRotate counts unscaled seconds toward the 3.3 s threshold in Update, and isRotate
        /// records whether the dollar icons are in their spinning phase.
        /// </summary>
        private float timerRotate;
        private bool isRotate;
        #region Public Methods

        /// <summary>
        /// Builds nothing. Setup happens in Init, so that the scene lookups run when the caller
        /// decides.
        /// </summary>
        public ColonyViewPage()
        {                  
        }

        /// <summary>
        /// Wires the page once: it finds the canvas and page, caches the UI, starts the income
        /// check, subscribes to events and hides the page. Dispose undoes the subscriptions and the
        /// timers.
        /// </summary>
        public void Init()
        {
            _canvas                                 = GameObject.Find("Canvas");
            _page                                   = Utilites.Find("ColonyViewPage", false);

            // Has to run before the subscriptions below, because their handlers read the fields
            // that FillUI assigns.
            FillUI();

            // Repeats every second for the life of the page, so the dollar buttons follow cashBank
            // growth even while the page is open.
            MM_Client.TimerManager.AddTimer(UpdateIncomeValues, null, 1f, true);

            // Event subscribtions
            MM_Client.PlayerManager.ChangeTournamentEvent   += ChangeTournamentPanels;
            MM_Client.TimerManager.ServerTimeUpdate         += OnServerTimeUpdate;
            MM_Client.GameManager.Event_ChangeTitleHolder   += ChangeTitles;            
            MM_Client.PlayerManager.WagerUpdated            += UpdateTexts;
            // Starts the page hidden and at anchored position zero.
            Hide();
        }

        /// <summary>
        /// Per-frame driver. It moves the decorative dots while the page is visible, and it toggles
        /// the dollar icons between a spinning phase and a still phase whether or not the page is
        /// visible.
        /// </summary>
        public void Update()
        {
            if (_page.activeInHierarchy)
            {
                _dotsMoover.MoveRectsBetweenPoints();
            }

            // The cycle is uneven. Leaving the still phase resets the timer to 1, so spinning
            // lasts 3.3 - 1 = 2.3 s, while leaving the spinning phase resets it to 0, so stillness
            // lasts 3.3 s. Show sets the timer to 2, so the first switch comes 1.3 s after the
            // page opens.
            timerRotate += Time.unscaledDeltaTime;
            if (timerRotate >= 3.3f)
            {
                if (!isRotate)
                {
                    timerRotate = 1;
                }
                else
                {
                    timerRotate = 0;
                }
                isRotate = !isRotate;
                for (int i = 0; i < dolarRotator.Length; i++)
                {
                    // A hidden dollar icon is skipped, so it neither spins nor shows its tap
                    // label.
                    if (dolarRotator[i].gameObject.activeSelf)
                    {
                        textTap[i].SetActive(isRotate);
                        if (isRotate)
                        {
                            dolarRotator[i].StartRotate();
                        }
                        else
                        {
                            dolarRotator[i].StopRotate();
                        }
                    }
                    // When the title's Panel_MyColony (the parent of the dollar button) is
                    // inactive, the tap label is forced off even during the spinning phase.
                    if (!dolarRotator[i].transform.parent.gameObject.activeSelf)
                    {
                        if (textTap[i].activeSelf)
                        {
                            textTap[i].SetActive(false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Records the colony and title as entered and saves the negated pan target for that title,
        /// so that Show can restore the page position later.
        /// </summary>
        public void SetLastCoordinates(int colonyID, int titleID)
        {
            MM_Client.GameManager.EnteredColonyID = colonyID;
            MM_Client.GameManager.EnteredTitle = titleID;

            Transform currentTitle = _buttonsSponsorshipTitle[titleID].panelMyColony.transform.parent;
            int index = 0;
            float aspect = Camera.main.aspect;
            // Buckets Camera.main.aspect into a row of incomeIndex. An aspect below 1.2, between
            // 1.4 and 1.5, or at 1.8 and above matches no branch and keeps row 0.
            if (aspect >= 1.2f && aspect < 1.3f)
            {
                index = 0;
            }
            else if (aspect >= 1.3f && aspect < 1.4f)
            {
                index = 1;
            }
            else if (aspect >= 1.5f && aspect < 1.6f)
            {
                index = 2;
            }
            else if (aspect >= 1.6f && aspect < 1.7f)
            {
                index = 3;
            }
            else if (aspect >= 1.7f && aspect < 1.8f)
            {
                index = 4;
            }
            // Example: colony 0, title 0, aspect 1.77 gives row 4, so (-211 + -48, 365 + 305) =
            // (-259, 670).
            Vector2 coordiantes = new Vector2(titlesCoordinates[colonyID, titleID].x + incomeIndex[index, 0],
                                              titlesCoordinates[colonyID, titleID].y + incomeIndex[index, 1]);
            // Negated because moving the page by minus the title's offset position brings that
            // title toward the view centre. (-259, 670) is stored as (259, -670).
            MM_Client.GameManager.lastCoordinates = new Vector2(-coordiantes.x, -coordiantes.y);
        }

        /// <summary>
        /// Timer callback, also called directly from Show with null. It shows a title's dollar
        /// button when the player holds that title and its cashBank is above 10.
        /// </summary>
        public void UpdateIncomeValues(object[] param)
        {
            var minIncomeAmount = 10;
            for (int j = 0; j < _buttonsSponsorshipTitle.Length; j++)
            {
                // Titles held by someone else are left untouched here. The loop covers all ten
                // slots, so the entered colony needs at least ten titles.
                if (string.Equals(MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].titles[j].titleHolder
                                                                            .playerName, MM_Client.PlayerManager.GetPlayerData.playerName))
                {
                    // Example: a cashBank of 10 keeps the button hidden, while 10.5 shows it.
                    _buttonsSponsorshipTitle[j].buttonDollarBack.gameObject.SetActive(MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID]
                                                                      .titles[j].cashBank > minIncomeAmount ? true : false);
                }                
            }           
        }

        /// <summary>
        /// Opens the page for MM_Client.GameManager.EnteredColonyID. It refreshes income buttons,
        /// tournament panels, picture, title layout and texts, restores the last pan position, and
        /// handles tutorial-only adjustments before the page is activated.
        /// </summary>
        public void Show()
        {
            UpdateIncomeValues(null);
            // Passes the entered id, so the colony check inside ChangeTournamentPanels always
            // passes here.
            ChangeTournamentPanels(MM_Client.GameManager.EnteredColonyID);

            // Closed here and reopened by OnServerTimeUpdate only when the round and the remaining
            // time call for them.
            if (_panel_Entry.activeSelf)
            {
                _panel_Entry.SetActive(false);
            }
            if (_panel_Wager.activeSelf)
            {
                _panel_Wager.SetActive(false);
            }          
            ShowColonyPicture();
            // Starts the spin cycle 1.3 s before its next switch (see Update), so the dollar icons
            // start moving soon after opening.
            timerRotate = 2;
            SetTitlesPositions();
            if (MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
            {
                InformationAboutColonyChosenPopUp informationPopup = (InformationAboutColonyChosenPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_INFORMATION_ABOUT_COLONY_CHOSEN);
                informationPopup.SetInformation(MM_Client.GameManager.EnteredColonyID, false);
            }

            // Clears the collect effects left from a previous visit, because UpdateIncome leaves
            // them active.
            for (int i = 0; i < _buttonsSponsorshipTitle.Length; i++)
            {
                _buttonsSponsorshipTitle[i].particleShowDollars.SetActive(false);
                _buttonsSponsorshipTitle[i].particleThrow.SetActive(false);
            }
            if (!MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
            {
                // While the tutorial is unfinished, each call adds 150 to the cashBank of colony
                // 0, title 8, which is the one title the tutorial lets the player click. The
                // dollar button picks this up on the next one-second income tick, since
                // UpdateIncomeValues already ran above.
                MM_Client.PlayerManager.GetPlayerData.Colonies[0].titles[8].cashBank += 150;
            }


            _textColonyName.text = MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].name;
            // Time left until the next round. It can be negative, and the formatter receives it as
            // is.
            TimeSpan timeSpan = MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].nextRoundStartTime - MM_Client.TimerManager.ServerTime;
            _textNextRoundIn.text = Utilites.GetTimersFormat(timeSpan, 30, "#FFFFFFFF", "#FFFFFFFF", true);

            ChangeTitles();

            // A zero value means no title has been targeted yet, so the page keeps the zero
            // position that Hide set.
            if (MM_Client.GameManager.lastCoordinates != Vector2.zero)
            {
                _page.GetComponent<RectTransform>().anchoredPosition = MM_Client.GameManager.lastCoordinates;
            }
            if (!MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
            {
                // During the tutorial the fight button is made non-interactive before the page is
                // activated.
                _buttonFight.interactable = false;
            }
            _page.SetActive(true);

            // Check if need to open Upgrade
            if (!MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
            {
                // Queues birds 1 and 2 as newly opened for the tutorial, once, while the list is
                // empty, and marks the player data for saving. After the tutorial, a non-empty
                // list opens the new-bird popup instead.
                if (MM_Client.PlayerManager.GetPlayerData.NewOpenedBirdsIndexes.Count == 0)
                {
                    MM_Client.PlayerManager.GetPlayerData.NewOpenedBirdsIndexes.Add(1);
                    MM_Client.PlayerManager.GetPlayerData.NewOpenedBirdsIndexes.Add(2);
                    MM_Client.PlayerManager.NeedSaving = true;
                }
            }
            else if (MM_Client.PlayerManager.GetPlayerData.NewOpenedBirdsIndexes.Count > 0)
            {                
                MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_NEW_BIRD);                
            }
            // Delays the music check by half a second. Hide and Dispose stop this timer if the
            // page closes first.
            MM_Client.TimerManager.AddTimer(MusicDaley, null, 0.5f);
        }

        /// <summary>
        /// Starts the music track with code None, looping, when it is not already playing.
        /// </summary>
        void MusicDaley(object obj)
        {
            if (!MM_Client.SoundManager.CheckIsMusicPlaying(Enumerators.MusicCode.None))
            {
                MM_Client.SoundManager.PlayMusic(Enumerators.MusicCode.None, true, 0);
            }
        }

        /// <summary>
        /// Handler for PlayerManager.ChangeTournamentEvent, and also called by Show. It sets the
        /// standings button and the wager and entry panels for the entered colony, then rebuilds
        /// the titles.
        /// </summary>
        private void ChangeTournamentPanels(object param)
        {
            // A null panel means FillUI has not run yet, so the event is ignored.
            if (_panel_Wager == null)
            {
                return;
            }
            // The event argument is a boxed int colony id. Events for any other colony are
            // dropped.
            int colonyID = (int)param;
            if (colonyID != MM_Client.GameManager.EnteredColonyID)
            {
                return;
            }
            if (MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].isBossDefeated &&
                MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
            {
                OnServerTimeUpdate(MM_Client.TimerManager.ServerTime);
                // After the boss is beaten and the tutorial is done, the panels follow the current
                // server time, and standings appear from round 5 on.
                _buttonStandings.gameObject.SetActive(MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].tournament.round > 4);
            }
            else
            {
                _buttonStandings.gameObject.SetActive(false);
                _panel_Wager.SetActive(false);
                _panel_Entry.SetActive(false);
            }
            ChangeTitles();
        }

        /// <summary>
        /// Places the ten title buttons at the positions stored in titlesCoordinates for the
        /// entered colony. It moves the parent of each Panel_MyColony, which is the title button
        /// itself.
        /// </summary>
        public void SetTitlesPositions()
        {
            for (int i = 0; i < _buttonsSponsorshipTitle.Length; i++)
            {
                _buttonsSponsorshipTitle[i].panelMyColony.transform.parent.GetComponent<RectTransform>().anchoredPosition = titlesCoordinates[MM_Client.GameManager.EnteredColonyID, i];
            }
        }

        /// <summary>
        /// Pans the page toward a title. The target is negated and saved as lastCoordinates, and a
        /// 0.01 s repeating timer calls Move with the target and the title index i.
        /// </summary>
        public void MoveCamera(Vector2 coordiantes, int i)
        {
            MM_Client.GameManager.lastCoordinates = new Vector2(-coordiantes.x, -coordiantes.y);
            // Stopping first keeps a single pan running, so a second click retargets the page
            // instead of starting a competing timer.
            MM_Client.TimerManager.StopTimer(Move);
            MM_Client.TimerManager.AddTimer(Move, new object[] { new Vector2(-coordiantes.x, -coordiantes.y), i }, 0.01f, true);
        }

        /// <summary>
        /// One pan step. param[0] is the target anchored position and param[1] is the title index.
        /// </summary>
        public void Move(object[] param)
        {
            RectTransform rect = _page.GetComponent<RectTransform>();
            // Moves a fraction unscaledDeltaTime * 10 of the remaining distance each call, so the
            // motion slows as it nears the target. At 60 fps that is about 1/6 of the gap per
            // call.
            rect.anchoredPosition = Vector2.Lerp(rect.anchoredPosition, (Vector2)param[0], Time.unscaledDeltaTime * 10f);

            // Within 3 units, it snaps to the target and ends the timer, because the easing alone
            // would approach the target without ever reaching it.
            if (Vector3.Distance(rect.anchoredPosition, (Vector2)param[0]) < 3)
            {
                rect.anchoredPosition = (Vector2)param[0];
                MM_Client.TimerManager.StopTimer(Move);
                // An index of 99 or more only pans. Title indexes 0 to 9 open that title's popup
                // when the pan ends.
                if ((int)param[1] < 99)
                {
                    OpenPanel((int)param[1]);
                }
            }
        }

        /// <summary>
        /// Marks title i as entered and picks a popup. A title the player holds opens the income
        /// popup. Any other title opens the sponsorship-fight popup, or the tutorial's VS step
        /// while the tutorial is unfinished.
        /// </summary>
        public void OpenPanel(int i)
        {
            MM_Client.GameManager.EnteredTitle = i;
            Title title = MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].titles[i];
            if (string.Equals(title.titleHolder.playerName, MM_Client.PlayerManager.GetPlayerData.playerName))
            {
                MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_INCOME_PER_HOUR);
            }
            else
            {
                if (MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
                {
                    MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_COLONY_SPONSORSHIP_FIGHT);
                }
                else
                {
                    TutorialPopUp tutorPopup = (TutorialPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_TUTORIAL);
                    tutorPopup.VSTutor();
                }
            }
        }

        /// <summary>
        /// Counts titles in the entered colony whose holder name equals the player's name.
        /// ChangeTitles and the fight button compare it with 5.
        /// </summary>
        public int GetHoldedTitlesCount()
        {
            int count = 0;
            for (int t = 0; t < MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].titles.Length; t++)
            {
                if (string.Equals(MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].titles[t].titleHolder.playerName,
                                                                                                          MM_Client.PlayerManager.GetPlayerData.playerName))
                {
                    count++;
                }
            }
            return count;            
        }

        /// <summary>
        /// Handler for PlayerManager.WagerUpdated, with param[0] as colony id and param[1] as title
        /// index. It refreshes the wager marker only when both match the entered colony and title.
        /// </summary>
        public void UpdateTexts(object[] param)
        {
            if ((int)param[0] == MM_Client.GameManager.EnteredColonyID && (int)param[1] == MM_Client.GameManager.EnteredTitle)
            {
                Title title = MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].titles[MM_Client.GameManager.EnteredTitle];
                _buttonsSponsorshipTitle[MM_Client.GameManager.EnteredTitle].imageSetWagerBack.SetActive(title.titleHolder.wager == 0 ? false : true);
            }
        }

        /// <summary>
        /// Rebuilds everything that depends on who holds what in the entered colony: the champion
        /// icon, the ten title buttons, the enter and exit buttons, the boss or champion panel, the
        /// fight button and its outline. Show, ChangeTournamentPanels and the title-holder event
        /// all call it.
        /// </summary>
        public void ChangeTitles(PlayerLight oldHolder = null, PlayerLight newHolder = null)
        {
           
            // Exactly one of the two colony icons is visible: the normal one when the player is
            // the tournament holder, the red one otherwise.
            _imageColonyIcon.gameObject.SetActive(string.Equals(MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID]
                                                      .tournament.holder.playerName, MM_Client.PlayerManager.GetPlayerData.playerName) ? true : false);

            _imageColonyIconRed.gameObject.SetActive(string.Equals(MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID]
                                                      .tournament.holder.playerName, MM_Client.PlayerManager.GetPlayerData.playerName) ? false : true);

            for (int i = 0; i < _buttonsSponsorshipTitle.Length; i++)
            {
                Title title = MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].titles[i];
                // For each title, the red fight marker and the wager marker appear when the
                // holder's wager is non-zero, and the own-colony or enemy panel is chosen by
                // comparing holder and player names.
                _buttonsSponsorshipTitle[i].buttonFcRedBack.gameObject.SetActive(title.titleHolder.wager == 0 ? false : true);
                _buttonsSponsorshipTitle[i].SetTargetTitle(MM_Client.GameManager.EnteredColonyID);
                _buttonsSponsorshipTitle[i].panelEnemyColony.SetActive(title.titleHolder.playerName == MM_Client.PlayerManager.GetPlayerData.playerName ? false : true);
                _buttonsSponsorshipTitle[i].panelMyColony.SetActive(title.titleHolder.playerName == MM_Client.PlayerManager.GetPlayerData.playerName ? true : false);
                _buttonsSponsorshipTitle[i].imageSetWagerBack.SetActive(title.titleHolder.wager == 0 ? false : true);
                _buttonsSponsorshipTitle[i].textName.text = title.titleHolder.playerName;
                _buttonsSponsorshipTitle[i].textBirdScore.text = title.titleHolder.holdingBirdExemplar.overallRating.ToString();
                _buttonsSponsorshipTitle[i].birdIconsPanel.SetBirdsIcons(title.titleHolder.holdingBirdExemplar);
            }
            // A non-null tournamentOpponent counts as being entered, which swaps the enter button
            // for the exit button.
            var enterdTournament = MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].tournamentOpponent != null;
            _buttonEnterTournament.gameObject.SetActive(!enterdTournament);
            _buttonExitTournament.gameObject.SetActive(enterdTournament);

            // For boss
            if (!MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].isBossDefeated || !MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
            {
                // Boss mode covers an undefeated boss or an unfinished tutorial. It shows the boss
                // bird and the x / 5 title count, and it hides the grand prize panel in favour of
                // the fight button.
                _textHolderName.text = MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].boss.birdName;
                _textHolding.text = "Currently holds this title";
                _textHoldingTime.text = string.Empty;
                _panel_NextRound.SetActive(false);
                _birdIconsPanel.SetBirdsIcons(MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].boss);
                _textBirdScore.text = MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].boss.overallRating.ToString();

                int titlesCount = GetHoldedTitlesCount();                
                // Sprite 0 of SpriteMass is used once the player holds 5 or more titles, sprite 1
                // otherwise. Example: 3 titles gives sprite 1 and the text "3 / 5" with a white
                // count.
                _buttonFight.GetComponent<Image>().sprite = _buttonFight.GetComponent<SpriteMass>().spites[titlesCount >= 5 ? 0 : 1];
                if (GetHoldedTitlesCount() >= 5)
                {
                    _textScoreCrown.text = "<color=#18FFFFFF>" + titlesCount.ToString() + "</color><color=#18FFFFFF> / 5 </color>";
                }
                else
                {
                    _textScoreCrown.text = "<color=#FFFFFFFF>" + titlesCount.ToString() + "</color><color=#18FFFFFF> / 5 </color>";
                }
                _panel_GrandPrize.gameObject.SetActive(false);
                _buttonFight.gameObject.SetActive(true);
                
            }  // Challenger/holder
            else
            {
                // Champion mode: the holder's name, time held and bird are shown with the grand
                // prize panel, and the fight button is hidden. Colours mark whether the holder is
                // the player.
                _image_HeldNameBackground.color = MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].tournament.holder.playerName == MM_Client.PlayerManager.GetPlayerData.playerName ?
                                                                                                                                                Color.cyan : Color.red;
                _textHolderName.color = MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].tournament.holder.playerName == MM_Client.PlayerManager.GetPlayerData.playerName ?
                                                                                                                                                Color.green : Color.cyan;
                if (MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
                {
                    _panel_NextRound.SetActive(true);
                }
                _textHolderName.text = MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].tournament.holder.playerName;
                _textHolding.text = "Has Been Colony Champ For:" ;
                // Time held is the server time minus holderHoldingTime. OnServerTimeUpdate keeps
                // it current while time remains before the next round.
                _textHoldingTime.text = Utilites.GetTimersFormat(MM_Client.TimerManager.ServerTime - MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].tournament.holderHoldingTime, 35, "#FFFFFFFF", "#FFFFFFFF", true);
                _birdIconsPanel.SetBirdsIcons(MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].tournament.holder.holdingBirdExemplar);
                _panel_GrandPrize.gameObject.SetActive(true);
                _buttonFight.gameObject.SetActive(false);
                Colony colony = MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID];
                _textBirdScore.text = colony.tournament.holder.holdingBirdExemplar.overallRating.ToString();
            }

            // The outline is cyan at 5 or more held titles and red below, the same threshold the
            // fight button checks when clicked.
            SetCorrectColonyLogo();
            if (GetHoldedTitlesCount() >= 5)
            {
                _btnFightTitleOutline.color = Color.cyan;
            }
            else
            {
                _btnFightTitleOutline.color = Color.red;
            }
        }

        /// <summary>
        /// Hides every colony picture, then shows the one at the entered colony id, which must be 0
        /// to 4.
        /// </summary>
        public void ShowColonyPicture()
        {
            foreach (GameObject obj in _colonyPicture)
            {
                obj.SetActive(false);
            }
            _colonyPicture[MM_Client.GameManager.EnteredColonyID].SetActive(true);
        }

        /// <summary>
        /// Stops any pan and the pending music check, resets the page to anchored position zero,
        /// and deactivates it. Show reapplies lastCoordinates when it is non-zero.
        /// </summary>
        public void Hide()
        {            
            MM_Client.TimerManager.StopTimer(Move);
            MM_Client.TimerManager.StopTimer(MusicDaley);
            _page.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            _page.SetActive(false);
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// The click plays a sound, enables the button's click animation and defers the real work
        /// by 0.2 s, presumably so the animation can play first. The exit tournament button is
        /// wired to this same handler.
        /// </summary>
        private void OnClickButtonEnterTournament()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.start_training);
            _buttonEnterTournament.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickButtonEnterTournamentCont, null, 0.2f);
        }

        /// <summary>
        /// Records the colony view, menu popup and colony information popup as the pages to return
        /// to, with the globe state as the return state, then switches to the tournament state.
        /// </summary>
        private void OnClickButtonEnterTournamentCont(object[] param)
        {
            MM_Client.GameManager.SetLastPages(new List<Enumerators.UIElementEnum>() { Enumerators.UIElementEnum.PAGE_COLONY_VIEW,
                        Enumerators.UIElementEnum.POPUP_MENU ,Enumerators.UIElementEnum.POPUP_INFORMATION_ABOUT_COLONY_CHOSEN }, Enumerators.ApplicationState.STATE_MENU_GLOBE);
            MM_Client.StateManager.ChangeApplicationState(Enumerators.ApplicationState.STATE_MENU_TOURNAMENT);
        }

        /// <summary>
        /// Same sound, click-animation and 0.2 s deferral as the tournament button.
        /// </summary>
        private void OnClickButtonEnterWager()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.start_training);
            _buttonWager.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickButtonEnterWagerCont, null, 0.2f);
        }

        /// <summary>
        /// Hands the challenger's bird (slot 0) and the holder's bird (slot 1) to the wager page
        /// through GameManager.birdsForWager, then opens that page with the menu and sets the same
        /// return pages as the tournament path.
        /// </summary>
        private void OnClickButtonEnterWagerCont(object[] param)
        {
            MM_Client.GameManager.birdsForWager = new Bird[2];
            MM_Client.GameManager.birdsForWager[0] = MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].tournament.challenger.holdingBirdExemplar;
            MM_Client.GameManager.birdsForWager[1] = MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].tournament.holder.holdingBirdExemplar;

            MM_Client.UIManager.ShowPage(Enumerators.UIElementEnum.PAGE_WAGER);
            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_MENU);
            MM_Client.GameManager.SetLastPages(new List<Enumerators.UIElementEnum>() { Enumerators.UIElementEnum.PAGE_COLONY_VIEW,
                                                                            Enumerators.UIElementEnum.POPUP_MENU , Enumerators.UIElementEnum.POPUP_INFORMATION_ABOUT_COLONY_CHOSEN }, Enumerators.ApplicationState.STATE_MENU_GLOBE);
        }

        #region BottomMenu Handlers

        /// <summary>
        /// Plays the navigation sound and opens the settings popup.
        /// </summary>
        private void OnClickSettings()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_SETTINGS);
        }

        #endregion

        /// <summary>
        /// Animates the button, then opens the standings popup 0.2 s later.
        /// </summary>
        private void OnClickButtonStandings()
        {
            _buttonStandings.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickButtonStandingsCont, null, 0.2f);
        }
        private void OnClickButtonStandingsCont(object[] param)
        {
            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_STANDINGS);
        }

        /// <summary>
        /// Animates the button, then decides 0.2 s later whether the boss fight can start.
        /// </summary>
        private void OnClickButtonEnterFight()
        {
            _buttonFight.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickButtonEnterFightCont, null, 0.2f);
        }

        /// <summary>
        /// With 5 or more held titles, the colony boss becomes the enemy bird and the VS screen
        /// opens. Otherwise a cancel sound plays and the hold-on popup appears.
        /// </summary>
        private void OnClickButtonEnterFightCont(object[] param)
        {
            if(GetHoldedTitlesCount() >= 5)
            {
                MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.FightButton);
                MM_Client.GameManager.enemyBirdForFight = MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].boss;
                MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_VS_SCREEN);
            }
            else
            {
                MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);
                MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_HOLD_ON);
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Caches every UI reference by its path under the page, builds the helper objects and
        /// title wrappers, and registers the button listeners. Every path must exist in the scene,
        /// or the lookups fail.
        /// </summary>
        private void FillUI()
        {
            _buttonEnterTournament                  = _page.transform.Find("Panel_Center/Panel_GrandPrize/Panel_Entry/Button_EnterTournament").GetComponent<Button>();
            _buttonExitTournament                   = _page.transform.Find("Panel_Center/Panel_GrandPrize/Panel_Entry/Button_ExitTournament").GetComponent<Button>();
            _buttonStandings                        = _page.transform.Find("Panel_Center/Panel_GrandPrize/Button_Standings").GetComponent<Button>();
            _buttonWager                            = _page.transform.Find("Panel_Center/Panel_GrandPrize/Panel_Wager/Button_Wager").GetComponent<Button>();
            _buttonFight                            = _page.transform.Find("Panel_Center/Button_Fight").GetComponent<Button>();


            _textTimeEntryClosesIn                  = _page.transform.Find("Panel_Center/Panel_GrandPrize/Panel_Entry/Text_TimeEntryClosesIn").GetComponent<Text>();
            _textTimeNextChampionat                 = _page.transform.Find("Panel_Center/Panel_GrandPrize/Panel_Wager/Text_TimeNextChampionat").GetComponent<Text>();
            _textNextRoundIn                        = _page.transform.Find("Panel_Center/Panel_GrandPrize/Panel_NextRound/Text_NextRoundInValue").GetComponent<Text>(); 
            _textNextRound                          = _page.transform.Find("Panel_Center/Panel_GrandPrize/Panel_NextRound/Text_NextRoundIn").GetComponent<Text>();
            _textGrandPrizeValue                    = _page.transform.Find("Panel_Center/Panel_GrandPrize/Text_GrandPrizeValue").GetComponent<Text>();
            _textBirdScore                          = _page.transform.Find("Panel_Center/Text_BirdScore").GetComponent<Text>();
            _textScoreCrown                         = _page.transform.Find("Panel_Center/Button_Fight/Text_ScoreCrown").GetComponent<Text>();

            _textHolderName                         = _page.transform.Find("Panel_Center/Text_HolderName").GetComponent<Text>();
            _image_HeldNameBackground               = _page.transform.Find("Panel_Center/Image_HeldNameBackground").GetComponent<Image>();
            _textHolding                            = _page.transform.Find("Panel_Center/Text_Held").GetComponent<Text>();
            _textHoldingTime                        = _page.transform.Find("Panel_Center/Text_Held/Text_ValueText").GetComponent<Text>();
            _textColonyName                         = _page.transform.Find("Panel_Center/Text_ColonyName").GetComponent<Text>();

            _panel_GrandPrize                       = _page.transform.Find("Panel_Center/Panel_GrandPrize").gameObject;
            panel_BirdsImages                       = _page.transform.Find("Panel_Center/Panel_BirdsImages").gameObject;
            _panel_Wager                            = _page.transform.Find("Panel_Center/Panel_GrandPrize/Panel_Wager").gameObject;
            _panel_NextRound                        = _page.transform.Find("Panel_Center/Panel_GrandPrize/Panel_NextRound").gameObject;
            _panel_Entry                            = _page.transform.Find("Panel_Center/Panel_GrandPrize/Panel_Entry").gameObject;

            _btnFightTitlesHolder                   = _page.transform.Find("Panel_Center/Button_Fight/ColonyLogoHolder");
            _btnFightTitleOutline                   = _page.transform.Find("Panel_Center/Button_Fight/TitleOutline").GetComponent<Image>();
            _imageColonyIcon                        = _page.transform.Find("Panel_Center/Image_ColonyWestworeIcon").GetComponent<Image>();
            _imageColonyIconRed                     = _page.transform.Find("Panel_Center/Image_ColonyWestworeIconRed").GetComponent<Image>();
            // Children of the fight button's logo holder, indexed so that child i belongs to
            // colony i (see SetCorrectColonyLogo).
            _titlesLogo = new List<GameObject>();
            for (int i = 0; i < _btnFightTitlesHolder.childCount; i++)
            {
                _titlesLogo.Add(_btnFightTitlesHolder.GetChild(i).gameObject);
            }

            _imageHolderNameCrown                   = _page.transform.Find("Panel_Center/Image_HolderNameCrown").GetComponent<Image>();

            _birdIconsPanel                         = new BirdIconsPanel(panel_BirdsImages);

            for (int i = 1; i < 6; i++)
            {
                // Picture objects are named from 1, so picture i goes into slot i - 1.
                _colonyPicture[i - 1] = _page.transform.Find("Panel_Center/Image_ColonyPicture" + i).gameObject;
            }

            // Dots mooving
            _imagesDots[0]                = _page.transform.Find("Panel_Center/Image_BluePoint").GetComponent<RectTransform>();
            _imagesDots[1]                = _page.transform.Find("Panel_Center/Image_BluePoint (2)").GetComponent<RectTransform>();
            _imagesDots[2]                = _page.transform.Find("Panel_Center/Image_BluePoint (3)").GetComponent<RectTransform>();
            // Three dots share one six-point path.
            _dotsMoover = new RectsMoover(_imagesDots, _dotsMovesPoint);

            for (int i = 1; i < 11; i++)
            {
                // Title buttons sit directly under the page, not under Panel_Center. Each wrapper
                // receives its zero-based index, and the rotator and tap label are pulled out into
                // the parallel arrays that Update uses.
                _buttonsSponsorshipTitle[i-1] = new SponsorshipTitle(_page.transform.Find("Button_SponsorshipTitle" + (i)).gameObject, i - 1);
                dolarRotator[i-1] = _buttonsSponsorshipTitle[i - 1].buttonDollarBack.transform.GetChild(0).GetComponent<ObjectRotator>();
                textTap[i-1] = _buttonsSponsorshipTitle[i - 1].textTap;
            }

            // Register handlers
            _buttonEnterTournament.onClick.AddListener(OnClickButtonEnterTournament);
            _buttonExitTournament.onClick.AddListener(OnClickButtonEnterTournament);
            _buttonWager.onClick.AddListener(OnClickButtonEnterWager);
            _buttonStandings.onClick.AddListener(OnClickButtonStandings);
            _buttonFight.onClick.AddListener(OnClickButtonEnterFight);

            // Switch off all buttons effects
            _buttonEnterTournament.GetComponent<ButtonClickAnim>().enabled           = false;
            _buttonExitTournament.GetComponent<ButtonClickAnim>().enabled            = false;
            _buttonWager.GetComponent<ButtonClickAnim>().enabled                     = false;
            _buttonStandings.GetComponent<ButtonClickAnim>().enabled                 = false;
            // Each button's animation stays off until its click handler enables it.
            _buttonFight.GetComponent<ButtonClickAnim>().enabled = false;

            // Entry and wager panels start closed, and OnServerTimeUpdate decides when they
            // appear.
            if (_panel_Entry.activeSelf)
            {
                _panel_Entry.SetActive(false);
            }
            if (_panel_Wager.activeSelf)
            {
                _panel_Wager.SetActive(false);
            }
        }

        /// <summary>
        /// Reverses Init: it removes the four event subscriptions and stops the income timer, the
        /// music check, the four deferred click continuations and any running pan.
        /// </summary>
        public void Dispose()
        {
            MM_Client.GameManager.Event_ChangeTitleHolder   -= ChangeTitles;
            MM_Client.TimerManager.StopTimer(UpdateIncomeValues);
            MM_Client.TimerManager.StopTimer(MusicDaley);

            MM_Client.TimerManager.StopTimer(OnClickButtonEnterTournamentCont);
            MM_Client.TimerManager.StopTimer(OnClickButtonEnterWagerCont);
            MM_Client.TimerManager.StopTimer(OnClickButtonStandingsCont);
            MM_Client.TimerManager.StopTimer(OnClickButtonEnterFightCont);
            MM_Client.TimerManager.StopTimer(Move);
            MM_Client.PlayerManager.ChangeTournamentEvent   -= ChangeTournamentPanels;
            MM_Client.TimerManager.ServerTimeUpdate         -= OnServerTimeUpdate;
            MM_Client.PlayerManager.WagerUpdated            -= UpdateTexts;
        }

        /// <summary>
        /// Shows only the logo child whose index equals the entered colony id. If there are more
        /// colonies than logos, all logos stay hidden.
        /// </summary>
        private void SetCorrectColonyLogo()
        {            
            for (int i = 0; i < _titlesLogo.Count; i++)
            {
                if (MM_Client.GameManager.EnteredColonyID != i)
                {
                    _titlesLogo[i].SetActive(false);
                }
                else
                {
                    _titlesLogo[i].SetActive(true);
                }
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Handler for TimerManager.ServerTimeUpdate, also called from ChangeTournamentPanels. From
        /// the round number and the time left before the next round, it refreshes the countdown
        /// texts and opens or closes the entry, wager and next-round panels.
        /// </summary>
        private void OnServerTimeUpdate(DateTime serverTime)
        {
            int round = MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].tournament.round;
            TimeSpan timeSpan = MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].nextRoundStartTime - serverTime;
            // Zero or more seconds left means a countdown is running. Once the start time has
            // passed, the entry and wager panels close and nothing else is updated until new round
            // data arrives.
            if (timeSpan.TotalSeconds >= 0)
            {
                string strTime = Utilites.GetTimersFormat(timeSpan, 30, "#FFFFFFFF", "#FFFFFFFF", true);
                if (MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].isBossDefeated &&
                    MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
                {
                    _textHoldingTime.text = Utilites.GetTimersFormat(MM_Client.TimerManager.ServerTime - MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].tournament.holderHoldingTime, 35, "#FFFFFFFF", "#FFFFFFFF", true);
                }
                _textNextRoundIn.text = strTime;
                // Example: round 3 gives "Round 3" on the first line and "Starts in:" on the
                // second.
                _textNextRound.text = "Round " + round.ToString() + "\nStarts in:";
                if (round == 1)
                {
                    // Round 1 counts down to the close of entry, and round 8 counts down to the
                    // next championship.
                    _textTimeEntryClosesIn.text = strTime;
                }
                else if (round == 8)
                {
                    _textTimeNextChampionat.text = strTime;
                }

            }
            else
            {
                if (_panel_Entry.activeSelf)
                {
                    _panel_Entry.SetActive(false);
                }
                if (_panel_Wager.activeSelf)
                {
                    _panel_Wager.SetActive(false);
                }
                return;
            }


            // Keeps the music track playing while the page is visible after the tutorial.
            if (MM_Client.PlayerManager.GetPlayerData.isTutorComplete && _page.gameObject.activeInHierarchy)
            {
                if (!MM_Client.SoundManager.CheckIsMusicPlaying(Enumerators.MusicCode.None))
                {
                    MM_Client.SoundManager.PlayMusic(Enumerators.MusicCode.None, true, 0);
                }
            }

            // The entry panel is open only in round 1 and only while more than zero seconds
            // remain. At exactly zero it closes.
            if (round == 1)
            {
                if ((MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].nextRoundStartTime - serverTime).TotalSeconds > 0)
                {
                    if (!_panel_Entry.activeSelf)
                    {
                        _panel_Entry.SetActive(true);
                    }
                }
                else
                {
                    if (_panel_Entry.activeSelf)
                    {
                        _panel_Entry.SetActive(false);
                    }
                }
            }
            else
            {
                if (_panel_Entry.activeSelf)
                {
                    _panel_Entry.SetActive(false);
                }
            }

            // Round 8 swaps the next-round panel for the wager panel. Other rounds show the
            // next-round panel, but only once the tutorial is finished.
            if (round == 8)
            {
                if (!_panel_Wager.activeSelf)
                {
                    _panel_Wager.SetActive(true);
                }
                if (_panel_NextRound.activeSelf)
                {
                    _panel_NextRound.SetActive(false);
                }
            }
            else
            {
                if (_panel_Wager.activeSelf)
                {
                    _panel_Wager.SetActive(false);
                }
                if (!_panel_NextRound.activeSelf && MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
                {
                    _panel_NextRound.SetActive(true);
                }
            }
        }
        #endregion
        /// <summary>
        /// Wraps one title button: its own-colony and enemy panels, its collect-income button, its
        /// effects and its colony logos. It also handles clicks on that title.
        /// </summary>
        public class SponsorshipTitle
        {
            public GameObject panelMyColony;
            public GameObject panelEnemyColony;

            Transform _enemyTitlesHolder;
            Transform _myTitlesHolder;

            public GameObject panelBirdImages;
            public GameObject particleThrow;
            public GameObject particleShowDollars;
            public GameObject imageTextOutLine;
            public GameObject imageSetWagerBack;
            public GameObject textTap;

            public Text textName;
            public Text textBirdScore;
            public Button buttonDollarBack;
            public Button buttonFcRedBack;
            public Button buttonsSponsorshipTitle;

            private List<GameObject> _allEnemyTitlesTypes;
            private List<GameObject> _allPlayerTitlesTypes;

            public BirdIconsPanel birdIconsPanel;

            /// <summary>
            /// Location is the title button object and i is its zero-based title index. The
            /// listeners capture both, so each button always acts on its own title.
            /// </summary>
            public SponsorshipTitle(GameObject Location, int i)
            {
                panelMyColony       = Location.transform.Find("Panel_MyColony").gameObject;
                panelEnemyColony    = Location.transform.Find("Panel_EnemyColony").gameObject;

                _enemyTitlesHolder  = panelEnemyColony.transform.Find("ColonyLogoHolder");
                _myTitlesHolder     = panelMyColony.transform.Find("ColonyLogoHolder");

                panelBirdImages      = Location.transform.Find("Panel_EnemyColony/Panel_BirdsImages").gameObject;
                particleShowDollars  = Location.transform.Find("Panel_MyColony/Particle_GetIncome").gameObject;
                particleThrow        = Location.transform.Find("Panel_MyColony/ParticleThrow").gameObject;
                imageSetWagerBack    = Location.transform.Find("Panel_MyColony/Image_SetWagerBack").gameObject;
                buttonDollarBack = Location.transform.Find("Panel_MyColony/Image_DollarBack").GetComponent<Button>();
                textTap = Location.transform.Find("Panel_MyColony/Text_Tap").gameObject;
                imageTextOutLine    = Location.transform.Find("Panel_EnemyColony/Image_TextOutLine").gameObject;
                buttonFcRedBack = Location.transform.Find("Panel_EnemyColony/Image_FcRedBack").GetComponent<Button>();
                textName = Location.transform.Find("Panel_EnemyColony/Image_TextOutLine/Text_Name").GetComponent<Text>();
                textBirdScore = Location.transform.Find("Panel_EnemyColony/Text_BirdScore").GetComponent<Text>();

                buttonsSponsorshipTitle = Location.GetComponent<Button>();
                buttonsSponsorshipTitle.onClick.AddListener(() => 
                {
                    // Clicking the title itself or its red fight marker leads to the same
                    // pan-and-open path.
                    OnClickButtonSponsorshipTitle(i, Location);
                });
                buttonFcRedBack.onClick.AddListener(() =>
                {
                    OnClickButtonSponsorshipTitle(i, Location);
                });
                buttonDollarBack.onClick.AddListener(() =>
                {
                    UpdateIncome(i);
                });
                particleShowDollars.SetActive(false);
                particleThrow.SetActive(false);

                birdIconsPanel = new BirdIconsPanel(panelBirdImages);

                _allEnemyTitlesTypes = new List<GameObject>();
                _allPlayerTitlesTypes = new List<GameObject>();

                // Enemy and own logo holders are paired by child index, so the own holder needs at
                // least as many children as the enemy holder.
                for (int j = 0; j < _enemyTitlesHolder.childCount; j++)
                {
                    _allEnemyTitlesTypes.Add(_enemyTitlesHolder.GetChild(j).gameObject);
                    _allPlayerTitlesTypes.Add(_myTitlesHolder.GetChild(j).gameObject);
                }

                // Shows the logo of whichever colony is entered at construction time. ChangeTitles
                // refreshes it for each later colony.
                SetTargetTitle(MM_Client.GameManager.EnteredColonyID);
            }

            /// <summary>
            /// Shows the enemy and own logo at index colonyId and hides all others, so both panels
            /// display the same colony's logo.
            /// </summary>
            public void SetTargetTitle(int colonyId)
            {
                for (int i = 0; i < _allEnemyTitlesTypes.Count; i++)
                {
                    if (colonyId == i)
                    {
                        _allEnemyTitlesTypes[i].SetActive(true);
                        _allPlayerTitlesTypes[i].SetActive(true);
                    }
                    else
                    {
                        _allEnemyTitlesTypes[i].SetActive(false);
                        _allPlayerTitlesTypes[i].SetActive(false);
                    }
                }
            }

            #region Private methods

            /// <summary>
            /// Pans the page to this title, with MoveCamera opening the title's popup at the end of
            /// the pan. During the tutorial only title 8 responds, and only while tutorPart is 17
            /// or lower.
            /// </summary>
            private void OnClickButtonSponsorshipTitle(int i, GameObject location)
            {
                if (!MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
                {
                    if (i != 8)
                    {
                        return;
                    }
                    else
                    {
                        if (MM_Client.PlayerManager.GetPlayerData.tutorPart > 17)
                        {
                            return;
                        }
                    }
                }

                MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
                int index = 0;
                // Same aspect buckets as SetLastCoordinates. Aspects outside the listed ranges use
                // row 0.
                float aspect = Camera.main.aspect;                
                if (aspect >= 1.2f && aspect < 1.3f)
                {
                    index = 0;                    
                }
                else if(aspect >= 1.3f && aspect < 1.4f)
                {
                    index = 1;                    
                }
                else if (aspect >= 1.5f && aspect < 1.6f)
                {
                    index = 2;                    
                }
                else if(aspect >= 1.6f && aspect < 1.7f)
                {
                    index = 3;                    
                }
                else if (aspect >= 1.7f && aspect < 1.8f)
                {
                    index = 4;                    
                }
                // Uses the button's current anchored position plus the aspect offset. The page
                // instance is fetched through the UI manager, since a nested class has no
                // reference to an outer instance.
                Vector2 coordiantes = new Vector2(location.GetComponent<RectTransform>().anchoredPosition.x + ColonyViewPage.incomeIndex[index, 0],
                                                  location.GetComponent<RectTransform>().anchoredPosition.y + ColonyViewPage.incomeIndex[index, 1]);
                ((ColonyViewPage)GameClient.Get<IUIManager>().GetElement(Enumerators.UIElementEnum.PAGE_COLONY_VIEW)).MoveCamera(coordiantes, i);
                if (!MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
                {
                    ((TutorialPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_TUTORIAL)).panelArrowTutorial.gameObject.SetActive(false);
                }
            }
            
            /// <summary>
            /// Collects title i's stored income: it credits the whole dollars to the player, keeps
            /// the fraction in cashBank, plays the collect effects, and then either advances the
            /// tutorial or may prompt the player to train the current bird.
            /// </summary>
            public void UpdateIncome(int i)
            {
                if (!MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
                {
                    // During the tutorial the menu popup is shown for 3 s so the new dollar total
                    // is visible.
                    ShowMenuPopup(new object[] { true });
                }
                particleShowDollars.SetActive(false);
				
                Title incomeTitle = MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].titles[i];
                // Only whole dollars move. Example: a cashBank of 12.7 credits 12 and leaves 0.7,
                // so the button reappears only once the balance climbs above 10 again.
                int dollarsAmount = Mathf.FloorToInt(incomeTitle.cashBank);
                MM_Client.PlayerManager.ChangeDollarsCount(dollarsAmount, false, false, true, MM_Client.GameManager.EnteredColonyID, i);
                incomeTitle.cashBank -= dollarsAmount;
                
                buttonDollarBack.gameObject.SetActive(false);
                particleShowDollars.SetActive(true);
                particleThrow.SetActive(false);
                // Turning the throw effect off and then on restarts it even if it is still active
                // from an earlier collect.
                particleThrow.SetActive(true);
                textTap.gameObject.SetActive(false);
                MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.CollectingIncome);
                if (!MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
                {
                    TutorialPopUp pop = (TutorialPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_TUTORIAL);
                    pop.ClickCashTutor();
                }
                else
                {                    
                    // The training prompt appears at most once while isShowTrain stays false.
                    if (!MM_Client.PlayerManager.isShowTrain)
					{
						MM_Client.DebugManager.Log(MM_Client.PlayerManager.GetPlayerData.SessionsCounter % Main.SessionsOpenTrainPopUp + " | " + Main.SessionsOpenTrainPopUp);
                        
                        // The prompt needs all four conditions: a session count divisible by
                        // Main.SessionsOpenTrainPopUp, no training in progress, a bird level below
                        // 9, and more dollars than the cost at birdsTrainingCost[level - 1].
                        // Example: level 3 reads cost index 2.
                        if (MM_Client.PlayerManager.GetPlayerData.SessionsCounter % Main.SessionsOpenTrainPopUp == 0 &&
                                                                       !MM_Client.PlayerManager.GetCurrentBird.IsTrainingInProgress() &&
                                                                       MM_Client.PlayerManager.GetCurrentBird.birdLevel < 9 &&
                                                                       MM_Client.PlayerManager.GetPlayerData.Dollars > Main.birdsTrainingCost[MM_Client.PlayerManager.GetCurrentBird.birdLevel - 1])
                        {
                            MM_Client.PlayerManager.isShowTrain = true;
                            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_GO_TO_TRAIN);
                        }
                    } 
                }
            }

            /// <summary>
            /// Shows the menu popup when given true and schedules a single call with false 3 s
            /// later, which hides it again.
            /// </summary>
            private void ShowMenuPopup(object[] param)
            {                
                if ((bool)param[0] == true)
                {
                    MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_MENU);
                    MM_Client.TimerManager.AddTimer(ShowMenuPopup, new object[] { false }, 3f, false);
                }
                else
                {
                    MM_Client.UIManager.HidePopup(Enumerators.UIElementEnum.POPUP_MENU);
                }
            }

            /// <summary>
            /// Plays the navigation sound and opens the sponsorship-fight popup. The index argument
            /// does not affect what opens.
            /// </summary>
            public void GetWager(int i)
            {
                MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
                MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_COLONY_SPONSORSHIP_FIGHT);
            }

            #endregion
        }        
    }
}
