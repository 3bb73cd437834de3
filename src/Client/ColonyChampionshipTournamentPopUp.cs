/*
 * Shows a colony tournament popup with the player's bird, and once an opponent is assigned, that
 * opponent's bird and name, plus six prize amounts and a countdown to the next round. Init looks
 * up the UI, hooks the buttons and GameManager.onChangeBird, then hides the page. Show fills the
 * texts and panels and subscribes to server-time ticks and tournament changes, and Hide removes
 * those two subscriptions. Colony data is always read through
 * PlayerData.Colonies[GameManager.EnteredColonyID], so that id must be valid before Show. A null
 * tournamentOpponent picks the enter layout; otherwise the exit layout is shown.
 */
namespace CockFighter.Client
{
    #region Using

    using static CockFighter.Client.MM_Client;
    using System;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    #endregion using

    public class ColonyChampionshipTournamentPopUp : UIElement
    {
        /*          $$$$$$\                            
                   $$  __$$\                           
                   $$ /  \__| $$$$$$\  $$$$$$$\   $$$$$$$\ 
                   $$ |      $$  __$$\ $$  __$$\ $$  _____|
                   $$ |      $$ /  $$ |$$ |  $$ |\$$$$$$\  
                   $$ |  $$\ $$ |  $$ |$$ |  $$ | \____$$\ 
                   \$$$$$$  |\$$$$$$  |$$ |  $$ |$$$$$$$  |
                    \______/  \______/ \__|  \__|\_______/*/

        private GameObject _canvas;
        /// <summary>
        /// Shown instead of the opponent's bird while no opponent is assigned; ActivateButtons
        /// toggles it opposite to _panelKnownPlayer.
        /// </summary>
        private GameObject _panelUnknownPlayer;
        /// <summary>
        /// Particle object switched on by OnChangeBird and off 1.5 s later by DisableParticle.
        /// </summary>
        private GameObject _particleBirdsShow;
        private GameObject _panelKnownPlayer;

        private GameObject _page;

        private Text _textTime;
        private Text _textNameOpponent;
        private Text _textFbScore;
        private Text _textFbValue;
        private Text _textColonyName;
        private Image _imageColonyWestworeIcon;
        private Button _buttonChangeBird;
        private Button _buttonViewMatchupStats;
        private Button _buttonEnter;
        private Button _buttonExitTournament;
        private Button _buttonClosePopup;
        private BirdsPanel _panelBirdPlayer;
        private BirdsPanel _panelBirdOpponent;

        /// <summary>
        /// Text fields for the six prize rows, filled in Show.
        /// </summary>
        private Text[] _dollarScore = new Text[6];

        private int[] tournamentPrizes = new int[]
        {
            1,
            5,
            10,
            25,
            50,
            100
        };

        private RectsMoover _dotsMoover;

        private RectTransform[] _imagesDots = new RectTransform[3];

        /// <summary>
        /// Six waypoints for the three animated dots, passed to RectsMoover.
        /// </summary>
        private Vector2[] _dotsMovesPoint = new Vector2[]
        {
            new Vector2(-422, 387),
            new Vector2(-355, 454),
            new Vector2(411, 454),
            new Vector2(411, -432),
            new Vector2(346, -497),
            new Vector2(-421, -497),
        };

        /*         $$$$$$\             $$\     $$\ $$\                 
                  $$  __$$\            $$ |    $$ |\__|                
                  $$ /  $$ |$$\   $$\ $$$$$$\   $$ |$$\  $$$$$$$\     
                  $$$$$$$$ |$$ |  $$ |\_$$  _|  $$ |$$ |$$  _____|    
                  $$  __$$ |$$ |  $$ |  $$ |    $$ |$$ |$$ /          
                  $$ |  $$ |$$ |  $$ |  $$ |$$\ $$ |$$ |$$ |          
                  $$ |  $$ |\$$$$$$  |  \$$$$  |$$ |$$ |\$$$$$$$\     
                  \__|  \__| \______/    \____/ \__|\__| \_______|*/

