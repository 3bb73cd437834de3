/*
 * Drives a globe screen with five colony panels spaced 72 degrees apart around the planet's
 * vertical axis. Init finds the scene objects and builds one ColonyPanel per colony. Show
 * subscribes to player, timer and title-holder events, may open popups, and sets the start angle
 * from the entered colony; Hide removes those subscriptions through Dispose. Update turns the
 * planet, either with an automatic spin or by easing toward the swipe target _finalVector, reads
 * swipes that move that target by 72 degrees, and toggles the enter button of the colony facing
 * the viewer. Countdown text is drawn by timer callbacks that UpdatePanel schedules for each
 * panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CockFighter.Client
{
    /// <summary>
    /// Holds the globe state. The auto-spin flag isRotate and the target angle _finalVector are
    /// shared by RotatePlanet, Swipe, ChangeEnterColonyButtonActivity, Show and the
    /// TimerForRoatation callback.
    /// </summary>
    public class GlobeViewPage : UIElement
    {
        private GameObject _canvas;
        /// <summary>
        /// Root object of the page. Show and Hide toggle it, and every ColonyPanel looks up its
        /// children from it.
        /// </summary>
        private GameObject _page;

        /// <summary>
        /// Does no setup. Init must run before Show or Update, because both use _planet and the
        /// panels that Init assigns.
        /// </summary>
        public GlobeViewPage()
        {

        }

        /// <summary>
        /// Transform of the "Mars_model" child. Its Y euler angle divided by 72 and rounded gives
        /// the facing colony index, e.g. 144 degrees gives 2.
        /// </summary>
        public Transform _planet;

        private Vector2 _firstPressPos;  // The first touch position.
        private Vector2 _secondPressPos; // The second touch position.
        private Vector2 _currentSwipe;   // The normalized _currentSwipe vector.
        /// <summary>
        /// Set when a press begins. A release that arrives without it is ignored by Swipe, and
        /// RotateToAngle clears it.
        /// </summary>
        private bool wasFisrtClick;
        /// <summary>
        /// True while the planet spins on its own. TimerForRoatation sets it after a delay, and a
        /// swipe or Show clears it.
        /// </summary>
        private bool isRotate;
        /// <summary>
        /// Last colony index sent to InformPopup during the automatic spin, so SetInformation runs
        /// only when the facing sector changes.
        /// </summary>
        private int lastRotationColonyIndex = 0;

        /// <summary>
        /// Slot n-1 matches the scene objects named Panel_Center{n} and the player's Colonies[n-1].
        /// </summary>
        ColonyPanel[] _colonyPanels = new ColonyPanel[5];

        /// <summary>
        /// Scene children are numbered 1 to 5, so the loop runs from 1 to 5 and stores each panel
        /// at i-1. PlayerData.Colonies needs at least five entries. The closing Hide call leaves
        /// the page inactive until Show runs.
        /// </summary>
        public void Init()
        {
            _canvas = GameObject.Find("CanvasGlobe");
            _page = Utilites.Find("GlobeViewPage", true);
            _planet = _page.transform.Find("Mars_model").transform;
            for (int i = 1; i < 6; i++)
            {
                _colonyPanels[i-1] = new ColonyPanel(_page, i.ToString());
                _colonyPanels[i-1].textColonyName.text = MM_Client.PlayerManager.GetPlayerData.Colonies[i - 1].name;
            }
            // Both popups are fetched once here. Later calls check InformPopup for null before
            // using it.
            InformPopup = (InformationAboutColonyChosenPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_INFORMATION_ABOUT_COLONY_CHOSEN);
            TutorPopup = (TutorialPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_TUTORIAL);
            Hide();
        }

        /// <summary>
        /// Order matters. The planet turns first, then Swipe may change isRotate or the target, and
        /// only then does the button check read the settled angle.
        /// </summary>
        public void Update()
        {
            RotatePlanet();
            Swipe();
            ChangeEnterColonyButtonActivity();
        }

        /// <summary>
        /// Target euler angles used when the planet is not auto-spinning. Swipe keeps its Y on
        /// multiples of 72 within 0 to 360.
        /// </summary>
        private Vector3 _finalVector = new Vector3();
        private InformationAboutColonyChosenPopUp InformPopup;
        private TutorialPopUp TutorPopup;

        /// <summary>
        /// Has two modes. Before the tutorial is complete, the tutorial popup's isRotate decides
        /// between a slow spin and easing back to zero yaw. After it, the page's own isRotate
        /// decides between a 5 deg/s spin and easing toward _finalVector. Unscaled time keeps the
        /// motion independent of Time.timeScale.
        /// </summary>
        public void RotatePlanet()
        {
            if (!MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
            {
                if (TutorPopup.isRotate)
                {
                    _planet.RotateAround(Vector2.up, Time.unscaledDeltaTime / 7.5f);
                }
                else
                {
                    // rotation.y is the quaternion's y component, not an angle. For a turn about
                    // the up axis it is zero only when there is no yaw.
                    if(_planet.rotation.y != 0f)
                    {
                        // Moves at most 150 degrees per second of unscaled time, e.g. about 2.5
                        // degrees per call at 60 calls a second.
                        _planet.rotation = Quaternion.RotateTowards(_planet.rotation, Quaternion.Euler(Vector3.zero), Time.unscaledDeltaTime * 150);
                        if (_planet.rotation.eulerAngles.magnitude < 0.3f)
                        {
                            // Rounding gives each colony a 72-degree sector centred on its
                            // multiple of 72, e.g. 143/72 = 1.99, which gives 2.
                            int index = Mathf.RoundToInt(_planet.eulerAngles.y / 72f);
                            if (!_colonyPanels[index].buttonEnterThisColony.IsActive())
                            {
                                _colonyPanels[index].buttonEnterThisColony.gameObject.SetActive(true);
                            }
                        }
                        else
                        {
                            // While the planet is still turning, every enter button is hidden, so
                            // none can be pressed in mid-turn.
                            foreach (var colony in _colonyPanels)
                            {
                                if (colony.buttonEnterThisColony.IsActive())
                                {
                                    colony.buttonEnterThisColony.gameObject.SetActive(false);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Yaw is already zero, so the page's own spin flag is dropped.
                        isRotate = false;
                    }
                }
            }
            else
            {
                if (isRotate)
                {
                    // Rotate takes degrees here, so the planet turns 5 degrees per second of
                    // unscaled time.
                    _planet.Rotate(Vector2.up, Time.unscaledDeltaTime * 5);
                    if (_planet.eulerAngles.y > 360f)
                    {
                        _planet.eulerAngles = Vector3.zero;
                    }
                    // Example: y = 100 gives 100/72 = 1.39, which rounds to 1.
                    int index = Mathf.RoundToInt(_planet.eulerAngles.y / 72f);
                    if (InformPopup != null)
                    {
                        // Refreshes the popup once on entering a new sector, not on every call.
                        if (index != lastRotationColonyIndex)
                        {
                            lastRotationColonyIndex = index;
                            InformPopup.SetInformation(index, true);
                        }
                    }
                }
                else
                {
                    // Eases toward the swipe target at up to 450 degrees per second, three times
                    // the tutorial return speed.
                    _planet.rotation = Quaternion.RotateTowards(_planet.rotation, Quaternion.Euler(_finalVector), Time.unscaledDeltaTime * 450);
                }
            }
        }

        /// <summary>
        /// Shows the facing colony's enter button only when the planet is within 0.3 of
        /// _finalVector and not auto-spinning. Otherwise it hides every enter button.
        /// </summary>
        public void ChangeEnterColonyButtonActivity()
        {
            if ((_planet.rotation.eulerAngles - _finalVector).magnitude < 0.3f && !isRotate)
            {

                // Rounding can give 5 near a full turn. Mathf.RoundToInt rounds halves to even, so
                // 324/72 = 4.5 gives 4, but 350/72 = 4.86 gives 5.
                int index = Mathf.RoundToInt(_planet.eulerAngles.y / 72f);

                if (index > 4)
                {
                    // Index 5 means the viewer is back at colony 0, which sits at both 0 and 360
                    // degrees.
                    index = index - 5;
                }

                if (InformPopup != null)
                {
                    InformPopup.SetInformation(Mathf.RoundToInt(_planet.eulerAngles.y / 72f), true);
                }

                // Once the button is shown, later calls skip this block, so the unlock check and
                // the refresh run on arrival, not on every call.
                if (!_colonyPanels[index].buttonEnterThisColony.IsActive())
                {
                    // Colony 0 is open from the start. Colony n opens only after the boss of
                    // colony n-1 is defeated, the same rule OnEvent_ChangeTitleHolder uses for the
                    // lock panel.
                    if (index == 0)
                    {
                        _colonyPanels[index].buttonEnterThisColony.gameObject.SetActive(true);
                    }
                    else if (MM_Client.PlayerManager.GetPlayerData.Colonies[index - 1].isBossDefeated)
                    {
                        _colonyPanels[index].buttonEnterThisColony.gameObject.SetActive(true);
                    }
                    // Redraws countdowns for the panels around the newly faced colony.
                    UpdatePanel(MM_Client.TimerManager.ServerTime);
                }
            }
            else
            {
                foreach (var colony in _colonyPanels)
                {
                    if (colony.buttonEnterThisColony.IsActive())
                    {
                        colony.buttonEnterThisColony.gameObject.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Runs these steps in order: the network check, popups for players past the tutorial,
        /// event subscriptions, a panel reset, the link prompt, delayed music, a title redraw, the
        /// rotation mode and the start angle. C# events add a handler again on each +=, so each
        /// Show needs a matching Hide to remove the handlers through Dispose.
        /// </summary>
        public void Show()
        {
            // When IsCanPlay is false, this asks the server to check it again.
            if (!MM_Client.NetworkManager.IsCanPlay)
            {
                MM_Client.NetworkManager.Request_CheckIsCanPlay();
            }

            if (MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
            {
                // The sponsors popup opens at most once while isShowSponsor stays false, on
                // sessions that are multiples of the configured count, e.g. 3, 6 and 9 for a count
                // of 3, and only if there is at least one sponsor card.
                if (!MM_Client.PlayerManager.isShowSponsor)
                {
                    if (MM_Client.PlayerManager.GetPlayerData.SessionsCounter % Main.SessionsOpenSponsorsPopUp == 0 && MM_Client.PlayerManager.GetPlayerData.sponsorsCards.Count > 0)
                    {
                        MM_Client.PlayerManager.isShowSponsor = true;
                        MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_GO_TO_SPONSORS);
                    }
                }

                if (!MM_Client.PlayerManager.isShowAdditionalPurchases)
                {
                    // A LastPurchasedTime of default(DateTime) means nothing was bought, so the
                    // one-time-offer cadence applies. Otherwise the else-if branch needs 14 days
                    // since the last purchase plus the limited-offer cadence.
                    if (MM_Client.PlayerManager.LastPurchasedTime == default(DateTime))
                    {
                        if (MM_Client.PlayerManager.GetPlayerData.SessionsCounter % Main.SessionsOpenOneTimeOfferPopUp == 0)
                        {
                            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_ADDITIONAL_PURCHASES);
                        }
                    }
                    else if (MM_Client.TimerManager.ServerTime - MM_Client.PlayerManager.LastPurchasedTime >= new TimeSpan(14, 0, 0, 0, 0) && MM_Client.PlayerManager.GetPlayerData.SessionsCounter % Main.SessionsOpenLimitedOfferPopUp == 0)
                    {
                        MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_ADDITIONAL_PURCHASES);
                    }

                    if (MM_Client.PlayerManager.LastPurchasedTime != default(DateTime) && MM_Client.PlayerManager.GetPlayerData.SessionsCounter % Main.SessionsOpenLimitedOfferPopUp == 0)
                    {
                        MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_ADDITIONAL_PURCHASES);
                    }
                }
            }

            MM_Client.PlayerManager.ChangeTournamentEvent += ChangeTournamentPanels;
            MM_Client.TimerManager.ServerTimeUpdate += OnServerTimeUpdate;
            MM_Client.GameManager.Event_ChangeTitleHolder += OnEvent_ChangeTitleHolder;

            // Called with null because the handler ignores its argument. It sets the standings
            // buttons, then calls UpdatePanel and redraws the titles.
            ChangeTournamentPanels(null);

            // Entry and wager panels start hidden. Draw reopens them according to the tournament
            // round.
            foreach (var colony in _colonyPanels)
            {
                colony.panelEnterTournament.SetActive(false);
                colony.panelWager.SetActive(false);
            }

            CheckLinkDeviceShowing();


            // Unlocks swiping. Swipe returns early and marks offClick while this flag is set.
            MM_Client.GameManager.isLockSwipeForGlobe = false;
            MM_Client.SoundManager.StopAllMusicAndSound();
            // Music starts 0.5 s after everything is stopped, through the MusicDaley callback.
            MM_Client.TimerManager.AddTimer(MusicDaley, null, 0.5f);
            OnEvent_ChangeTitleHolder();

            // During the tutorial before part 1, the planet spins and colony 0's enter button is
            // hidden.
            if (!MM_Client.PlayerManager.GetPlayerData.isTutorComplete && MM_Client.PlayerManager.GetPlayerData.tutorPart < 1)
            {
                isRotate = true;
                _colonyPanels[0].buttonEnterThisColony.gameObject.SetActive(false);
            }
            else
            {
                isRotate = false;
            }
            // The stop comes before the add, so only one TimerForRoatation is pending. One second
            // later it sets isRotate to true.
            MM_Client.TimerManager.StopTimer(TimerForRoatation);
            MM_Client.TimerManager.AddTimer(TimerForRoatation, null, 1f);
            // The planet starts facing the entered colony, e.g. ID 3 gives 216 degrees. The target
            // is set to the same angle, so there is no easing on open.
            _planet.eulerAngles = new Vector3(0, MM_Client.GameManager.EnteredColonyID * 72);
            _finalVector = _planet.eulerAngles;
            // Seeds the swipe start with the current pointer position.
            _firstPressPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            _page.SetActive(true);
        }

        /// <summary>
        /// Snaps the planet and its target to the entered colony. Clearing wasFisrtClick means a
        /// release whose press came before this call is not treated as a swipe.
        /// </summary>
        public void RotateToAngle()
        {
            _planet.eulerAngles = new Vector3(0, MM_Client.GameManager.EnteredColonyID * 72);
            _finalVector = _planet.eulerAngles;
            wasFisrtClick = false;
        }

        /// <summary>
        /// Timer callback. It starts the MusicCode.None track only if that track is not already
        /// playing.
        /// </summary>
        private void MusicDaley(object obj)
        {
            if (!MM_Client.SoundManager.CheckIsMusicPlaying(Enumerators.MusicCode.None))
                MM_Client.SoundManager.PlayMusic(Enumerators.MusicCode.None);
        }

        /// <summary>
        /// The two arguments are not read. Every panel is redrawn from current player data, which
        /// is why Show and ChangeTournamentPanels can call it with no arguments.
        /// </summary>
        public void OnEvent_ChangeTitleHolder(PlayerLight oldHolder = null, PlayerLight newHolder = null)
        {
            for (int i = 0; i < _colonyPanels.Length; i++)
            {
                // Once the boss is beaten and the tutorial is done, the panel shows the tournament
                // holder. It uses a cyan background with green text when the player holds the
                // title, and red with cyan otherwise.
                if (MM_Client.PlayerManager.GetPlayerData.Colonies[i].isBossDefeated && MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
                {
                    _colonyPanels[i].image_HeldNameBackground.color = MM_Client.PlayerManager.GetPlayerData.Colonies[i].tournament.holder.playerName == MM_Client.PlayerManager.GetPlayerData.playerName ? Color.cyan : Color.red;
                    _colonyPanels[i].textHolderName.color = MM_Client.PlayerManager.GetPlayerData.Colonies[i].tournament.holder.playerName == MM_Client.PlayerManager.GetPlayerData.playerName ? Color.green : Color.cyan;
                    _colonyPanels[i].textHolderName.text = MM_Client.PlayerManager.GetPlayerData.Colonies[i].tournament.holder.playerName;
                    _colonyPanels[i].textHolding.text = "Has Been Colony Champ:";
                    // Holding time is the server time minus holderHoldingTime, formatted by
                    // Utilites.GetTimersFormat.
                    _colonyPanels[i].textHoldingTime.text = Utilites.GetTimersFormat(MM_Client.TimerManager.ServerTime - MM_Client.PlayerManager.GetPlayerData.Colonies[i].tournament.holderHoldingTime, 60, "#FFFFFFFF", "#FFFFFFFF");
                    _colonyPanels[i].panel_NextRound.SetActive(true);
                    _colonyPanels[i].textBirdScore.text = MM_Client.PlayerManager.GetPlayerData.Colonies[i].tournament.holder.holdingBirdExemplar.overallRating.ToString();
                }
                else
                {
                    // Before the boss falls, the panel shows the boss bird's name and rating, with
                    // no holding time and no next-round panel.
                    _colonyPanels[i].image_HeldNameBackground.color = Color.red;
                    _colonyPanels[i].textHolding.text = "Currently holds this title";
                    _colonyPanels[i].textHoldingTime.text = String.Empty;
                    _colonyPanels[i].panel_NextRound.SetActive(false);
                    _colonyPanels[i].textHolderName.text = MM_Client.PlayerManager.GetPlayerData.Colonies[i].boss.birdName;
                    _colonyPanels[i].textBirdScore.text = MM_Client.PlayerManager.GetPlayerData.Colonies[i].boss.overallRating.ToString();
                }

                // A set tournamentOpponent switches the panel from the enter button to the exit
                // button.
                bool isUserHisNextRoundOpponent = MM_Client.PlayerManager.GetPlayerData.Colonies[i].tournamentOpponent != null;

                _colonyPanels[i].buttonEnterTournament.gameObject.SetActive(!isUserHisNextRoundOpponent);
                _colonyPanels[i].buttonExitTournament.gameObject.SetActive(isUserHisNextRoundOpponent);

                PlayerLight holder;

                if (MM_Client.PlayerManager.GetPlayerData.Colonies[i].isBossDefeated)
                {
                    holder = MM_Client.PlayerManager.GetPlayerData.Colonies[i].tournament.holder;
                }
                else
                {
                    // Placeholder holder built from the colony boss, so the icon code below has a
                    // holder whether or not the boss is beaten. Its uniqID is compared with the
                    // player's.
                    holder = new PlayerLight()
                    {
                        uniqID = "-11111",
                        playerName = "Bot",
                        holdingBirdExemplar = MM_Client.PlayerManager.GetPlayerData.Colonies[i].boss
                    };
                }

                _colonyPanels[i].birdIconsPanel.SetBirdsIcons(holder.holdingBirdExemplar);
                // Exactly one of the two icons is active: the first when the player is the holder,
                // the red one otherwise.
                _colonyPanels[i].imageColonyWestworeIcon.gameObject.SetActive(holder.uniqID == MM_Client.PlayerManager.GetPlayerData.uniqID ? true : false);
                _colonyPanels[i].imageColonyWestworeIconRed.gameObject.SetActive(holder.uniqID == MM_Client.PlayerManager.GetPlayerData.uniqID ? false : true);
                // Hidden here and set again after the crown count below.
                _colonyPanels[i].imageDollarBack.gameObject.SetActive(false);

                // Panel 0 is never locked here. Panel i stays locked until colony i-1's boss is
                // defeated.
                if (i > 0)
                {
                    if (MM_Client.PlayerManager.GetPlayerData.Colonies[i - 1].isBossDefeated)
                    {
                        _colonyPanels[i].panelLock.SetActive(false);
                        _colonyPanels[i].panelColony.SetActive(true);
                    }
                    else
                    {
                        _colonyPanels[i].panelLock.SetActive(true);
                        _colonyPanels[i].panelColony.SetActive(false);
                    }
                }

                // Counts titles whose holder name matches the player's name. The dollar image
                // needs at least one such title with cashBank above 10, e.g. three owned titles
                // with banks 5, 12 and 0 show "3/10" plus the dollar.
                int crownCount = 0;
                bool isEnoughMoneyInBank = false;
                for (int j = 0; j < MM_Client.PlayerManager.GetPlayerData.Colonies[i].titles.Length; j++)
                {
                    if (String.Equals(MM_Client.PlayerManager.GetPlayerData.Colonies[i].titles[j].titleHolder.playerName, MM_Client.PlayerManager.GetPlayerData.playerName))
                    {
                        crownCount++;
                        if (MM_Client.PlayerManager.GetPlayerData.Colonies[i].titles[j].cashBank > 10)
                        {
                            isEnoughMoneyInBank = true;
                        }
                    }
                }

                _colonyPanels[i].textCrownValue.text = crownCount.ToString() + "/10";
                _colonyPanels[i].imageDollarBack.gameObject.SetActive(crownCount > 0 && isEnoughMoneyInBank ? true : false);
            }
        }

        /// <summary>
        /// Dispose runs first, so event handlers and pending timers are gone before the page is
        /// hidden.
        /// </summary>
        public void Hide()
        {
            Dispose();
            _page.SetActive(false);
        }

        /// <summary>
        /// Opens the link-devices popup at most five times, after the tutorial. It opens only while
        /// androidID or FBAcc is empty and once linkCounter has reached 3, which is reset to 0
        /// here.
        /// </summary>
        private void CheckLinkDeviceShowing()
        {
            if (MM_Client.PlayerManager.GetPlayerData.linkCounterShowingCounter < 5 && MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
            {
                if (string.IsNullOrEmpty(MM_Client.PlayerManager.GetPlayerData.androidID) || string.IsNullOrEmpty(MM_Client.PlayerManager.GetPlayerData.FBAcc))
                {
                    if (MM_Client.PlayerManager.GetPlayerData.linkCounter >= 3)
                    {
                        MM_Client.PlayerManager.GetPlayerData.linkCounter = 0;
                        MM_Client.PlayerManager.GetPlayerData.linkCounterShowingCounter++;
                        MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_LINCK_DEVICES);
                    }
                }
            }
        }
        /// <summary>
        /// Set while swipes are locked. The next release then uses the press point as its end,
        /// giving a zero vector that falls below the threshold.
        /// </summary>
        private bool offClick;
        /// <summary>
        /// Measures from press to release using the mouse or the first touch. Only releases that
        /// follow a recorded press and move more than 50 pixels change the target.
        /// </summary>
        public void Swipe()
        {
            if (MM_Client.GameManager.isLockSwipeForGlobe)
            {
                offClick = true;
                return;
            }

            if (Input.GetMouseButtonDown(0) || (Input.touches.Length > 0 && Input.GetTouch(0).phase == TouchPhase.Began))
            {
                //save began touch 2d point
                _firstPressPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                wasFisrtClick = true;
            }
            if (Input.GetMouseButtonUp(0) || (Input.touches.Length > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
            {
                if (!wasFisrtClick)
                {
                    return;
                }
                if (offClick)
                {
                    _secondPressPos = _firstPressPos;
                    offClick = false;
                }
                else
                {
                    _secondPressPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                }
                //calculate the _currentSwipe vector
                _currentSwipe = new Vector2(_secondPressPos.x - _firstPressPos.x, _secondPressPos.y - _firstPressPos.y);
                // Either axis may pass the 50-pixel threshold, but only the sign of x picks the
                // direction. A swipe of (-30, 80) passes and counts as left, while a purely
                // vertical swipe changes nothing.
                if (Mathf.Abs(_currentSwipe.x) > 50 || Mathf.Abs(_currentSwipe.y) > 50)
                {
                    // After each swipe, auto-spin resumes only after 5 seconds without another
                    // swipe.
                    MM_Client.TimerManager.StopTimer(TimerForRoatation);
                    MM_Client.TimerManager.AddTimer(TimerForRoatation, null, 5f);
                    _currentSwipe.Normalize();

                    //swipe left
                    if (_currentSwipe.x < 0)
                    {
                        if (isRotate)
                        {
                            isRotate = false;
                            // Stops the spin and aims at the next multiple of 72 above the current
                            // angle, e.g. 100 + 72 - 28 = 144.
                            _finalVector = _planet.rotation.eulerAngles + new Vector3(0, 72, 0) - new Vector3(0, _planet.rotation.eulerAngles.y % 72, 0);
                            // Wraps a full turn to 0, e.g. 288 + 72 = 360, which becomes 0.
                            if (_finalVector.y >= 360f)
                            {
                                _finalVector = new Vector3(_finalVector.x, 0, _finalVector.z);
                            }
                            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.QuickSwiping);
                        }
                        else
                        {
                            // Steps from the previous target, not from the current angle, so quick
                            // repeated swipes add up.
                            _finalVector = _finalVector + new Vector3(0, 72, 0);
                            if (_finalVector.y >= 360f)
                            {
                                _finalVector = new Vector3(_finalVector.x, 0, _finalVector.z);
                            }
                            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.QuickSwiping);
                        }
                    }
                    //swipe right
                    else if (_currentSwipe.x > 0)
                    {
                        if (isRotate)
                        {
                            isRotate = false;
                            // Stops the spin and aims at the multiple of 72 at or below the
                            // current angle, e.g. 100 - 28 = 72.
                            _finalVector = _planet.rotation.eulerAngles - new Vector3(0, _planet.rotation.eulerAngles.y % 72, 0);
                            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.QuickSwiping);
                        }
                        else
                        {
                            // A target of 0 is first raised to 360, so the step gives 288 instead
                            // of -72.
                            if (_finalVector.y <= 0)
                            {
                                _finalVector = new Vector3(_finalVector.x, 360, _finalVector.z);
                            }
                            _finalVector = _finalVector - new Vector3(0, 72, 0);
                            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.QuickSwiping);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the three event handlers and stops the MusicDaley, Draw and per-panel
        /// continuation timers, so no callback reaches the panels after Hide. The loop ends at the
        /// first unset panel slot.
        /// </summary>
        public void Dispose()
        {
            MM_Client.TimerManager.ServerTimeUpdate -= OnServerTimeUpdate;
            MM_Client.GameManager.Event_ChangeTitleHolder -= OnEvent_ChangeTitleHolder;
            MM_Client.PlayerManager.ChangeTournamentEvent -= ChangeTournamentPanels;
            MM_Client.TimerManager.StopTimer(MusicDaley);
            MM_Client.TimerManager.StopTimer(Draw);
            if (_colonyPanels == null)
            {
                return;
            }
            foreach (var panel in _colonyPanels)
            {
                if (panel == null)
                {
                    break;
                }
                MM_Client.TimerManager.StopTimer(panel.OnClickButtonEnterThisColonyCont);
                MM_Client.TimerManager.StopTimer(panel.OnClickButtonStandingsCont);
                MM_Client.TimerManager.StopTimer(panel.OnClickButtonWagerCont);
            }
            
            
        }

        /// <summary>
        /// Timer callback from Show and Swipe that turns the automatic spin back on.
        /// </summary>
        private void TimerForRoatation(object param)
        {
            isRotate = true;
        }

        /// <summary>
        /// Event handler. The standings button shows only after round 4, for colonies with the boss
        /// beaten once the tutorial is done. Other colonies lose their standings, wager and entry
        /// panels. It then redraws countdowns and titles.
        /// </summary>
        private void ChangeTournamentPanels(object param)
        {
            for (int i = 0; i < _colonyPanels.Length; i++)
            {
                if (MM_Client.PlayerManager.GetPlayerData.Colonies[i].isBossDefeated && MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
                {
                    _colonyPanels[i].buttonStandings.gameObject.SetActive(MM_Client.PlayerManager.GetPlayerData.Colonies[i].tournament.round > 4);
                }
                else
                {
                    _colonyPanels[i].buttonStandings.gameObject.SetActive(false);
                    _colonyPanels[i].panelWager.SetActive(false);
                    _colonyPanels[i].panelEnterTournament.SetActive(false);
                }
            }

            UpdatePanel(MM_Client.TimerManager.ServerTime);

            OnEvent_ChangeTitleHolder();
        }

        /// <summary>
        /// Forwards each server time tick to UpdatePanel.
        /// </summary>
        private void OnServerTimeUpdate(DateTime serverTime)
        {
            UpdatePanel(serverTime);
        }

        /// <summary>
        /// Returns at once during the tutorial. Otherwise it reduces the facing index to 0 to 4 and
        /// schedules Draw only for panels near that index. For example, index 2 draws panels 1, 2
        /// and 3, and index 0 draws panels 0 and 1.
        /// </summary>
        public void UpdatePanel(DateTime serverTime)
        {
            if (!MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
            {
                return;
            }

            for (int i = 0; i < _colonyPanels.Length; i++)
            {
                int index = Mathf.RoundToInt(_planet.eulerAngles.y / 72f);
                // Integer remainder by 5 for non-negative values, e.g. 5 - 1*5 = 0.
                index = index - (index / 5) * 5;
                switch (i)
                {
                    case 0:
                        if (index > 1 && index < 4)
                        {
                            continue;
                        }
                        break;
                    case 1:
                        if (index > 2 && index < 5)
                        {
                            continue;
                        }
                        break;
                    case 2:
                        if (index < 1 || index > 3)
                        {
                            continue;
                        }
                        break;
                    case 3:
                        if (index < 2 || index > 4)
                        {
                            continue;
                        }
                        break;
                    case 4:
                        if (index < 3)
                        {
                            continue;
                        }
                        break;
                    default:
                        break;
                }

                // Draws are staggered by 0.15 s per panel index, e.g. panel 3 at 0.45 s. The array
                // carries the panel index and the server time.
                MM_Client.TimerManager.AddTimer(Draw, new object[] { i, serverTime}, 0.15f * i);
            }
        }

        /// <summary>
        /// Writes the round countdown for panel i. For colonies with the boss beaten, it also shows
        /// the entry panel in round 1 and the wager panel in round 8, or hides both once the start
        /// time has passed.
        /// </summary>
        private void Draw(object[] param)
        {
            int i = (int)param[0];
            if (_colonyPanels[i] == null)
            {
                return;
            }
            if (_colonyPanels[i].textNextRoundIn == null)
            {
                return;
            }
            if (_colonyPanels[i].textNextRoundIn.text == null)
            {
                return;
            }
            DateTime serverTime = (DateTime)param[1];
            // Negative once the round start has passed, e.g. a start of 12:00 at a server time of
            // 11:58:30 gives 90 seconds.
            TimeSpan timeBetween = MM_Client.PlayerManager.GetPlayerData.Colonies[i].nextRoundStartTime - serverTime;
            string time = Utilites.GetTimersFormat(timeBetween, 30, "#FFFFFFFF", "#FFFFFFFF");
            int round = MM_Client.PlayerManager.GetPlayerData.Colonies[i].tournament.round;
            _colonyPanels[i].textNextRoundIn.text = time;
            // The round number is inserted as is, e.g. "Round 3" followed by a line break and
            // "Starts in:".
            _colonyPanels[i].textNextRound.text = "Round " + round + "\nStarts in:";
            if (MM_Client.PlayerManager.GetPlayerData.Colonies[i].isBossDefeated)
            {
                if (timeBetween.TotalSeconds >= 0)
                {
                    _colonyPanels[i].textHoldingTime.text = Utilites.GetTimersFormat(MM_Client.TimerManager.ServerTime - MM_Client.PlayerManager.GetPlayerData.Colonies[i].tournament.holderHoldingTime, 60, "#FFFFFFFF", "#FFFFFFFF");
                    if (round == 1)
                    {
                        _colonyPanels[i].textTimeEntryClosesIn.text = time;
                    }
                    else if (round == 8)
                    {
                        _colonyPanels[i].textTimeNextTournament.text = time;
                    }
                }
                else
                {
                    if (_colonyPanels[i].panelEnterTournament.activeSelf)
                    {
                        _colonyPanels[i].panelEnterTournament.SetActive(false);
                    }
                    if (_colonyPanels[i].panelWager.activeSelf)
                    {
                        _colonyPanels[i].panelWager.SetActive(false);
                    }
                    return;
                }

                if (round == 1)
                {
                    // Strictly above zero, so at exactly zero the entry panel closes even though
                    // the check above let the method continue.
                    if ((MM_Client.PlayerManager.GetPlayerData.Colonies[i].nextRoundStartTime - serverTime).TotalSeconds > 0)
                    {
                        if (!_colonyPanels[i].panelEnterTournament.activeSelf)
                        {
                            _colonyPanels[i].panelEnterTournament.SetActive(true);
                        }
                    }
                    else
                    {
                        if (_colonyPanels[i].panelEnterTournament.activeSelf)
                        {
                            _colonyPanels[i].panelEnterTournament.SetActive(false);
                        }
                    }
                }
                else
                {
                    if (_colonyPanels[i].panelEnterTournament.activeSelf)
                    {
                        _colonyPanels[i].panelEnterTournament.SetActive(false);
                    }
                }

                // In round 8 the wager panel takes the place of the next-round panel. In every
                // other round the next-round panel shows.
                if (round == 8)
                {
                    if (!_colonyPanels[i].panelWager.activeSelf)
                    {
                        _colonyPanels[i].panelWager.SetActive(true);
                    }
                    if (_colonyPanels[i].panel_NextRound.activeSelf)
                    {
                        _colonyPanels[i].panel_NextRound.SetActive(false);
                    }
                }
                else
                {
                    if (_colonyPanels[i].panelWager.activeSelf)
                    {
                        _colonyPanels[i].panelWager.SetActive(false);
                    }
                    if (!_colonyPanels[i].panel_NextRound.activeSelf)
                    {
                        _colonyPanels[i].panel_NextRound.SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// Wraps the UI of one Panel_Center{n} object and its click handlers. Transform.Find
        /// returns null for a missing path, so a missing child makes the constructor throw when it
        /// reads the result.
        /// </summary>
        private class ColonyPanel
        {
            public Button buttonEnterThisColony;
            public Button buttonWager;
            public Button buttonStandings;
            public Button buttonExitTournament;
            public Button buttonEnterTournament;

            public Image imageColonyWestworeIcon;
            public Image imageColonyWestworeIconRed;
            public Image imageDollarBack;
            public Image image_HeldNameBackground;
            public Image imageColonyWestworeIconSmall;
            public Image imageHolderNameCrown;

            public Text textBirdScore;
            public Text textCrownValue;
            public Text textLockDescription;
            public Text textTimeNextTournament;
            public Text textColonyName;
            public Text textHolding;
            public Text textHoldingTime;
            public Text textNextRoundIn;
            public Text textNextRound;
            public Text textHolderName;
            public Text textTimeEntryClosesIn;

            public GameObject panelColony;
            public GameObject panel_NextRound;
            public GameObject panel_BirdImages;
            public GameObject panelEnterTournament;
            public GameObject panelWager;
            public GameObject panelLock;

            public BirdIconsPanel birdIconsPanel;

            /// <summary>
            /// i is the 1-based number as a string. It forms the scene paths and is parsed back to
            /// an int in each click delegate.
            /// </summary>
            public ColonyPanel(GameObject _page, string i)
            {
                buttonEnterThisColony = _page.transform.Find("Mars_model/Panel_Center" + i + "/Button_EnterThisColony").GetComponent<Button>();
                buttonWager = _page.transform.Find("Mars_model/Panel_Center" + i + "/Panel_Wager/Button_Wager").GetComponent<Button>();
                buttonStandings = _page.transform.Find("Mars_model/Panel_Center" + i + "/Button_Standings").GetComponent<Button>();
                buttonEnterTournament = _page.transform.Find("Mars_model/Panel_Center" + i + "/Panel_EnterTournament/Button_EnterTournament").GetComponent<Button>();
                buttonExitTournament = _page.transform.Find("Mars_model/Panel_Center" + i + "/Panel_EnterTournament/Button_ExitTournament").GetComponent<Button>();
                panel_BirdImages = _page.transform.Find("Mars_model/Panel_Center" + i + "/Panel_BirdsImages").gameObject;

                imageDollarBack = _page.transform.Find("Mars_model/Panel_Center" + i + "/Panel_Colony/Image_DollarBack").GetComponent<Image>();
                image_HeldNameBackground = _page.transform.Find("Mars_model/Panel_Center" + i + "/Image_HeldNameBackground").GetComponent<Image>();
                imageColonyWestworeIcon = _page.transform.Find("Mars_model/Panel_Center" + i + "/Image_ColonyWestworeIcon").GetComponent<Image>();
                imageColonyWestworeIconRed = _page.transform.Find("Mars_model/Panel_Center" + i + "/Image_ColonyWestworeIconRed").GetComponent<Image>();
                imageColonyWestworeIconSmall = _page.transform.Find("Mars_model/Panel_Center" + i + "/Panel_Colony/Image_ColonyWestworeIconSmall").GetComponent<Image>();

                textBirdScore = _page.transform.Find("Mars_model/Panel_Center" + i + "/Text_BirdScore").GetComponent<Text>();
                textCrownValue = _page.transform.Find("Mars_model/Panel_Center" + i + "/Panel_Colony/Text_CrownValue").GetComponent<Text>();
                textLockDescription = _page.transform.Find("Mars_model/Panel_Center" + i + "/Panel_Lock/Text_LockDescription").GetComponent<Text>();
                textTimeNextTournament = _page.transform.Find("Mars_model/Panel_Center" + i + "/Panel_Wager/Text_TimeNextChampionat").GetComponent<Text>();
                textColonyName = _page.transform.Find("Mars_model/Panel_Center" + i + "/Text_ColonyName").GetComponent<Text>();
                textHolderName = _page.transform.Find("Mars_model/Panel_Center" + i + "/Text_HolderName").GetComponent<Text>();
                // textNextRound is the label object and textNextRoundIn the value object. Draw
                // writes the round caption to the first and the countdown to the second.
                textNextRound = _page.transform.Find("Mars_model/Panel_Center" + i + "/Panel_NextRound/Text_NextRoundIn").GetComponent<Text>();
                textNextRoundIn = _page.transform.Find("Mars_model/Panel_Center" + i + "/Panel_NextRound/Text_NextRoundInValue").GetComponent<Text>();
                textHolding = _page.transform.Find("Mars_model/Panel_Center" + i + "/Text_Held").GetComponent<Text>();
                textHoldingTime = _page.transform.Find("Mars_model/Panel_Center" + i + "/Text_Held/Text_ValueText").GetComponent<Text>();
                textTimeEntryClosesIn = _page.transform.Find("Mars_model/Panel_Center" + i + "/Panel_EnterTournament/Text_TimeEntryClosesIn").GetComponent<Text>();

                panelColony = _page.transform.Find("Mars_model/Panel_Center" + i + "/Panel_Colony").gameObject;
                panelWager = _page.transform.Find("Mars_model/Panel_Center" + i + "/Panel_Wager").gameObject;
                panelLock = _page.transform.Find("Mars_model/Panel_Center" + i + "/Panel_Lock").gameObject;
                panelEnterTournament = _page.transform.Find("Mars_model/Panel_Center" + i + "/Panel_EnterTournament").gameObject;
                panel_NextRound = _page.transform.Find("Mars_model/Panel_Center" + i + "/Panel_NextRound").gameObject;
                imageHolderNameCrown = _page.transform.Find("Mars_model/Panel_Center" + i + "/Image_HolderNameCrown").GetComponent<Image>();

                // Entry and wager panels start hidden, matching Show.
                panelEnterTournament.SetActive(false);
                panelWager.SetActive(false);

                birdIconsPanel = new BirdIconsPanel(panel_BirdImages);

                // Each delegate captures the string i and parses it on every click.
                buttonEnterThisColony.onClick.AddListener(delegate { OnClickButtonEnterThisColony(int.Parse(i)); });
                buttonWager.onClick.AddListener(delegate { OnClickButtonWager(int.Parse(i)); });
                buttonStandings.onClick.AddListener(delegate { OnClickButtonStandings(int.Parse(i)); });
                buttonEnterTournament.onClick.AddListener(delegate { OnClickButtonEnterTournament(int.Parse(i)); });
                buttonExitTournament.onClick.AddListener(delegate { OnClickButtonEnterTournament(int.Parse(i)); });

                // Click animations stay off until a click enables one. The 0.2 s timer in each
                // handler then delays the action so the animation can play.
                buttonEnterThisColony.GetComponent<ButtonClickAnim>().enabled = false;
                buttonStandings.GetComponent<ButtonClickAnim>().enabled = false;
                buttonEnterTournament.GetComponent<ButtonClickAnim>().enabled = false;
                buttonExitTournament.GetComponent<ButtonClickAnim>().enabled = false;
                buttonWager.GetComponent<ButtonClickAnim>().enabled = false;
            }

            private void OnClickButtonStandings(int i)
            {
                MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
                buttonStandings.GetComponent<ButtonClickAnim>().enabled = true;
                MM_Client.TimerManager.AddTimer(OnClickButtonStandingsCont, new object[] { i }, 0.2f);
            }
            /// <summary>
            /// Converts the 1-based panel number to a 0-based EnteredColonyID, e.g. panel "3"
            /// becomes 2. It is public so Dispose can stop its pending timer.
            /// </summary>
            public void OnClickButtonStandingsCont(object[] param)
            {
                int i = (int)param[0];
                MM_Client.GameManager.EnteredColonyID = i - 1;

                MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_STANDINGS);
            }

            private void OnClickButtonEnterThisColony(int i)
            {
                MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
                buttonEnterThisColony.GetComponent<ButtonClickAnim>().enabled = true;
                MM_Client.TimerManager.AddTimer(OnClickButtonEnterThisColonyCont, new object[] { i }, 0.2f);
            }
            /// <summary>
            /// Before the tutorial is complete, the tutorial popup takes over instead of opening
            /// the colony view.
            /// </summary>
            public void OnClickButtonEnterThisColonyCont(object[] param)
            {
                int i = (int)param[0];
                MM_Client.GameManager.EnteredColonyID = i - 1;

                if (MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
                {
                    MM_Client.UIManager.ShowPage(Enumerators.UIElementEnum.PAGE_COLONY_VIEW);
                    MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_MENU);
                    MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_INFORMATION_ABOUT_COLONY_CHOSEN);
                }
                else
                {
                    TutorialPopUp Tutor = (TutorialPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_TUTORIAL);
                    Tutor.ColonyViewTutor();
                }
            }

            private void OnClickButtonWager(int i)
            {
                MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.start_training);
                buttonWager.GetComponent<ButtonClickAnim>().enabled = true;
                MM_Client.TimerManager.AddTimer(OnClickButtonWagerCont, new object[] { i }, 0.2f);
            }
            /// <summary>
            /// Loads the two wager birds, challenger first and holder second, from the chosen
            /// colony's tournament. It then opens the wager page and records the globe pages to
            /// return to.
            /// </summary>
            public void OnClickButtonWagerCont(object[] param)
            {
                int i = (int)param[0];
                MM_Client.GameManager.EnteredColonyID = i - 1;
                MM_Client.GameManager.birdsForWager = new Bird[2];
                MM_Client.GameManager.birdsForWager[0] = MM_Client.PlayerManager.GetPlayerData.Colonies[i - 1].tournament.challenger.holdingBirdExemplar;
                MM_Client.GameManager.birdsForWager[1] = MM_Client.PlayerManager.GetPlayerData.Colonies[i - 1].tournament.holder.holdingBirdExemplar;
                MM_Client.UIManager.ShowPage(Enumerators.UIElementEnum.PAGE_WAGER);
                MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_MENU);
                MM_Client.GameManager.SetLastPages(new List<Enumerators.UIElementEnum>() { Enumerators.UIElementEnum.PAGE_GLOBE_VIEW, Enumerators.UIElementEnum.POPUP_MENU, Enumerators.UIElementEnum.POPUP_INFORMATION_ABOUT_COLONY_CHOSEN },
                    Enumerators.ApplicationState.STATE_MENU_GLOBE);
            }

            private void OnClickButtonEnterTournament(int i)
            {
                MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.start_training);
                buttonEnterTournament.GetComponent<ButtonClickAnim>().enabled = true;
                MM_Client.TimerManager.AddTimer(OnClickButtonEnterTournamentCont, new object[] { i }, 0.2f);
            }
            /// <summary>
            /// Records the globe pages as the return path before switching the application state to
            /// the tournament menu.
            /// </summary>
            private void OnClickButtonEnterTournamentCont(object[] param)
            {
                int i = (int)param[0];
                MM_Client.GameManager.EnteredColonyID = i - 1;

                MM_Client.GameManager.SetLastPages(new List<Enumerators.UIElementEnum>() { Enumerators.UIElementEnum.PAGE_GLOBE_VIEW, Enumerators.UIElementEnum.POPUP_MENU, Enumerators.UIElementEnum.POPUP_INFORMATION_ABOUT_COLONY_CHOSEN },
                    Enumerators.ApplicationState.STATE_MENU_GLOBE);
                MM_Client.StateManager.ChangeApplicationState(Enumerators.ApplicationState.STATE_MENU_TOURNAMENT);
            }

        }
    }
}
