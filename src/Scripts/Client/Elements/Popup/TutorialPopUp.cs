/*
 * Runs a resumable, step-by-step tutorial overlay on top of the game's screens. A step number
 * stored in player data (tutorPart, 0 to 23) tells Show which step to rebuild. Each step method
 * saves its own number, opens or hides the game popups it needs, places fade images, characters, a
 * cloud and a pointing arrow, and then types a dialogue line letter by letter through the shared
 * timer manager. The completion callback of that typing places the next arrow or starts the next
 * timer. Update moves the tutorial forward on clicks at steps 8, 10 and 23, and the public step
 * methods can be called from outside this class. Init must run first; Show subscribes to two
 * name-check network events, and Hide removes them and stops every pending tutorial timer.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.SocialPlatforms;
using Ionic.Zip;

using static CockFighter.Client.MM_Client;
using Facebook.Unity;
using UnityEngine.Advertisements;

namespace CockFighter.Client
{
    /// <summary>
    /// Holds only references and small progress flags. The real progress lives in
    /// PlayerData.tutorPart, so steps can be rebuilt after a restart by calling Show again.
    /// </summary>
    public class TutorialPopUp : UIElement
    {
        // Tutorial
        #region Tutorial Objects

        private GameObject _popup;
        private Button _buttonOk;
        private Button _buttonReturningPlayer;

        /// <summary>
        /// The four fade images frame the highlighted area, and steps move, resize or hide them to
        /// change what stays uncovered. _imageCloud is shown behind the dialogue text. _imageJuliet
        /// and _imageTutorialPers2 are the two character images that steps swap between.
        /// </summary>
        private Image   _imageFadeTop,
                        _imageFadeLeft,
                        _imageFadeRight,
                        _imageFadeBottom,
                        _imageCloud,
                        _imageJuliet,
                        _imageArrovTutorial1,
                        _imageArrovTutorial2,
                        _imageTutorialPers2;

        /// <summary>
        /// _panelEnterName holds the name field and OK button and appears only after the first line
        /// is typed. _panel_Arrow is shown only during steps 20 and 21. _panelTutorial4 hosts the
        /// robot's first text and the moving dots.
        /// </summary>
        private GameObject  _panelEnterName;
        private GameObject _panel_Arrow;
        private GameObject _panelTutorial4;
        /// <summary>
        /// The arrow that most steps move by setting anchors, position, scale and rotation. Each
        /// step sets the anchors it relies on, because earlier steps leave different values behind.
        /// </summary>
        public GameObject panelArrowTutorial;

        /// <summary>
        /// Twenty slots filled in Init; steps use indices 0 to 18, each step with its own element.
        /// FillTextField activates only the element it types into and deactivates all others.
        /// </summary>
        private Text[] _textInfoTutorial = new Text[20];
        private Text _textTap;

        private InputField _inputFieldName;

        /// <summary>
        /// Delay in seconds between typed letters. For example, a 40-character line takes about 40
        /// × 0.04 = 1.6 s unless a click skips it.
        /// </summary>
        private float _letterTypingSpeed = 0.04f;

        /// <summary>
        /// Index of the next character to append. There is only one counter for all typing, which
        /// is why FillTextField stops any previous typing timer before it resets this to 0.
        /// </summary>
        private ushort _letterNum;

        /// <summary>
        /// _isSkip is set by any click in Update and cleared at the start of each FillTextField, so
        /// a click made before a line starts does not skip it. _isCanEnterName blocks a second OK
        /// press while a name request is pending.
        /// </summary>
        private bool _isSkip,
        _isCanEnterName = true;

        /// <summary>
        /// Public flag that several steps set to false; this class never reads it.
        /// </summary>
        public bool isRotate = true;

        /// <summary>
        /// Grows by one on each MoveImage call, so every move timer gets its own id and can be
        /// stopped without touching other moves.
        /// </summary>
        private int _timersIndex;
        /// <summary>
        /// Built in Init from the three dot transforms and the waypoints below; Update advances it
        /// every frame while the overlay is active.
        /// </summary>
        private RectsMoover _dotsMoover;

        private RectTransform[] _imagesDots = new RectTransform[3];

        /// <summary>
        /// Six anchored positions given to the RectsMoover together with the three dot images on
        /// Panel_Tutorial4.
        /// </summary>
        private Vector2[] _dotsMovesPoint = new Vector2[]
        {
            new Vector2(-666f, 141f),
            new Vector2(-598f, 208f),
            new Vector2(402f, 208f),
            new Vector2(402f, -340f),
            new Vector2(335f, -406f),
            new Vector2(-666f, -406f)
        };
        #endregion

        #region Tutorial Texts

        /// <summary>
        /// Juliet's lines, typed at steps 0 to 2 and 18 to 22. Each \n is a line break that is
        /// typed like any other character.
        /// </summary>
        private string _julietText1 = "Welcome to Mars!\nSo what's\nyour name?",
                        _julietText2 = "There are 5\ncolonies.\nLet's ENTER\nthis one...",
                        _julietText3 = "Beat THIS bird\nto take his\nSponsorship Title.",
                        _julietText4 = "Remember to\nCOLLECT INCOME\non the titles\nyou hold.",
                        _julietText5 = "Earn 4 more titles\nto fight this\ncolony champ.",
                        _julietText6 = "If you can beat\nhim, you'll win his\nbird model to\nuse in fights.",
                        _julietText7 = "Beat all 5 colony\nbosses to become WORLD CHAMP!\nGood luck.";

        /// <summary>
        /// Robot lines, typed during steps 4 to 16. Each one is passed to FillTextField together
        /// with a matching _textInfoTutorial slot.
        /// </summary>
        private string _robotText1 = "WAIT!! You didn't load me with\na FIGHT PROGRAM yet!\n\nFIGHT PROGRAMS tell me which moves\nto execute during a fight.",
                        _robotText2 = "LOAD this\nfight program.",
                        _robotText3 = "I'm READY TO KILL!\nTap FIGHT to send me into the arena.\nI won't let you down.",
                        _robotText4 = "Cockfights are\nspectator events.\nYou don't control\nyour bird.",
                        _robotText5 = "Your FIGHT PROGRAMS\n tell your bird what\nmoves to execute.",
                        _robotText6 = "Experiment with\nFIGHT PROGRAMS\ntill you find what works!",
                        _robotText7 = "You just earned enough cash to upgrade my chassis!",
                        _robotText8 = "Just need to train my SPEED skill a little move.",
                        _robotText9 = "Keep going! MAX it out!",
                        _robotText10 = "AWESOME. Now BUY those training units.",
                        _robotText11 = "Great! Now START TRAINING.",
                        _robotText12 = "Hurry, I want to get stronger... DON'T MAKE ME WAIT.",
                        _robotText13 = "You did it!\nNow upgrade my\n chasis!!!";
        #endregion
    
        /// <summary>
        /// Looks up every child by path, wires the button and input listeners, builds the dot mover
        /// and hides the overlay. If a path is missing, transform.Find returns null and the
        /// following GetComponent throws, so child names must match these strings exactly.
        /// </summary>
        public void Init()
        {
            // Uses the shared lookup helper by object name; all later Find calls are relative to
            // this object.
            _popup = Utilites.Find("TutorialPopUp");

            _imageFadeTop = _popup.transform.Find("Image_FadeTop").GetComponent<Image>();
            _imageFadeLeft = _popup.transform.Find("Image_FadeLeft").GetComponent<Image>();
            _imageFadeRight = _popup.transform.Find("Image_FadeRight").GetComponent<Image>();
            _imageFadeBottom = _popup.transform.Find("Image_FadeBottom").GetComponent<Image>();

            _imageJuliet = _popup.transform.Find("Image_Juliet").GetComponent<Image>();
            _imageCloud = _popup.transform.Find("Image_Cloud").GetComponent<Image>();

            _panelEnterName = _popup.transform.Find("Panel_EnterName").gameObject;
            _imageArrovTutorial1 = _popup.transform.Find("Panel_ArrowTutorial/Image_ArrovTutorial1").GetComponent<Image>();
            _imageArrovTutorial2 = _popup.transform.Find("Panel_ArrowTutorial/Image_ArrovTutorial2").GetComponent<Image>();
            _imageTutorialPers2 = _popup.transform.Find("Image_TutorialPers2").GetComponent<Image>();

            panelArrowTutorial = _popup.transform.Find("Panel_ArrowTutorial").gameObject;
            _panel_Arrow = _popup.transform.Find("Panel_Arrow").gameObject;

            _panelTutorial4 = _popup.transform.Find("Panel_Tutorial4").gameObject;

            // Maps array slots to child names. For example, i = 0 looks up "Text_InfoTutorial1"
            // and i = 19 looks up "Text_InfoTutorial20", while i = 3 is taken from inside
            // Panel_Tutorial4/Image_Back.
            for (int i = 0; i < _textInfoTutorial.Length; i++)
            {
                if (i == 3)
                {
                    _textInfoTutorial[i] = _popup.transform.Find("Panel_Tutorial4/Image_Back/Text_InfoTutorial4").GetComponent<Text>();
                }
                else
                {
                    _textInfoTutorial[i] = _popup.transform.Find("Text_InfoTutorial" + (i + 1)).GetComponent<Text>();
                }
            }

            _textTap = _popup.transform.Find("Text_Tap").GetComponent<Text>();
            _inputFieldName = _popup.transform.Find("Panel_EnterName/InputField_Name").GetComponent<InputField>();
            _buttonOk = _popup.transform.Find("Panel_EnterName/Button_Okay").GetComponent<Button>();
            _buttonReturningPlayer = _popup.transform.Find("Button_ReturningPlayer").GetComponent<Button>();

            // OK submits the name and Returning Player opens the retrieve-data popup. Both
            // listeners are added once here, so Init should run only once or the handlers would
            // fire several times per click.
            _buttonOk.onClick.AddListener(OnClickButtonOkay);
            _buttonReturningPlayer.onClick.AddListener(OnClickReturningPlayer);
            // onEndEdit runs the full validation each time editing of the name field finishes. The
            // same check also runs when the signed-in user's name is pre-filled.
            _inputFieldName.onEndEdit.AddListener(s => OnEndEditName(s));

            // The three dots must be children of Panel_Tutorial4 with these exact names, including
            // the " (2)" and " (3)" suffixes.
            _imagesDots[0] = _popup.transform.Find("Panel_Tutorial4/Image_BluePoint").GetComponent<RectTransform>();
            _imagesDots[1] = _popup.transform.Find("Panel_Tutorial4/Image_BluePoint (2)").GetComponent<RectTransform>();
            _imagesDots[2] = _popup.transform.Find("Panel_Tutorial4/Image_BluePoint (3)").GetComponent<RectTransform>();

            _dotsMoover = new RectsMoover(_imagesDots, _dotsMovesPoint);

            // Hide calls Dispose, which removes the network handlers and stops timers. Removing a
            // handler that was never added does nothing in C#, so calling this before the first
            // Show has no effect beyond deactivating the overlay.
            Hide();
            // Juliet's start position; TimerToStartTutor slides her from here to (0, 0).
            _imageJuliet.rectTransform.anchoredPosition = new Vector2(660f, 0f);
        }

        /// <summary>
        /// Called every frame from outside this class. It moves the dots and handles the
        /// click-driven steps.
        /// </summary>
        public void Update()
        {
            // The dots move only while the overlay is active in the hierarchy, so they pause
            // whenever the overlay or a parent is hidden.
            if (_popup.activeInHierarchy)
            {
                // Tutorial
                _dotsMoover.MoveRectsBetweenPoints();
            }

            // Mouse button 0 also reports the first touch on touch devices, so a tap anywhere
            // counts, including taps on other UI.
            if (Input.GetMouseButtonDown(0))
            {
                // Makes the current typing finish on its next tick. It is set before the step
                // checks, so the click that advances a step also ends any typing that is running.
                _isSkip = true;

                if (MM_Client.PlayerManager.GetPlayerData.tutorPart == 8)
                {
                    FightTutorSecondPart();
                }
                else if (MM_Client.PlayerManager.GetPlayerData.tutorPart == 10)
                {
                    EndFightTutor();
                }
                else if (MM_Client.PlayerManager.GetPlayerData.tutorPart == 23)
                {
                    // Step 23 is set only after the final Juliet line finishes. This click marks
                    // the tutorial done, flags the player data for saving, reports completion, and
                    // then leaves for the globe menu.
                    MM_Client.PlayerManager.GetPlayerData.isTutorComplete = true;
                    MM_Client.PlayerManager.NeedSaving = true;
                    
                    // Sends a tutorial-complete analytics event with the player's name and unique
                    // id.
                    MM_Client.KochavaManager.SendEvent(Kochava.EventType.TutorialComplete, MM_Client.PlayerManager.GetPlayerData.playerName, MM_Client.PlayerManager.GetPlayerData.uniqID);
                    
                    MM_Client.StateManager.ChangeApplicationState(Enumerators.ApplicationState.STATE_MENU_GLOBE);
                }
            }
        }

        /// <summary>
        /// Activates the overlay, silences music and rebuilds the layout for the saved step. Steps
        /// whose handlers check for their own number restore extra layout, because on resume the
        /// earlier steps did not run.
        /// </summary>
        public void Show()
        {
            _popup.SetActive(true);
            MM_Client.SoundManager.PlayMusic(Enumerators.MusicCode.None, true);

            // Several numbers share one handler. For example, 12, 13 and 14 all resume through
            // TraningTutor, and 19 to 23 all go through ClickCashTutor, which replays the ending
            // from step 20. A value outside 0 to 23 rebuilds nothing, but the overlay still shows
            // and the events are still subscribed.
            switch (MM_Client.PlayerManager.GetPlayerData.tutorPart)
            {
                case 0:
                    StartTutor();
                    break;
                case 1:
                    AfterEnterNameTutor();
                    break;
                case 2:
                    ColonyViewTutor();
                    break;
                case 3:
                    VSTutor();
                    break;
                case 4:
                    AfterFirstPressFight();
                    break;
                case 5:
                    BeforeLoadProgrammTutor();
                    break;
                case 6:
                    AfterLoadProgramTutor();
                    break;
                case 7:
                case 8:
                case 9:
                    // Steps 7 to 9 happen during the scripted fight. If DataManager says that
                    // fight has not started, the tutorial falls back to the workshop step (11).
                    if (MM_Client.DataManager.isTutorFightStart)
                    {
                        StartFightTutor();
                    }
                    else
                    {
                        WorkShopTutor();
                    }
                    break;
                case 10:
                    // At step 10, a finished tutorial fight means the victory screen; otherwise
                    // the tutorial skips ahead to the workshop.
                    if (MM_Client.DataManager.isTutorFightComplete)
                    {
                        VictoryTutor();
                    }
                    else
                    {
                        WorkShopTutor();
                    }
                    break;
                case 11:
                    WorkShopTutor();
                    break;
                case 12:
                case 13:
                case 14:
                    TraningTutor();
                    break;
                case 15:
                    ContinueUpgrageSkillsTutor();
                    break;
                case 16:
                    ClickInstantTutor();
                    break;
                case 17:
                    ClickUpgradeChasisTutor();
                    break;
                case 18:
                    ClickCloseChasisTutor();
                    break;
                case 19:
                case 20:
                case 21:
                case 22:
                case 23:
                    ClickCashTutor();
                    break;
            }

            // OK starts enabled only when the name field already holds text, for example after a
            // resume that kept the field filled.
            _buttonOk.interactable = _inputFieldName.text == string.Empty ? false : true;

            // Both handlers stay attached until Hide or Dispose. Show does not remove them first,
            // so each Show call adds another pair.
            MM_Client.NetworkManager.Event_NameChecked += On_Event_NameChecked;
            MM_Client.NetworkManager.Event_NameSetted += On_Event_NameSetted;
            // Re-allows submitting a name each time the overlay opens.
            _isCanEnterName = true;
        }

        /// <summary>
        /// Stops everything first, then deactivates the overlay, so no timer callback runs against
        /// hidden objects.
        /// </summary>
        public void Hide()
        {
            Dispose();

            _popup.SetActive(false);
        }

        /// <summary>
        /// Removes the network handlers and stops all eleven timer handlers used by the tutorial
        /// steps. The dots mover and Time.timeScale are left untouched.
        /// </summary>
        public void Dispose()
        {
            MM_Client.NetworkManager.Event_NameChecked -= On_Event_NameChecked;
            MM_Client.NetworkManager.Event_NameSetted -= On_Event_NameSetted;

            MM_Client.TimerManager.StopTimer(TimerToStartTutor);
            MM_Client.TimerManager.StopTimer(TimerToMoveImage);
            MM_Client.TimerManager.StopTimer(TimerToFillTextField);
            MM_Client.TimerManager.StopTimer(TimerToWaitProgrammLoad);
            MM_Client.TimerManager.StopTimer(TimerToStartFightTutor);
            MM_Client.TimerManager.StopTimer(TimerToSlowMotion);
            MM_Client.TimerManager.StopTimer(TimerToStartSecondPart);
            MM_Client.TimerManager.StopTimer(TimerToStartThidtPart);
            MM_Client.TimerManager.StopTimer(TimerToEndDollarsParticle);
            MM_Client.TimerManager.StopTimer(TimerIfYouBitHimTutor);
            MM_Client.TimerManager.StopTimer(TimerTutorEnd);
        }

        /// <summary>
        /// Validates a name and, only if every check passes, enables OK (offline) or asks the
        /// server whether the name is free (online). Each failure shows an error popup and returns
        /// with OK disabled. For example, " Rex " is trimmed to "Rex", passes the checks if both
        /// regexes accept it, and is written back to the field.
        /// </summary>
        public void OnEndEditName(string name)
        {
            // Disabled first so that every early return leaves OK off. Only the offline success
            // path here or a positive server reply enables it again.
            _buttonOk.interactable = false;

            // Trims the local copy through the ref parameter. The field itself is updated only
            // when the checks get past the numeric tests.
            Utilites.RemoveFirstLastWhiteSpases(ref name);

            // This loop tests the field's current text, not the trimmed copy, and stops at the
            // first forbidden character it finds.
            foreach (var letter in Main.deprecatedChars)
            {
                if (_inputFieldName.text.Contains(letter))
                {
                    MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.LATIN_CHARAKTER);
                    return;
                }
            }

            // Catches names that become empty after trimming, such as "   ".
            if (string.IsNullOrEmpty(name.ToString()))
            {
                MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.LATIN_CHARAKTER);
                return;
            }

            // Rejects the built-in opponent names and the exact string "BOSS". string.Equals is
            // ordinal and case-sensitive here, so "Boss" passes this check.
            if (Main.botNames.Contains(name) || string.Equals(name, "BOSS"))
            {
                MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.NAME_TAKEN);
                _buttonOk.interactable = false;
                return;
            }

            // Rejects a name made only of digits, such as "12345", reported with the same error
            // type as other invalid characters.
            if (Utilites.IsDigitsOnly(name))
            {
                MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.LATIN_CHARAKTER);
                return;
            }

            long tempLong = 0;

            // Rejects anything long.TryParse accepts as a 64-bit integer, for example "-42" with
            // its leading sign.
            if (long.TryParse(name, out tempLong))
            {
                MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.LATIN_CHARAKTER);
                return;
            }

            var result = true;

            // The name has to match both patterns; failing either one sets result to false and
            // shows the error popup.
            if (Regex.IsMatch(name, Main.allowedNamesChars))
            {
                if (!Regex.IsMatch(name, Main.allowedAdditionalNamesChars))
                {
                    result = false;
                }
            }
            else
            {
                result = false;
            }

            // Writes the trimmed name back, so the server check and a later OK press use the same
            // text the user now sees.
            _inputFieldName.text = name;

            if (result)
            {
                // In online mode OK stays disabled until On_Event_NameChecked reports the name as
                // free; offline, passing the local checks is enough.
                if (Main.IsUseSever)
                {
                    MM_Client.NetworkManager.Request_CheckName(_inputFieldName.text);
                }
                else
                {
                    _buttonOk.interactable = true;
                }
            }
            else
            {
                MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.LATIN_CHARAKTER);
            }
        }

        #region Fight Tutors

        /// <summary>
        /// Step 0: waits 2.5 s, then TimerToStartTutor slides Juliet in and asks for a name.
        /// </summary>
        private void StartTutor()
        {
            MM_Client.TimerManager.AddTimer(TimerToStartTutor, null, 2.5f);
        }

        /// <summary>
        /// Step 1, reached after a name is accepted. It hides name entry, types Juliet's second
        /// line, and only then narrows the top fade and shows the arrow. The same layout is
        /// reapplied when resuming at step 2 or 3.
        /// </summary>
        private void AfterEnterNameTutor()
        {
            MM_Client.PlayerManager.GetPlayerData.tutorPart = 1;

            _imageJuliet.rectTransform.anchoredPosition = Vector2.zero;
            _imageCloud.gameObject.SetActive(true);
            _buttonReturningPlayer.gameObject.SetActive(false);

            _panelEnterName.gameObject.SetActive(false);

            // This lambda runs once, when the last letter is typed or a click skips the rest.
            FillTextField(_textInfoTutorial[1], _julietText2, () =>
            {
                _imageFadeTop.rectTransform.anchoredPosition = new Vector2(0f, 140f);
                _imageFadeTop.rectTransform.sizeDelta = new Vector2(0f, -280f);
                panelArrowTutorial.SetActive(true);
                isRotate = false;
            });
        }

        /// <summary>
        /// Step 2: opens the colony view and types Juliet's third line with the arrow placed below
        /// her. A fresh arrival (tutorPart below 2) slides the cloud and Juliet into place. A
        /// resume at 2 snaps them there and reapplies the top fade that step 1 would have set.
        /// </summary>
        public void ColonyViewTutor()
        {
            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.PAGE_COLONY_VIEW);
            panelArrowTutorial.SetActive(false);
            _imageCloud.gameObject.SetActive(false);
            _textInfoTutorial[1].gameObject.SetActive(false);

            // Keeps the current y and changes only x, so the left fade uncovers a different width.
            _imageFadeLeft.rectTransform.anchoredPosition = new Vector2(-273f, _imageFadeLeft.rectTransform.anchoredPosition.y);

            if (MM_Client.PlayerManager.GetPlayerData.tutorPart == 2)
            {
                _imageFadeTop.rectTransform.anchoredPosition = new Vector2(0f, 140f);
                _imageFadeTop.rectTransform.sizeDelta = new Vector2(0f, -280f);
                isRotate = false;
                _imageCloud.rectTransform.anchoredPosition = new Vector2(-416f, 515f);
                _imageJuliet.rectTransform.anchoredPosition = new Vector2(174f, -204f);
                _imageCloud.gameObject.SetActive(true);

                FillTextField(_textInfoTutorial[2], _julietText3, () =>
                {
                    panelArrowTutorial.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -367f);
                    panelArrowTutorial.SetActive(true);
                });
            }
            else
            {
                MM_Client.PlayerManager.GetPlayerData.tutorPart = 2;

                _textInfoTutorial[1].gameObject.SetActive(false);

                // The cloud and Juliet move together on two separate timers (ids from
                // _timersIndex). The text waits only for Juliet's move to finish, because only
                // that call has a completion action.
                MoveImage(_imageCloud, new Vector2(-416f, 515f), 8);

                MoveImage(_imageJuliet, new Vector2(174f, -204f), 8f, () =>
                {
                    _imageCloud.gameObject.SetActive(true);

                    FillTextField(_textInfoTutorial[2], _julietText3, () =>
                    {
                        panelArrowTutorial.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -367f);
                        panelArrowTutorial.SetActive(true);
                    });
                });
            }
        }

        /// <summary>
        /// Step 3: uses the holder's bird of the entered colony title as the fight opponent and
        /// opens the VS screen with the arrow on it. The top fade is reapplied only when resuming
        /// at 3.
        /// </summary>
        public void VSTutor()
        {
            if (MM_Client.PlayerManager.GetPlayerData.tutorPart == 3)
            {
                _imageFadeTop.rectTransform.anchoredPosition = new Vector2(0f, 140f);
                _imageFadeTop.rectTransform.sizeDelta = new Vector2(0f, -280f);
                isRotate = false;
            }

            MM_Client.PlayerManager.GetPlayerData.tutorPart = 3;

            panelArrowTutorial.gameObject.SetActive(true);
            _imageJuliet.gameObject.SetActive(false);
            _imageCloud.gameObject.SetActive(false);
            _textInfoTutorial[2].gameObject.SetActive(false);
            panelArrowTutorial.GetComponent<RectTransform>().anchoredPosition = new Vector2(-265f, -404f);

            _imageFadeLeft.rectTransform.anchoredPosition = new Vector2(-500f, _imageFadeLeft.rectTransform.anchoredPosition.y);
            // Reads Colonies[EnteredColonyID].titles[EnteredTitle]. Both indices must already be
            // set by the colony screen, or the lookup throws.
            MM_Client.GameManager.enemyBirdForFight = MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].titles[MM_Client.GameManager.EnteredTitle].titleHolder.holdingBirdExemplar;

            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_VS_SCREEN);
        }

        /// <summary>
        /// Step 4: shows the robot on Panel_Tutorial4 and types its first line. It then opens the
        /// menu and points the arrow at it. Only a resume at 4 re-selects the opponent and reopens
        /// the VS screen, which step 3 would otherwise have done.
        /// </summary>
        public void AfterFirstPressFight()
        {
            if (MM_Client.PlayerManager.GetPlayerData.tutorPart == 4)
            {
                MM_Client.GameManager.enemyBirdForFight = MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].titles[MM_Client.GameManager.EnteredTitle].titleHolder.holdingBirdExemplar;

                MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_VS_SCREEN);
            }

            MM_Client.PlayerManager.GetPlayerData.tutorPart = 4;

            _panelTutorial4.SetActive(true);
            _imageTutorialPers2.gameObject.SetActive(true);
            // Shrinks the robot to 78% in both axes for this panel; later steps set only its
            // anchors and position and leave this scale as it is.
            _imageTutorialPers2.GetComponent<RectTransform>().localScale = new Vector2(0.78f, 0.78f);

            panelArrowTutorial.SetActive(false);

            FillTextField(_textInfoTutorial[3], _robotText1, () =>
            {
                MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_MENU);
                ((MenuPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_MENU)).OnClickShowMenu();
                // Moving the arrow to the last sibling makes it draw above the other overlay
                // children. Anchors at (1, 0) make the position an offset from the bottom-right
                // corner.
                panelArrowTutorial.transform.SetAsLastSibling();
                panelArrowTutorial.SetActive(true);
                panelArrowTutorial.GetComponent<RectTransform>().anchorMin = new Vector2(1, 0);
                panelArrowTutorial.GetComponent<RectTransform>().anchorMax = new Vector2(1, 0);
                panelArrowTutorial.GetComponent<RectTransform>().anchoredPosition = new Vector2(-389.89f, 147.5f);
            });
        }

        /// <summary>
        /// Step 5: swaps the colony and VS screens for the bird page with its fight-program popup.
        /// It then anchors the cloud, arrow and robot to the bottom-right and types the
        /// load-program line. Only the left fade stays among the fades changed here.
        /// </summary>
        public void BeforeLoadProgrammTutor()
        {
            if (MM_Client.PlayerManager.GetPlayerData.tutorPart == 5)
            {
                _imageTutorialPers2.gameObject.SetActive(true);
            }

            MM_Client.PlayerManager.GetPlayerData.tutorPart = 5;

            // Copies the position struct, edits x, and assigns it back. Setting .x directly on
            // anchoredPosition would change only a copy.
            var pos = _imageFadeLeft.rectTransform.anchoredPosition; 
            pos.x = -575f;
            _imageFadeLeft.rectTransform.anchoredPosition = pos;

            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.PAGE_BIRD);
            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_CHOOSE_BIRD_SMALL_SCROLL);
            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_FIGHT_PROGRAM);

            MM_Client.UIManager.HidePopup(Enumerators.UIElementEnum.PAGE_COLONY_VIEW);
            MM_Client.UIManager.HidePopup(Enumerators.UIElementEnum.POPUP_VS_SCREEN);

            _panelTutorial4.SetActive(false);

            MM_Client.UIManager.HidePopup(Enumerators.UIElementEnum.POPUP_MENU);
            _imageCloud.gameObject.SetActive(true);
            _imageCloud.rectTransform.anchoredPosition = new Vector2(-627f, 450f);
            _imageCloud.rectTransform.anchorMin = new Vector2(1, 0);
            _imageCloud.rectTransform.anchorMax = new Vector2(1, 0);

            panelArrowTutorial.SetActive(false);
            panelArrowTutorial.GetComponent<RectTransform>().anchorMin = new Vector2(1, 0);
            panelArrowTutorial.GetComponent<RectTransform>().anchorMax = new Vector2(1, 0);
            panelArrowTutorial.GetComponent<RectTransform>().anchoredPosition = new Vector2(-391f, 742.25f);

            _imageTutorialPers2.rectTransform.anchorMin = new Vector2(1, 0);
            _imageTutorialPers2.rectTransform.anchorMax = new Vector2(1, 0);
            _imageTutorialPers2.rectTransform.anchoredPosition = new Vector2(-265.5f, 273.5f);

            _imageFadeTop.gameObject.SetActive(false);
            _imageFadeRight.gameObject.SetActive(false);

            FillTextField(_textInfoTutorial[4], _robotText2, () =>
            {
                panelArrowTutorial.SetActive(true);
            });
        }

        /// <summary>
        /// Step 6: after the program is loaded, waits 4.5 s before continuing. A resume at 6 calls
        /// the handler at once, since nothing needs loading.
        /// </summary>
        public void AfterLoadProgramTutor()
        {
            if (MM_Client.PlayerManager.GetPlayerData.tutorPart == 6)
            {
                TimerToWaitProgrammLoad(null);
            }
            else
            {
                panelArrowTutorial.gameObject.SetActive(false);

                MM_Client.TimerManager.AddTimer(TimerToWaitProgrammLoad, null, 4.5f);
            }
        }

        /// <summary>
        /// Closes the bird screens and returns to the colony view with the VS screen. It then types
        /// the ready-to-fight line and centres the arrow's anchors on the fight button area. The
        /// first block restores the cloud and robot layout, but only when resuming at 6.
        /// </summary>
        private void TimerToWaitProgrammLoad(object[] param)
        {
            if (MM_Client.PlayerManager.GetPlayerData.tutorPart == 6)
            {
                _imageFadeTop.gameObject.SetActive(false);
                _imageCloud.gameObject.SetActive(true);
                _imageCloud.rectTransform.anchoredPosition = new Vector2(-627f, 450f);
                _imageCloud.rectTransform.anchorMin = new Vector2(1, 0);
                _imageCloud.rectTransform.anchorMax = new Vector2(1, 0);

                _imageTutorialPers2.gameObject.SetActive(true);
                _imageTutorialPers2.rectTransform.anchorMin = new Vector2(1, 0);
                _imageTutorialPers2.rectTransform.anchorMax = new Vector2(1, 0);
                _imageTutorialPers2.rectTransform.anchoredPosition = new Vector2(-265.5f, 273.5f);
            }

            MM_Client.PlayerManager.GetPlayerData.tutorPart = 6;

            MM_Client.UIManager.HidePopup(Enumerators.UIElementEnum.PAGE_BIRD);
            MM_Client.UIManager.HidePopup(Enumerators.UIElementEnum.POPUP_CHOOSE_BIRD_SMALL_SCROLL);
            MM_Client.UIManager.HidePopup(Enumerators.UIElementEnum.POPUP_FIGHT_PROGRAM);

            // Reloads the opponent from the entered colony title, because the VS screen is opened
            // again here.
            MM_Client.GameManager.enemyBirdForFight = MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].titles[MM_Client.GameManager.EnteredTitle].titleHolder.holdingBirdExemplar;
            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.PAGE_COLONY_VIEW);
            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_VS_SCREEN);

            panelArrowTutorial.SetActive(false);

            FillTextField(_textInfoTutorial[5], _robotText3, () =>
                {
                    panelArrowTutorial.SetActive(true);
                    panelArrowTutorial.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
                    panelArrowTutorial.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
                    panelArrowTutorial.GetComponent<RectTransform>().anchoredPosition = new Vector2(-265f, -404f);
                });
        }

        /// <summary>
        /// Step 7 is only recorded here. Show then decides between the fight tutorial and the
        /// workshop based on DataManager.isTutorFightStart.
        /// </summary>
        public void SetFightTutor()
        {
            MM_Client.PlayerManager.GetPlayerData.tutorPart = 7;
        }

        /// <summary>
        /// Starts the in-fight commentary 8 s after the fight screen shows the tutorial.
        /// </summary>
        private void StartFightTutor()
        {
            MM_Client.TimerManager.AddTimer(TimerToStartFightTutor, null, 8f);
        }

        /// <summary>
        /// Places the robot and cloud bottom-right and starts slowing time. It then types the
        /// spectator line; when that is done, the step becomes 8 and the tap prompt appears for
        /// Update to react to.
        /// </summary>
        private void TimerToStartFightTutor(object[] param)
        {
            _imageTutorialPers2.rectTransform.anchorMin = new Vector2(1, 0);
            _imageTutorialPers2.rectTransform.anchorMax = new Vector2(1, 0);
            _imageTutorialPers2.rectTransform.anchoredPosition = new Vector2(-265.5f, 273.5f);
            _imageTutorialPers2.gameObject.SetActive(true);

            _imageCloud.rectTransform.anchorMin = new Vector2(1, 0);
            _imageCloud.rectTransform.anchorMax = new Vector2(1, 0);
            _imageCloud.rectTransform.anchoredPosition = new Vector2(-630f, 450f);
            _imageCloud.gameObject.SetActive(true);

            // Slowdown timer with a 0.001 s interval, so it runs roughly on every check the timer
            // manager makes.
            MM_Client.TimerManager.AddTimer(TimerToSlowMotion, null, 0.001f, true, true);

            FillTextField(_textInfoTutorial[6], _robotText4, () =>
            {
                MM_Client.PlayerManager.GetPlayerData.tutorPart = 8;
                _textTap.gameObject.SetActive(true);
            });
        }

        /// <summary>
        /// Lowers Time.timeScale by 0.03 per call. It stops when the step becomes 8 or 10, leaving
        /// the scale where it is, or when the scale drops to 0.1 or less, in which case it freezes
        /// time at 0. From 1.0 the floor is reached after about 30 calls (1.0 − 30 × 0.03 = 0.1).
        /// </summary>
        private void TimerToSlowMotion(object[] param)
        {
            Time.timeScale -= 0.03f;

            if (MM_Client.PlayerManager.GetPlayerData.tutorPart == 8 || MM_Client.PlayerManager.GetPlayerData.tutorPart == 10)
            {
                MM_Client.TimerManager.StopTimer(TimerToSlowMotion);
            }

            if (Time.timeScale <= 0.1)
            {
                Time.timeScale = 0f;
                MM_Client.TimerManager.StopTimer(TimerToSlowMotion);
            }
        }

        /// <summary>
        /// Step 9, the first tap: hides the robot commentary and restores normal speed. After 4 s
        /// it shows the second commentary.
        /// </summary>
        private void FightTutorSecondPart()
        {
            MM_Client.PlayerManager.GetPlayerData.tutorPart = 9;

            _imageTutorialPers2.gameObject.SetActive(false);
            _textInfoTutorial[6].gameObject.SetActive(false);
            _imageCloud.gameObject.SetActive(false);
            _textTap.gameObject.SetActive(false);

            Time.timeScale = 1f;
            // The sound pitch follows timeScale, so audio returns to normal speed together with
            // the game.
            MM_Client.SoundManager.SetCurrentPitch(Time.timeScale);

            MM_Client.TimerManager.AddTimer(TimerToStartSecondPart, null, 4f);
        }

        private void TimerToStartSecondPart(object[] param)
        {
            _imageTutorialPers2.gameObject.SetActive(true);
            _imageCloud.gameObject.SetActive(true);

            MM_Client.TimerManager.AddTimer(TimerToSlowMotion, null, 0.001f, true, true);

            FillTextField(_textInfoTutorial[7], _robotText5, () =>
            {
                _imageTutorialPers2.gameObject.SetActive(true);
                _imageCloud.gameObject.SetActive(true);

                _textInfoTutorial[7].gameObject.SetActive(true);

                MM_Client.TimerManager.AddTimer(TimerToStartThidtPart, null, 1f, false, true);
            });
        }

        private void TimerToStartThidtPart(object[] param)
        {
            _imageTutorialPers2.gameObject.SetActive(true);
            _imageCloud.gameObject.SetActive(true);

            FillTextField(_textInfoTutorial[8], _robotText6, () =>
            {
                MM_Client.PlayerManager.GetPlayerData.tutorPart = 10;
                _textTap.gameObject.SetActive(true);
            });
        }

        /// <summary>
        /// Second tap: restores normal time and pitch and hides all fight commentary; the fight
        /// itself goes on.
        /// </summary>
        private void EndFightTutor()
        {
            Time.timeScale = 1f;
            MM_Client.SoundManager.SetCurrentPitch(Time.timeScale);

            _imageTutorialPers2.gameObject.SetActive(false);
            _imageCloud.gameObject.SetActive(false);
            _textInfoTutorial[8].gameObject.SetActive(false);
            _textTap.gameObject.SetActive(false);
        }

        /// <summary>
        /// Step 10 after the fight is won: shows the victory page, opens the menu and points the
        /// arrow at its bottom-right.
        /// </summary>
        public void VictoryTutor()
        {
            MM_Client.PlayerManager.GetPlayerData.tutorPart = 10;

            MM_Client.UIManager.ShowPage(Enumerators.UIElementEnum.PAGE_VICTORY_SCREEN);
            
            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_MENU);
            ((MenuPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_MENU)).OnClickShowMenu();
            
            panelArrowTutorial.SetActive(true);
            panelArrowTutorial.GetComponent<RectTransform>().anchorMin = new Vector2(1, 0);
            panelArrowTutorial.GetComponent<RectTransform>().anchorMax = new Vector2(1, 0);
            panelArrowTutorial.GetComponent<RectTransform>().anchoredPosition = new Vector2(-400, 135f);
        }

        /// <summary>
        /// Step 11: refills the bird's health, closes the victory page and menu, and opens the
        /// workshop. The robot and cloud are anchored bottom-left for the chassis-upgrade line, and
        /// the arrow goes top-right.
        /// </summary>
        public void WorkShopTutor()
        {
            // Passes the missing health to SetCurrentBirdHealth; for example, 30 of 100 sends 70.
            if (MM_Client.PlayerManager.GetCurrentBird.currentHealth != MM_Client.PlayerManager.GetCurrentBird.maxHealth)
            {
                MM_Client.PlayerManager.SetCurrentBirdHealth(MM_Client.PlayerManager.GetCurrentBird.maxHealth - MM_Client.PlayerManager.GetCurrentBird.currentHealth);
            }

            MM_Client.PlayerManager.GetPlayerData.tutorPart = 11;

            panelArrowTutorial.SetActive(false);

            ((MenuPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_MENU)).OnClickHideMenu();

            MM_Client.UIManager.HidePopup(Enumerators.UIElementEnum.PAGE_VICTORY_SCREEN);
            MM_Client.UIManager.HidePopup(Enumerators.UIElementEnum.POPUP_MENU);

            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.PAGE_BIRD);
            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_CHOOSE_BIRD_SMALL_SCROLL);
            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_WORKSHOP);

            _imageTutorialPers2.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0);
            _imageTutorialPers2.GetComponent<RectTransform>().anchorMax = new Vector2(0, 0);
            _imageTutorialPers2.GetComponent<RectTransform>().anchoredPosition = new Vector2(265.5f, 272.17f);
            _imageTutorialPers2.gameObject.SetActive(true);

            // Keeps the cloud's x and z rotation components and sets y to 0 and w to 1.
            _imageCloud.rectTransform.localRotation = new UnityEngine.Quaternion(_imageCloud.rectTransform.localRotation.x, 0, _imageCloud.rectTransform.localRotation.z, 1);

            _imageCloud.rectTransform.anchorMin = new Vector2(0, 0);
            _imageCloud.rectTransform.anchorMax = new Vector2(0, 0);
            _imageCloud.rectTransform.anchoredPosition = new Vector2(609f, 482.5f);
            _imageCloud.gameObject.SetActive(true);

            FillTextField(_textInfoTutorial[9], _robotText7, () =>
            {
                panelArrowTutorial.SetActive(true);

                _imageFadeTop.gameObject.SetActive(false);
                _imageFadeRight.gameObject.SetActive(false);

                panelArrowTutorial.GetComponent<RectTransform>().anchorMin = new Vector2(1, 1);
                panelArrowTutorial.GetComponent<RectTransform>().anchorMax = new Vector2(1, 1);
                panelArrowTutorial.GetComponent<RectTransform>().anchoredPosition = new Vector2(-715f, -406f);
            });
        }

        /// <summary>
        /// Steps 12 to 14 are the training screen. A resume at 12 or later reopens the training
        /// popups and re-places the arrow, robot and cloud. Every call refills health and energy to
        /// maximum, saves step 12 and types the speed-training line with a half-size arrow.
        /// </summary>
        public void TraningTutor()
        {
            if (MM_Client.PlayerManager.GetPlayerData.tutorPart >= 12)
            {
                MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.PAGE_BIRD);
                MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_CHOOSE_BIRD_SMALL_SCROLL);
                MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_TRAINING);

                panelArrowTutorial.SetActive(true);

                _imageFadeTop.gameObject.SetActive(false);
                _imageFadeRight.gameObject.SetActive(false);

                panelArrowTutorial.GetComponent<RectTransform>().anchorMin = new Vector2(1, 1);
                panelArrowTutorial.GetComponent<RectTransform>().anchorMax = new Vector2(1, 1);
                panelArrowTutorial.GetComponent<RectTransform>().anchoredPosition = new Vector2(-681f, -250f);
                panelArrowTutorial.GetComponent<RectTransform>().localScale = new Vector2(0.5f, 0.5f);

                _imageTutorialPers2.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0);
                _imageTutorialPers2.GetComponent<RectTransform>().anchorMax = new Vector2(0, 0);
                _imageTutorialPers2.GetComponent<RectTransform>().anchoredPosition = new Vector2(265.5f, 272.17f);
                _imageTutorialPers2.gameObject.SetActive(true);

                _imageCloud.rectTransform.localRotation = new UnityEngine.Quaternion(_imageCloud.rectTransform.localRotation.x, 0, _imageCloud.rectTransform.localRotation.z, 1);

                _imageCloud.rectTransform.anchorMin = new Vector2(0, 0);
                _imageCloud.rectTransform.anchorMax = new Vector2(0, 0);
                _imageCloud.rectTransform.anchoredPosition = new Vector2(609f, 482.5f);
                _imageCloud.gameObject.SetActive(true);
            }

            if (MM_Client.PlayerManager.GetCurrentBird.currentHealth != MM_Client.PlayerManager.GetCurrentBird.maxHealth)
            {
                MM_Client.PlayerManager.SetCurrentBirdHealth(MM_Client.PlayerManager.GetCurrentBird.maxHealth - MM_Client.PlayerManager.GetCurrentBird.currentHealth);
            }

            if (MM_Client.PlayerManager.GetCurrentBird.currentPower != MM_Client.PlayerManager.GetCurrentBird.power)
            {
                // Tops up energy by the shortfall; for example, currentPower 4 with power 10 adds
                // 6.
                MM_Client.PlayerManager.IncreaseEnergy(MM_Client.PlayerManager.GetCurrentBird.power - MM_Client.PlayerManager.GetCurrentBird.currentPower);
            }

            MM_Client.PlayerManager.GetPlayerData.tutorPart = 12;

            panelArrowTutorial.SetActive(false);

            FillTextField(_textInfoTutorial[10], _robotText8, () =>
            {
                panelArrowTutorial.GetComponent<RectTransform>().anchoredPosition = new Vector2(-681f, -250f);
                panelArrowTutorial.GetComponent<RectTransform>().localScale = new Vector2(0.5f, 0.5f);

                panelArrowTutorial.SetActive(true);
            });
        }

        /// <summary>
        /// Step 13: types the keep-training line. A resume at 13 or later first restores the
        /// training screen layout.
        /// </summary>
        public void StartClickSkillsTutor()
        {
            if (MM_Client.PlayerManager.GetPlayerData.tutorPart >= 13)
            {
                MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.PAGE_BIRD);
                MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_CHOOSE_BIRD_SMALL_SCROLL);
                MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_TRAINING);

                panelArrowTutorial.SetActive(true);

                _imageFadeTop.gameObject.SetActive(false);
                _imageFadeRight.gameObject.SetActive(false);

                panelArrowTutorial.GetComponent<RectTransform>().anchorMin = new Vector2(1, 1);
                panelArrowTutorial.GetComponent<RectTransform>().anchorMax = new Vector2(1, 1);
                panelArrowTutorial.GetComponent<RectTransform>().anchoredPosition = new Vector2(-681f, -250f);
                panelArrowTutorial.GetComponent<RectTransform>().localScale = new Vector2(0.5f, 0.5f);

                _imageTutorialPers2.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0);
                _imageTutorialPers2.GetComponent<RectTransform>().anchorMax = new Vector2(0, 0);
                _imageTutorialPers2.GetComponent<RectTransform>().anchoredPosition = new Vector2(265.5f, 272.17f);
                _imageTutorialPers2.gameObject.SetActive(true);

                _imageCloud.rectTransform.localRotation = new UnityEngine.Quaternion(_imageCloud.rectTransform.localRotation.x, 0, _imageCloud.rectTransform.localRotation.z, 1);
                _imageCloud.rectTransform.anchorMin = new Vector2(0, 0);
                _imageCloud.rectTransform.anchorMax = new Vector2(0, 0);
                _imageCloud.rectTransform.anchoredPosition = new Vector2(609f, 482.5f);
                _imageCloud.gameObject.SetActive(true);
            }

            MM_Client.PlayerManager.GetPlayerData.tutorPart = 13;

            // The completion action is empty, so the arrow keeps the state from before this step.
            FillTextField(_textInfoTutorial[11], _robotText9, () =>
            {

            });
        }

        /// <summary>
        /// Refills the bird. When tutorPart is already 14 or more, this call goes to
        /// StartClickSkillsTutor, which saves 13. Otherwise it saves 14 and types the
        /// start-training line, then puts the arrow at the bottom-right.
        /// </summary>
        public void StartUpgradeSkillsTutor()
        {
            if (MM_Client.PlayerManager.GetCurrentBird.currentHealth != MM_Client.PlayerManager.GetCurrentBird.maxHealth)
            {
                MM_Client.PlayerManager.SetCurrentBirdHealth(MM_Client.PlayerManager.GetCurrentBird.maxHealth - MM_Client.PlayerManager.GetCurrentBird.currentHealth);
            }

            if (MM_Client.PlayerManager.GetCurrentBird.currentPower != MM_Client.PlayerManager.GetCurrentBird.power)
            {
                MM_Client.PlayerManager.IncreaseEnergy(MM_Client.PlayerManager.GetCurrentBird.power - MM_Client.PlayerManager.GetCurrentBird.currentPower);
            }

            if (MM_Client.PlayerManager.GetPlayerData.tutorPart >= 14)
            {
                StartClickSkillsTutor();
            }
            else
            {
                MM_Client.PlayerManager.GetPlayerData.tutorPart = 14;

                panelArrowTutorial.gameObject.SetActive(false);

                FillTextField(_textInfoTutorial[12], _robotText11, () =>
                {
                    panelArrowTutorial.GetComponent<RectTransform>().anchorMin = new Vector2(1, 0);
                    panelArrowTutorial.GetComponent<RectTransform>().anchorMax = new Vector2(1, 0);
                    panelArrowTutorial.GetComponent<RectTransform>().anchoredPosition = new Vector2(-293f, 300f);
                    panelArrowTutorial.GetComponent<RectTransform>().localScale = new Vector2(1, 1);
                    // This quaternion is a quarter turn about z, so the arrow points 90° clockwise
                    // from its default.
                    panelArrowTutorial.GetComponent<RectTransform>().localRotation = new UnityEngine.Quaternion(0, 0, -0.7071068f, 0.7071068f);

                    panelArrowTutorial.gameObject.SetActive(true);
                });
            }
        }

        /// <summary>
        /// Step 15: types the impatience line and puts the arrow near the top-right. A resume at 15
        /// or later first reopens the training screen with the rotated arrow.
        /// </summary>
        public void ContinueUpgrageSkillsTutor()
        {
            if (MM_Client.PlayerManager.GetPlayerData.tutorPart >= 15)
            {
                MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.PAGE_BIRD);
                MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_CHOOSE_BIRD_SMALL_SCROLL);
                MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_TRAINING);

                panelArrowTutorial.SetActive(true);

                _imageFadeTop.gameObject.SetActive(false);
                _imageFadeRight.gameObject.SetActive(false);

                panelArrowTutorial.GetComponent<RectTransform>().anchorMin = new Vector2(1, 1);
                panelArrowTutorial.GetComponent<RectTransform>().anchorMax = new Vector2(1, 1);
                panelArrowTutorial.GetComponent<RectTransform>().localRotation = new UnityEngine.Quaternion(0, 0, -0.7071068f, 0.7071068f);

                _imageTutorialPers2.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0);
                _imageTutorialPers2.GetComponent<RectTransform>().anchorMax = new Vector2(0, 0);
                _imageTutorialPers2.GetComponent<RectTransform>().anchoredPosition = new Vector2(265.5f, 272.17f);
                _imageTutorialPers2.gameObject.SetActive(true);

                _imageCloud.rectTransform.localRotation = new UnityEngine.Quaternion(_imageCloud.rectTransform.localRotation.x, 0, _imageCloud.rectTransform.localRotation.z, 1);
                _imageCloud.rectTransform.anchorMin = new Vector2(0, 0);
                _imageCloud.rectTransform.anchorMax = new Vector2(0, 0);
                _imageCloud.rectTransform.anchoredPosition = new Vector2(609f, 482.5f);
                _imageCloud.gameObject.SetActive(true);
            }

            MM_Client.PlayerManager.GetPlayerData.tutorPart = 15;
            panelArrowTutorial.gameObject.SetActive(false);

            FillTextField(_textInfoTutorial[13], _robotText12, () =>
            {
                panelArrowTutorial.GetComponent<RectTransform>().anchorMin = new Vector2(1, 1);
                panelArrowTutorial.GetComponent<RectTransform>().anchorMax = new Vector2(1, 1);
                panelArrowTutorial.GetComponent<RectTransform>().anchoredPosition = new Vector2(-192f, -200f);
                panelArrowTutorial.SetActive(true);
            });
        }

        /// <summary>
        /// Step 16: refills the bird and types the chassis line, then moves the arrow back to full
        /// size. The extra layout is restored only when resuming exactly at 16.
        /// </summary>
        public void ClickInstantTutor()
        {
            if (MM_Client.PlayerManager.GetPlayerData.tutorPart == 16)
            {
                MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.PAGE_BIRD);
                MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_CHOOSE_BIRD_SMALL_SCROLL);
                MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_TRAINING);

                panelArrowTutorial.SetActive(true);

                _imageFadeTop.gameObject.SetActive(false);
                _imageFadeRight.gameObject.SetActive(false);

                panelArrowTutorial.GetComponent<RectTransform>().anchorMin = new Vector2(1, 1);
                panelArrowTutorial.GetComponent<RectTransform>().anchorMax = new Vector2(1, 1);
                panelArrowTutorial.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
                panelArrowTutorial.GetComponent<RectTransform>().localRotation = new UnityEngine.Quaternion(0, 0, -0.7071068f, 0.7071068f);
                panelArrowTutorial.GetComponent<RectTransform>().localScale = new Vector2(0.5f, 0.5f);

                _imageTutorialPers2.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0);
                _imageTutorialPers2.GetComponent<RectTransform>().anchorMax = new Vector2(0, 0);
                _imageTutorialPers2.GetComponent<RectTransform>().anchoredPosition = new Vector2(265.5f, 272.17f);
                _imageTutorialPers2.gameObject.SetActive(true);

                _imageCloud.rectTransform.localRotation = new UnityEngine.Quaternion(_imageCloud.rectTransform.localRotation.x, 0, _imageCloud.rectTransform.localRotation.z, 1);

                _imageCloud.rectTransform.anchorMin = new Vector2(0, 0);
                _imageCloud.rectTransform.anchorMax = new Vector2(0, 0);
                _imageCloud.rectTransform.anchoredPosition = new Vector2(609f, 482.5f);
                _imageCloud.gameObject.SetActive(true);
            }

            if (MM_Client.PlayerManager.GetCurrentBird.currentHealth != MM_Client.PlayerManager.GetCurrentBird.maxHealth)
            {
                MM_Client.PlayerManager.SetCurrentBirdHealth(MM_Client.PlayerManager.GetCurrentBird.maxHealth - MM_Client.PlayerManager.GetCurrentBird.currentHealth);
            }

            if (MM_Client.PlayerManager.GetCurrentBird.currentPower != MM_Client.PlayerManager.GetCurrentBird.power)
            {
                MM_Client.PlayerManager.IncreaseEnergy(MM_Client.PlayerManager.GetCurrentBird.power - MM_Client.PlayerManager.GetCurrentBird.currentPower);
            }

            MM_Client.PlayerManager.GetPlayerData.tutorPart = 16;
            panelArrowTutorial.gameObject.SetActive(false);

            FillTextField(_textInfoTutorial[14], _robotText13, () =>
            {
                panelArrowTutorial.GetComponent<RectTransform>().localScale = new Vector2(1, 1);
                panelArrowTutorial.GetComponent<RectTransform>().anchoredPosition = new Vector2(-288f, -700f);

                panelArrowTutorial.SetActive(true);
            });
        }

        /// <summary>
        /// Step 17: clears the robot, cloud, text and arrow so the chassis popup can be used. Only
        /// a resume at 17 reopens the training screens and the chassis popup.
        /// </summary>
        public void ClickUpgradeChasisTutor()
        {
            if (MM_Client.PlayerManager.GetPlayerData.tutorPart == 17)
            {
                MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.PAGE_BIRD);
                MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_CHOOSE_BIRD_SMALL_SCROLL);
                MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_TRAINING);

                MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_CHASSIS_UPGRADE);

                _imageFadeTop.gameObject.SetActive(false);
                _imageFadeRight.gameObject.SetActive(false);
            }

            MM_Client.PlayerManager.GetPlayerData.tutorPart = 17;

            _imageCloud.gameObject.SetActive(false);
            _textInfoTutorial[14].gameObject.SetActive(false);
            _imageTutorialPers2.gameObject.SetActive(false);

            panelArrowTutorial.gameObject.SetActive(false);
        }

        /// <summary>
        /// Step 18: refills the bird, closes the training screens and returns to the colony view.
        /// It restores all four fades, brings Juliet back and types her income reminder. The arrow
        /// then returns to centre anchors, normal scale and no rotation.
        /// </summary>
        public void ClickCloseChasisTutor()
        {
            if (MM_Client.PlayerManager.GetCurrentBird.currentHealth != MM_Client.PlayerManager.GetCurrentBird.maxHealth)
            {
                MM_Client.PlayerManager.SetCurrentBirdHealth(MM_Client.PlayerManager.GetCurrentBird.maxHealth - MM_Client.PlayerManager.GetCurrentBird.currentHealth);
            }

            if (MM_Client.PlayerManager.GetCurrentBird.currentPower != MM_Client.PlayerManager.GetCurrentBird.power)
            {
                MM_Client.PlayerManager.IncreaseEnergy(MM_Client.PlayerManager.GetCurrentBird.power - MM_Client.PlayerManager.GetCurrentBird.currentPower);
            }

            MM_Client.PlayerManager.GetPlayerData.tutorPart = 18;

            MM_Client.UIManager.HidePopup(Enumerators.UIElementEnum.POPUP_TRAINING);
            MM_Client.UIManager.HidePopup(Enumerators.UIElementEnum.POPUP_CHOOSE_BIRD_SMALL_SCROLL);
            MM_Client.UIManager.HidePopup(Enumerators.UIElementEnum.PAGE_BIRD);

            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.PAGE_COLONY_VIEW);

            _imageFadeTop.gameObject.SetActive(true);
            _imageFadeTop.rectTransform.anchoredPosition = new Vector2(0f, 144f);
            _imageFadeTop.rectTransform.sizeDelta = new Vector2(0f, -340f);

            _imageFadeRight.rectTransform.sizeDelta = new Vector2(680f, 0f);
            _imageFadeRight.gameObject.SetActive(true);
            _imageFadeLeft.gameObject.SetActive(true);
            _imageFadeBottom.gameObject.SetActive(true);

            panelArrowTutorial.SetActive(false);

            _imageJuliet.gameObject.SetActive(true);
            _imageJuliet.rectTransform.anchoredPosition = new Vector2(174f, -204f);

            _imageCloud.gameObject.SetActive(true);
            // This quaternion is a half turn about y, which mirrors the cloud horizontally for
            // Juliet's side of the screen.
            _imageCloud.rectTransform.localRotation = new UnityEngine.Quaternion(0, 1, 0, 0);
            _imageCloud.rectTransform.anchorMax = new Vector2(1, 0);
            _imageCloud.rectTransform.anchorMin = new Vector2(1, 0);
            _imageCloud.rectTransform.anchoredPosition = new Vector2(-440f, 500f);

            // Text slot 15 is anchored bottom-right to sit over the mirrored cloud; ClickCashTutor
            // repeats this when resuming.
            _textInfoTutorial[15].rectTransform.anchorMax = new Vector2(1, 0);
            _textInfoTutorial[15].rectTransform.anchorMin = new Vector2(1, 0);
            _textInfoTutorial[15].rectTransform.anchoredPosition = new Vector2(-460f, 500f);

            FillTextField(_textInfoTutorial[15], _julietText4, () =>
            {
                panelArrowTutorial.GetComponent<RectTransform>().localScale = new Vector2(1, 1);
                panelArrowTutorial.GetComponent<RectTransform>().anchoredPosition = new Vector2(42f, -277f);
                panelArrowTutorial.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
                panelArrowTutorial.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
                panelArrowTutorial.GetComponent<RectTransform>().localRotation = UnityEngine.Quaternion.EulerAngles(Vector3.zero);

                panelArrowTutorial.SetActive(true);
            });
        }

        /// <summary>
        /// Steps 19 to 23: refills the bird, then continues to the remaining Juliet lines. The
        /// first arrival waits 3 s; a resume rebuilds the colony scene and continues immediately (0
        /// s delay). A resume at any of 19 to 23 restarts the chain from step 20.
        /// </summary>
        public void ClickCashTutor()
        {
            if (MM_Client.PlayerManager.GetCurrentBird.currentHealth != MM_Client.PlayerManager.GetCurrentBird.maxHealth)
            {
                MM_Client.PlayerManager.SetCurrentBirdHealth(MM_Client.PlayerManager.GetCurrentBird.maxHealth - MM_Client.PlayerManager.GetCurrentBird.currentHealth);
            }

            if (MM_Client.PlayerManager.GetCurrentBird.currentPower != MM_Client.PlayerManager.GetCurrentBird.power)
            {
                MM_Client.PlayerManager.IncreaseEnergy(MM_Client.PlayerManager.GetCurrentBird.power - MM_Client.PlayerManager.GetCurrentBird.currentPower);
            }

            if (MM_Client.PlayerManager.GetPlayerData.tutorPart >= 19)
            {
                MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.PAGE_COLONY_VIEW);

                _imageJuliet.gameObject.SetActive(true);
                _imageJuliet.rectTransform.anchoredPosition = new Vector2(174f, -204f);
                _imageFadeLeft.rectTransform.anchoredPosition = new Vector2(-303f, _imageFadeLeft.rectTransform.anchoredPosition.y);

                _imageCloud.gameObject.SetActive(true);
                _imageCloud.rectTransform.localRotation = new UnityEngine.Quaternion(0, 1, 0, 0);
                _imageCloud.rectTransform.anchorMax = new Vector2(1, 0);
                _imageCloud.rectTransform.anchorMin = new Vector2(1, 0);
                _imageCloud.rectTransform.anchoredPosition = new Vector2(-440f, 500f);

                _textInfoTutorial[15].gameObject.SetActive(true);

                _textInfoTutorial[15].rectTransform.anchorMax = new Vector2(1, 0);
                _textInfoTutorial[15].rectTransform.anchorMin = new Vector2(1, 0);
                _textInfoTutorial[15].rectTransform.anchoredPosition = new Vector2(-460f, 500f);

                MM_Client.TimerManager.AddTimer(TimerToEndDollarsParticle, null, 0f);
            }
            else
            {
                panelArrowTutorial.gameObject.SetActive(false);
                MM_Client.PlayerManager.GetPlayerData.tutorPart = 19;
                MM_Client.TimerManager.AddTimer(TimerToEndDollarsParticle, null, 3f);
            }
        }

        /// <summary>
        /// Step 20: types Juliet's "earn more titles" line, then shows the second arrow panel and
        /// moves to step 21 one second later.
        /// </summary>
        private void TimerToEndDollarsParticle(object[] param)
        {
            _imageCloud.gameObject.SetActive(false);
            MM_Client.PlayerManager.GetPlayerData.tutorPart = 20;
            panelArrowTutorial.gameObject.SetActive(false);

            // The cloud is turned off and back on within this same call, so it ends up visible.
            _imageCloud.gameObject.SetActive(true);

            FillTextField(_textInfoTutorial[16], _julietText5, () =>
            {
                _panel_Arrow.SetActive(true);
                MM_Client.TimerManager.AddTimer(TimerIfYouBitHimTutor, null, 1);
            });
        }

        /// <summary>
        /// Step 21: types the champion line; when done, hides the second arrow and schedules the
        /// last line one second later.
        /// </summary>
        public void TimerIfYouBitHimTutor(object[] param)
        {
            MM_Client.PlayerManager.GetPlayerData.tutorPart = 21;
            _imageCloud.gameObject.SetActive(true);

            FillTextField(_textInfoTutorial[17], _julietText6, () =>
            {
                _panel_Arrow.SetActive(false);
                MM_Client.TimerManager.AddTimer(TimerTutorEnd, null, 1);
            });
        }

        /// <summary>
        /// Step 22: refills the bird once more and types the final line. When it completes, the
        /// step becomes 23 and the tap prompt appears, so Update's next click finishes the
        /// tutorial.
        /// </summary>
        public void TimerTutorEnd(object[] param)
        {
            if (MM_Client.PlayerManager.GetCurrentBird.currentHealth != MM_Client.PlayerManager.GetCurrentBird.maxHealth)
            {
                MM_Client.PlayerManager.SetCurrentBirdHealth(MM_Client.PlayerManager.GetCurrentBird.maxHealth - MM_Client.PlayerManager.GetCurrentBird.currentHealth);
            }

            if (MM_Client.PlayerManager.GetCurrentBird.currentPower != MM_Client.PlayerManager.GetCurrentBird.power)
            {
                MM_Client.PlayerManager.IncreaseEnergy(MM_Client.PlayerManager.GetCurrentBird.power - MM_Client.PlayerManager.GetCurrentBird.currentPower);
            }

            _panel_Arrow.SetActive(false);
            _imageCloud.gameObject.SetActive(true);
            MM_Client.PlayerManager.GetPlayerData.tutorPart = 22;

            FillTextField(_textInfoTutorial[18], _julietText7, () =>
            {
                _textTap.gameObject.SetActive(true);
                MM_Client.PlayerManager.GetPlayerData.tutorPart = 23;
            });
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Starts a per-frame move of one image and uses a fresh id as both the timer key and a
        /// parameter. That lets the handler stop only its own timer while other moves run.
        /// </summary>
        private void MoveImage(Image imageToMove, Vector2 positionToMove, float speed, Action onComplete = null)
        {
            // Copying the incremented counter into a local keeps this id fixed even if another
            // MoveImage call changes the field.
            _timersIndex++;
            var indexToSend = _timersIndex;

            MM_Client.TimerManager.AddTimer(TimerToMoveImage, new object[]
                {
                    imageToMove,
                    positionToMove,
                    speed,
                    onComplete,
                    indexToSend
                }, 0, true, false, indexToSend);
        }

        /// <summary>
        /// Starts typing text into one text element. It stops any typing already running, clears
        /// the target, and resets the letter index and skip flag. It shows only this element among
        /// the tutorial texts, then starts the per-letter timer at _letterTypingSpeed. onComplete
        /// runs once the text is finished or skipped, and the handler does not check it for null.
        /// </summary>
        private void FillTextField(Text textField, string text, Action onComplete)
        {
            // Needed because _letterNum and _isSkip are shared; two typings at once would advance
            // the same index.
            MM_Client.TimerManager.StopTimer(TimerToFillTextField);
            textField.text = string.Empty;
            _letterNum = 0;
            _isSkip = false;

            foreach (var item in _textInfoTutorial)
            {
                if (item == textField)
                {
                    item.gameObject.SetActive(true);
                }
                else
                {
                    item.gameObject.SetActive(false);
                }
            }

            MM_Client.TimerManager.AddTimer(TimerToFillTextField, new object[]
            {
                textField,
                text,
                onComplete
            }, _letterTypingSpeed, true, true);
        }

        /// <summary>
        /// Submits the name once. The guard and the disabled button block repeats until a network
        /// reply resets _isCanEnterName. Offline mode renames locally and moves straight to step 1.
        /// </summary>
        private void OnClickButtonOkay()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);

            if (_isCanEnterName)
            {
                _buttonOk.interactable = false;
                _isCanEnterName = false;

                if (Main.IsUseSever)
                {
                    // If the entered name equals the signed-in platform user's name, that user's
                    // id is stored before the request, so the request carries it as androidID.
                    if (Social.localUser.userName == _inputFieldName.text)
                    {
                        MM_Client.PlayerManager.SetPlayerAndroidid(Social.localUser.id);
                    }

                    MM_Client.NetworkManager.Request_SetName(_inputFieldName.text, MM_Client.PlayerManager.GetPlayerData.FBAcc, MM_Client.PlayerManager.GetPlayerData.androidID);
                }
                else
                {
                    MM_Client.PlayerManager.ChangePlayerName(_inputFieldName.text, false);
                    AfterEnterNameTutor();
                }
            }
        }

        /// <summary>
        /// Opens the data-retrieval popup on top of the tutorial; the tutorial stays where it is.
        /// </summary>
        public void OnClickReturningPlayer()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);
            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_RETRIEVE_DATA);
        }

        #endregion

        #region Timers Handlers

        #region Timers Tutor Methods

        /// <summary>
        /// Slides Juliet to the centre at speed 8 and shows the cloud. It then types the greeting,
        /// and after that reveals name entry and the Returning Player button.
        /// </summary>
        private void TimerToStartTutor(object[] param)
        {
            // Stopped explicitly here so the start delay does not repeat.
            MM_Client.TimerManager.StopTimer(TimerToStartTutor);

            MoveImage(_imageJuliet, Vector2.zero, 8f, () =>
            {
                _imageCloud.gameObject.SetActive(true);

                FillTextField(_textInfoTutorial[0], _julietText1, () =>
                     {
                         // A signed-in platform user gets the name pre-filled and validated at
                         // once, which in online mode already sends the availability check.
                         if (Social.localUser.authenticated)
                         {
                             _inputFieldName.text = Social.localUser.userName;
                             OnEndEditName(_inputFieldName.text);
                         }

                         _panelEnterName.SetActive(true);
                         _buttonReturningPlayer.gameObject.SetActive(true);
                     });
            });
        }

        /// <summary>
        /// Runs once per timer call for one moving image. It moves the image one step toward the
        /// target; on arrival it stops its own timer by id, snaps exactly to the target and runs
        /// the completion action.
        /// </summary>
        private void TimerToMoveImage(object[] param)
        {
            #region Accepted Parameters

            var imageToMove = param[0] as Image;
            var positionToMove = (Vector2)param[1];
            var speed = (float)param[2];
            Action onComplete = null;
            if (param[3] != null)
            {
                onComplete = param[3] as Action;
            }
            var indexToSend = (int)param[4];

            #endregion

            // The step is capped at speed × deltaTime × 100 units. At speed 8 and 60 fps that is
            // about 8 × 0.0167 × 100 ≈ 13.3 units, so Juliet's 660-unit slide takes about 50
            // frames.
            imageToMove.rectTransform.anchoredPosition = Vector2.MoveTowards(imageToMove.rectTransform.anchoredPosition, positionToMove, speed * Time.deltaTime * 100f);

            // Exact float comparison works because Vector2.MoveTowards returns the target itself
            // once the remaining distance fits within one step.
            if (imageToMove.rectTransform.anchoredPosition.x == positionToMove.x)
            {
                if (imageToMove.rectTransform.anchoredPosition.y == positionToMove.y)
                {
                    MM_Client.TimerManager.StopTimer(TimerToMoveImage, indexToSend);
                    imageToMove.rectTransform.anchoredPosition = positionToMove;

                    if (onComplete != null)
                    {
                        onComplete();
                    }
                }
            }
        }

        /// <summary>
        /// Appends one character per call. A skip shows the whole text and completes at once;
        /// otherwise the index advances until the text length is reached. For "Hi!" this means
        /// calls one to three append H, i and !, and the third call sees index 3 ≥ 3 and completes.
        /// </summary>
        private void TimerToFillTextField(object[] param)
        {
            #region Accepted Parameters

            Text textField = param[0] as Text;
            var text = param[1] as string;
            Action onComplete = param[2] as Action;

            #endregion

            try
            {
                // Any exception while appending is ignored. With an empty text, for example,
                // nothing is appended, the index becomes 1 ≥ 0, and the line completes on the
                // first call.
                textField.text += text.ToCharArray()[(int)_letterNum];
            }
            catch (Exception)
            {

            }

            // Checked after appending, so a skip replaces the partial text with the full line in
            // the same call.
            if (_isSkip)
            {
                textField.text = text;
                MM_Client.TimerManager.StopTimer(TimerToFillTextField);
                onComplete();
            }
            else
            {
                _letterNum++;

                if (_letterNum >= text.Length)
                {
                    MM_Client.TimerManager.StopTimer(TimerToFillTextField);
                    onComplete();
                }
            }
        }

        #endregion

        #region Events handlers

        /// <summary>
        /// Reply to Request_CheckName, with a bool saying whether the name is available. Free
        /// enables OK; taken keeps it disabled and shows the taken-name error. Both cases allow
        /// another submit.
        /// </summary>
        private void On_Event_NameChecked(object[] param)
        {
            #region Accepted Parameters

            var result = (bool)param[0];

            #endregion

            if (result)
            {
                _buttonOk.interactable = true;
                _buttonOk.gameObject.SetActive(true);
                _isCanEnterName = true;
            }
            else
            {
                _buttonOk.interactable = false;
                _isCanEnterName = true;
                MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.NAME_TAKEN);
            }
        }

        /// <summary>
        /// Reply to Request_SetName. Success advances to step 1; failure lets the user edit and
        /// submit again after the taken-name error.
        /// </summary>
        private void On_Event_NameSetted(object[] param)
        {
            #region Accepted Parameters

            var result = (bool)param[0];

            #endregion

            if (result)
            {
                AfterEnterNameTutor();
            }
            else
            {
                _buttonOk.interactable = false;
                _isCanEnterName = true;
                MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.NAME_TAKEN);
            }
        }

        #endregion

        #endregion
    }
}
