/*
 * Builds and runs the post-fight results screen. Init looks up each widget under the page by
 * hierarchy path and wires the buttons. Show fills the screen from
 * MM_Client.GameManager.BattleProgram and the player's data, and Hide and Dispose undo its
 * subscriptions, timers and camera. CheckInfo picks the headline, the income colours, the rematch
 * and repair buttons and the 3D bird from who won and who owned each bird; when a battle reward
 * exists, the Set* helpers then fill the reward panels and apply battle-type overrides. Update
 * swaps the two sponsor panels every 2.5 seconds while incomeSponsor is zero, and button handlers
 * start a click animation and run their continuation 0.2 seconds later through the timer manager.
 */
using System;
using System.Collections.Generic;
using static CockFighter.Client.MM_Client;
using UnityEngine;
using UnityEngine.UI;

namespace CockFighter.Client
{
    /// <summary>
    /// Holds references to the page's widgets, all found once in Init, plus two small pieces of
    /// state that Update reads each frame. Every method except Update assumes Init has already run,
    /// because they dereference these fields without checking them.
    /// </summary>
    public class VictoryScreenPage : UIElement
    {
        private GameObject _canvas;
        private GameObject _page;
        private Button _buttonReplayFight;
        private Button _buttonFightStats;
        private Button _buttonDone;
        private Button _buttonRepair;
        private Button _buttonSponsors;
        private Button _buttonRematch;
        private RawImage _imageBird;
        private Image _imageSponsorshipTitleIcon;
        private Image _imageDollars;
        private Image _imagePower;
        private Image _image_DollarIconSmall;
        /// <summary>
        /// Win, loss and kos counts of whichever battle bird the player owns, written by CheckInfo.
        /// The field named with D receives the kos value.
        /// </summary>
        private Text _textWBirdValuePlayer;
        private Text _textLBirdValuePlayer;
        private Text _textDBirdValuePlayer;
        private Text _textDollarScoreIncome;
        private Text _textDollarScore;
        private Text _textSponsorCardScore;
        private Text _textEnergyScore;
        private Text _textEquippedDollarIncomeScore;
        private Text _textFbScore;
        private Text _textTitle;
        private Text _textRound;
        private Text _textTime;
        private Text _wagerWon;
        private Text _prizeString;
        private Text _text_PerHour;
        private Text _text_Income;
        private Text _tournamentColonyName;
        private GameObject _panelWager;
        private GameObject _panelIncome;
        private GameObject _panelTime;
        private GameObject _dollarsPanel;
        private GameObject _gemsPanel;
        private GameObject _energyPanel;
        private GameObject _sponsorGemHolder;
        private GameObject _sponsorshipTitleHolder;
        private GameObject _panelSponsorReward;
        private GameObject _panelSponsor;
        private GameObject _tournamentLogo;
        private GameObject _birds;
        /// <summary>
        /// One child of TopReward/Gems/Panel_Crystal per gem type, in child order. SetSponsorGem
        /// turns on the child whose index equals the integer value of the reward's sponsor type, so
        /// the child order must follow that enum.
        /// </summary>
        private List<GameObject> _sponsorGemsTypeObjects;
        /// <summary>
        /// Children of the sponsorship title icon holder, in child order. The child whose index
        /// equals the reward's colony index is the one shown as the title mark.
        /// </summary>
        private List<GameObject> _sponsorTitleMark;
        /// <summary>
        /// Sponsor reward amount stored by the last SetSponsorCardIncome call; -1 means none has
        /// been stored since construction, Hide or Dispose. Update swaps the sponsor panels only
        /// while this is exactly 0, so a reward of 250 leaves them still, and so does the -1 reset.
        /// </summary>
        private int incomeSponsor = -1;
        /// <summary>
        /// Seconds added up by Update since the sponsor panels last swapped; set back to zero at
        /// each swap.
        /// </summary>
        private float flashingTimer = 0.0f;

        /// <summary>
        /// Does no setup, so Init has to run before Show, Hide, Dispose or any click can reach the
        /// widgets.
        /// </summary>
        public VictoryScreenPage()
        {
        }