        public void Init()
        {
            _canvas = GameObject.Find("Canvas");
            _page = Utilites.Find("ColonyChampionshipTournamentPopUp");

            _buttonChangeBird = _page.transform.Find("Panel_Right/Button_ChangeBird").GetComponent<Button>();
            _buttonViewMatchupStats = _page.transform.Find("Panel_Right/Button_ViewMatchupStats").GetComponent<Button>();
            _buttonEnter = _page.transform.Find("Panel_Right/Button_Enter").GetComponent<Button>();
            _buttonExitTournament = _page.transform.Find("Panel_Right/Button_ExitTournament").GetComponent<Button>();
            _buttonClosePopup = _page.transform.Find("Panel_Right/Button_ClosePopup").GetComponent<Button>();
            _imageColonyWestworeIcon = _page.transform.Find("Panel_Right/Image_ColonyWestworeIcon").GetComponent<Image>();

            _panelBirdPlayer = new BirdsPanel(_page.transform.Find("Panel_Right/Image_BirdBackYou/Panel_Bird").gameObject, false, false, false);
            _panelBirdOpponent = new BirdsPanel(_page.transform.Find("Panel_Right/Image_BirdBackOpponent/Panel_Bird").gameObject, false, false, false);

            // Both child panels sit under the opponent bird panel, so they are toggled inside it
            // rather than replacing it.
            _panelUnknownPlayer = _page.transform.Find("Panel_Right/Image_BirdBackOpponent/Panel_Bird/Panel_UnknownPlayer").gameObject;
            _panelKnownPlayer = _page.transform.Find("Panel_Right/Image_BirdBackOpponent/Panel_Bird/Panel_Bird").gameObject;

            _particleBirdsShow = _page.transform.Find("ParticleBirdChangeCanvas").gameObject;

            _textColonyName = _page.transform.Find("Panel_Right/Image_ColonyWestworeIcon/Image_ColonyWestworeIconMask/Text_ColonyName").GetComponent<Text>();
            _textTime = _page.transform.Find("Panel_Right/Text_Time").GetComponent<Text>();
            _textNameOpponent = _page.transform.Find("Panel_Right/Text_NameOpponent").GetComponent<Text>();
            _textFbScore = _page.transform.Find("Panel_Right/Text_FbScore").GetComponent<Text>();
            _textFbValue = _page.transform.Find("Panel_Right/Button_Enter/Text_FbValue").GetComponent<Text>();


            _buttonChangeBird.onClick.AddListener(OnClickChangeBird);
            _buttonViewMatchupStats.onClick.AddListener(OnClickViewMatchupStats);
            _buttonEnter.onClick.AddListener(OnClickEnter);
            _buttonExitTournament.onClick.AddListener(OnClickExitTournament);
            _buttonClosePopup.onClick.AddListener(OnClosePopupButtonHandler);
            // Click animations start disabled; each click handler enables its own before the
            // delayed continuation.
            _buttonChangeBird.GetComponent<ButtonClickAnim>().enabled = false;
            _buttonViewMatchupStats.GetComponent<ButtonClickAnim>().enabled = false;
            _buttonEnter.GetComponent<ButtonClickAnim>().enabled = false;
            _buttonExitTournament.GetComponent<ButtonClickAnim>().enabled = false;
            // i runs from 1 to 6 to match the object names Panel_Prize1 to Panel_Prize6, and
            // stores into indices 0 to 5.
            for (int i = 1; i < 7; i++)
            {
                _dollarScore[i - 1] = _page.transform.Find("Panel_Right/Grid_Prizes/Panel_Prize" + i + "/Text_DollarScore").GetComponent<Text>();
            }
            // Subscribed here and removed only in Dispose, so bird changes also reach this popup
            // while it is hidden.
            MM_Client.GameManager.onChangeBird += OnChangeBird;

            // Anim dots init
            _imagesDots[0] = _page.transform.Find("Panel_Right/Image_BluePoint").GetComponent<RectTransform>();
            _imagesDots[1] = _page.transform.Find("Panel_Right/Image_BluePoint (2)").GetComponent<RectTransform>();
            _imagesDots[2] = _page.transform.Find("Panel_Right/Image_BluePoint (3)").GetComponent<RectTransform>();
            _dotsMoover = new RectsMoover(_imagesDots, _dotsMovesPoint);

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
            // The time text is filled before the first tick. If the round start has already
            // passed, this call can trigger CheckExit before the page is even activated.
            OnServerTimeUpdate(MM_Client.TimerManager.ServerTime);
            // Hide removes these handlers. Show and Hide must alternate, because each += on a
            // delegate adds the handler once more.
            MM_Client.PlayerManager.ChangeTournamentEvent += CheckExit;
            MM_Client.TimerManager.ServerTimeUpdate += OnServerTimeUpdate;
            ActivateButtons();
            for (int i = 1; i < 7; i++)
            {
                // Reads Main.TournamentRoundPrizes at indices 1 to 6, so that array needs at least
                // seven entries; index 0 is not shown.
                _dollarScore[i - 1].text = Utilites.GetComaFormat(Main.TournamentRoundPrizes[i]);
            }
            _page.SetActive(true);

            _textColonyName.text = MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].name;
            // After half a second MusicDaley plays MusicCode.None if it is not already playing;
            // Hide cancels this if the popup closes first.
            MM_Client.TimerManager.AddTimer(MusicDaley, null, .5f);
        }

