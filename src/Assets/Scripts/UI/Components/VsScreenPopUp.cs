/*
 * Drives the pre-fight versus popup. Init looks up the widgets under the page found by name, wires
 * the click handlers and hides the page. Show then fills the page in order: CheckInfo sets names,
 * wager state and button state, SetTargetTitleLogo switches between sponsorship and boss branding,
 * SetGemsAndDollorPrize writes the prize and entry fee, and music is scheduled. Each button
 * handler plays a sound, enables its click animation and hands off to a matching Cont method
 * through the timer manager, where the real work happens. Boss fights are told apart throughout by
 * the enemy bird's owner name being "BOSS".
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CockFighter.Client{
    /// <summary>
    /// Init must run before Show or Hide, because every field is filled there and the constructor
    /// does nothing.
    /// </summary>
    public class VsScreenPopUp : UIElement
    {
        private GameObject _canvas;

        /// <summary>
        /// The confirm-wager overlay (Panel_AcceptWager). It is opened by OnClickAcceptWagerCont
        /// and closed by cancel, by accept, by clicking its fade, and by every CheckInfo.
        /// </summary>
        private GameObject _panelSetRisk;
        /// <summary>
        /// The optional wager panel inside the centre panel. CheckInfo hides it for boss fights.
        /// </summary>
        private GameObject _panelWager;
        private GameObject _page;

        /// <summary>
        /// Shown only for boss fights, in place of the per-colony title logos.
        /// </summary>
        private GameObject _bossColonyLogo;

        /// <summary>
        /// These three objects, together with _incomeValue, make up the income line that is hidden
        /// for boss fights.
        /// </summary>
        private GameObject _textIncome;
        private GameObject _textPerHour;
        private GameObject _imageDollor;

        private Button _buttonChangeBird;
        private Button _buttonViewMatchupStats;
        private Button _buttonFight;
        private Button _buttonAcceptRisk;

        private Button _buttonCancel;
        private Button _buttonAcceptWager;

        private Image _imageFadeConfirmWagerPopup;
        private Image _imageFade;

        private Image _imageSponsorCard;

        private Text _incomeValue;

        private Text _textSponsorCardScore;        // Sponsorhip Card Score;
        private Text _textDollarScore;
        private Text _textFcScore;
        private Text _textTitle;
        private Text _textPlayerName;               // Player Name
        private Text _textOpponentName;             // Opponent Name 
        private Text _textAccepted;

        /// <summary>
        /// Shows the wager amount on the confirm overlay; OnClickAcceptWagerCont fills it before
        /// opening the overlay.
        /// </summary>
        private Text textAcceptFCRiskValue;

        /// <summary>
        /// The entry-fee label that sits on the fight button.
        /// </summary>
        private Text textDollarScoreEntryFee;

        private Text _textBossLogoText;

        private Transform _titleLogoHolder;

        /// <summary>
        /// One child object per colony, matched by position to EnteredColonyID, so child order
        /// under the holder matters.
        /// </summary>
        private List<GameObject> _titlesLogos;
        /// <summary>
        /// Gem icons under Panel_Crystal, picked by the same position-to-colony rule as the title
        /// logos.
        /// </summary>
        private List<GameObject> _sponsorsGems;    

        private Transform _sponsorsGemsHolder;



        private BirdsPanel _panelBirdPlayer;
        private BirdsPanel _panelBirdOpponent;

        public VsScreenPopUp()
        {
        }
       
        public void Init()
        {
            _canvas = GameObject.Find("Canvas");

            _page = Utilites.Find("VsScreenPopUp");

            // Every path is relative to the page. Transform.Find returns null for a missing child,
            // so a renamed object makes the chained GetComponent throw here.
            _buttonChangeBird = _page.transform.Find("Panel_Center/Button_ChangeBird").GetComponent<Button>();
            _buttonViewMatchupStats = _page.transform.Find("Panel_Center/Button_ViewMatchupStats").GetComponent<Button>();
            _buttonFight = _page.transform.Find("Panel_Center/Button_Fight").GetComponent<Button>();

            _buttonAcceptWager = _page.transform.Find("Panel_Center/Panel_OptionalWager/Button_AcceptWager")
                .GetComponent<Button>();

            _panelBirdPlayer =
                new BirdsPanel(_page.transform.Find("Panel_Center/Image_BirdBackYou/Panel_Bird").gameObject);
            _panelBirdOpponent =
                new BirdsPanel(_page.transform.Find("Panel_Center/Image_BirdBackOpponent/Panel_Bird").gameObject);

            _imageSponsorCard =
                _page.transform.Find("Panel_Center/Panel_Crystal/Image_CrystalOn").GetComponent<Image>();

            _incomeValue = _page.transform.Find("Panel_Center/Text_DollarScoreIncome").GetComponent<Text>();

            _textSponsorCardScore = _page.transform.Find("Panel_Center/Text_SponsorCardScore").GetComponent<Text>();
            _textDollarScore = _page.transform.Find("Panel_Center/Text_DollarScore").GetComponent<Text>();
            _textFcScore = _page.transform.Find("Panel_Center/Panel_OptionalWager/Text_FcScore").GetComponent<Text>();
            
            _textTitle = _page.transform.Find("Panel_Center/Text_Title").GetComponent<Text>();
            _textPlayerName = _page.transform.Find("Panel_Center/Text_NameYou").GetComponent<Text>();
            _textOpponentName = _page.transform.Find("Panel_Center/Text_NameOpponent").GetComponent<Text>();
            textDollarScoreEntryFee =
                _page.transform.Find("Panel_Center/Button_Fight/Text_DollarScoreEntryFee").GetComponent<Text>();

            _imageFade = _page.transform.Find("Image_Fade").GetComponent<Image>();

            _panelSetRisk = _page.transform.Find("Panel_AcceptWager").gameObject;
            _panelWager = _page.transform.Find("Panel_Center/Panel_OptionalWager").gameObject;

            _buttonAcceptRisk = _panelSetRisk.transform.Find("Button_Accept").GetComponent<Button>();
            _buttonCancel = _panelSetRisk.transform.Find("Button_Cancel").GetComponent<Button>();

            _imageFadeConfirmWagerPopup = _panelSetRisk.transform.Find("Image_Fade").GetComponent<Image>();

            _textAccepted = _page.transform.Find("Panel_Center/Panel_OptionalWager/Text_Accepted").GetComponent<Text>();
            // The space in "Text FC_Value" is part of the object name being looked up.
            textAcceptFCRiskValue = _panelSetRisk.transform.Find("Text FC_Value").GetComponent<Text>();

            _textIncome = _page.transform.Find("Panel_Center/Text_Income").gameObject;
            _textPerHour = _page.transform.Find("Panel_Center/Text_PerHour").gameObject;
            _imageDollor = _page.transform.Find("Panel_Center/Image_DollarIconSmall").gameObject;

            _bossColonyLogo = _page.transform.Find("Panel_Center/BossTitleLogo").gameObject;

            _textBossLogoText = _page.transform.Find("Panel_Center/BossTitleLogo/Image_ColonyWestworeIcon/Text_ColonyName").GetComponent<Text>();

            // A click on the confirm overlay's own fade closes only that overlay, leaving the
            // versus page open.
            EventTrigger triggerFadeConfirmWagerPopup = _imageFadeConfirmWagerPopup.gameObject.AddComponent<EventTrigger>();
            EventTrigger.Entry entryFadeConfirmWagerPopup = new EventTrigger.Entry
            {
                eventID = EventTriggerType.PointerClick
            };

            entryFadeConfirmWagerPopup.callback.AddListener((eventData) => { _panelSetRisk.SetActive(false); });
            triggerFadeConfirmWagerPopup.triggers.Add(entryFadeConfirmWagerPopup);

            EventTrigger triggerFade = _imageFade.gameObject.AddComponent<EventTrigger>();
            EventTrigger.Entry entryFade = new EventTrigger.Entry
            {
                eventID = EventTriggerType.PointerClick
            };

            // Clicks on the main fade are ignored during the tutorial. Afterwards they close the
            // page, and for non-boss fights they open the colony sponsorship fight popup.
            entryFade.callback.AddListener((eventData) =>
            {
                if (MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
                {
                    Hide();

                    if (MM_Client.GameManager.enemyBirdForFight.ownerName != "BOSS")
                    {
                        MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_COLONY_SPONSORSHIP_FIGHT);
                    }
                }
            });
            triggerFade.triggers.Add(entryFade);


            _buttonChangeBird.onClick.AddListener(OnClickChangeBird);
            _buttonViewMatchupStats.onClick.AddListener(OnClickViewMatchupStats);
            _buttonFight.onClick.AddListener(OnClickFight);
            _buttonAcceptWager.onClick.AddListener(OnClickAcceptWager);
            _buttonAcceptRisk.onClick.AddListener(OnClicButtonkAcceptRisk);
            _buttonCancel.onClick.AddListener(OnClicButtonkCancel);


            // The click animations stay off until a handler enables them on press.
            _buttonChangeBird.GetComponent<ButtonClickAnim>().enabled = false;
            _buttonViewMatchupStats.GetComponent<ButtonClickAnim>().enabled = false;
            _buttonFight.GetComponent<ButtonClickAnim>().enabled = false;
            _buttonAcceptWager.GetComponent<ButtonClickAnim>().enabled = false;
            _buttonAcceptRisk.GetComponent<ButtonClickAnim>().enabled = false;
            _buttonCancel.GetComponent<ButtonClickAnim>().enabled = false;

            _titleLogoHolder = _page.transform.Find("Panel_Center/Image_SponsorshipTitleIconHolder");

            _titlesLogos = new List<GameObject>();

            // The children are collected once here, so logos added later are not seen by
            // SetTargetTitleLogo.
            for (int i = 0; i < _titleLogoHolder.childCount; i++)
            {
                _titlesLogos.Add(_titleLogoHolder.GetChild(i).gameObject);
            }
            
            _sponsorsGemsHolder = _page.transform.Find("Panel_Center/Panel_Crystal");

            _sponsorsGems = new List<GameObject>();

            for (int i = 0; i < _sponsorsGemsHolder.childCount; i++)
            {
                _sponsorsGems.Add(_sponsorsGemsHolder.GetChild(i).gameObject);
            }


            // Hide also stops any pending music timer, so the page starts closed and silent.
            Hide();
        }

        private void SetTargetTitleLogo()
        {
            Bird birdEnemy = MM_Client.GameManager.enemyBirdForFight;

            // For a title holder, the income line and the colony title logo are shown. For the
            // boss, these are swapped for the boss logo carrying the colony's name.
            if (birdEnemy.ownerName != "BOSS")
            {
                _incomeValue.gameObject.SetActive(true);
                _textIncome.SetActive(true);
                _textPerHour.SetActive(true);
                _imageDollor.SetActive(true);
                _titleLogoHolder.gameObject.SetActive(true);
                _bossColonyLogo.SetActive(false);
                
                // Only the logo whose index equals EnteredColonyID is enabled. With ID 2, child 2
                // shows and the rest hide; an ID past the list leaves them all hidden.
                for (int i = 0; i < _titlesLogos.Count; i++)
                {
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
            else
            {
                _incomeValue.gameObject.SetActive(false);
                _textIncome.SetActive(false);
                _textPerHour.SetActive(false);
                _imageDollor.SetActive(false);
                _bossColonyLogo.SetActive(true);
                _titleLogoHolder.gameObject.SetActive(false);

                // Colonies is indexed directly by EnteredColonyID, so an ID outside the list
                // throws here.
                _textBossLogoText.text = MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].name;

                for (int i = 0; i < _titlesLogos.Count; i++)
                {
                    _titlesLogos[i].SetActive(false);
                }
            }
            
        }

        public void Update()
        {
        }

        public void Show()
        {
            _page.SetActive(true);

            // CheckInfo runs first because it activates or hides the wager panel and sets the
            // wager text, which SetGemsAndDollorPrize then overwrites with the same value.
            CheckInfo();

            SetTargetTitleLogo();
            
            SetGemsAndDollorPrize();

            // The music starts after a timer rather than at once. Hide stops this timer, so
            // closing the page before it fires plays nothing.
            MM_Client.TimerManager.AddTimer(PlaySoundDelay, null, 0.5f);
        }

        private void PlaySoundDelay(object[] obj)
        {
            // Music is started only when it is not already playing, so reopening the popup does
            // not restart the track.
            if (MM_Client.SoundManager.CheckIsMusicPlaying(Enumerators.MusicCode.None) == false)
            {
                MM_Client.SoundManager.PlayMusic(Enumerators.MusicCode.None, true);
            }
        }

        private void CheckInfo()
        {
            // Fight is disabled when the current bird has no program. During the tutorial this
            // state is left as it was.
            if (MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
            {
                if (MM_Client.PlayerManager.GetCurrentBird.program == null)
                {
                    _buttonFight.interactable = false;
                }
                else
                {
                    _buttonFight.interactable = true;
                }
            }

            // The confirm overlay is always closed when the page is refreshed.
            _panelSetRisk.SetActive(false);

            Bird birdEnemy = MM_Client.GameManager.enemyBirdForFight;

            if (birdEnemy.ownerName == "BOSS")
            {
                _textOpponentName.text = birdEnemy.ownerName;
                _textTitle.text = "CHAMPIONSHIP TITLE FIGHT!";
                _panelWager.SetActive(false);
            }
            else
            {
                _panelWager.SetActive(true);
                _textTitle.text = "SPONSORSHIP TITLE FIGHT!";
                // The title being fought for is looked up by entered colony and entered title
                // index; bad indexes throw.
                Title title = MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].titles[MM_Client.GameManager.EnteredTitle];

                _incomeValue.text = title.income.ToString();

                // Disabled when the holder's wager exceeds the player's FC; for example, a wager
                // of 50 against 40 FC gives false. The tutorial block at the end of this method
                // assigns this property again.
                _buttonAcceptWager.interactable = title.titleHolder.wager > MM_Client.PlayerManager.GetPlayerData.FC ? false : true ;

                _textFcScore.text = title.titleHolder.wager.ToString();

                // There are three outcomes. A positive wager not yet accepted shows the accept
                // button. A positive wager already accepted shows the accepted text. A wager of
                // zero or less shows neither.
                if (title.titleHolder.wager > 0 && title.isWagerAccepted == false)
                {
                    _buttonAcceptWager.gameObject.SetActive(true);
                    _textAccepted.gameObject.SetActive(false);
                }
                else
                {
                    _buttonAcceptWager.gameObject.SetActive(false);
                    _textAccepted.gameObject.SetActive(true);

                    if (title.titleHolder.wager <= 0)
                    {
                        _textAccepted.gameObject.SetActive(false);
                    }
                }

                // For non-boss fights the opponent name comes from the title holder, not from the
                // enemy bird.
                _textOpponentName.text = title.titleHolder.playerName;
            }

            if (MM_Client.PlayerManager.GetPlayerData.isTutorComplete == false)
            {
                // During the tutorial the player's bird is healed to full, which lets it pass the
                // health check used outside the tutorial.
                MM_Client.PlayerManager.GetCurrentBird.currentHealth = MM_Client.PlayerManager.GetCurrentBird.maxHealth;
            }

            // The enemy is always reset to full health before its stats are drawn.
            birdEnemy.currentHealth = birdEnemy.maxHealth;

            _panelBirdPlayer.SetBirdStat(MM_Client.PlayerManager.GetCurrentBird);
            _panelBirdOpponent.SetBirdStat(birdEnemy);

            _textPlayerName.text = MM_Client.PlayerManager.GetPlayerData.playerName;

            // After the tutorial the change-bird, matchup and accept-wager buttons are made
            // interactable, whatever the FC check above gave. OnClicButtonkAcceptRiskCont checks
            // FC again when the wager is confirmed. During the tutorial all three are locked.
            if (MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
            {
                _buttonChangeBird.interactable = true;
                _buttonViewMatchupStats.interactable = true;
                _buttonAcceptWager.interactable = true;
            }
            else
            {
                _buttonChangeBird.interactable = false;
                _buttonViewMatchupStats.interactable = false;
                _buttonAcceptWager.interactable = false;
            }
        }

        public void Hide()
        {
            MM_Client.TimerManager.StopTimer(PlaySoundDelay);

            _page.SetActive(false);
        }
        
        private void SetGemsAndDollorPrize()
        {

            if (MM_Client.GameManager.enemyBirdForFight.ownerName != "BOSS")
            {
                SetGemIcon();

                _textSponsorCardScore.text = "X" + 1;

                // The cast applies before the multiply, so any fraction in income is dropped
                // first. The entry fee is income times 3, the same amount OnClickFightCont
                // charges.
                int income = (int)MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].titles[MM_Client.GameManager.EnteredTitle].income * 3;

                // The prize is twice the fee, and values above 999 are shown as whole thousands by
                // integer division. For income 400, the fee is 1200 and shows "1K", and the prize
                // is 2400 and shows "2K".
                _textDollarScore.text = income * 2  > 999 ? (income*2/1000) + "K" : (income*2).ToString();

                textDollarScoreEntryFee.text = income > 999 ? (income/1000).ToString() + "K" : income.ToString();

                _textFcScore.text = MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].titles[MM_Client.GameManager.EnteredTitle].titleHolder.wager.ToString();
            }
            else
            {
                SetGemIcon();

                // For the boss, the prize is income times 12 and the fee is half of it, income
                // times 6, which matches the boss charge in OnClickFightCont. For income 100, the
                // prize shows "1K" and the fee shows "600".
                int income = (int)MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].titles[MM_Client.GameManager.EnteredTitle].income * 12;

                _textDollarScore.text = income > 999 ? (income / 1000).ToString() + "K" : income.ToString();

                textDollarScoreEntryFee.text = income / 2 > 999 ? (income / 2 / 1000).ToString() + "K" : (income/2).ToString();

                _textSponsorCardScore.text = "X" + 3;

                _textFcScore.text = "0";
            }
        }

        private void SetGemIcon()
        {
            // Shows only the gem whose index equals EnteredColonyID, the same rule as the title
            // logos.
            for (int i = 0; i < _sponsorsGems.Count; i++)
            {
                if (MM_Client.GameManager.EnteredColonyID == i)
                {
                    _sponsorsGems[i].SetActive(true);
                }
                else
                {
                    _sponsorsGems[i].SetActive(false);
                }
            }
        }

        private void OnClickChangeBird()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            _buttonChangeBird.GetComponent<ButtonClickAnim>().enabled = true;

            // The rest of the click runs in OnClickChangeBirdCont when the timer fires; Dispose
            // stops this timer.
            MM_Client.TimerManager.AddTimer(OnClickChangeBirdCont, null, 0.2f);
        }

        private void OnClickChangeBirdCont(object[] param)
        {
            // Before switching to the workshop bird-stats state, the game manager is handed this
            // page list and the globe state as the last pages.
            MM_Client.GameManager.SetLastPages(new List<Enumerators.UIElementEnum>
            {
                Enumerators.UIElementEnum.POPUP_VS_SCREEN,
                Enumerators.UIElementEnum.POPUP_INFORMATION_ABOUT_COLONY_CHOSEN,
                Enumerators.UIElementEnum.PAGE_COLONY_VIEW,
                Enumerators.UIElementEnum.POPUP_MENU,
            }, Enumerators.ApplicationState.STATE_MENU_GLOBE);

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
            // Hands the current bird and the enemy bird to the player manager's matchup display.
            MM_Client.PlayerManager.ShowMatchupStuts(MM_Client.PlayerManager.GetCurrentBird, MM_Client.GameManager.enemyBirdForFight);
        }
        
        private void OnClickFight()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.FightButton);
            _buttonFight.GetComponent<ButtonClickAnim>().enabled = true;

            MM_Client.TimerManager.AddTimer(OnClickFightCont, null, 0.2f);
        }

        private void OnClickFightCont(object[] param)
        {
            // After the tutorial, the checks run in this order and each failure shows its error
            // and returns. Because of that, dollars and energy are only taken once every check has
            // passed.
            if (MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
            {
                // The bird must be at exactly full health; any damage requires repair first.
                if (MM_Client.PlayerManager.GetCurrentBird.currentHealth != MM_Client.PlayerManager.GetCurrentBird.maxHealth)
                {
                    MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.NEED_REPAIR);
                    return;
                }

                if (MM_Client.PlayerManager.GetCurrentBird.IsTrainingInProgress()
                    || MM_Client.PlayerManager.GetCurrentBird.isReserved !=
                    Enumerators.Reserved.NONE)
                {
                    MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.BIRD_IS_RESERVED);
                    return;
                }

                // Bird types at or above 4 plus the colony ID are rejected. In colony 0, type
                // values 4 and up fail; in colony 2, values 6 and up fail.
                if (MM_Client.PlayerManager.GetCurrentBird.birdType >= (Enumerators.BirdType)(4 + MM_Client.GameManager.EnteredColonyID))
                {
                    MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.THIS_BIRD_IS_TOO_STRONG);
                    return;
                }

                // First the bird's total power must be able to cover the program's energy cost at
                // all. Then its current power must cover the cost right now.
                if (MM_Client.PlayerManager.GetCurrentBird.power < MM_Client.PlayerManager.GetCurrentBird.program.totalEnergyCost)
                {
                    MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.CREATE_NEW_FIGHT_PROGRAM);
                    return;
                }

                if (MM_Client.PlayerManager.GetCurrentBird.currentPower < MM_Client.PlayerManager.GetCurrentBird.program.totalEnergyCost)
                {
                    MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.LOW_POWER_UNITS);
                    return;
                }

                if (MM_Client.GameManager.enemyBirdForFight.ownerName != "BOSS")
                {
                    // The charge equals the entry fee shown on the fight button, income times 3.
                    // The player must have at least that many dollars.
                    int income = (int)MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].titles[MM_Client.GameManager.EnteredTitle].income * 3;

                    if (MM_Client.PlayerManager.GetPlayerData.Dollars < income)
                    {
                        MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.NO_DOLLORS);

                        return;
                    }
                    MM_Client.PlayerManager.ChangeDollarsCount(-income);
                }
                else
                {
                    // Boss fights charge income times 6, half the displayed boss prize.
                    int income = (int)MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].titles[MM_Client.GameManager.EnteredTitle].income * 6;

                    if (MM_Client.PlayerManager.GetPlayerData.Dollars < income)
                    {
                        MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.NO_DOLLORS);

                        return;
                    }
                    MM_Client.PlayerManager.ChangeDollarsCount(-income);
                }

                // Energy is taken only after the dollars are deducted. The second argument passes
                // the negation of Main.IsUseSever.
                MM_Client.PlayerManager.DecreaseEnergy(MM_Client.PlayerManager.GetCurrentBird.program.totalEnergyCost, !Main.IsUseSever);

                // WaitGame is set before the state change, and the winner is calculated after it.
                MM_Client.PlayerManager.WaitGame = true;
                MM_Client.StateManager.ChangeApplicationState(Enumerators.ApplicationState.STATE_GAME);
                MM_Client.GameManager.CalculationOfTheWinner();
            }
            else
            {
                // In the tutorial, the fight starts only at tutorial part 6, with no checks or
                // charges. Otherwise the tutorial popup is told the fight button was pressed.
                if (MM_Client.PlayerManager.GetPlayerData.tutorPart == 6)
                {
                    MM_Client.StateManager.ChangeApplicationState(Enumerators.ApplicationState.STATE_GAME);
                    MM_Client.GameManager.CalculationOfTheWinner();
                    MM_Client.GameManager.lastCoordinates = Vector2.zero;

                    MM_Client.SoundManager.StopAllMusicAndSound();
                    MM_Client.SoundManager.StopAllSoundsAdmin();

                    MM_Client.SoundManager.StopAllMusicAndSound();
                    MM_Client.SoundManager.StopAllSoundsAdmin();
                }
                else
                {
                    ((TutorialPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_TUTORIAL)).AfterFirstPressFight();
                }
            }
        }
        
        private void OnClickAcceptWager()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            _buttonAcceptWager.GetComponent<ButtonClickAnim>().enabled = true;

            MM_Client.TimerManager.AddTimer(OnClickAcceptWagerCont, null, 0.2f);
        }

        private void OnClickAcceptWagerCont(object[] param)
        {
            if (MM_Client.GameManager.enemyBirdForFight.ownerName != "BOSS")
            {
                // Shows the title holder's wager on the confirm overlay; for the boss it shows 0.
                textAcceptFCRiskValue.text = MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].titles[MM_Client.GameManager.EnteredTitle].titleHolder.wager.ToString();
            }
            else
            {
                textAcceptFCRiskValue.text = "0";
            }

            _panelSetRisk.SetActive(true);
        }

        private void OnClicButtonkAcceptRisk()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            _buttonAcceptRisk.GetComponent<ButtonClickAnim>().enabled = true;

            MM_Client.TimerManager.AddTimer(OnClicButtonkAcceptRiskCont, null, 0.2f);
        }

        private void OnClicButtonkAcceptRiskCont(object[] param)
        {
            Title title = MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].titles[MM_Client.GameManager.EnteredTitle];

            // The player must hold at least the wager in FC, or the error is shown and nothing
            // changes.
            if (MM_Client.PlayerManager.GetPlayerData.FC < title.titleHolder.wager)
            {
                MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.NOT_ENOUGH_FC);
                return;
            }

            if (MM_Client.GameManager.enemyBirdForFight.ownerName != "BOSS" )
            {
                if (MM_Client.PlayerManager.GetPlayerData.FC < title.titleHolder.wager)
                {
                    MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.NOT_ENOUGH_FC);

                    return;
                }
            }

            // The flag is set on the shared Title object, so the next CheckInfo shows the accepted
            // text instead of the button. The FC wager is then deducted, but only for non-boss
            // fights.
            title.isWagerAccepted = true;

            MM_Client.PlayerManager.ChangeFCCount( MM_Client.GameManager.enemyBirdForFight.ownerName != "BOSS" ? -title.titleHolder.wager : 0 );

            _panelSetRisk.SetActive(false);
            _buttonAcceptWager.gameObject.SetActive(false);
            _textAccepted.gameObject.SetActive(true);
        }
        private void OnClicButtonkCancel()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);
            _buttonCancel.GetComponent<ButtonClickAnim>().enabled = true;

            MM_Client.TimerManager.AddTimer(OnClicButtonkCancelCont, null, 0.2f);
        }

        private void OnClicButtonkCancelCont(object[] param)
        {
            // Cancel only closes the overlay; the wager stays unaccepted and no FC is taken.
            _panelSetRisk.SetActive(false);
        }
        
        /// <summary>
        /// Stops every pending continuation and the music timer, so none of them fires after
        /// teardown.
        /// </summary>
        public void Dispose()
        {
            MM_Client.TimerManager.StopTimer(OnClicButtonkCancelCont);
            MM_Client.TimerManager.StopTimer(OnClicButtonkAcceptRiskCont);

            MM_Client.TimerManager.StopTimer(OnClickAcceptWagerCont);

            MM_Client.TimerManager.StopTimer(OnClickChangeBirdCont);

            MM_Client.TimerManager.StopTimer(OnClickFightCont);

            MM_Client.TimerManager.StopTimer(OnClickViewMatchupStatsCont);

            MM_Client.TimerManager.StopTimer(PlaySoundDelay);
        }
    }
}