        /// <summary>
        /// Every lookup below is a path under the page. If a child is renamed in the scene,
        /// Transform.Find returns null for it and the GetComponent or gameObject access that
        /// follows throws, which stops Init partway.
        /// </summary>
        public void Init()
        {
            _canvas = GameObject.Find("Canvas");

            _page = Utilites.Find("VictoryScreenPage");
            _buttonReplayFight = _page.transform.Find("Button_ReplayFight").GetComponent<Button>();
            // Each button's click animation starts disabled; its click handler enables it just
            // before scheduling the delayed continuation.
            _buttonReplayFight.GetComponent<ButtonClickAnim>().enabled = false;

            _buttonFightStats = _page.transform.Find("Button_FightStats").GetComponent<Button>();
            _buttonFightStats.GetComponent<ButtonClickAnim>().enabled = false;

            _buttonDone = _page.transform.Find("Button_Done").GetComponent<Button>();
            _buttonDone.GetComponent<ButtonClickAnim>().enabled = false;

            _buttonRepair = _page.transform.Find("Button_Repair").GetComponent<Button>();
            _buttonRematch = _page.transform.Find("Button_Rematch").GetComponent<Button>();
            // The sponsors button is the Okay button inside Panel_Sponsor, which is one of the two
            // panels Update swaps.
            _buttonSponsors = _page.transform.Find("Panel_Sponsor/Button_Okay").GetComponent<Button>();
            _buttonSponsors.GetComponent<ButtonClickAnim>().enabled = false;

            _buttonRepair.GetComponent<ButtonClickAnim>().enabled = false;
            _buttonRematch.GetComponent<ButtonClickAnim>().enabled = false;

            _imageBird = _page.transform.Find("Panel_BirdModel/Image_Bird").GetComponent<RawImage>();
            _sponsorshipTitleHolder = _page.transform.Find("Panel_Income/Image_SponsorshipTitleIconHolder").gameObject;
            _textWBirdValuePlayer = (_page.transform.Find("Text_WBirdValuePlayer")).GetComponent<Text>();
            _textLBirdValuePlayer = (_page.transform.Find("Text_LBirdValuePlayer")).GetComponent<Text>();
            _textDBirdValuePlayer = (_page.transform.Find("Text_DBirdValuePlayer")).GetComponent<Text>();
            _textDollarScoreIncome = (_page.transform.Find("Panel_Income/Text_DollarScoreIncome")).GetComponent<Text>();
            _textEquippedDollarIncomeScore = (_page.transform.Find("Panel_SponsorReward/Text_EquippedDollarIncomeScore")).GetComponent<Text>();
            _textFbScore = (_page.transform.Find("Panel_Wager/Text_FbScore")).GetComponent<Text>();
            _panelWager = _page.transform.Find("Panel_Wager").gameObject;

            _textTitle = _page.transform.Find("Text_Title").GetComponent<Text>();

            _panelIncome = _page.transform.Find("Panel_Income").gameObject;
            _panelTime = _page.transform.Find("Panel_Time").gameObject;
            _textRound = _page.transform.Find("Panel_Time/Text_Round").GetComponent<Text>();
            _textTime = _page.transform.Find("Panel_Time/Text_Time").GetComponent<Text>();
            _text_PerHour = _page.transform.Find("Panel_Income/Text_PerHour").GetComponent<Text>();
            _text_Income = _page.transform.Find("Panel_Income/Text_Income").GetComponent<Text>();
            _image_DollarIconSmall = _page.transform.Find("Panel_Income/Image_DollarIconSmall").GetComponent<Image>();
            _panelSponsorReward = _page.transform.Find("Panel_SponsorReward").gameObject;
            _panelSponsor = _page.transform.Find("Panel_Sponsor").gameObject;

            _tournamentLogo = _page.transform.Find("PanelTournamentLogo").gameObject;
            _tournamentColonyName = _page.transform.Find("PanelTournamentLogo/Text_ColonyName").GetComponent<Text>();

            _imageDollars = (_page.transform.Find("TopReward/Dollars/Image_DollarIcon")).GetComponent<Image>();
            _imagePower = _page.transform.Find("TopReward/Energy/Image_PowerIcon").GetComponent<Image>();
            _sponsorGemHolder = _page.transform.Find("TopReward/Gems/Panel_Crystal").gameObject;
            _sponsorGemsTypeObjects = new List<GameObject>();

            // Collects the gem children in hierarchy order, so list index i matches child i and
            // hence gem type i.
            for (int i = 0; i < _sponsorGemHolder.transform.childCount; i++)
            {
                _sponsorGemsTypeObjects.Add(_sponsorGemHolder.transform.GetChild(i).gameObject);
            }

            _textDollarScore = _page.transform.Find("TopReward/Dollars/Text_DollarScore").GetComponent<Text>();
            _textSponsorCardScore = _page.transform.Find("TopReward/Gems/Text_SponsorCardScore").GetComponent<Text>();
            _textEnergyScore = _page.transform.Find("TopReward/Energy/Text_EnergyScore").GetComponent<Text>();

            _wagerWon = _page.transform.Find("Panel_Wager/Text_WagerWon").GetComponent<Text>();

            _prizeString = _page.transform.Find("Text_Prizes").GetComponent<Text>();

            _sponsorTitleMark = new List<GameObject>();

            // All title marks start hidden, and the title helper later turns on at most one of
            // them.
            for (int i = 0; i < _sponsorshipTitleHolder.transform.childCount; i++)
            {
                _sponsorTitleMark.Add(_sponsorshipTitleHolder.transform.GetChild(i).gameObject);
                _sponsorshipTitleHolder.transform.GetChild(i).gameObject.SetActive(false);
            }

            // AddListener adds a listener on each call, so running Init a second time would
            // register every handler again and fire it twice per click.
            _buttonReplayFight.onClick.AddListener(OnClickReplayFight);
            _buttonFightStats.onClick.AddListener(OnClickFightStats);
            _buttonSponsors.onClick.AddListener(OnClickSponsors);
            _buttonDone.onClick.AddListener(OnClickButtonDone);
            _buttonRepair.onClick.AddListener(OnClickButtonRepair);
            _buttonRematch.onClick.AddListener(OnClickButtonRematch);

            _dollarsPanel = _page.transform.Find("TopReward/Dollars").gameObject;
            _gemsPanel = _page.transform.Find("TopReward/Gems").gameObject;
            _energyPanel = _page.transform.Find("TopReward/Energy").gameObject;

            // Ends hidden; Hide also clears any stale subscription, music timer and incomeSponsor
            // value and turns camera B off.
            Hide();
        }

