/*
 * Rebuilds and switches the client's UI set whenever the application state changes, keeping one
 * page and a list of popups to show for each state. The handler subscribed in Init picks a
 * registration method for each state. That method fills the inherited element collection with
 * fresh page and popup objects, and the handler also picks the page key and popup keys to display.
 * InitAndDispose disposes and clears the previous set before registering the new one. The handler
 * then hides everything, shows the chosen page, and either hands popup restoring to the game
 * manager or opens the stored popups. The other public methods show, hide or destroy single
 * elements between state changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using CockFighter.Enumerators;
using static CockFighter.Client.ErrorPopUp;

namespace CockFighter.Client
{
    /// <summary>
    /// Keeps two values across state changes: the key of the element to show as the page, and the
    /// keys to open as popups after it. Both are rewritten only by InitAndDispose, while the
    /// element collections themselves belong to the base class.
    /// </summary>
    public class UIManager : UIElementControllerBase, IUIManager, IService
    {
        /// <summary>
        /// Static, so it can be read without a manager instance. It is looked up again at the start
        /// of every state change and is null until the first change, or whenever no EventSystem is
        /// loaded.
        /// </summary>
        public static EventSystem currentEventSystem;

        public delegate void LoadUIElements();
        /// <summary>
        /// Raised only for STATE_START_LOADING and STATE_LOADING, after the new element set is
        /// registered but before the page is shown; the null-conditional invoke covers the case of
        /// no subscribers.
        /// </summary>
        public event LoadUIElements UIElementsLoadedEvent;

        /// <summary>
        /// Key that the state-change handler passes to ShowPage; it starts as NONE. Despite the
        /// name, it can hold a popup key such as POPUP_MENU or POPUP_COLONY_CHAMPIONSHIP_TOURNAMENT
        /// when a state uses a popup as its main element.
        /// </summary>
        private UIElementEnum _currentPage = UIElementEnum.NONE;
        /// <summary>
        /// Starts empty, so ShowPopups does nothing before the first state change. InitAndDispose
        /// resets it to empty on every change and replaces it only when a state passes a popup
        /// list.
        /// </summary>
        private UIElementEnum[] _openPopUps = new UIElementEnum[0];

        /// <summary>
        /// Overrides the base Init only to subscribe to state changes. The rest of the class calls
        /// base.Init() explicitly, so re-initialising elements never adds this handler a second
        /// time.
        /// </summary>
        public override void Init()
        {
            // The element collection is filled only through this handler, so no page or popup
            // object exists until the state manager raises its first change.
            MM_Client.StateManager.AppStateChangeEvent += OnAppStateChangeEvent;
        }

        /// <summary>
        /// Initialize game all pages
        /// </summary>
        private void InitPages(UIElementEnum UIElement)
        {
            // Every listed case just breaks, so for any key, listed or not, the method ends up
            // doing the same thing: running base initialisation over whatever is currently
            // registered.
            switch (UIElement)
            {
                case UIElementEnum.PAGE_LOADING:
                    break;
                case UIElementEnum.POPUP_MENU:

                    break;
            }

            // base.Init() rather than Init(), so this path never repeats the state-change
            // subscription.
            base.Init();
        }

        /// <summary>
        /// Show self or another element if this one not exists and hide others 
        /// </summary>
        public UIElement ShowPage(UIElementEnum UIElement)
        {
            // Hide all elements on the screen
            HideAllElements();

            // Check first start
            if (_elements.Count == 0)
            {
                // Reached only when nothing is registered, for example before the first state
                // change or right after DisposeUI; base initialisation runs, but no elements are
                // added.
                InitPages(UIElement);
            }

            // Whatever ShowElement turns on appears on a screen that was just emptied; its return
            // value is passed back unchanged.
            return ShowElement(UIElement);
        }

        /// <summary>
        /// Hides every element but leaves _currentPage and _openPopUps alone, so the next state
        /// change still knows what to show.
        /// </summary>
        public void HideElements()
        {
            HideAllElements();
        }

        /// <summary>
        /// Opens the keys stored by the last InitAndDispose, in array order. An empty array, as
        /// after STATE_GAME with the tutorial complete, opens nothing, and nothing already visible
        /// is hidden first.
        /// </summary>
        public void ShowPopups()
        {
            foreach (UIElementEnum elementEnum in _openPopUps)
            {
                // Goes through ShowPopup, so a NONE entry is skipped rather than passed to
                // ShowElement.
                ShowPopup(elementEnum);
            }
        }

        /// <summary>
        /// Show self or another page
        /// </summary>
        public UIElement ShowPopup(UIElementEnum UIElement)
        {
            // NONE serves as a "no popup" key, so the method returns null here instead of reaching
            // ShowElement.
            if (UIElement == UIElementEnum.NONE) return null;

            // Same first-start guard as ShowPage: with no registered elements, only base
            // initialisation runs.
            if (_elements.Count == 0)
            {
                InitPages(UIElement);
            }

            // Unlike ShowPage, nothing is hidden first, so the popup appears alongside the
            // elements already visible.
            return ShowElement(UIElement);
        }

        /// <summary>
        /// The popup is shown first, then fetched again by the same key and cast to ErrorPopUp so
        /// it can take the error type. POPUP_ERROR is registered by the globe, program, workshop,
        /// tutorial, messages, customize and tournament sets, but not by the game set or any of the
        /// three loading sets.
        /// </summary>
        public void ShowErrorPopup(ErrorType error)
        {
            ShowElement(UIElementEnum.POPUP_ERROR);
            ((ErrorPopUp)GetElement(UIElementEnum.POPUP_ERROR)).ShowError(error);
        }

        /// <summary>
        /// Hide selected element
        /// </summary>
        public void HidePage(UIElementEnum UIElement)
        {
            // Unlike HidePopup, there is no NONE check, so any key, NONE included, goes straight
            // to HideElement.
            HideElement(UIElement);
        }

        /// <summary>
        /// Hide selected element
        /// </summary>
        public void HidePopup(UIElementEnum UIElement)
        {
            // NONE stands for no popup, so nothing is hidden.
            if (UIElement == UIElementEnum.NONE) return;

            HideElement(UIElement);
        }

        /// <summary>
        /// Removes one element entirely: the Unity object is destroyed, the element leaves the
        /// active list if its key is registered, and the key is dropped from the registry.
        /// </summary>
        public void DestroyPage(UnityEngine.GameObject uiObj, UIElementEnum uiKey)
        {
            // Unity carries out Destroy at the end of the current frame, so the object can still
            // be reached until then.
            UnityEngine.GameObject.Destroy(uiObj);

            // The element is read by key only after ContainsKey confirms it, so the active list is
            // touched only for registered keys; the object is destroyed either way.
            if (_elements.ContainsKey(uiKey))
            {
                _activeElements.Remove(_elements[uiKey]);
            }
            _elements.Remove(uiKey);
        }

        /// <summary>
        /// Called every frame
        /// </summary>
        public override void Update()
        {
            // Adds nothing to the base per-frame work.
            base.Update();
        }

        public void FixedUpdate()
        {

        }

        #region StateManager handlers


        /// <summary>
        /// Called when app state was changed
        /// </summary>
        private void OnAppStateChangeEvent(ApplicationState state)
        {
            // Looked up on every change, before the new element set is built; the result is null
            // when no EventSystem is loaded.
            currentEventSystem = UnityEngine.Object.FindObjectOfType<EventSystem>();

            // Each case pairs one registration method with the page key and popup keys to show,
            // and every key passed is one that the paired method registers. Several states share a
            // set: the globe set serves three states and the workshop set serves four. With no
            // default branch, a state that has no case keeps the previous set, page and popups,
            // which are then hidden and shown again below.
            switch (state)
            {
                case ApplicationState.STATE_START_LOADING:
                    // Start-loading set with no popups; after registration the loaded event is
                    // raised, then the data manager's loading-parts counter is incremented and
                    // logged.
                    InitAndDispose(() => InitStartLoadingSceneUI(), UIElementEnum.PAGE_START_LOADING);
                    // Raised before the increment, so subscribers still see LoadingParts at its
                    // previous value.
                    UIElementsLoadedEvent?.Invoke();
                    MM_Client.DataManager.LoadingParts++;
                    MM_Client.DebugManager.Log("UIElementsLoadedEvent " + MM_Client.DataManager.LoadingParts);
                    break;
                case ApplicationState.STATE_LOADING:
                    // Three branches but two outcomes. LoadingNum 0, or LoadingStart false, gives
                    // the plain loading set with PAGE_LOADING. Only a non-zero LoadingNum with
                    // LoadingStart true gives the set holding both loading pages, with
                    // PAGE_START_LOADING shown; for example, LoadingNum 2 with LoadingStart true
                    // takes the second branch.
                    if (MM_Client.StateManager.LoadingNum == 0)
                    {
                        InitAndDispose(() => InitLoadingSceneUI(), UIElementEnum.PAGE_LOADING);
                    }
                    else if (MM_Client.StateManager.LoadingStart)
                    {
                        InitAndDispose(() => InitLoading1SceneUI(), UIElementEnum.PAGE_START_LOADING);
                    }
                    else
                    {
                        InitAndDispose(() => InitLoadingSceneUI(), UIElementEnum.PAGE_LOADING);
                    }

                    // Raised after whichever branch ran, once its set is registered.
                    UIElementsLoadedEvent?.Invoke();
                    break;
                case ApplicationState.STATE_TUTORIAL:
                    // Globe view page with the tutorial popup, both from the tutorial set; unlike
                    // the loading states, no loaded event is raised.
                    InitAndDispose(() => IniTutorialSceneUI(), 
                        UIElementEnum.PAGE_GLOBE_VIEW,
                        new UIElementEnum[]
                        {
                            UIElementEnum.POPUP_TUTORIAL
                        });
                    break;
                case ApplicationState.STATE_MENU_GLOBE:
                    {
                        // Globe page with the menu and chosen-colony popups;
                        // STATE_MENU_COLONY_VIEW_PAGE uses the same set and popups with a
                        // different page.
                        InitAndDispose(() => InitMenuGlobeSceneUI(),
                            UIElementEnum.PAGE_GLOBE_VIEW,
                            new UIElementEnum[]
                            {
                                UIElementEnum.POPUP_MENU,
                                UIElementEnum.POPUP_INFORMATION_ABOUT_COLONY_CHOSEN
                            });
                        break;
                    }
                case ApplicationState.STATE_MENU_VICTORY:
                    // Reuses the globe set, which registers PAGE_VICTORY_SCREEN, and opens only
                    // the menu popup after it.
                    InitAndDispose(() => InitMenuGlobeSceneUI(),
                        UIElementEnum.PAGE_VICTORY_SCREEN,
                        new UIElementEnum[]
                        {
                            UIElementEnum.POPUP_MENU,
                        });
                    break;
                case ApplicationState.STATE_MENU_PROGRAM:
                    // The menu popup is passed as the page, so ShowPage hides everything and shows
                    // it. The fight program popup, bird chooser and bird page are then opened
                    // after it through ShowPopup.
                    InitAndDispose(() => InitMenuProgramSceneUI(),
                        UIElementEnum.POPUP_MENU,
                        new UIElementEnum[]
                        {
                            UIElementEnum.POPUP_FIGHT_PROGRAM,
                            UIElementEnum.POPUP_CHOOSE_BIRD_SMALL_SCROLL,
                            UIElementEnum.PAGE_BIRD
                        });
                    break;
                case ApplicationState.STATE_MENU_WORKSHOP:
                    // Same layout as the program state, with POPUP_WORKSHOP as the first popup and
                    // the workshop set registered.
                    InitAndDispose(() => InitMenuWorkshopSceneUI(),
                        UIElementEnum.POPUP_MENU,
                        new UIElementEnum[]
                        {
                            UIElementEnum.POPUP_WORKSHOP,
                            UIElementEnum.POPUP_CHOOSE_BIRD_SMALL_SCROLL,
                            UIElementEnum.PAGE_BIRD
                        });
                    break;
                case ApplicationState.STATE_GAME:
                    // The tutorial popup is listed only while isTutorComplete is false. Otherwise
                    // null is passed, InitAndDispose leaves _openPopUps empty, and only the fight
                    // page is shown.
                    InitAndDispose(() => InitGameSceneUI(),
                        UIElementEnum.PAGE_FIGHT,
                        !MM_Client.PlayerManager.GetPlayerData.isTutorComplete ?
                        new UIElementEnum[]
                        {
                            UIElementEnum.POPUP_TUTORIAL
                        } : null);
                    break;
                case ApplicationState.STATE_MENU_MESSAGE:
                    // Menu popup as the page, with the messages popup, bird chooser and bird page
                    // opened after it, all from the messages set.
                    InitAndDispose(() => InitMessagesSceneUI(),
                            UIElementEnum.POPUP_MENU,
                            new UIElementEnum[]
                            {
                                UIElementEnum.POPUP_MESSAGES,
                                UIElementEnum.POPUP_CHOOSE_BIRD_SMALL_SCROLL,
                                UIElementEnum.PAGE_BIRD
                            });
                    break;
                case ApplicationState.STATE_MENU_CUSTOMIZE:
                    // Customize layout: menu as the page, then the customise popup, bird chooser
                    // and bird page.
                    InitAndDispose(() => InitCustomizeSceneUI(),
                            UIElementEnum.POPUP_MENU,
                            new UIElementEnum[]
                            {
                                UIElementEnum.POPUP_CUSTOMIZE_YOUR_BIRD,
                                UIElementEnum.POPUP_CHOOSE_BIRD_SMALL_SCROLL,
                                UIElementEnum.PAGE_BIRD
                            });
                    break;
                case ApplicationState.STATE_MENU_TOURNAMENT:
                    // The tournament popup is the page here, and the popup list starts with
                    // PAGE_BIRD, a page key that is opened through ShowPopup.
                    InitAndDispose(() => InitTournamentSceneUI(),
                            UIElementEnum.POPUP_COLONY_CHAMPIONSHIP_TOURNAMENT,
                            new UIElementEnum[]
                            {
                            UIElementEnum.PAGE_BIRD,
                            UIElementEnum.POPUP_MENU,
                            UIElementEnum.POPUP_CHOOSE_BIRD_SMALL_SCROLL
                            });
                    break;
                case ApplicationState.STATE_MENU_WORKSHOP_BIRDSTATS:
                    // Bird stats use the program set, which is the set that registers
                    // POPUP_BIRD_STATS.
                    InitAndDispose(() => InitMenuProgramSceneUI(),
                        UIElementEnum.POPUP_MENU,
                        new UIElementEnum[]
                        {
                            UIElementEnum.POPUP_BIRD_STATS,
                            UIElementEnum.POPUP_CHOOSE_BIRD_SMALL_SCROLL,
                            UIElementEnum.PAGE_BIRD
                        });
                    break;
                case ApplicationState.STATE_MENU_WORKSHOP_REPAIR:
                    // Repair reuses the workshop set, which registers POPUP_REPAIR.
                    InitAndDispose(() => InitMenuWorkshopSceneUI(),
                        UIElementEnum.POPUP_MENU,
                        new UIElementEnum[]
                        {
                            UIElementEnum.POPUP_REPAIR,
                            UIElementEnum.POPUP_CHOOSE_BIRD_SMALL_SCROLL,
                            UIElementEnum.PAGE_BIRD
                        });
                    break;
                case ApplicationState.STATE_MENU_COLONY_VIEW_PAGE:
                    InitAndDispose(() => InitMenuGlobeSceneUI(),
                        UIElementEnum.PAGE_COLONY_VIEW,
                        new UIElementEnum[]
                        {
                                UIElementEnum.POPUP_MENU,
                                UIElementEnum.POPUP_INFORMATION_ABOUT_COLONY_CHOSEN
                        });
                    break;
                case ApplicationState.STATE_MENU_WAGER_MESSAGE_RESULT:
                    // Same set and popups as STATE_MENU_MESSAGE, with PAGE_WAGER_MESSAGE added as
                    // a fourth popup.
                    InitAndDispose(() => InitMessagesSceneUI(),
                            UIElementEnum.POPUP_MENU,
                            new UIElementEnum[]
                            {
                                UIElementEnum.POPUP_MESSAGES,
                                UIElementEnum.POPUP_CHOOSE_BIRD_SMALL_SCROLL,
                                UIElementEnum.PAGE_BIRD,
                                UIElementEnum.PAGE_WAGER_MESSAGE
                            });
                    break;
                case ApplicationState.STATE_MENU_TRAINING_UPGRADE:
                    // Training reuses the workshop set, which registers POPUP_TRAINING.
                    InitAndDispose(() => InitMenuWorkshopSceneUI(),
                        UIElementEnum.POPUP_MENU,
                        new UIElementEnum[]
                        {
                            UIElementEnum.POPUP_TRAINING,
                            UIElementEnum.POPUP_CHOOSE_BIRD_SMALL_SCROLL,
                            UIElementEnum.PAGE_BIRD
                        });
                    break;
                case ApplicationState.STATE_MENU_SPONSORS:
                    // Sponsor cards use the workshop set, which registers both POPUP_SPONSOR_CARDS
                    // and POPUP_SPONSOR_CARDS_BIRD; four keys are opened after the menu page.
                    InitAndDispose(() => InitMenuWorkshopSceneUI(),
                        UIElementEnum.POPUP_MENU,
                        new UIElementEnum[]
                        {
                            UIElementEnum.POPUP_SPONSOR_CARDS,
                            UIElementEnum.POPUP_CHOOSE_BIRD_SMALL_SCROLL,
                            UIElementEnum.POPUP_SPONSOR_CARDS_BIRD,
                            UIElementEnum.PAGE_BIRD
                        });
                    break;
            }

            // PAGES
            if (_elements.Count > 0)
            {
                // Runs only when a set is registered; ShowPage then hides every element anyway
                // before showing _currentPage.
                HidePage(_currentPage);
            }
            // _currentPage comes from the case above, or from an earlier change when the state had
            // no case.
            ShowPage(_currentPage);

            //POPUPS
            // THIS CODE SHOW LAST OPEN POPUPS IF WE TURN AROUND
            if (state == MM_Client.GameManager.GetLastState())
            {
                // The state matches the game manager's last state, so restoring is handed to it
                // and the stored popups are not opened here.
                MM_Client.GameManager.ShowLastPages();
            }
            else
            {
                // Otherwise the popups chosen by InitAndDispose open after the page. For
                // STATE_MENU_VICTORY, for example, the victory screen is shown first and
                // POPUP_MENU next.
                ShowPopups();
            }
        }

        #endregion

        /// <summary>
        /// Order matters here. Popups are reset before anything else, so a null list cannot leave
        /// the previous state's popups behind. The page key is stored before disposal. The old set
        /// is cleared before the registration lambda runs, so keys that the previous set also held
        /// are added into an empty collection.
        /// </summary>
        private void InitAndDispose(Action Init, UIElementEnum page,UIElementEnum[] popUps = null)
        {
            _openPopUps = new UIElementEnum[0];
            _currentPage = page;
            DisposeUI();
            // The Action parameter is also named Init and shadows the method, so this call runs
            // the passed registration lambda, not the override.
            Init();
            // Explicit base call, so the override that subscribes to state changes is not run
            // again.
            base.Init();
            if (popUps != null)
            {
                // Replaced only when a list was given; with null, the empty array from the first
                // step stays.
                _openPopUps = popUps;
            }
        }

        /// <summary>
        /// Dispose self object
        /// </summary>
        public void DisposeUI()
        {
            // The base Dispose runs before the collections are emptied. Afterwards _elements and
            // _activeElements are both empty, which is the condition ShowPage and ShowPopup check
            // on first start.
            Dispose();
            _elements.Clear();
            _activeElements.Clear();
        }

        #region Initialize Elements on Scene


        /// <summary>
        /// Initialize all ui elemnts available from menu screen
        /// </summary>
        private void InitMenuGlobeSceneUI()
        {
            // Largest set, used by the globe, victory and colony-view states. Like every
            // registration method it adds POPUP_FAIL_VERSION and POPUP_NOINTERNET, and each key
            // occurs once because the collection is empty when it runs.
            _elements.Add(UIElementEnum.POPUP_MENU, new MenuPopUp());
            _elements.Add(UIElementEnum.POPUP_FAIL_VERSION, new FailVarsionPopUp());
            _elements.Add(UIElementEnum.POPUP_NOINTERNET, new NoInternetPopUp());
            _elements.Add(UIElementEnum.PAGE_COLONY_VIEW, new ColonyViewPage());

            _elements.Add(UIElementEnum.PAGE_GLOBE_VIEW, new GlobeViewPage());
            _elements.Add(UIElementEnum.PAGE_WAGER, new WagerPage());
            _elements.Add(UIElementEnum.POPUP_WAGER_CONFIRM, new WagerConfirmPopUp());
            _elements.Add(UIElementEnum.POPUP_COLONY_SPONSORSHIP_FIGHT, new ColonySponsorshipFightPopUp());
            _elements.Add(UIElementEnum.POPUP_FC_STORE, new FcStorePopUp());
            _elements.Add(UIElementEnum.POPUP_HOLD_ON, new HoldOnPopUp());
            _elements.Add(UIElementEnum.POPUP_INCOME_PER_HOUR, new IncomePerHourPopUp());
            _elements.Add(UIElementEnum.PAGE_VICTORY_SCREEN, new VictoryScreenPage());
            _elements.Add(UIElementEnum.POPUP_MUTCHUP_STATS, new MatchupStatsPopUp());
            _elements.Add(UIElementEnum.POPUP_GET_MORE_FC, new GetMoreFcPopUp());
            _elements.Add(UIElementEnum.POPUP_VS_SCREEN, new VsScreenPopUp());
            _elements.Add(UIElementEnum.POPUP_LOADING, new LoadingPopUp());
            _elements.Add(UIElementEnum.POPUP_INFORMATION_ABOUT_COLONY_CHOSEN, new InformationAboutColonyChosenPopUp());
            _elements.Add(UIElementEnum.POPUP_INFORMATION, new InformationPopUp());
            _elements.Add(UIElementEnum.POPUP_ERROR, new ErrorPopUp());
            _elements.Add(UIElementEnum.POPUP_UNIT_AUTO_REPLENISH, new PowerUnitAutoReplenishPopUp());
            _elements.Add(UIElementEnum.POPUP_SETTINGS, new SettingsPopUp());
            _elements.Add(UIElementEnum.POPUP_LANGUAGE, new LanguagePopUp());
            _elements.Add(UIElementEnum.POPUP_CHANGE_NAME, new ChangeNamePopUp());
            _elements.Add(UIElementEnum.POPUP_RETRIEVE_DATA, new RetrieveDataPopUp());
            _elements.Add(UIElementEnum.POPUP_NEWOLD_DEVICE, new NewOldDevicePopUp());
            _elements.Add(UIElementEnum.POPUP_DATA_WILL_REPLACED, new DataWillReplacedPopUp());
            _elements.Add(UIElementEnum.POPUP_CODE, new CodePopUp());
            _elements.Add(UIElementEnum.POPUP_DATACHANGED, new DataChangedPopUp());
            _elements.Add(UIElementEnum.POPUP_CONTACT_US, new ContactUsPopUp());
            _elements.Add(UIElementEnum.POPUP_STANDINGS, new StandingsPopUp());
            _elements.Add(UIElementEnum.POPUP_LINCK_DEVICES, new LinkDevicesPopUp());
            _elements.Add(UIElementEnum.POPUP_ARE_YOU_SURE, new AreYouSurePopUp());
            _elements.Add(UIElementEnum.POPUP_REWARD, new RewardPopUp());
            _elements.Add(UIElementEnum.POPUP_WAIT, new WaitPopUp());
            _elements.Add(UIElementEnum.POPUP_NEW_BIRD, new NewBirdPopUp());
            _elements.Add(UIElementEnum.POPUP_GO_TO_SPONSORS, new GoToSponsorsPopUp());
            _elements.Add(UIElementEnum.POPUP_GO_TO_TRAIN, new GoToTrainPopUp());
            _elements.Add(UIElementEnum.POPUP_ANOTHER_GAME_STARTED, new AnotherGameStartedPopUp());
            _elements.Add(UIElementEnum.POPUP_WATCH_QIUCK_VIDEO_FOR_REWARD, new WatchQuickVideoForRewardPopUp());
            _elements.Add(UIElementEnum.POPUP_ADDITIONAL_PURCHASES, new AdditionalPurchasesPopUp());
            _elements.Add(UIElementEnum.POPUP_REPERMISSION, new RePermissionPopUp());  
        }
        
        /// <summary>
        /// Initialize all ui elemnts available from game screen
        /// </summary>
        private void InitGameSceneUI()
        {
            // Fight set with no menu or error popup; it holds the loss and victory popups and the
            // POPUP_TUTORIAL that STATE_GAME may open.
            _elements.Add(UIElementEnum.POPUP_FAIL_VERSION, new FailVarsionPopUp());
            _elements.Add(UIElementEnum.POPUP_NOINTERNET, new NoInternetPopUp());
            _elements.Add(UIElementEnum.PAGE_FIGHT, new FightPage());
            _elements.Add(UIElementEnum.POPUP_LOSS, new LossPopUp());
            _elements.Add(UIElementEnum.POPUP_VICTORY_SCREEN, new VictoryScreenPopUp());
            _elements.Add(UIElementEnum.POPUP_TUTORIAL, new TutorialPopUp());
            _elements.Add(UIElementEnum.POPUP_LOADING, new LoadingPopUp());
            _elements.Add(UIElementEnum.POPUP_ARE_YOU_SURE, new AreYouSurePopUp());
        }

        /// <summary>
        /// Initialize all ui elemnts available from menuprogram screen
        /// </summary>
        private void InitMenuProgramSceneUI()
        {
            // Used by STATE_MENU_PROGRAM and STATE_MENU_WORKSHOP_BIRDSTATS. It registers the fight
            // program popup with its target and weapon selectors, plus the bird page and chooser
            // those states open.
            _elements.Add(UIElementEnum.POPUP_MENU, new MenuPopUp());
            _elements.Add(UIElementEnum.POPUP_FAIL_VERSION, new FailVarsionPopUp());
            _elements.Add(UIElementEnum.POPUP_NOINTERNET, new NoInternetPopUp());
            _elements.Add(UIElementEnum.POPUP_FIGHT_PROGRAM, new FightProgramPopUp());
            _elements.Add(UIElementEnum.POPUP_FIGHT_PROGRAM_SELECT_TARGET, new FightProgramSelectTargetPopUp());
            _elements.Add(UIElementEnum.POPUP_FIGHT_PROGRAM_SELECT_WEAPON, new FightProgramSelectWeaponPopUp());
            _elements.Add(UIElementEnum.POPUP_PROGRAM_A_FIGHT_NEW, new ProgramAFightNewPopUp());
            _elements.Add(UIElementEnum.POPUP_CHOOSE_BIRD_SMALL_SCROLL, new ChooseBirdSmallScrollPopUp());
            _elements.Add(UIElementEnum.POPUP_BIRD_STATS, new BirdStatsPopUp());
            _elements.Add(UIElementEnum.PAGE_BIRD, new BirdPage());
            _elements.Add(UIElementEnum.POPUP_FC_STORE, new FcStorePopUp());
            _elements.Add(UIElementEnum.POPUP_LOADING, new LoadingPopUp());
            _elements.Add(UIElementEnum.POPUP_ERROR, new ErrorPopUp());
            _elements.Add(UIElementEnum.POPUP_DELETE_PROGRAMM, new DeleteProgrammPopUp());
            _elements.Add(UIElementEnum.POPUP_UNIT_AUTO_REPLENISH, new PowerUnitAutoReplenishPopUp());
            _elements.Add(UIElementEnum.POPUP_REWARD, new RewardPopUp());
            _elements.Add(UIElementEnum.POPUP_WAIT, new WaitPopUp());
            _elements.Add(UIElementEnum.POPUP_ARE_YOU_SURE, new AreYouSurePopUp());
            _elements.Add(UIElementEnum.POPUP_INFORMATION, new InformationPopUp());
            _elements.Add(UIElementEnum.POPUP_WATCH_QIUCK_VIDEO_FOR_REWARD, new WatchQuickVideoForRewardPopUp());
            _elements.Add(UIElementEnum.POPUP_ADDITIONAL_PURCHASES, new AdditionalPurchasesPopUp());
        }

        /// <summary>
        /// Initialize all ui elemnts available from menuworkshop screen
        /// </summary>
        private void InitMenuWorkshopSceneUI()
        {
            // Shared by the workshop, repair, training and sponsor states; it registers each of
            // their main popups, so one set serves all four.
            _elements.Add(UIElementEnum.POPUP_MENU, new MenuPopUp());
            _elements.Add(UIElementEnum.POPUP_FAIL_VERSION, new FailVarsionPopUp());
            _elements.Add(UIElementEnum.POPUP_NOINTERNET, new NoInternetPopUp());
            _elements.Add(UIElementEnum.POPUP_WORKSHOP, new WorkshopPopUp());
            _elements.Add(UIElementEnum.POPUP_REPAIR, new RepairPopUp());
            _elements.Add(UIElementEnum.POPUP_TRAINING, new TrainingPopUp());
            _elements.Add(UIElementEnum.POPUP_SPONSOR_CARDS, new SponsorCardsPopUp());
            _elements.Add(UIElementEnum.POPUP_SPONSOR_CARDS_BIRD, new SponsorCardsBirdPopUp());
            _elements.Add(UIElementEnum.PAGE_BIRD, new BirdPage());
            _elements.Add(UIElementEnum.POPUP_CHOOSE_BIRD_SMALL_SCROLL, new ChooseBirdSmallScrollPopUp());
            _elements.Add(UIElementEnum.POPUP_MORE_INFO, new MoreInfoPopUp());
            _elements.Add(UIElementEnum.POPUP_FC_STORE, new FcStorePopUp());
            _elements.Add(UIElementEnum.POPUP_UNIT_AUTO_REPLENISH, new PowerUnitAutoReplenishPopUp());
            _elements.Add(UIElementEnum.POPUP_GET_MORE_FC, new GetMoreFcPopUp());
            _elements.Add(UIElementEnum.POPUP_CHASSIS_UPGRADE, new ChassisUpgradedPopUp());
            _elements.Add(UIElementEnum.POPUP_REMOVE_SPONSOR_CARD, new RemoveSponsorPopUp());
            _elements.Add(UIElementEnum.POPUP_LOADING, new LoadingPopUp());
            _elements.Add(UIElementEnum.POPUP_ERROR, new ErrorPopUp());
            _elements.Add(UIElementEnum.POPUP_REWARD, new RewardPopUp());
            _elements.Add(UIElementEnum.POPUP_WAIT, new WaitPopUp());
            _elements.Add(UIElementEnum.POPUP_REWARD_TRAIN, new RewardTrainingPopup());
            _elements.Add(UIElementEnum.POPUP_ARE_YOU_SURE, new AreYouSurePopUp());
            _elements.Add(UIElementEnum.POPUP_WATCH_QIUCK_VIDEO_FOR_REWARD, new WatchQuickVideoForRewardPopUp());
            _elements.Add(UIElementEnum.POPUP_ADDITIONAL_PURCHASES, new AdditionalPurchasesPopUp());
        }

        /// <summary>
        /// Initialize all ui elemnts available from loading screen
        /// </summary>
        private void InitLoadingSceneUI()
        {
            // Loading set used when LoadingNum is 0 or LoadingStart is false; besides its page it
            // holds only the version and connection popups.
            _elements.Add(UIElementEnum.PAGE_LOADING, new LoadingPage());
            _elements.Add(UIElementEnum.POPUP_FAIL_VERSION, new FailVarsionPopUp());
            _elements.Add(UIElementEnum.POPUP_NOINTERNET, new NoInternetPopUp());
        }

        private void InitLoading1SceneUI()
        {
            // Holds both loading pages, so the branch showing PAGE_START_LOADING also has
            // PAGE_LOADING registered.
            _elements.Add(UIElementEnum.PAGE_LOADING, new LoadingPage());
            _elements.Add(UIElementEnum.PAGE_START_LOADING, new StartLoadingPage());
            _elements.Add(UIElementEnum.POPUP_FAIL_VERSION, new FailVarsionPopUp());
            _elements.Add(UIElementEnum.POPUP_NOINTERNET, new NoInternetPopUp());
        }

        /// <summary>
        /// Initialize all ui elemnts available from start loading screen
        /// </summary>
        private void InitStartLoadingSceneUI()
        {
            // Used only by STATE_START_LOADING; it has no page besides the start-loading one.
            _elements.Add(UIElementEnum.PAGE_START_LOADING, new StartLoadingPage());
            _elements.Add(UIElementEnum.POPUP_FAIL_VERSION, new FailVarsionPopUp());
            _elements.Add(UIElementEnum.POPUP_NOINTERNET, new NoInternetPopUp());
        }

        /// <summary>
        /// Initialize all ui elemnts available from tutorial screen
        /// </summary>
        private void IniTutorialSceneUI()
        {
            // Combines globe, bird, program, workshop and training elements with the data-transfer
            // popups; it registers both PAGE_GLOBE_VIEW and POPUP_TUTORIAL, which STATE_TUTORIAL
            // opens.
            _elements.Add(UIElementEnum.POPUP_MENU, new MenuPopUp());
            _elements.Add(UIElementEnum.POPUP_FAIL_VERSION, new FailVarsionPopUp());
            _elements.Add(UIElementEnum.POPUP_NOINTERNET, new NoInternetPopUp());
            _elements.Add(UIElementEnum.PAGE_COLONY_VIEW, new ColonyViewPage());

            _elements.Add(UIElementEnum.PAGE_GLOBE_VIEW, new GlobeViewPage());
            _elements.Add(UIElementEnum.PAGE_VICTORY_SCREEN, new VictoryScreenPage());
            _elements.Add(UIElementEnum.POPUP_VS_SCREEN, new VsScreenPopUp());
            _elements.Add(UIElementEnum.PAGE_BIRD, new BirdPage());
            _elements.Add(UIElementEnum.POPUP_CHOOSE_BIRD_SMALL_SCROLL, new ChooseBirdSmallScrollPopUp());
            _elements.Add(UIElementEnum.POPUP_FIGHT_PROGRAM, new FightProgramPopUp());
            _elements.Add(UIElementEnum.POPUP_WORKSHOP, new WorkshopPopUp());
            _elements.Add(UIElementEnum.POPUP_TRAINING, new TrainingPopUp());
            _elements.Add(UIElementEnum.POPUP_CHASSIS_UPGRADE, new ChassisUpgradedPopUp());
            _elements.Add(UIElementEnum.POPUP_TUTORIAL, new TutorialPopUp());
            _elements.Add(UIElementEnum.POPUP_RETRIEVE_DATA, new RetrieveDataPopUp());
            _elements.Add(UIElementEnum.POPUP_NEWOLD_DEVICE, new NewOldDevicePopUp());
            _elements.Add(UIElementEnum.POPUP_DATA_WILL_REPLACED, new DataWillReplacedPopUp());
            _elements.Add(UIElementEnum.POPUP_CODE, new CodePopUp());
            _elements.Add(UIElementEnum.POPUP_DATACHANGED, new DataChangedPopUp());
            _elements.Add(UIElementEnum.POPUP_WAIT, new WaitPopUp());
            _elements.Add(UIElementEnum.POPUP_LOADING, new LoadingPopUp());
            _elements.Add(UIElementEnum.POPUP_ERROR, new ErrorPopUp());
            _elements.Add(UIElementEnum.POPUP_ARE_YOU_SURE, new AreYouSurePopUp());
        }

        /// <summary>
        /// Initialize all ui elemnts available from messages screen
        /// </summary>
        private void InitMessagesSceneUI()
        {
            // Shared by STATE_MENU_MESSAGE and STATE_MENU_WAGER_MESSAGE_RESULT; it includes
            // PAGE_WAGER_MESSAGE, which only the wager-result state opens.
            _elements.Add(UIElementEnum.PAGE_BIRD, new BirdPage());
            _elements.Add(UIElementEnum.POPUP_CHOOSE_BIRD_SMALL_SCROLL, new ChooseBirdSmallScrollPopUp());

            _elements.Add(UIElementEnum.POPUP_MESSAGES, new MessagesPopUp());
            _elements.Add(UIElementEnum.POPUP_INVITE_A_FIGHT_SETUP, new InviteAFightSetupPopUp());
            _elements.Add(UIElementEnum.POPUP_INVITE_A_FIGHT_CHAT_SYSTEM, new InviteAFightChatSystemPopUp());
            _elements.Add(UIElementEnum.POPUP_INVITE_A_FIGHT_CHALLENGE, new InviteAFightChallengePopUp());
            _elements.Add(UIElementEnum.POPUP_DELETE_MESSAGE, new DeleteMessagePopUp());
            _elements.Add(UIElementEnum.POPUP_SELECT_BIRD, new SelectBirdPopUp());
            _elements.Add(UIElementEnum.POPUP_SELECT_TITLE, new SelectTitlePopUp());
            _elements.Add(UIElementEnum.POPUP_MUTCHUP_STATS, new MatchupStatsPopUp());
            _elements.Add(UIElementEnum.POPUP_MENU, new MenuPopUp());
            _elements.Add(UIElementEnum.POPUP_FC_STORE, new FcStorePopUp());
            _elements.Add(UIElementEnum.POPUP_LOADING, new LoadingPopUp());
            _elements.Add(UIElementEnum.POPUP_ERROR, new ErrorPopUp());
            _elements.Add(UIElementEnum.POPUP_UNIT_AUTO_REPLENISH, new PowerUnitAutoReplenishPopUp());
            _elements.Add(UIElementEnum.POPUP_INFORMATION, new InformationPopUp());
            _elements.Add(UIElementEnum.POPUP_SPONSORSHIP_AND_RESULTS_FIGHT, new SponsorshipAndResultsFightPopUp());
            _elements.Add(UIElementEnum.POPUP_REWARD, new RewardPopUp());
            _elements.Add(UIElementEnum.POPUP_WAIT, new WaitPopUp());
            _elements.Add(UIElementEnum.POPUP_FAIL_VERSION, new FailVarsionPopUp());
            _elements.Add(UIElementEnum.POPUP_NOINTERNET, new NoInternetPopUp());
            _elements.Add(UIElementEnum.PAGE_WAGER_MESSAGE, new WagerMessagePage());
            _elements.Add(UIElementEnum.POPUP_ARE_YOU_SURE, new AreYouSurePopUp());
            _elements.Add(UIElementEnum.POPUP_WATCH_QIUCK_VIDEO_FOR_REWARD, new WatchQuickVideoForRewardPopUp());
            _elements.Add(UIElementEnum.POPUP_ADDITIONAL_PURCHASES, new AdditionalPurchasesPopUp());
        }

        /// <summary>
        /// Initialize all ui elemnts available from customize screen
        /// </summary>
        private void InitCustomizeSceneUI()
        {
            // Used only by STATE_MENU_CUSTOMIZE; it registers the customise popup along with the
            // paint, taunt, music, photo and bird-name popups.
            _elements.Add(UIElementEnum.PAGE_BIRD, new BirdPage());
            _elements.Add(UIElementEnum.POPUP_CHOOSE_BIRD_SMALL_SCROLL, new ChooseBirdSmallScrollPopUp());

            _elements.Add(UIElementEnum.POPUP_CUSTOMIZE_YOUR_BIRD, new CustomizeYourBirdPopUp());
            _elements.Add(UIElementEnum.POPUP_MENU, new MenuPopUp());
            _elements.Add(UIElementEnum.POPUP_PAINT_SKINS, new PaintSkinsPopUp());
            _elements.Add(UIElementEnum.POPUP_VICTORY_TAUNT, new VictoryTauntPopUp());
            _elements.Add(UIElementEnum.POPUP_FIGHT_MUSIC, new FightMusicPopUp());
            _elements.Add(UIElementEnum.POPUP_TAKE_PHOTO, new TakePhotoPopUp());
            _elements.Add(UIElementEnum.POPUP_FC_STORE, new FcStorePopUp());
            _elements.Add(UIElementEnum.POPUP_LOADING, new LoadingPopUp());
            _elements.Add(UIElementEnum.POPUP_ERROR, new ErrorPopUp());
            _elements.Add(UIElementEnum.POPUP_UNIT_AUTO_REPLENISH, new PowerUnitAutoReplenishPopUp());
            _elements.Add(UIElementEnum.POPUP_REWARD, new RewardPopUp());
            _elements.Add(UIElementEnum.POPUP_CHANGE_BIRD_NAME, new ChangeBirdNamePopUp());
            _elements.Add(UIElementEnum.POPUP_WAIT, new WaitPopUp());
            _elements.Add(UIElementEnum.POPUP_FAIL_VERSION, new FailVarsionPopUp());
            _elements.Add(UIElementEnum.POPUP_NOINTERNET, new NoInternetPopUp());
            _elements.Add(UIElementEnum.POPUP_ARE_YOU_SURE, new AreYouSurePopUp());
            _elements.Add(UIElementEnum.POPUP_WATCH_QIUCK_VIDEO_FOR_REWARD, new WatchQuickVideoForRewardPopUp());
            _elements.Add(UIElementEnum.POPUP_ADDITIONAL_PURCHASES, new AdditionalPurchasesPopUp());
        }

        /// <summary>
        /// Initialize all ui elemnts available from tournament screen
        /// </summary>
        private void InitTournamentSceneUI()
        {
            // Used only by STATE_MENU_TOURNAMENT; POPUP_COLONY_CHAMPIONSHIP_TOURNAMENT, registered
            // here, is that state's page.
            _elements.Add(UIElementEnum.PAGE_BIRD, new BirdPage());
            _elements.Add(UIElementEnum.POPUP_CHOOSE_BIRD_SMALL_SCROLL, new ChooseBirdSmallScrollPopUp());

            _elements.Add(UIElementEnum.POPUP_MENU, new MenuPopUp());
            _elements.Add(UIElementEnum.POPUP_FC_STORE, new FcStorePopUp());
            _elements.Add(UIElementEnum.POPUP_COLONY_CHAMPIONSHIP_TOURNAMENT, new ColonyChampionshipTournamentPopUp());
            _elements.Add(UIElementEnum.POPUP_LOADING, new LoadingPopUp());
            _elements.Add(UIElementEnum.POPUP_ERROR, new ErrorPopUp());
            _elements.Add(UIElementEnum.POPUP_UNIT_AUTO_REPLENISH, new PowerUnitAutoReplenishPopUp());
            _elements.Add(UIElementEnum.POPUP_FULL_TOURNAMENT, new FullTournamentPopUp());
            _elements.Add(UIElementEnum.POPUP_MUTCHUP_STATS, new MatchupStatsPopUp());
            _elements.Add(UIElementEnum.POPUP_WAIT, new WaitPopUp());
            _elements.Add(UIElementEnum.POPUP_FAIL_VERSION, new FailVarsionPopUp());
            _elements.Add(UIElementEnum.POPUP_NOINTERNET, new NoInternetPopUp());
            _elements.Add(UIElementEnum.POPUP_EXIT_TOURNAMENT, new ExitTournamentPopUp());
            _elements.Add(UIElementEnum.POPUP_ARE_YOU_SURE, new AreYouSurePopUp());
            _elements.Add(UIElementEnum.POPUP_WATCH_QIUCK_VIDEO_FOR_REWARD, new WatchQuickVideoForRewardPopUp());
            _elements.Add(UIElementEnum.POPUP_ADDITIONAL_PURCHASES, new AdditionalPurchasesPopUp());
        }
        #endregion
    }
}