        private void MusicDaley(object obj)
        {
            if (!MM_Client.SoundManager.CheckIsMusicPlaying(Enumerators.MusicCode.None))
            {
                MM_Client.SoundManager.PlayMusic(Enumerators.MusicCode.None);
            }
        }

        /// <summary>
        /// param is the colony id passed as a boxed int; any other boxed type makes the cast throw.
        /// Changes for other colonies are ignored. The popup stays open only if an opponent exists,
        /// the round is 1 and the next round start is still in the future. Otherwise it stops all
        /// audio and plays the navigation sound. Outside the globe state it also shows the loading
        /// popup and returns to the last state after 0.1 s. With an opponent, round 1 and 30 s left
        /// it stays; in round 2 it leaves even with time remaining.
        /// </summary>
        private void CheckExit(object param)
        {
            int id = (int)param;
            if (id != MM_Client.GameManager.EnteredColonyID)
            {
                return;
            }

            if (MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].tournamentOpponent != null
                && MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].tournament.round == 1)
            {
                if ((MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].nextRoundStartTime - MM_Client.TimerManager.ServerTime).TotalSeconds > 0)
                {
                    return;
                }
            }

            MM_Client.SoundManager.StopAllMusicAndSound();
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            if (MM_Client.StateManager.AppState != Enumerators.ApplicationState.STATE_MENU_GLOBE)
            {
                MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_LOADING);

                // The short delay lets the loading popup appear before the state change runs in
                // WaitLoad.
                MM_Client.TimerManager.AddTimer(WaitLoad, null, 0.1f);
            }
        }

        private void WaitLoad(object[] param)
        {
            MM_Client.GameManager.ChangeLastState();
            MM_Client.UIManager.HidePopup(Enumerators.UIElementEnum.POPUP_LOADING);
        }

        /// <summary>
        /// Sets both bird panels and the button layout from whether an opponent is assigned. With
        /// an opponent, the player panel shows reservedTournamentBird; without one, it shows the
        /// current bird.
        /// </summary>
        public void ActivateButtons()
        {
            bool isOpponentDataExists = MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].tournamentOpponent != null;

            if (isOpponentDataExists)
            {
                // The opponent's holdingBirdExemplar goes through Parser.Parse and Parser.DeParse.
                // The health change below is then made on the DeParse result before it is
                // displayed.
                string birdStr = Parser.Parse<Bird>(MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].tournamentOpponent.holdingBirdExemplar);
                Bird newBird = Parser.DeParse<Bird>(birdStr);
                newBird.currentHealth = newBird.maxHealth;
                _panelBirdOpponent.SetBirdStat(newBird, -1, false);

                _textNameOpponent.text = MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].tournamentOpponent.playerName;

                _panelBirdPlayer.SetBirdStat(MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].reservedTournamentBird, -1, false);
            }
            else
            {
                _panelBirdPlayer.SetBirdStat(MM_Client.PlayerManager.GetCurrentBird, -1, false);
            }

            // Opponent assigned: Exit, matchup stats, the opponent name and the known panel are
            // visible. No opponent: Enter, Change Bird and the unknown panel are visible.
            _buttonExitTournament.gameObject.SetActive(isOpponentDataExists);
            _buttonEnter.gameObject.SetActive(!isOpponentDataExists);
            _buttonViewMatchupStats.gameObject.SetActive(isOpponentDataExists);
            _textNameOpponent.gameObject.SetActive(isOpponentDataExists);
            _panelUnknownPlayer.gameObject.SetActive(!isOpponentDataExists);
            _panelKnownPlayer.gameObject.SetActive(isOpponentDataExists);

            _buttonChangeBird.gameObject.SetActive(!isOpponentDataExists);
        }

        /// <summary>
        /// Ignored once an opponent is assigned, because the player panel then shows the reserved
        /// tournament bird rather than the current one.
        /// </summary>
        public void OnChangeBird(Bird bird)
        {
            if (MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].tournamentOpponent != null)
            {
                return;
            }
            _particleBirdsShow.SetActive(true);

            _panelBirdPlayer.SetBirdStat(MM_Client.PlayerManager.GetCurrentBird, -1, false);
            // The particle stays visible for 1.5 s; Dispose stops this timer.
            MM_Client.TimerManager.AddTimer(DisableParticle, null, 1.5f);
        }

        public void DisableParticle(object param)
        {
            // Guards the deactivation against a missing particle object.
            if (_particleBirdsShow != null)
            {
                _particleBirdsShow.SetActive(false);
            }
        }

        public void Hide()
        {
            MM_Client.TimerManager.ServerTimeUpdate -= OnServerTimeUpdate;
            MM_Client.PlayerManager.ChangeTournamentEvent -= CheckExit;
            MM_Client.TimerManager.StopTimer(MusicDaley);
            _page.SetActive(false);
        }

        #region Handlers

        /// <summary>
        /// Same pattern as the other buttons: play a sound, enable the press animation, then run
        /// the action 0.2 s later.
        /// </summary>
        private void OnClickChangeBird()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            _buttonChangeBird.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickChangeBirdCont, null, 0.2f);
        }

        private void OnClickChangeBirdCont(object[] param)
        {
            // Records this popup and the colony view page through SetLastPages before switching to
            // the bird stats state.
            MM_Client.GameManager.SetLastPages(new System.Collections.Generic.List<Enumerators.UIElementEnum>() { Enumerators.UIElementEnum.POPUP_COLONY_CHAMPIONSHIP_TOURNAMENT, Enumerators.UIElementEnum.PAGE_COLONY_VIEW });
            MM_Client.StateManager.ChangeApplicationState(Enumerators.ApplicationState.STATE_MENU_WORKSHOP_BIRDSTATS);
        }
        
        private void OnClickViewMatchupStats()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            _buttonViewMatchupStats.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickViewMatchupStatsCont, null, 0.2f);
        }

        private void OnClickViewMatchupStatsCont(object[] param)
        {
            // This button is visible only when an opponent exists, so tournamentOpponent is not
            // null on the normal path.
            MM_Client.PlayerManager.ShowMatchupStuts(MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].reservedTournamentBird, MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].tournamentOpponent.holdingBirdExemplar, true);
        }
        
        private void OnClickEnter()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            _buttonEnter.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickEnterCont, null, 0.2f);
        }

        /// <summary>
        /// The checks run in order, and the first failure shows its error and stops. Entry requires
        /// the bird to be neither training nor reserved, a birdType below EnteredColonyID + 4, at
        /// least 5 FC, a loaded program, full health and power covering the program's total energy
        /// cost. For example, colony 0 accepts types 0 to 3, and colony 2 rejects type 6.
        /// </summary>
        private void OnClickEnterCont(object[] param)
        {
            if (MM_Client.PlayerManager.GetCurrentBird.IsTrainingInProgress() || MM_Client.PlayerManager.GetCurrentBird.isReserved != Enumerators.Reserved.NONE)
            {
                MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.BIRD_IS_RESERVED);
                return;
            }
            if ((int)MM_Client.PlayerManager.GetCurrentBird.birdType >= MM_Client.GameManager.EnteredColonyID + 4)
            {
                MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.THIS_BIRD_IS_TOO_STRONG);

                return;
            }
            if (MM_Client.PlayerManager.GetPlayerData.FC < 5f)
            {
                MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.NOT_ENOUGH_FC);
                return;
            }
            if(MM_Client.PlayerManager.GetCurrentBird.program == null)
            {
                MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.PROGRAMM_NOT_LOADED);
                return;
            }
            if(MM_Client.PlayerManager.GetCurrentBird.currentHealth != MM_Client.PlayerManager.GetCurrentBird.maxHealth)
            {
                MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.NEED_REPAIR);
                return;
            }
            if(MM_Client.PlayerManager.GetCurrentBird.currentPower < MM_Client.PlayerManager.GetCurrentBird.program.totalEnergyCost)
            {
                MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.LOW_POWER_UNITS);
                return;
            }

            // Sends the colony id, that colony's tournament index and the current bird's type; the
            // layout changes only when later data sets an opponent.
            MM_Client.NetworkManager.Request_EnterTournament(MM_Client.GameManager.EnteredColonyID, MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].tournament.index, MM_Client.PlayerManager.GetCurrentBird.birdType);
        }

        private void OnClickExitTournament()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);
            _buttonExitTournament.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickExitTournamentCont, null, 0.2f);
        }

        private void OnClickExitTournamentCont(object[] param)
        {
            // Opens the exit confirmation popup; this popup stays open underneath.
            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_EXIT_TOURNAMENT);
        }

        private void OnClosePopupButtonHandler()
        {
            // Unlike the other buttons, closing has no press animation or delay and switches
            // straight to the colony view state.
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);
            MM_Client.StateManager.ChangeApplicationState(Enumerators.ApplicationState.STATE_MENU_COLONY_VIEW_PAGE);
        }

        /// <summary>
        /// Removes every handler and pending timer this class registers, including the onChangeBird
        /// subscription and the click continuations that Hide leaves in place.
        /// </summary>
        public void Dispose()
        {
            MM_Client.GameManager.onChangeBird -= OnChangeBird;
            MM_Client.TimerManager.StopTimer(DisableParticle);
            MM_Client.TimerManager.ServerTimeUpdate -= OnServerTimeUpdate;
            MM_Client.PlayerManager.ChangeTournamentEvent -= CheckExit;
            MM_Client.TimerManager.StopTimer(OnClickChangeBirdCont);
            MM_Client.TimerManager.StopTimer(OnClickEnterCont);
            MM_Client.TimerManager.StopTimer(OnClickExitTournamentCont);
            MM_Client.TimerManager.StopTimer(OnClickViewMatchupStatsCont);
            MM_Client.TimerManager.StopTimer(MusicDaley);
        }

        /// <summary>
        /// Each server-time tick rewrites the countdown from nextRoundStartTime minus serverTime.
        /// For example, 5 s before the start it shows the remaining time and nothing else happens.
        /// From zero on, CheckExit runs on every tick, and its round-1 early return cannot apply
        /// because no time is left.
        /// </summary>
        private void OnServerTimeUpdate(DateTime serverTime)
        {
            _textTime.text = Utilites.GetTimersFormat(MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].nextRoundStartTime - serverTime, 30, "#FFFFFFFF", "#FFFFFFFF");

            if ((MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].nextRoundStartTime - serverTime).TotalSeconds <= 0)
            {
                CheckExit(MM_Client.GameManager.EnteredColonyID);
            }
        }

        #endregion Handlers

    }

}