        /// <summary>
        /// Called from outside each frame. It returns early before Init has set _page, during the
        /// tutorial, and when the battle has no reward.
        /// </summary>
        public void Update()
        {
            if (_page == null)
            {
                return;
            }

            // While the tutorial is incomplete the sponsor panels never swap.
            if (!MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
            {
                return;
            }

            if (MM_Client.GameManager.BattleProgram.battleReward != null)
            {
                // incomeSponsor is 0 only after SetSponsorCardIncome picked a zero reward; both
                // the -1 reset and any positive amount leave the panels as CheckInfo set them.
                if (incomeSponsor == 0)
                {
                    flashingTimer += Time.deltaTime;

                    // With 60 frames a second, deltaTime is about 0.0167, so the swap happens on
                    // roughly the 151st frame, once the sum passes 2.5, and the count restarts
                    // from zero.
                    if (flashingTimer > 2.5f)
                    {
                        flashingTimer = 0.0f;

                        // Shows exactly one of the two panels after each swap, whatever state they
                        // were in before.
                        if (_panelSponsorReward.activeSelf)
                        {
                            _panelSponsorReward.SetActive(false);
                            _panelSponsor.SetActive(true);
                        }
                        else
                        {
                            _panelSponsorReward.SetActive(true);
                            _panelSponsor.SetActive(false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes all content from the current BattleProgram and then shows the page. Each call
        /// adds one ServerTimeUpdate subscription that only Hide or Dispose removes, so Show and
        /// Hide must be called in pairs.
        /// </summary>
        public void Show()
        {
            // Clears the player manager's WaitGame flag before the results are shown.
            MM_Client.PlayerManager.WaitGame = false;

            // Repair and rematch start hidden; CheckInfo and its helpers turn them on only in the
            // cases that allow them.
            _buttonRepair.gameObject.SetActive(false);
            // _page is still inactive at this point, so _panelTime is not active in the hierarchy
            // and this call leaves the countdown text as it is.
            OnServerTimeUpdate(MM_Client.TimerManager.ServerTime);
            _buttonRematch.gameObject.SetActive(false);

            // Runs before the page is activated, so the widgets are already filled when it first
            // appears.
            CheckInfo();

            // Clears the replay flag that OnClickReplayFight sets, so returning from a replay does
            // not leave the game in replay mode.
            MM_Client.GameManager.IsReplay = false;
            _page.SetActive(true);

            // Replay, stats and done can only be clicked once the tutorial is complete; the same
            // flag also gates the repair button below.
            if (MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
            {
                _buttonReplayFight.interactable = true;

                _buttonFightStats.interactable = true;

                _buttonDone.interactable = true;
            }
            else
            {
                _buttonReplayFight.interactable = false;
                _buttonFightStats.interactable = false;
                _buttonDone.interactable = false;
            }

            if (!MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
            {
                _buttonRepair.interactable = false;
            }
            else
            {
                _buttonRepair.interactable = true;
            }

            // GameObject.Find returns null when this path is missing from the scene, and the
            // .transform access then throws. The position is a fixed local offset applied on each
            // Show.
            Transform backGraundObject = GameObject.Find("Main/3DModels/BackGround_Sprite").transform;
            backGraundObject.localPosition = new Vector3(-11.8f, 1.7f, -38.0f);

            // Starts the live round countdown; Hide and Dispose remove this same handler.
            MM_Client.TimerManager.ServerTimeUpdate += OnServerTimeUpdate;

            // Hide and Dispose pass false to this same call.
            MM_Client.PlayerManager.CameraBActive(true);
        }

        /// <summary>
        /// Timer callback scheduled by CheckInfo. It starts the None music track looping and stops
        /// its own timer only when that track is not already playing; otherwise it does nothing and
        /// the timer stays in place.
        /// </summary>
        void MusicDaley(object obj)
        {
            if (!MM_Client.SoundManager.CheckIsMusicPlaying(Enumerators.MusicCode.None))
            {
                MM_Client.SoundManager.PlayMusic(Enumerators.MusicCode.None, true, 0f);
                MM_Client.TimerManager.StopTimer(MusicDaley);
            }
        }

        /// <summary>
        /// Deactivates the page and undoes what Show set up: the time subscription, the pending
        /// music timer, the sponsor flashing value and camera B. Removing a handler that was never
        /// added is a no-op for C# events, so calling Hide from Init is harmless.
        /// </summary>
        public void Hide()
        {
            _page.SetActive(false);

            MM_Client.TimerManager.ServerTimeUpdate -= OnServerTimeUpdate;

            MM_Client.TimerManager.StopTimer(MusicDaley);
            // Resetting to -1 stops Update from swapping panels until a later Show stores a new
            // reward.
            incomeSponsor = -1;

            MM_Client.PlayerManager.CameraBActive(false);
        }

        /// <summary>
        /// Does the same cleanup as Hide except deactivating the page, and also cancels every
        /// delayed button continuation so that none of them can change state after disposal.
        /// </summary>
        public void Dispose()
        {
            MM_Client.TimerManager.ServerTimeUpdate -= OnServerTimeUpdate;

            MM_Client.TimerManager.StopTimer(MusicDaley);

            MM_Client.PlayerManager.CameraBActive(false);

            // Click handlers schedule these continuations 0.2 seconds ahead; stopping them here
            // stops a click made just before disposal from still running.
            MM_Client.TimerManager.StopTimer(OnClickFightStatsCont);
            MM_Client.TimerManager.StopTimer(OnClickReplayFightCont);
            MM_Client.TimerManager.StopTimer(OnClickButtonDoneCont);
            MM_Client.TimerManager.StopTimer(OnClickButtonRepairCont);
            MM_Client.TimerManager.StopTimer(OnClickSponsorsCont);

            incomeSponsor = -1;
        }

        /// <summary>
        /// Fills the headline, income labels, rematch and repair buttons, the 3D bird and its
        /// record from BattleProgram, then the reward panels and the music. Later helpers such as
        /// SetColonyTitleAndIncomeOrTurnamentTimer can overwrite the title text and the rematch and
        /// repair buttons set here.
        /// </summary>
        private void CheckInfo()
        {
            // An outright win needs winer to equal the player's name and draw to be false. A draw,
            // even when winer names the player, falls into one of the two branches below.
            if (MM_Client.GameManager.BattleProgram.winer == MM_Client.PlayerManager.GetPlayerData.playerName && !MM_Client.GameManager.BattleProgram.draw)
            {
                // When the player's bird was in the opponent slot, the win is reported as a
                // defended title; otherwise it is reported as a won title.
                if (MM_Client.GameManager.BattleProgram.birdOpponent.ownerName == MM_Client.PlayerManager.GetPlayerData.playerName)
                {
                    _textTitle.text = "YOU DEFENDED THIS TITLE!";
                }
                else
                {
                    _textTitle.text = "YOU WON THE TITLE!";
                }

                _text_PerHour.gameObject.SetActive(true);
                _text_Income.gameObject.SetActive(true);
                _image_DollarIconSmall.gameObject.SetActive(true);
                _textDollarScoreIncome.gameObject.SetActive(true);

                _text_PerHour.color = Color.white;
                _text_Income.color = Color.white;
                _text_Income.text = "INCOME";
                _textDollarScoreIncome.color = Color.white;

                // Any birds newly opened for the player are announced by a popup on top of this
                // page.
                if (MM_Client.PlayerManager.GetPlayerData.NewOpenedBirdsIndexes.Count > 0)
                {
                    MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_NEW_BIRD);
                }
            }
            else if (MM_Client.GameManager.BattleProgram.birdOpponent.ownerName == MM_Client.PlayerManager.GetPlayerData.playerName)
            {
                // Reached when the player did not win outright while their bird was in the
                // opponent slot. The income labels turn red and read INCOME LOST, and the
                // #ff0000ff rich-text tag draws the headline in red.
                _textTitle.text = "<color=#ff0000ff>SPONSORSHIP TITLE LOST!</color>";
                _text_PerHour.gameObject.SetActive(true);
                _text_Income.gameObject.SetActive(true);
                _image_DollarIconSmall.gameObject.SetActive(true);
                _textDollarScoreIncome.gameObject.SetActive(true);

                _text_PerHour.color = Color.red;
                _text_Income.text = "INCOME LOST";
                _text_Income.color = Color.red;
                _textDollarScoreIncome.color = Color.red;

                // Rematch is offered only when the reward names a title, with titleIndex 0 or
                // more, and the player's data no longer lists the player as that title's holder.
                // The colony and title indexes are used directly as list indexes.
                if ((MM_Client.GameManager.BattleProgram.battleReward != null) && (MM_Client.GameManager.BattleProgram.battleReward.colonyTitle.titleIndex >= 0))
                {
                    Title currentTitle = MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.BattleProgram.battleReward.colonyTitle.colonyIndex].titles[MM_Client.GameManager.BattleProgram.battleReward.colonyTitle.titleIndex];

                    if (!string.Equals(currentTitle.titleHolder.playerName, MM_Client.PlayerManager.GetPlayerData.playerName))
                    {
                        _buttonRematch.gameObject.SetActive(true);
                    }
                }
            }
            else
            {
                // Both loss branches hide the income widgets; against BOSS the labels are also
                // reset to white INCOME so that colours from an earlier screen do not carry over.
                if (MM_Client.GameManager.BattleProgram.birdOpponent.ownerName == "BOSS")
                {
                    _textTitle.text = "<color=#ff0000ff>YOU LOST!</color>";
                    _text_PerHour.gameObject.SetActive(false);
                    _text_Income.gameObject.SetActive(false);
                    _image_DollarIconSmall.gameObject.SetActive(false);
                    _textDollarScoreIncome.gameObject.SetActive(false);
                    _text_PerHour.color = Color.white;
                    _text_Income.color = Color.white;
                    _text_Income.text = "INCOME";
                    _textDollarScoreIncome.color = Color.white;
                }
                else
                {
                    _textTitle.text = "<color=#ff0000ff>YOU LOST!</color>";
                    _text_PerHour.gameObject.SetActive(false);
                    _text_Income.gameObject.SetActive(false);
                    _image_DollarIconSmall.gameObject.SetActive(false);
                    _textDollarScoreIncome.gameObject.SetActive(false);
                }

                // Same rematch rule as above, but BOSS fights never offer a rematch.
                if ((MM_Client.GameManager.BattleProgram.battleReward != null) && (MM_Client.GameManager.BattleProgram.birdOpponent.ownerName != "BOSS") && (MM_Client.GameManager.BattleProgram.battleReward.colonyTitle.titleIndex >= 0))
                {
                    Title currentTitle = MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.BattleProgram.battleReward.colonyTitle.colonyIndex].titles[MM_Client.GameManager.BattleProgram.battleReward.colonyTitle.titleIndex];

                    if (!string.Equals(currentTitle.titleHolder.playerName, MM_Client.PlayerManager.GetPlayerData.playerName))
                    {
                        _buttonRematch.gameObject.SetActive(true);
                    }
                }
            }

            // Repair looks at whichever battle bird the player owns. Full health keeps it hidden;
            // otherwise it is shown only if the battle bird's health equals the player's current
            // bird's health. If neither case matches, the button stays hidden from Show.
            if (MM_Client.GameManager.BattleProgram.birdPlayer.ownerName == MM_Client.PlayerManager.GetPlayerData.playerName)
            {
                if (MM_Client.GameManager.BattleProgram.birdPlayer.currentHealth == MM_Client.GameManager.BattleProgram.birdPlayer.maxHealth)
                {
                    _buttonRepair.gameObject.SetActive(false);
                }
                else if (MM_Client.GameManager.BattleProgram.birdPlayer.currentHealth == MM_Client.PlayerManager.GetCurrentBird.currentHealth)
                {
                    _buttonRepair.gameObject.SetActive(true);
                }
            }
            else if (MM_Client.GameManager.BattleProgram.birdOpponent.ownerName == MM_Client.PlayerManager.GetPlayerData.playerName)
            {
                if (MM_Client.GameManager.BattleProgram.birdOpponent.currentHealth == MM_Client.GameManager.BattleProgram.birdOpponent.maxHealth)
                {
                    _buttonRepair.gameObject.SetActive(false);
                }
                else if (MM_Client.GameManager.BattleProgram.birdOpponent.currentHealth == MM_Client.PlayerManager.GetCurrentBird.currentHealth)
                {
                    _buttonRepair.gameObject.SetActive(true);
                }
            }

            // The loops below first activate every sibling under 3DModels, then deactivate every
            // child of Birds, so exactly one bird model ends up visible.
            _birds = GameObject.Find("Main").transform.Find("3DModels/Birds").gameObject;
            for (int i = 0; i < _birds.transform.parent.childCount; i++)
            {
                _birds.transform.parent.GetChild(i).gameObject.SetActive(true);
            }
            for (int i = 0; i < _birds.transform.childCount; i++)
            {
                _birds.transform.GetChild(i).gameObject.SetActive(false);
            }

            if (MM_Client.GameManager.BattleProgram.birdPlayer.ownerName == MM_Client.PlayerManager.GetPlayerData.playerName)
            {
                // Bird models are chosen by child index equal to the integer value of birdType, so
                // the Birds children must be ordered like that enum.
                GameObject bird = _birds.transform.GetChild((int)MM_Client.GameManager.BattleProgram.birdPlayer.birdType).gameObject;
                bird.SetActive(true);
                bird.transform.localRotation = Quaternion.identity;
                // A damaged bird shows the damaged particles sized from current and max health,
                // and its Animator speed is set to 0.
                if (MM_Client.GameManager.BattleProgram.birdPlayer.currentHealth != MM_Client.GameManager.BattleProgram.birdPlayer.maxHealth)
                {
                    bird.GetComponentInChildren<ParticlesTransform>().damaged.Show(MM_Client.GameManager.BattleProgram.birdPlayer.currentHealth, MM_Client.GameManager.BattleProgram.birdPlayer.maxHealth);
                    bird.GetComponentInChildren<ParticlesTransform>().GetComponent<Animator>().speed = 0;
                }

                // Shows the player's own bird's record: win, lose and kos.
                _textWBirdValuePlayer.text = (MM_Client.GameManager.BattleProgram.birdPlayer.win).ToString();
                _textLBirdValuePlayer.text = (MM_Client.GameManager.BattleProgram.birdPlayer.lose).ToString();
                _textDBirdValuePlayer.text = (MM_Client.GameManager.BattleProgram.birdPlayer.kos).ToString();
            }
            else
            {
                GameObject bird = _birds.transform.GetChild((int)MM_Client.GameManager.BattleProgram.birdOpponent.birdType).gameObject;
                bird.SetActive(true);
                bird.transform.localRotation = Quaternion.identity;
                if (MM_Client.GameManager.BattleProgram.birdOpponent.currentHealth != MM_Client.GameManager.BattleProgram.birdOpponent.maxHealth)
                {
                    bird.GetComponentInChildren<ParticlesTransform>().damaged.Show(MM_Client.GameManager.BattleProgram.birdOpponent.currentHealth, MM_Client.GameManager.BattleProgram.birdOpponent.maxHealth);
                    bird.GetComponentInChildren<ParticlesTransform>().GetComponent<Animator>().speed = 0;
                }

                _textWBirdValuePlayer.text = (MM_Client.GameManager.BattleProgram.birdOpponent.win).ToString();
                _textLBirdValuePlayer.text = (MM_Client.GameManager.BattleProgram.birdOpponent.lose).ToString();
                _textDBirdValuePlayer.text = (MM_Client.GameManager.BattleProgram.birdOpponent.kos).ToString();
            }

            // Without a battle reward, none of the reward panels is touched and they keep whatever
            // state they last had.
            if (MM_Client.GameManager.BattleProgram.battleReward != null)
            {
                SetDollors();
                SetEnergy();
                SetSponsorGem();
                SetWager();
                SetSponsorCardIncome();
                SetColonyTitleAndIncomeOrTurnamentTimer();
            }

            // A winner against BOSS gets only the delayed None music after 2.5 seconds; a loser
            // hears LosingFight and gets the music timer after 1.5 seconds.
            if (MM_Client.GameManager.BattleProgram.winer == MM_Client.PlayerManager.GetPlayerData.playerName)
            {
                if (MM_Client.GameManager.BattleProgram.birdOpponent.ownerName == "BOSS")
                {
                    MM_Client.TimerManager.AddTimer(MusicDaley, null, 2.5f, true);
                }
                else
                {
                    // Reads battleReward here, so a non-boss win needs a reward. Battle types
                    // other than PVP, INVITE and TURNAMENT start neither a sound nor the music
                    // timer.
                    switch (MM_Client.GameManager.BattleProgram.battleReward.battleType)
                    {
                        case Enumerators.BattleType.PVP:
                        case Enumerators.BattleType.INVITE:
                            {
                                MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.SmallVictoryMusic);
                                MM_Client.TimerManager.AddTimer(MusicDaley, null, 1.5f, true);
                                break;
                            }
                        case Enumerators.BattleType.TURNAMENT:
                            {
                                MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.MediumVictoryMusic);
                                MM_Client.TimerManager.AddTimer(MusicDaley, null, 1.5f, true);
                                break;
                            }
                    }
                }
            }
            else
            {
                MM_Client.TimerManager.AddTimer(MusicDaley, null, 1.5f, true);
                MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.LosingFight);
            }
        }

        /// <summary>
        /// Sets IsReplay before switching to the game state, which Show clears again on the next
        /// visit.
        /// </summary>
        private void OnClickReplayFight()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            MM_Client.GameManager.IsReplay = true;
            _buttonReplayFight.GetComponent<ButtonClickAnim>().enabled = true;
            // Delays the state change by 0.2 seconds while the click animation enabled above runs;
            // Dispose cancels this continuation.
            MM_Client.TimerManager.AddTimer(OnClickReplayFightCont, null, 0.2f, false);
        }

        /// <summary>
        /// Receives the timer's parameter array, which it does not read, and hands control back to
        /// the game state.
        /// </summary>
        private void OnClickReplayFightCont(object[] param)
        {
            MM_Client.StateManager.ChangeApplicationState(Enumerators.ApplicationState.STATE_GAME);
        }

        /// <summary>
        /// Only animates and schedules; the stats popup is built in OnClickFightStatsCont.
        /// </summary>
        private void OnClickFightStats()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            _buttonFightStats.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickFightStatsCont, null, 0.2f, false);
        }

        /// <summary>
        /// Same click pattern, leading to the sponsors menu state.
        /// </summary>
        private void OnClickSponsors()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            _buttonSponsors.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickSponsorsCont, null, 0.2f, false);
        }

        private void OnClickSponsorsCont(object[] param)
        {
            MM_Client.StateManager.ChangeApplicationState(Enumerators.ApplicationState.STATE_MENU_SPONSORS);
        }

        /// <summary>
        /// Passes the player's own bird and its stats first and the other bird second, whichever
        /// slot each held in the battle. drfX is -260 when that first bird's owner is winer and 240
        /// otherwise.
        /// </summary>
        private void OnClickFightStatsCont(object[] param)
        {
            if (MM_Client.GameManager.BattleProgram.birdPlayer.ownerName == MM_Client.PlayerManager.GetPlayerData.playerName)
            {
                int drfX = (MM_Client.GameManager.BattleProgram.winer == MM_Client.GameManager.BattleProgram.birdPlayer.ownerName) ? -260 : 240;

                // Only in this branch are both birds' reservations cleared before the stats are
                // shown.
                MM_Client.GameManager.BattleProgram.birdPlayer.isReserved = Enumerators.Reserved.NONE;
                MM_Client.GameManager.BattleProgram.birdOpponent.isReserved = Enumerators.Reserved.NONE;

                // battleTime is cast to int, so any fractional part is dropped.
                MM_Client.PlayerManager.ShowMatchupStuts(MM_Client.GameManager.BattleProgram.birdPlayer, MM_Client.GameManager.BattleProgram.birdOpponent, false, MM_Client.GameManager.BattleProgram.battleStats.birdPlayer, MM_Client.GameManager.BattleProgram.battleStats.birdOpponent, (int)MM_Client.GameManager.BattleProgram.battleTime, drfX, MM_Client.GameManager.BattleProgram.draw, false);
            }
            else
            {
                // The player's bird was in the opponent slot, so the argument order is swapped to
                // keep the player's bird first.
                int drfX = (MM_Client.GameManager.BattleProgram.winer == MM_Client.GameManager.BattleProgram.birdOpponent.ownerName) ? -260 : 240;

                MM_Client.PlayerManager.ShowMatchupStuts(MM_Client.GameManager.BattleProgram.birdOpponent, MM_Client.GameManager.BattleProgram.birdPlayer, false, MM_Client.GameManager.BattleProgram.battleStats.birdOpponent, MM_Client.GameManager.BattleProgram.battleStats.birdPlayer, (int)MM_Client.GameManager.BattleProgram.battleTime, drfX, MM_Client.GameManager.BattleProgram.draw, false);
            }
        }

        /// <summary>
        /// Starts the None music if it is not already playing, so the menu has music even when the
        /// MusicDaley timer has not fired yet, and clears IsFight before the delayed exit.
        /// </summary>
        private void OnClickButtonDone()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);

            if (!MM_Client.SoundManager.CheckIsMusicPlaying(Enumerators.MusicCode.None))
                MM_Client.SoundManager.PlayMusic(Enumerators.MusicCode.None, true, 0f);
            MM_Client.GameManager.IsFight = false;
            _buttonDone.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickButtonDoneCont, null, 0.2f, false);
        }

        /// <summary>
        /// Runs 0.2 seconds after Done. It hides this page and routes by the reward's battle type:
        /// invite and tournament fights go to the messages state, while NONE and PVP return to the
        /// colony view. It reads battleReward without a null check, so a reward must exist here.
        /// </summary>
        private void OnClickButtonDoneCont(object[] param)
        {
            // Hide runs first, which also stops the MusicDaley timer and resets incomeSponsor
            // before the next screen opens.
            Hide();
            switch (MM_Client.GameManager.BattleProgram.battleReward.battleType)
            {
                case Enumerators.BattleType.INVITE:
                case Enumerators.BattleType.TURNAMENT:
                    {
                        MM_Client.StateManager.ChangeApplicationState(Enumerators.ApplicationState.STATE_MENU_MESSAGE);
                        break;
                    }
                case Enumerators.BattleType.NONE:
                case Enumerators.BattleType.PVP:
                    {
                        ((InformationAboutColonyChosenPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_INFORMATION_ABOUT_COLONY_CHOSEN)).SetInformation(MM_Client.GameManager.EnteredColonyID);

                        // Against BOSS and after a loss, lastCoordinates is set to zero; a
                        // non-boss win points the colony view at the reward's colony and title and
                        // also opens the income-per-hour popup.
                        if (MM_Client.GameManager.BattleProgram.winer == MM_Client.PlayerManager.GetPlayerData.playerName)
                        {
                            if (MM_Client.GameManager.BattleProgram.birdOpponent.ownerName == "BOSS")
                            {
                                MM_Client.GameManager.lastCoordinates = Vector3.zero;
                            }
                            else
                            {
                                ((ColonyViewPage)GameClient.Get<IUIManager>().GetElement(Enumerators.UIElementEnum.PAGE_COLONY_VIEW)).SetLastCoordinates(MM_Client.GameManager.BattleProgram.battleReward.colonyTitle.colonyIndex, MM_Client.GameManager.BattleProgram.battleReward.colonyTitle.titleIndex);
                                MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_INCOME_PER_HOUR);
                            }
                        }
                        else
                        {
                            MM_Client.GameManager.lastCoordinates = Vector3.zero;
                        }
                        // The colony info popup and the colony view page are both opened through
                        // ShowPopup, after any income popup requested above.
                        MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_INFORMATION_ABOUT_COLONY_CHOSEN);
                        MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.PAGE_COLONY_VIEW);
                        break;
                    }
            }

            // Cleared after each branch, including battle types that match no case.
            MM_Client.GameManager.ClearLastState();
        }

        /// <summary>
        /// Unlike the other buttons, Repair plays no navigation sound.
        /// </summary>
        private void OnClickButtonRepair()
        {
            _buttonRepair.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickButtonRepairCont, null, 0.2f, false);
        }

        /// <summary>
        /// Leaves at once, without a click animation or delay, and uses the same battle-type
        /// routing as Done. For NONE and PVP it reopens the colony view with the sponsorship fight
        /// popup, or the VS screen for BOSS.
        /// </summary>
        private void OnClickButtonRematch()
        {
            Hide();
            switch (MM_Client.GameManager.BattleProgram.battleReward.battleType)
            {
                case Enumerators.BattleType.INVITE:
                case Enumerators.BattleType.TURNAMENT:
                    {
                        MM_Client.StateManager.ChangeApplicationState(Enumerators.ApplicationState.STATE_MENU_MESSAGE);
                        break;
                    }
                case Enumerators.BattleType.NONE:
                case Enumerators.BattleType.PVP:
                    {
                        ((InformationAboutColonyChosenPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_INFORMATION_ABOUT_COLONY_CHOSEN)).SetInformation(MM_Client.GameManager.EnteredColonyID);

                        MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_INFORMATION_ABOUT_COLONY_CHOSEN);

                        // Only non-boss fights carry a colony and title index to point the colony
                        // view at.
                        if (MM_Client.GameManager.BattleProgram.birdOpponent.ownerName != "BOSS")
                        {
                            ((ColonyViewPage)GameClient.Get<IUIManager>().GetElement(Enumerators.UIElementEnum.PAGE_COLONY_VIEW)).SetLastCoordinates(MM_Client.GameManager.BattleProgram.battleReward.colonyTitle.colonyIndex, MM_Client.GameManager.BattleProgram.battleReward.colonyTitle.titleIndex);
                            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.PAGE_COLONY_VIEW);
                            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_COLONY_SPONSORSHIP_FIGHT);
                        }
                        else
                        {
                            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.PAGE_COLONY_VIEW);
                            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_VS_SCREEN);
                        }

                        break;
                    }
            }

            // Cleared after routing, as in OnClickButtonDoneCont.
            MM_Client.GameManager.ClearLastState();
        }

        private void OnClickButtonRepairCont(object[] param)
        {
            // Last state is cleared before the workshop repair state is entered.
            MM_Client.GameManager.ClearLastState();
            MM_Client.StateManager.ChangeApplicationState(Enumerators.ApplicationState.STATE_MENU_WORKSHOP_REPAIR);
        }

        /// <summary>
        /// Shows the dollar prize only to a winner and only when it is nonzero. For example, a
        /// reward of 1500 with winer equal to the player shows the comma-formatted amount; the same
        /// reward on a loss hides the panel and blanks the text.
        /// </summary>
        private void SetDollors()
        {
            _prizeString.text = "prizes";

            if (MM_Client.GameManager.BattleProgram.battleReward.dollars != 0)
            {
                _dollarsPanel.SetActive(true);
                _imageDollars.gameObject.SetActive(true);
                _textDollarScore.text = Utilites.GetComaFormat(MM_Client.GameManager.BattleProgram.battleReward.dollars);

                // The panel is first filled and then hidden again for a non-winner, so the final
                // state depends only on the winner check and the zero check.
                if (MM_Client.GameManager.BattleProgram.winer != MM_Client.PlayerManager.GetPlayerData.playerName)
                {
                    _dollarsPanel.SetActive(false);
                    _imageDollars.gameObject.SetActive(false);
                    _textDollarScore.text = string.Empty;
                }
            }
            else
            {
                _dollarsPanel.SetActive(false);
                _imageDollars.gameObject.SetActive(false);
                _textDollarScore.text = string.Empty;
            }

        }

        /// <summary>
        /// Energy is shown only to the winner, and it depends on the winer name alone, so a draw
        /// naming the player still counts.
        /// </summary>
        private void SetEnergy()
        {
            if (MM_Client.GameManager.BattleProgram.winer == MM_Client.PlayerManager.GetPlayerData.playerName)
            {
                _energyPanel.SetActive(true);
                _textEnergyScore.text = MM_Client.GameManager.BattleProgram.battleReward.energy.ToString();
                _imagePower.gameObject.SetActive(true);

                // A zero energy reward hides the panel, but the text and icon set above remain as
                // they are inside it.
                if (MM_Client.GameManager.BattleProgram.battleReward.energy == 0)
                {
                    _energyPanel.SetActive(false);
                }
            }
            else
            {
                _energyPanel.SetActive(false);
                _textEnergyScore.text = string.Empty;
                _imagePower.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Shows the gem reward only when a sponsor is present, its count is nonzero and the player
        /// is winer; every other case hides the panel and the holder and blanks the text.
        /// </summary>
        private void SetSponsorGem()
        {
            if (MM_Client.GameManager.BattleProgram.battleReward.sponsor != null)
            {
                _gemsPanel.SetActive(true);

                if (MM_Client.GameManager.BattleProgram.battleReward.sponsor.count != 0)
                {
                    _sponsorGemHolder.SetActive(true);

                    // Exactly one gem child stays active: the one whose index equals the integer
                    // sponsor type. A type at or beyond the child count leaves all of them off.
                    for (int i = 0; i < _sponsorGemsTypeObjects.Count; i++)
                    {
                        if (i == (int)MM_Client.GameManager.BattleProgram.battleReward.sponsor.type)
                        {
                            _sponsorGemsTypeObjects[i].SetActive(true);
                        }
                        else
                        {
                            _sponsorGemsTypeObjects[i].SetActive(false);
                        }
                    }

                    _textSponsorCardScore.text = MM_Client.GameManager.BattleProgram.battleReward.sponsor.count.ToString();

                    // As with dollars, a non-winner's panel is filled first and then hidden.
                    if (MM_Client.GameManager.BattleProgram.winer != MM_Client.PlayerManager.GetPlayerData.playerName)
                    {
                        _gemsPanel.SetActive(false);
                        _sponsorGemHolder.SetActive(false);
                        _textSponsorCardScore.text = string.Empty;
                    }
                }
                else
                {
                    _gemsPanel.SetActive(false);
                    _sponsorGemHolder.SetActive(false);
                    _textSponsorCardScore.text = string.Empty;
                }

            }
            else
            {
                _gemsPanel.SetActive(false);
                _sponsorGemHolder.SetActive(false);
                _textSponsorCardScore.text = string.Empty;
            }
        }

        /// <summary>
        /// Both outcomes show half of FCDollars in the wager panel; only the label and its colour
        /// differ.
        /// </summary>
        private void SetWager()
        {
            if (MM_Client.GameManager.BattleProgram.winer == MM_Client.PlayerManager.GetPlayerData.playerName)
            {
                _wagerWon.text = "WAGER WON!";
                _textFbScore.text = (MM_Client.GameManager.BattleProgram.battleReward.FCDollars / 2).ToString();
            }
            else
            {
                _wagerWon.text = "<color=#ff0000ff>WAGER LOST!</color>";
                _textFbScore.text = (MM_Client.GameManager.BattleProgram.battleReward.FCDollars / 2).ToString();
            }
        }

        /// <summary>
        /// Chooses the sponsor reward amount to display and stores it in incomeSponsor for Update's
        /// flashing check.
        /// </summary>
        private void SetSponsorCardIncome()
        {
            // Reset first so that a throw in the lines below leaves -1 and the flashing off.
            incomeSponsor = -1;
            int selectedDollars = 0;

            // Only an outright win uses winnerSponsorReward. A loss or any draw uses
            // loserSponsorReward, so a loser reward of 0 turns the sponsor-panel flashing on.
            if (MM_Client.GameManager.BattleProgram.winer == MM_Client.PlayerManager.GetPlayerData.playerName && !MM_Client.GameManager.BattleProgram.draw)
            {
                selectedDollars = MM_Client.GameManager.BattleProgram.battleReward.winnerSponsorReward;
            }
            else
            {
                selectedDollars = MM_Client.GameManager.BattleProgram.battleReward.loserSponsorReward;
            }

            _textEquippedDollarIncomeScore.text = Utilites.GetComaFormat(selectedDollars);
            incomeSponsor = selectedDollars;
        }

        /// <summary>
        /// Applies battle-type overrides after CheckInfo: income and title marks for PVP, a round
        /// countdown and tournament logo for TURNAMENT, and income plus invite headlines for
        /// INVITE. For any other battle type nothing is changed.
        /// </summary>
        private void SetColonyTitleAndIncomeOrTurnamentTimer()
        {
            // PVP hides the tournament logo and the time panel, then shows income only when the
            // reward names a colony title.
            if (MM_Client.GameManager.BattleProgram.battleReward.battleType == Enumerators.BattleType.PVP)
            {
                _tournamentLogo.SetActive(false);
                _panelTime.SetActive(false);

                if (MM_Client.GameManager.BattleProgram.battleReward.colonyTitle != null)
                {
                    _panelIncome.SetActive(true);

                    // Income is read from the player's colony data only when both indexes are 0 or
                    // more; otherwise the text keeps its previous value.
                    if ((MM_Client.GameManager.BattleProgram.battleReward.colonyTitle.titleIndex > -1) && (MM_Client.GameManager.BattleProgram.battleReward.colonyTitle.colonyIndex > -1))
                    {
                        _textDollarScoreIncome.text = MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.BattleProgram.battleReward.colonyTitle.colonyIndex].titles[MM_Client.GameManager.BattleProgram.battleReward.colonyTitle.titleIndex].income.ToString();
                    }

                    // A titleIndex of -1 hides all marks and the income panel and shows the logo
                    // with the colony's name instead, which needs colonyIndex to be a valid index
                    // into Colonies.
                    if (MM_Client.GameManager.BattleProgram.battleReward.colonyTitle.titleIndex == -1)
                    {
                        for (int i = 0; i < _sponsorTitleMark.Count; i++)
                        {
                            _sponsorTitleMark[i].SetActive(false);
                        }

                        _panelIncome.SetActive(false);
                        _tournamentLogo.SetActive(true);
                        _tournamentColonyName.text = MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.BattleProgram.battleReward.colonyTitle.colonyIndex].name;
                    }
                    else
                    {
                        for (int i = 0; i < _sponsorTitleMark.Count; i++)
                        {
                            // Shows the single mark whose child index equals colonyIndex; for
                            // example, colonyIndex 2 turns on only child 2.
                            if (MM_Client.GameManager.BattleProgram.battleReward.colonyTitle.colonyIndex == i)
                                _sponsorTitleMark[i].SetActive(true);
                            else
                                _sponsorTitleMark[i].SetActive(false);
                        }
                    }
                }
            }
            else if (MM_Client.GameManager.BattleProgram.battleReward.battleType == Enumerators.BattleType.TURNAMENT)
            {
                // Tournament fights hide the time panel and the repair button. They need
                // colonyTitle and a valid colonyIndex, which are used here without checks.
                _panelTime.SetActive(false);
                _buttonRepair.gameObject.SetActive(false);
                // The round text comes from the colony's tournament round, for example "ROUND 3
                // STARTS IN".
                _textRound.text = "ROUND " + MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.BattleProgram.battleReward.colonyTitle.colonyIndex].tournament.round + " STARTS IN";
                // A positive time until nextRoundStartTime is formatted through
                // Utilites.GetTimersFormat; a zero or past start shows a fixed zero timer string.
                if ((MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.BattleProgram.battleReward.colonyTitle.colonyIndex].nextRoundStartTime - MM_Client.TimerManager.ServerTime).TotalSeconds > 0)
                {
                    _textTime.text = Utilites.GetTimersFormat(MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.BattleProgram.battleReward.colonyTitle.colonyIndex].nextRoundStartTime - MM_Client.TimerManager.ServerTime, 27);
                }
                else
                {
                    _textTime.text = "<b>00</b>h<b> 00</b>m <b>00</b>s";
                }

                _panelIncome.SetActive(false);
                // The sponsorship title holder is hidden here.
                _sponsorshipTitleHolder.SetActive(false);
                _tournamentLogo.SetActive(true);
                _tournamentColonyName.text = MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.BattleProgram.battleReward.colonyTitle.colonyIndex].name;

                // When a tournament message id is cached and resolves to a TurnamentRoundResult,
                // the headline is replaced with the round won or lost; a missing message or
                // another message type keeps CheckInfo's headline.
                if (!string.IsNullOrEmpty(MM_Client.GameManager.MessageTournamentCache))
                {
                    TurnamentRoundResult _message = MM_Client.PlayerManager.GetPlayerData.globalMassagesPack.GetMessageById(MM_Client.GameManager.MessageTournamentCache) as TurnamentRoundResult;

                    if (MM_Client.GameManager.BattleProgram.winer == MM_Client.PlayerManager.GetPlayerData.playerName)
                    {
                        if (_message != null)
                        {
                            _textTitle.text = "WON ROUND " + _message.currentRound;
                        }
                    }
                    else
                    {
                        if (_message != null)
                        {
                            _textTitle.text = "<color=#ff0000ff>YOU LOST ROUND " + _message.currentRound + "</color>";
                        }
                    }
                }

                // Tournament fights never offer a rematch, even when CheckInfo turned the button
                // on.
                _buttonRematch.gameObject.SetActive(false);
            }
            else if (MM_Client.GameManager.BattleProgram.battleReward.battleType == Enumerators.BattleType.INVITE)
            {
                // Invite fights hide the logo and the time panel, and show a title mark and income
                // only for the reward's colony when a title index is set.
                _tournamentLogo.SetActive(false);
                _panelTime.SetActive(false);

                if (MM_Client.GameManager.BattleProgram.battleReward.colonyTitle != null)
                {
                    _panelIncome.SetActive(true);

                    // Same guarded income read as in the PVP branch.
                    if ((MM_Client.GameManager.BattleProgram.battleReward.colonyTitle.titleIndex > -1) && (MM_Client.GameManager.BattleProgram.battleReward.colonyTitle.colonyIndex > -1))
                    {
                        _textDollarScoreIncome.text = MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.BattleProgram.battleReward.colonyTitle.colonyIndex].titles[MM_Client.GameManager.BattleProgram.battleReward.colonyTitle.titleIndex].income.ToString();
                    }

                    // At most one mark is shown: the child at colonyIndex, and only when
                    // titleIndex is not -1.
                    for (int i = 0; i < _sponsorTitleMark.Count; i++)
                    {
                        if (MM_Client.GameManager.BattleProgram.battleReward.colonyTitle.colonyIndex == i)
                        {
                            if (MM_Client.GameManager.BattleProgram.battleReward.colonyTitle.titleIndex != -1)
                            {
                                _sponsorTitleMark[i].SetActive(true);
                            }
                            else
                            {
                                _sponsorTitleMark[i].SetActive(false);
                            }
                        }
                        else
                        {
                            _sponsorTitleMark[i].SetActive(false);
                        }
                    }
                    // Income widgets are turned back on here because CheckInfo may have hidden
                    // them in a loss branch.
                    if (MM_Client.GameManager.BattleProgram.battleReward.colonyTitle.titleIndex != -1)
                    {
                        _panelIncome.SetActive(true);
                        _text_PerHour.gameObject.SetActive(true);
                        _text_Income.gameObject.SetActive(true);
                        _textDollarScoreIncome.gameObject.SetActive(true);
                        _image_DollarIconSmall.gameObject.SetActive(true);
                    }
                    else
                    {
                        _panelIncome.SetActive(false);
                    }
                }
                else
                {
                    _panelTime.SetActive(false);
                    _panelIncome.SetActive(false);
                }

                // Sets the invite headline and the income label colours, overriding what CheckInfo
                // chose for the same widgets.
                if (MM_Client.GameManager.BattleProgram.winer == MM_Client.PlayerManager.GetPlayerData.playerName)
                {
                    _textTitle.text = "INVITE-A-FIGHT CHALLENGE WON!";
                    _text_PerHour.color = Color.white;
                    _text_Income.color = Color.white;
                    _text_Income.text = "INCOME";
                    _textDollarScoreIncome.color = Color.white;
                }
                else
                {
                    _textTitle.text = "<color=#ff0000ff>INVITE-A-FIGHT CHALLENGE LOST!</color>";
                    _text_PerHour.color = Color.red;
                    _text_Income.text = "INCOME LOST";
                    _text_Income.color = Color.red;
                    _textDollarScoreIncome.color = Color.red;
                }

                _buttonRematch.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Handler for the timer manager's ServerTimeUpdate while the page is shown. It rewrites
        /// the round countdown only while the time panel is active in the hierarchy, so it does
        /// nothing while the page or the panel is hidden.
        /// </summary>
        private void OnServerTimeUpdate(DateTime serverTime)
        {
            if (_panelTime.activeInHierarchy)
            {
                // Same clamp as the tournament branch: a start 30 seconds after serverTime is
                // formatted, while one at or before it shows the zero string. Both read
                // battleReward.colonyTitle and colonyIndex without checks.
                if ((MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.BattleProgram.battleReward.colonyTitle.colonyIndex].nextRoundStartTime - serverTime).TotalSeconds > 0)
                {
                    _textTime.text = Utilites.GetTimersFormat(MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.BattleProgram.battleReward.colonyTitle.colonyIndex].nextRoundStartTime - serverTime, 27);
                }
                else
                {
                    _textTime.text = "<b>00</b>h<b> 00</b>m <b>00</b>s";
                }
            }
        }
    }
}
