/*
 * Runs a bird-training popup. It finds its UI children by path, keeps four SkillsGain rows (speed,
 * power, endurance, accuracy) in step with the current bird, and lets the player queue training
 * units with plus and minus against a local money cache before committing them. Init must run once
 * before Show, Hide or Update. Show subscribes to the server-time and cash events and Hide removes
 * them, while Dispose also drops the subscriptions made in Init. Most actions end in UpdateView,
 * which refreshes row values, then the upgrade panel, then the arrow hint. While the tutorial is
 * incomplete, many buttons are locked and a level-1 bird has SetValuesToMax applied.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

using Random = UnityEngine.Random;

namespace CockFighter.Client
{
    /// <summary>
    /// Every reference field below is filled in Init, so every other method here assumes Init has
    /// already run. The nested SkillsGain rows hold the per-skill state that this popup reads back
    /// after each refresh.
    /// </summary>
    public class TrainingPopUp : UIElement
    {
        #region PrivateVariables

        /// <summary>
        /// The three dot rects are filled in Init from Image_BluePoint, Image_BluePoint (2) and
        /// Image_BluePoint (3), then handed to RectsMoover together with the waypoint list below.
        /// </summary>
        private readonly RectTransform[] _imagesDots = new RectTransform[3];

        /// <summary>
        /// Six anchored positions passed to RectsMoover with the dots. This class only passes them
        /// on; the movement itself happens in MoveRectsBetweenPoints, which Update calls each frame
        /// while the page is active.
        /// </summary>
        private readonly Vector2[] _dotsMovesPoint = new Vector2[]
        {
            new Vector2(-460f, 388f),
            new Vector2(-393f, 455.5f),
            new Vector2(459f, 455.5f),
            new Vector2(459f, -434f),
            new Vector2(392f, -500f),
            new Vector2(-460f, -497f),
        };

        /// <summary>
        /// Anchored positions that CheckSelection gives _arrowPointer for each hint: tap a skill,
        /// press plus, start training, and upgrade the bird.
        /// </summary>
        private readonly Vector2 _skillPosition = new Vector2(-335f, 342.85f);
        private readonly Vector2 _plusPosition = new Vector2(-49f, 342.85f);
        private readonly Vector2 _startTrainingPosition = new Vector2(263f, -526f);
        private readonly Vector2 _upgradePosition = new Vector2(32f, -345f);

        private GameObject _canvas;
        private GameObject _page;

        /// <summary>
        /// The top and left particles are switched through ActivateCertainLightParticle. The
        /// upgrade particle is switched directly: off in Show, on after a level-up.
        /// </summary>
        private GameObject _particleLightUpUpgrade;
        private GameObject _particleLightUpTop;
        private GameObject _particleLightUpLeft;

        private GameObject _panelUpgrade;

        private Transform _arrowPointer;

        /// <summary>
        /// The four rows are checked by GetSelected in the order speed, accuracy, endurance, power.
        /// Power is returned when no toggle is on.
        /// </summary>
        private SkillsGain _panelSkillsSpeed;
        private SkillsGain _panelSkillPower;
        private SkillsGain _panelSkillEnduranse;
        private SkillsGain _panelSkillAccuracy;

        private Button _buttonMoreInfo;
        private Button _buttonUpgrade;
        private Button _buttonClear;
        private Button _buttonStartTraining;
        private Button _buttonPlus;
        private Button _buttonMinus;
        private Button _buttonHomeIcon;

        private GameObject _imageArrow;
        private Animator _animatorArrow;

        private Text _textTopInfo;
        private Text _textDollarScore;
        private Text _textTime;
        private Text _textLevel;
        private Text _textSpeed;
        private Text _textPower;
        private Text _textEndurance;
        private Text _textAccuracy;
        private Text _arrowText;
        private Text _textStartTrainLable;
        private Text _upgrageTExtLabel;

        private Image _panelSkills;
        private Image _imageFade;

        /// <summary>
        /// Holds the player's dollars minus the cost of units queued with plus. UpdateValues
        /// reloads it from DataManager when passed -1. OnClickPlus and OnClickMinus shift it by one
        /// unit cost. For example, with 500 dollars and a unit cost of 100, two plus clicks leave
        /// 300, and the bars are recoloured against that amount.
        /// </summary>
        private int _moneyCache;

        RectsMoover _dotsMoover;

        /// <summary>
        /// Net count of successful plus clicks minus minus clicks since the last clear, start or
        /// bird change. Once the tutorial is complete, a value of zero disables Clear and Start
        /// Training in CheckActivityForClearAndStartTraining.
        /// </summary>
        private int _trainPointIndexer;

        #endregion

        #region PublicVariables

        /// <summary>
        /// Static event raised by OnClickMoreInfoCont right after the more-info popup is shown.
        /// Subscribers receive a DetaildInfo built from the selected row and the current bird. It
        /// is not raised when nothing is subscribed.
        /// </summary>
        public static event System.Action<DetaildInfo> SetDetailedInfoToMoreInfoPopup;

        #endregion

        #region PublicMethods

        /// <summary>
        /// One-time setup: looks up every child by path, builds the four rows, wires button and
        /// event handlers, applies the tutorial locks and ends hidden. Calling it twice without
        /// Dispose would register each handler twice.
        /// </summary>
        public void Init()
        {
            _canvas = GameObject.Find("Canvas");


            _page = Utilites.Find("TrainingPopUp");
            _imageFade = _page.transform.Find("FadePanelForTrainingPopup").GetComponent<Image>();
            // Adds an EventTrigger at runtime so that a pointer press on the fade backdrop runs
            // OnClickHomeIcon. That handler includes the tutorial guard, so the backdrop cannot
            // close the popup during the tutorial either.
            var trigger = _imageFade.gameObject.AddComponent<UnityEngine.EventSystems.EventTrigger>();

            var entry = new UnityEngine.EventSystems.EventTrigger.Entry
            {
                eventID = UnityEngine.EventSystems.EventTriggerType.PointerDown
            };

            entry.callback.AddListener((UnityEngine.EventSystems.BaseEventData eventData) =>
            {
                OnClickHomeIcon();
            });

            trigger.triggers.Add(entry);

            // All paths are relative to the page. If a child is renamed, Transform.Find returns
            // null and the GetComponent or gameObject access that follows throws a
            // NullReferenceException.
            _buttonMoreInfo = _page.transform.Find("Panel_Right/Button_MoreInfo").GetComponent<Button>();
            _panelUpgrade = _page.transform.Find("Panel_Right/Panel_Upgrade").gameObject;
            _particleLightUpLeft = _page.transform.Find("Panel_Right/Panel_Skills/Image_SkillsBack/VerticalLayoutGroup_Skills/LightUpParticle").gameObject;
            _particleLightUpUpgrade = _page.transform.Find("Panel_Right/LightUpParticleSingle").gameObject;
            _particleLightUpTop = _page.transform.Find("Panel_Right/Text_TopInfo/LightUpParticle").gameObject;
            _buttonUpgrade = _page.transform.Find("Panel_Right/Panel_Upgrade/Button_Upgrade").GetComponent<Button>();
            _buttonClear = _page.transform.Find("Panel_Right/Button_Clear").GetComponent<Button>();
            _buttonStartTraining = _page.transform.Find("Panel_Right/Button_StartTraining").GetComponent<Button>();
            _buttonPlus = _page.transform.Find("Panel_Right/Panel_Skills/Image_SkillsBack/VerticalLayoutGroup_Skills/Panel_SkillsTop/Button_Plus").GetComponent<Button>();
            _buttonMinus = _page.transform.Find("Panel_Right/Panel_Skills/Image_SkillsBack/VerticalLayoutGroup_Skills/Panel_SkillsTop/Button_Minus").GetComponent<Button>();
            _buttonHomeIcon = _page.transform.Find("Panel_Right/Button_HomeIcon").GetComponent<Button>();
            _arrowPointer = _page.transform.Find("Panel_Right/Image_Arrow");
            // _arrowText and _textTopInfo both refer to the Text component on Text_TopInfo, so a
            // write through either one replaces the same hint string.
            _arrowText = _page.transform.Find("Panel_Right/Text_TopInfo").GetComponent<Text>();
            _textStartTrainLable = _page.transform.Find("Panel_Right/Text_StartTrainAdditionalLabel").GetComponent<Text>();
            // _imageArrow is the same object as _arrowPointer. The Animator lives on a nested
            // child of the same name.
            _imageArrow = _page.transform.Find("Panel_Right/Image_Arrow").gameObject;
            _animatorArrow = _page.transform.Find("Panel_Right/Image_Arrow/Image_Arrow").GetComponent<Animator>();
            _panelSkills = _page.transform.Find("Panel_Right/Panel_Skills").GetComponent<Image>();
            _textTopInfo = _page.transform.Find("Panel_Right/Text_TopInfo").GetComponent<Text>();
            _textDollarScore = _page.transform.Find("Panel_Right/Panel_Skills/Image_SkillsBack/VerticalLayoutGroup_Skills/Panel_SkillTotoalTrainingCost/Text_DollarScore").GetComponent<Text>();
            _textTime = _page.transform.Find("Panel_Right/Panel_Skills/Image_SkillsBack/VerticalLayoutGroup_Skills/Panel_SkillTotoalTrainingCost/Text_Time").GetComponent<Text>();
            _textLevel = _page.transform.Find("Panel_Right/Panel_Upgrade/Text_Level").GetComponent<Text>();
            _textSpeed = _page.transform.Find("Panel_Right/Panel_Upgrade/Text_Speed").GetComponent<Text>();
            _textPower = _page.transform.Find("Panel_Right/Panel_Upgrade/Text_Power").GetComponent<Text>();
            _textEndurance = _page.transform.Find("Panel_Right/Panel_Upgrade/Text_Endurance").GetComponent<Text>();
            _textAccuracy = _page.transform.Find("Panel_Right/Panel_Upgrade/Text_Accuracy").GetComponent<Text>();
            _upgrageTExtLabel = _page.transform.Find("Panel_Right/Panel_Upgrade/Text_UpdateBird").GetComponent<Text>();

            // Each SkillsGain constructor also hooks its row's toggle and FC button and shows only
            // that row's off panel.
            _panelSkillsSpeed = new SkillsGain(_page.transform.Find("Panel_Right/Panel_Skills/Image_SkillsBack/VerticalLayoutGroup_Skills/Panel_SkillSpeed").gameObject);
            _panelSkillPower = new SkillsGain(_page.transform.Find("Panel_Right/Panel_Skills/Image_SkillsBack/VerticalLayoutGroup_Skills/Panel_SkillPower").gameObject);
            _panelSkillEnduranse = new SkillsGain(_page.transform.Find("Panel_Right/Panel_Skills/Image_SkillsBack/VerticalLayoutGroup_Skills/Panel_SkillEnduranse").gameObject);
            _panelSkillAccuracy = new SkillsGain(_page.transform.Find("Panel_Right/Panel_Skills/Image_SkillsBack/VerticalLayoutGroup_Skills/Panel_SkillAccuracy").gameObject);

            _buttonMoreInfo.onClick.AddListener(OnClickMoreInfo);
            // ButtonClickAnim starts disabled on these four buttons. Their click handlers enable
            // it and then defer the real work by a short timer, so the press feedback plays first.
            _buttonMoreInfo.GetComponent<ButtonClickAnim>().enabled = false;
            _buttonUpgrade.onClick.AddListener(OnClickUpgrade);
            _buttonUpgrade.GetComponent<ButtonClickAnim>().enabled = false;
            _buttonClear.onClick.AddListener(OnClickButtonClear);
            _buttonClear.GetComponent<ButtonClickAnim>().enabled = false;
            _buttonStartTraining.onClick.AddListener(OnClickStartTraining);
            _buttonStartTraining.GetComponent<ButtonClickAnim>().enabled = false;
            _buttonPlus.onClick.AddListener(OnClickPlus);
            _buttonMinus.onClick.AddListener(OnClickMinus);
            _buttonHomeIcon.onClick.AddListener(OnClickHomeIcon);

            _imagesDots[0] = _page.transform.Find("Panel_Right/Image_BluePoint").GetComponent<RectTransform>();
            _imagesDots[1] = _page.transform.Find("Panel_Right/Image_BluePoint (2)").GetComponent<RectTransform>();
            _imagesDots[2] = _page.transform.Find("Panel_Right/Image_BluePoint (3)").GetComponent<RectTransform>();

            _dotsMoover = new RectsMoover(_imagesDots, _dotsMovesPoint);
            // Both subscriptions made here stay alive across Show and Hide, and only Dispose
            // removes them. The toggle event is static and shared by all rows.
            MM_Client.PlayerManager.onTrainFinished += OnTrainingFinished;

            SkillsGain.toggleChangedEvent += OnToggleChangedEventHandler;

            // During the tutorial every button except plus is locked, so the player can only add
            // units. The tutorial flow re-enables Start Training from OnClickPlus when a row
            // reaches ten.
            if (!MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
            {
                _buttonMoreInfo.interactable = false;
                _buttonUpgrade.interactable = false;
                _buttonClear.interactable = false;
                _buttonStartTraining.interactable = false;
                _buttonMinus.interactable = false;
                _buttonHomeIcon.interactable = false;
            }

            // Both light particles are turned off and the indexer is reset, so the first Show
            // starts from a blank state.
            ActivateCertainLightParticle(false, false);
            ActivateCertainLightParticle(true, false);
            _trainPointIndexer = 0;
            Hide();
        }

        /// <summary>
        /// Moves the dots only while the page is active in the hierarchy; when hidden it does
        /// nothing.
        /// </summary>
        public void Update()
        {
            if (_page.activeInHierarchy)
            {
                _dotsMoover.MoveRectsBetweenPoints();
            }
        }

        /// <summary>
        /// Both counters are reset on every row before UpdateView. UpdateValues then rebuilds
        /// OwnedProgress from the bird's stored progress and restores CurrentSelection for rows
        /// that are still training, so queued-but-unstarted units are dropped on each Show.
        /// </summary>
        public void Show()
        {
            _panelSkillsSpeed.OwnedProgress = 0;
            _panelSkillPower.OwnedProgress = 0;
            _panelSkillEnduranse.OwnedProgress = 0;
            _panelSkillAccuracy.OwnedProgress = 0;

            _panelSkillsSpeed.CurrentSelection = 0;
            _panelSkillPower.CurrentSelection = 0;
            _panelSkillEnduranse.CurrentSelection = 0;
            _panelSkillAccuracy.CurrentSelection = 0;

            // Called once directly so rows already in training show their current FC score and
            // remaining time before the first timer tick arrives.
            OnServerTimeUpdate(MM_Client.TimerManager.ServerTime);
            // These two subscriptions are paired with the removals in Hide. Calling Show twice
            // without Hide would deliver each event twice.
            MM_Client.TimerManager.ServerTimeUpdate += OnServerTimeUpdate;

            MM_Client.PlayerManager.ChangeCashEvent += OnChangeDollarsValue;

            _particleLightUpUpgrade.SetActive(false);
            _page.SetActive(true);

            MM_Client.SoundManager.PlayMusic(Enumerators.MusicCode.Workshop_screens, true);

            // Turning the speed toggle on guarantees a selected row for UpdateView. If it was off,
            // the change raises toggleChangedEvent, which runs OnToggleChangedEventHandler and
            // CheckSelection.
            _panelSkillsSpeed.SetSelectionState(true);
            UpdateView();
            CheckValuesOfPlusMinusButton();
            CheckSelection();
            ShowAnimations();
            // In the tutorial the arrow animator is stopped, and only its placement is driven by
            // CheckSelection.
            if (!MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
                _animatorArrow.enabled = false;


            // The upgrade flag is consumed once. At level 10 nothing happens; otherwise the
            // level-up runs straight away, without the button animation or the 0.2 second delay
            // that the upgrade button uses.
            if (MM_Client.GameManager.IsUpgradeEvent)
            {
                MM_Client.GameManager.IsUpgradeEvent = false;

                if (MM_Client.PlayerManager.GetCurrentBird.birdLevel == 10)
                {
                    return;
                }

                OnClickUpgradeCont(null);
            }
        }

        /// <summary>
        /// isTop picks the top-info particle; otherwise it picks the left skills-list particle.
        /// state is passed directly to SetActive.
        /// </summary>
        public void ActivateCertainLightParticle(bool isTop, bool state)
        {
            if (isTop)
            {
                _particleLightUpTop.SetActive(state);
            }
            else
            {
                _particleLightUpLeft.SetActive(state);
            }
        }

        /// <summary>
        /// Restarts the pulsing bar animation on every row that has a non-zero selection and is
        /// training. After Show's reset, the only non-zero selections are the ones UpdateValues
        /// restored for training rows.
        /// </summary>
        public void ShowAnimations()
        {
            if (_panelSkillsSpeed.CurrentSelection != 0)
            {
                if (_panelSkillsSpeed.isTrainingInprogress)
                    _panelSkillsSpeed.StartTrainAnimationTimer();
            }
            if (_panelSkillPower.CurrentSelection != 0)
            {
                if (_panelSkillPower.isTrainingInprogress)
                    _panelSkillPower.StartTrainAnimationTimer();
            }
            if (_panelSkillEnduranse.CurrentSelection != 0)
            {
                if (_panelSkillEnduranse.isTrainingInprogress)
                    _panelSkillEnduranse.StartTrainAnimationTimer();
            }
            if (_panelSkillAccuracy.CurrentSelection != 0)
            {
                if (_panelSkillAccuracy.isTrainingInprogress)
                    _panelSkillAccuracy.StartTrainAnimationTimer();
            }
        }

        /// <summary>
        /// Sets plus and minus availability, the more-info button, the light particles, and the
        /// arrow's position, rotation and text. Later blocks overwrite earlier ones, so the final
        /// hint follows this priority: selected row in training, then maxed at top level, then all
        /// rows full (upgrade), then units queued (start training), then the per-skill text.
        /// </summary>
        public void CheckSelection()
        {
            // True only when no row's toggle is on.
            if (!_panelSkillsSpeed.CheckIsSelected() && !_panelSkillPower.CheckIsSelected()
                && !_panelSkillEnduranse.CheckIsSelected() && !_panelSkillAccuracy.CheckIsSelected())
            {
                _buttonPlus.interactable = false;
                _buttonMinus.interactable = false;

                _arrowPointer.GetComponent<RectTransform>().anchoredPosition = _skillPosition;
                _arrowPointer.GetComponent<RectTransform>().eulerAngles = new Vector3(0, 0, 0);
                _arrowText.text = "TAP A SKILL TO TRAIN";

                _buttonMoreInfo.interactable = false;

                if (MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
                {
                    ActivateCertainLightParticle(true, false);
                    ActivateCertainLightParticle(false, true);
                }
            }

            else
            {
                if (MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
                {
                    ActivateCertainLightParticle(true, true);
                    ActivateCertainLightParticle(false, false);
                }

                CheckValuesOfPlusMinusButton();
                _arrowPointer.GetComponent<RectTransform>().anchoredPosition = _plusPosition;
                _arrowPointer.GetComponent<RectTransform>().eulerAngles = new Vector3(0, 0, 0);

                // GetSelected falls back to the power row, so this always yields a row.
                SkillsGain selectedSkill = GetSelected();
                
                if (MM_Client.PlayerManager.GetCurrentBird.birdLevel < 10)
                {
                    _buttonMoreInfo.interactable = true;
                }
                else
                {
                    _buttonMoreInfo.interactable = false;
                }

                // Slots past the owned and queued ones are ENABLED if the cash cache covers them
                // and DISABLED if not. Together they count the units still missing. For example,
                // owned 6 and queued 1 leave 3, giving "TRAIN 3  MORE UNITS TO MAX THIS SKILL".
                var progressBarStatuses = selectedSkill.GetProgressStatus();
                var enabledList = progressBarStatuses.Where(x => x == Enumerators.TrainingProgressBarStatusType.ENABLED).ToList();
                var disabledList = progressBarStatuses.Where(x => x == Enumerators.TrainingProgressBarStatusType.DISABLED).ToList();

                if (enabledList != null)
                {
                    var enableCount = enabledList.Count + disabledList.Count;
                    // Zero free slots means the row is either fully owned or its remaining slots
                    // are taken by a running training.
                    if (enableCount == 0)
                    {
                        if (!selectedSkill.isTrainingInprogress)
                        {
                            _arrowText.text = "THIS SKILL IS ALREADY MAXED";
                        }
                        else
                        {
                            _arrowText.text = "THIS SKILL IS IN TRAINING";
                        }
                    }
                    else
                    {
                        _arrowText.text = "TRAIN " + enableCount + "  MORE UNITS TO MAX THIS SKILL";
                    }
                }
                else
                {
                    _arrowText.text = string.Empty;
                }
            }

            // Only units queued on rows not yet training count here. A training row's
            // CurrentSelection mirrors the units it is training, so it is forced to zero.
            int speed = _panelSkillsSpeed.isTrainingInprogress ? 0 : _panelSkillsSpeed.CurrentSelection;
            int power = _panelSkillPower.isTrainingInprogress ? 0 : _panelSkillPower.CurrentSelection;
            int accuracy = _panelSkillAccuracy.isTrainingInprogress ? 0 : _panelSkillAccuracy.CurrentSelection;
            int endurance = _panelSkillEnduranse.isTrainingInprogress ? 0 : _panelSkillEnduranse.CurrentSelection;
            int totalSelection = speed + power + accuracy + endurance;

            if (totalSelection > 0)
            {
                _arrowText.text = "START TRAINING";
                _arrowPointer.GetComponent<RectTransform>().anchoredPosition = _startTrainingPosition;
                _arrowPointer.GetComponent<RectTransform>().eulerAngles = new Vector3(180, 0, 0);
            }

            // When all four rows own ten units, the hint switches to upgrading the bird and the
            // arrow is rotated 90 degrees toward the upgrade panel.
            if (_panelSkillsSpeed.OwnedProgress == 10 && _panelSkillPower.OwnedProgress == 10
                && _panelSkillAccuracy.OwnedProgress == 10 && _panelSkillEnduranse.OwnedProgress == 10)
            {
                _arrowText.text = "UPGRADE YOUR BIRD";
                _arrowPointer.GetComponent<RectTransform>().anchoredPosition = _upgradePosition;
                _arrowPointer.GetComponent<RectTransform>().eulerAngles = new Vector3(0, 0, 90);
            }

            // At level 10 with every row full, the arrow is hidden and the text cleared. In every
            // other case the arrow is shown again here.
            if (MM_Client.PlayerManager.GetCurrentBird.birdLevel == 10 &&
                _panelSkillsSpeed.OwnedProgress == 10 && _panelSkillPower.OwnedProgress == 10
                && _panelSkillAccuracy.OwnedProgress == 10 && _panelSkillEnduranse.OwnedProgress == 10)
            {
                _arrowPointer.gameObject.SetActive(false);
                _arrowText.text = string.Empty;
            }
            else
            {
                _arrowPointer.gameObject.SetActive(true);
            }

            // Final override: if the selected row is training, the arrow is hidden and the
            // in-training message wins over everything set above.
            var skill = GetSelected();
            if (skill.isTrainingInprogress)
            {
                _arrowPointer.gameObject.SetActive(false);
                _arrowText.text = "THIS SKILL IS ON TRAINING NOW";
            }
        }

        /// <summary>
        /// A cache of -1 reloads dollars from DataManager. Any other value keeps the deductions for
        /// queued units, which is how plus and minus call it. UpdateValues must run first, because
        /// CheckUpgrade and CheckSelection read the OwnedProgress and bar statuses it sets.
        /// </summary>
        public void UpdateView(int cache = -1, bool clearRow = true)
        {
            UpdateValues(cache);
            CheckUpgrade();
            CheckSelection();

            // In the tutorial the speed toggle is forced back on after every refresh, keeping the
            // guided row selected.
            if (!MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
            {
                _panelSkillsSpeed.SetSelectionState(true);
            }
        }

        /// <summary>
        /// Sets _moneyCache and then pushes the current bird's values, maximums and progress into
        /// all four rows.
        /// </summary>
        private void UpdateValues(int cache)
        {
            if (cache == -1)
            {
                _moneyCache = MM_Client.DataManager.GetData.Dollars;
            }
            else
            {
                _moneyCache = cache;
            }

            Bird newBird = MM_Client.PlayerManager.GetCurrentBird;

            // START TUTORIAL
            if (!MM_Client.PlayerManager.GetPlayerData.isTutorComplete && newBird.birdLevel == 1)
            {
                // During the tutorial a level-1 bird has SetValuesToMax applied before any value
                // is read, so the rows show that state.
                newBird.SetValuesToMax();
            }

            // END
            _panelSkillsSpeed.SetValues(newBird.speed, newBird.speedToTrain, Enumerators.StatType.SPEED);
            _panelSkillPower.SetValues(newBird.power, newBird.powerToTrain, Enumerators.StatType.POWER);
            _panelSkillEnduranse.SetValues(newBird.endur, newBird.endurToTrain, Enumerators.StatType.ENDURANCE);
            _panelSkillAccuracy.SetValues(newBird.accuracy, newBird.accuracyToTrain, Enumerators.StatType.ACCURACY);

            // SetValues above must run first, because it assigns statType, which UpdateValues uses
            // to find the row's training data. Every row receives the same _moneyCache, so each
            // row's ENABLED/DISABLED colouring counts the whole cache as if it were spent on that
            // row alone.
            _panelSkillsSpeed.UpdateValues(newBird.speedProgress, _moneyCache);
            _panelSkillPower.UpdateValues(newBird.powerProgress, _moneyCache);
            _panelSkillEnduranse.UpdateValues(newBird.endurProgress, _moneyCache);
            _panelSkillAccuracy.UpdateValues(newBird.accuracyProgress, _moneyCache);

        }

        /// <summary>
        /// Hides the page, resets the indexer, removes the subscriptions Show added, cancels a
        /// pending chassis popup and stops every row's bar animation. The Init subscriptions stay
        /// active.
        /// </summary>
        public void Hide()
        {
            _page.SetActive(false);
            _trainPointIndexer = 0;

            MM_Client.TimerManager.ServerTimeUpdate -= OnServerTimeUpdate;

            MM_Client.PlayerManager.ChangeCashEvent -= OnChangeDollarsValue;

            MM_Client.TimerManager.StopTimer(ShowChasisPopupTimer);

            _panelSkillsSpeed.StopAnimTimer();
            _panelSkillPower.StopAnimTimer();
            _panelSkillEnduranse.StopAnimTimer();
            _panelSkillAccuracy.StopAnimTimer();
        }

        /// <summary>
        /// Checks the toggles in the order speed, accuracy, endurance, power. If no toggle is on it
        /// still returns the power row, so callers never receive null.
        /// </summary>
        private SkillsGain GetSelected()
        {

            if (_panelSkillsSpeed.CheckIsSelected())
            {
                return _panelSkillsSpeed;
            }
            else if (_panelSkillAccuracy.CheckIsSelected())
            {
                return _panelSkillAccuracy;
            }
            else if (_panelSkillEnduranse.CheckIsSelected())
            {
                return _panelSkillEnduranse;
            }
            else
            {
                return _panelSkillPower;
            }
        }

        /// <summary>
        /// Shows the upgrade panel when the bird can level up, with each new maximum computed as
        /// the current train maximum plus Main.birdTrainStep. For example, a speedToTrain of 40
        /// with a step of 5 displays NEW MAX 45. The tutorial branch returns early and skips the
        /// max-level check below.
        /// </summary>
        private void CheckUpgrade()
        {
            Bird bird = MM_Client.PlayerManager.GetCurrentBird;

            if (!MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
            {
                if (bird.birdLevel == 1)
                {
                    // FAKE UPGRADE BIRD
                    bird.SetValuesToMax();
                }

                // Because && binds tighter than ||, this reads as either every stat equals its
                // train maximum, or all four progress counters are 10.
                if (bird.speed == bird.speedToTrain && bird.power == bird.powerToTrain && bird.endur == bird.endurToTrain
                    && bird.accuracy == bird.accuracyToTrain
                    || (bird.speedProgress == 10 && bird.powerProgress == 10 && bird.endurProgress == 10 && bird.accuracyProgress == 10))
                {
                    _panelUpgrade.SetActive(true);
                    _upgrageTExtLabel.text = "UPGRADE BIRD CHASSIS";
                    _textLevel.text = "TO LEVEL " + (bird.birdLevel + 1) + "!";
                    _textSpeed.text = "<b>SPEED</b> NEW MAX <b><color=#2AF50AFF>" + (bird.speedToTrain + Main.birdTrainStep).ToString() + "</color></b>";
                    _textPower.text = "<b>POWER</b> NEW MAX <b><color=#2AF50AFF>" + (bird.powerToTrain + Main.birdTrainStep).ToString() + "</color></b>";
                    _textEndurance.text = "<b>ENDURANCE</b>  <b><color=#2AF50AFF>" + (bird.endurToTrain + Main.birdTrainStep).ToString() + "</color></b>";
                    _textAccuracy.text = "<b>ACCURACY</b> NEW MAX <b><color=#2AF50AFF>" + (bird.accuracyToTrain + Main.birdTrainStep).ToString() + "</color></b>";

                    _buttonClear.gameObject.SetActive(false);
                    _buttonStartTraining.gameObject.SetActive(false);
                    _textStartTrainLable.gameObject.SetActive(false);

                    _buttonUpgrade.interactable = true;

                    // At tutorial part 15 the upgrade panel's appearance moves the tutorial on
                    // through ClickInstantTutor.
                    if (MM_Client.PlayerManager.GetPlayerData.tutorPart == 15)
                    {
                        ((TutorialPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_TUTORIAL)).ClickInstantTutor();

                    }
                }
                else
                {
                    _textStartTrainLable.gameObject.SetActive(true);

                    _panelUpgrade.SetActive(false);
                    _buttonClear.gameObject.SetActive(true);
                    _buttonStartTraining.gameObject.SetActive(true);
                }

                return;
            }

            if (bird.speed == bird.speedToTrain && bird.power == bird.powerToTrain && bird.endur == bird.endurToTrain
                && bird.accuracy == bird.accuracyToTrain
                ||
                (bird.speedProgress == 10 && bird.powerProgress == 10 && bird.endurProgress == 10 && bird.accuracyProgress == 10))
            {
                _panelUpgrade.SetActive(true);
                _upgrageTExtLabel.text = "UPGRADE BIRD CHASSIS";
                _textLevel.text = "TO LEVEL " + (bird.birdLevel + 1) + "!";
                _textSpeed.text = "<b>SPEED</b> NEW MAX <b><color=#2AF50AFF>" + (bird.speedToTrain + Main.birdTrainStep).ToString() + "</color></b>";
                _textPower.text = "<b>POWER</b> NEW MAX <b><color=#2AF50AFF>" + (bird.powerToTrain + Main.birdTrainStep).ToString() + "</color></b>";
                _textEndurance.text = "<b>ENDURANCE</b>  <b><color=#2AF50AFF>" + (bird.endurToTrain + Main.birdTrainStep).ToString() + "</color></b>";
                _textAccuracy.text = "<b>ACCURACY</b> NEW MAX <b><color=#2AF50AFF>" + (bird.accuracyToTrain + Main.birdTrainStep).ToString() + "</color></b>";

                _buttonClear.gameObject.SetActive(false);
                _buttonStartTraining.gameObject.SetActive(false);
                _textStartTrainLable.gameObject.SetActive(false);
            }
            else
            {
                _textStartTrainLable.gameObject.SetActive(true);

                _panelUpgrade.SetActive(false);
                _buttonClear.gameObject.SetActive(true);
                _buttonStartTraining.gameObject.SetActive(true);
            }

            // Runs after the block above and overrides its texts. At level 10 or higher with every
            // stat at its maximum, the panel shows only the max-level line and upgrading is
            // disabled. Every other case leaves the upgrade button interactable.
            if (bird.birdLevel >= 10 && bird.accuracy == bird.accuracyToTrain && bird.power == bird.powerToTrain
                && bird.endur == bird.endurToTrain && bird.speed == bird.speedToTrain)
            {
                _panelUpgrade.SetActive(true);
                _upgrageTExtLabel.text = string.Empty;
                _textLevel.text = "BIRD HAS MAX LEVEL " + bird.birdLevel + "!";
                _textSpeed.text = string.Empty;
                _textPower.text = string.Empty;
                _textEndurance.text = string.Empty;
                _textAccuracy.text = string.Empty;

                _buttonUpgrade.interactable = false;
            }
            else
            {
                _buttonUpgrade.interactable = true;
            }
        }

        /// <summary>
        /// Returns each row that is not training to its off panel. Training rows keep their
        /// in-progress panel.
        /// </summary>
        private void ClearPanels()
        {
            if (!_panelSkillsSpeed.isTrainingInprogress)
                _panelSkillsSpeed.SetOffPanel();
            if (!_panelSkillPower.isTrainingInprogress)
                _panelSkillPower.SetOffPanel();
            if (!_panelSkillEnduranse.isTrainingInprogress)
                _panelSkillEnduranse.SetOffPanel();
            if (!_panelSkillAccuracy.isTrainingInprogress)
                _panelSkillAccuracy.SetOffPanel();
            _trainPointIndexer = 0;
        }


        #endregion

        #region EventHandlers

        /// <summary>
        /// Plays the sound and the button animation, then opens the popup 0.2 seconds later through
        /// TimerManager. Dispose cancels this pending call.
        /// </summary>
        private void OnClickMoreInfo()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);

            var btnElementColor = _buttonMoreInfo.GetComponent<ButtonClickAnim>();

            btnElementColor.enabled = true;

            MM_Client.TimerManager.AddTimer(OnClickMoreInfoCont, null, 0.2f);
        }

        private void OnClickMoreInfoCont(object[] param)
        {
            // The popup is shown before the event fires, so subscribers can fill an already
            // visible popup.
            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_MORE_INFO);
            if (SetDetailedInfoToMoreInfoPopup != null)
            {
                SkillsGain skill = GetSelected();
                Bird bird = MM_Client.PlayerManager.GetCurrentBird;
                // TimeToMax is the per-unit time for the bird's level multiplied by the units
                // still unowned. For example, 30 minutes per unit with OwnedProgress 4 gives 180
                // minutes. CostPerSecond divides one unit's cost by its minutes and then by 60, so
                // a cost of 120 over 2 minutes gives 1.
                SetDetailedInfoToMoreInfoPopup(new DetaildInfo()
                {
                    StatType = skill.statType,
                    CurrentAndNextScore = skill.GetCurrentAndNextLevelValue(),
                    TrainingTillPoint = bird.GetCurrentTrainingTime(bird.birdLevel),
                    TimeToMax = TimeSpan.FromMinutes(bird.GetCurrentTrainingTime(bird.birdLevel).TotalMinutes * (10 - skill.OwnedProgress)),
                    CostPerSecond = (float)bird.GetCurrentCost(bird.birdLevel) / (float)bird.GetCurrentTrainingTime(bird.birdLevel).TotalMinutes / 60,
                });

            }
        }

        /// <summary>
        /// Same deferred pattern as more info. The level-up itself happens in OnClickUpgradeCont
        /// after 0.2 seconds.
        /// </summary>
        private void OnClickUpgrade()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);

            var btnElementColor = _buttonUpgrade.GetComponent<ButtonClickAnim>();

            btnElementColor.enabled = true;

            MM_Client.TimerManager.AddTimer(OnClickUpgradeCont, null, 0.2f);
        }

        /// <summary>
        /// Also called directly from Show with a null argument. A reserved bird gets an error and a
        /// clear instead of a level-up. Otherwise the bird levels up, the chassis popup is
        /// scheduled for 0.5 seconds later, the rows are reset and rebuilt, and all toggles are
        /// turned off.
        /// </summary>
        private void OnClickUpgradeCont(object[] param)
        {
            if (MM_Client.PlayerManager.GetCurrentBird.isReserved != Enumerators.Reserved.NONE)
            {
                MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.BIRD_IS_RESERVED);
                OnClickClear();
                return;
            }

            MM_Client.PlayerManager.GetCurrentBird.LevelUp();

            MM_Client.TimerManager.AddTimer(ShowChasisPopupTimer, null, 0.5f);

            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.EarningNewBird);

            // Both counters are cleared before UpdateView so that UpdateValues rebuilds each row
            // from the levelled-up bird's progress rather than from the old counts.
            _panelSkillsSpeed.CurrentSelection = 0;
            _panelSkillPower.CurrentSelection = 0;
            _panelSkillAccuracy.CurrentSelection = 0;
            _panelSkillEnduranse.CurrentSelection = 0;

            _panelSkillsSpeed.OwnedProgress = 0;
            _panelSkillPower.OwnedProgress = 0;
            _panelSkillAccuracy.OwnedProgress = 0;
            _panelSkillEnduranse.OwnedProgress = 0;

            UpdateView();

            _particleLightUpUpgrade.SetActive(true);

            // Each toggle that changes from on to off raises toggleChangedEvent, which reruns
            // CheckSelection with the new state.
            _panelSkillsSpeed.SetSelectionState(false);
            _panelSkillPower.SetSelectionState(false);
            _panelSkillEnduranse.SetSelectionState(false);
            _panelSkillAccuracy.SetSelectionState(false);

            if (!MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
            {
                ((TutorialPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_TUTORIAL)).ClickUpgradeChasisTutor();
            }
        }

        private void ShowChasisPopupTimer(object[] param)
        {
            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_CHASSIS_UPGRADE);
        }

        /// <summary>
        /// Turns off enableAfterFinish before enabling the click animation, then clears immediately
        /// without a timer.
        /// </summary>
        private void OnClickButtonClear()
        {
            var btnElementColor = _buttonClear.GetComponent<ButtonClickAnim>();

            btnElementColor.enableAfterFinish = false;
            btnElementColor.enabled = true;
            OnClickClear();
        }

        /// <summary>
        /// Used by the Clear button, the home icon, cash changes and the reserved-bird errors. It
        /// drops queued units only on rows that are not training, because a training row's
        /// selection mirrors the units it is training.
        /// </summary>
        private void OnClickClear()
        {
            CheckActivityForClearAndStartTraining();
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);

            if (!_panelSkillsSpeed.isTrainingInprogress)
                _panelSkillsSpeed.CurrentSelection = 0;
            if (!_panelSkillPower.isTrainingInprogress)
                _panelSkillPower.CurrentSelection = 0;
            if (!_panelSkillEnduranse.isTrainingInprogress)
                _panelSkillEnduranse.CurrentSelection = 0;
            if (!_panelSkillAccuracy.isTrainingInprogress)
                _panelSkillAccuracy.CurrentSelection = 0;

            // Toggles are turned off both before and after UpdateView. The second round turns off
            // the speed toggle that UpdateView turns on while the tutorial runs.
            _panelSkillsSpeed.SetSelectionState(false);
            _panelSkillPower.SetSelectionState(false);
            _panelSkillEnduranse.SetSelectionState(false);
            _panelSkillAccuracy.SetSelectionState(false);

            ClearPanels();

            _trainPointIndexer = 0;
            CheckActivityForClearAndStartTraining();
            UpdateView();
            CheckSelection();
            _panelSkillsSpeed.SetSelectionState(false);
            _panelSkillPower.SetSelectionState(false);
            _panelSkillEnduranse.SetSelectionState(false);
            _panelSkillAccuracy.SetSelectionState(false);
        }

        /// <summary>
        /// Plays the start sound and click animation, then defers the start by 0.1 seconds.
        /// </summary>
        private void OnClickStartTraining()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.start_training);

            var btnElementColor = _buttonStartTraining.GetComponent<ButtonClickAnim>();

            btnElementColor.enableAfterFinish = false;
            btnElementColor.enabled = true;

            MM_Client.TimerManager.AddTimer(OnClickStartTrainingCont, null, 0.1f);
        }

        /// <summary>
        /// Each row that has queued units and is not yet training starts its own SkillUpdatingData
        /// training and charges its cached cost. A reserved bird instead gets an error and the
        /// queue is cleared.
        /// </summary>
        private void OnClickStartTrainingCont(object[] param)
        {
            CheckActivityForClearAndStartTraining();

            if (MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
            {
                ActivateCertainLightParticle(true, false);
                ActivateCertainLightParticle(false, false);
            }

            if (MM_Client.PlayerManager.GetCurrentBird.isReserved != Enumerators.Reserved.NONE)
            {
                MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.BIRD_IS_RESERVED);
                OnClickClear();
                return;
            }

            if (_panelSkillsSpeed.CurrentSelection != 0)
            {
                if (!_panelSkillsSpeed.isTrainingInprogress)
                    _panelSkillsSpeed.StartTraining();
            }
            if (_panelSkillPower.CurrentSelection != 0)
            {
                if (!_panelSkillPower.isTrainingInprogress)
                    _panelSkillPower.StartTraining();
            }
            if (_panelSkillEnduranse.CurrentSelection != 0)
            {
                if (!_panelSkillEnduranse.isTrainingInprogress)
                    _panelSkillEnduranse.StartTraining();
            }
            if (_panelSkillAccuracy.CurrentSelection != 0)
            {
                if (!_panelSkillAccuracy.isTrainingInprogress)
                    _panelSkillAccuracy.StartTraining();
            }

            // In the tutorial the tutorial moves forward and Start Training is locked again, since
            // the tutorial guard in CheckActivityForClearAndStartTraining skips it.
            if (!MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
            {
                ((TutorialPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_TUTORIAL)).ContinueUpgrageSkillsTutor();
                _buttonStartTraining.interactable = false;
            }

            List<StatsBirdData> changedValue = new List<StatsBirdData>();
            MM_Client.PlayerManager.ChangeBirdData(MM_Client.PlayerManager.GetCurrentBird.birdType, changedValue, false);
            // Starting training ends the queue, so the plus counter and all toggles are reset.
            _trainPointIndexer = 0;
            _panelSkillsSpeed.SetSelectionState(false);
            _panelSkillPower.SetSelectionState(false);
            _panelSkillEnduranse.SetSelectionState(false);
            _panelSkillAccuracy.SetSelectionState(false);
        }

        /// <summary>
        /// Adds one unit to the selected row. Nothing happens if that skill is already training,
        /// and a reserved bird shows an error. ChangeValue checks both affordability and that the
        /// next slot is ENABLED. On success, one unit cost is taken from the cache and the view is
        /// rebuilt with that cache so the remaining slots recolour.
        /// </summary>
        private void OnClickPlus()
        {
            int cost = MM_Client.PlayerManager.GetCurrentBird.GetCurrentCost(MM_Client.PlayerManager.GetCurrentBird.birdLevel);
            SkillsGain skillGain = GetSelected();

            if (MM_Client.PlayerManager.GetCurrentBird.GetUpdatingDataBySkillType(skillGain.statType).CheckActivity())
            {
                return;
            }

            if (MM_Client.PlayerManager.GetCurrentBird.isReserved != Enumerators.Reserved.NONE)
            {
                MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.BIRD_IS_RESERVED);
                return;
            }

            if (skillGain.ChangeValue(true, _moneyCache))
            {
                MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.add_training_unit);

                _moneyCache -= cost;

                UpdateView(_moneyCache, false);

                // START TUTORIAL
                if (!MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
                {
                    // Owned plus queued equal to 1 marks the first unit and starts the skill step
                    // of the tutorial. Equal to 10 marks a full row, which moves the tutorial on
                    // and unlocks Start Training.
                    if ((skillGain.OwnedProgress + skillGain.CurrentSelection) == 1)
                    {
                        ((TutorialPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_TUTORIAL)).StartClickSkillsTutor();
                    }

                    if ((skillGain.OwnedProgress + skillGain.CurrentSelection) == 10)
                    {
                        ((TutorialPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_TUTORIAL)).StartUpgradeSkillsTutor();
                        _buttonStartTraining.interactable = true;
                    }
                }
                // END

                _trainPointIndexer += 1;
            }
            else
            {
                // A failed add below ten units is treated as a lack of dollars. At ten the failure
                // is silent, because the row is simply full.
                if ((skillGain.OwnedProgress + skillGain.CurrentSelection) < 10)
                {
                    MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.NO_DOLLORS);
                    return;
                }
            }

            CheckValuesOfPlusMinusButton();
            CheckActivityForClearAndStartTraining();
        }

        /// <summary>
        /// Reverse of plus: removes one queued unit and refunds one unit cost to the cache. A
        /// reserved bird or a training skill is ignored without any message.
        /// </summary>
        private void OnClickMinus()
        {
            int cost = MM_Client.PlayerManager.GetCurrentBird.GetCurrentCost(MM_Client.PlayerManager.GetCurrentBird.birdLevel);
            SkillsGain skillGain = GetSelected();

            if (MM_Client.PlayerManager.GetCurrentBird.GetUpdatingDataBySkillType(skillGain.statType).CheckActivity())
            {
                return;
            }

            if (MM_Client.PlayerManager.GetCurrentBird.isReserved != Enumerators.Reserved.NONE)
            {
                return;
            }

            if (skillGain.ChangeValue(false, _moneyCache))
            {
                MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);
                _moneyCache += cost;
                UpdateView(_moneyCache, false);

                _trainPointIndexer -= 1;
            }

            CheckValuesOfPlusMinusButton();
            CheckActivityForClearAndStartTraining();
        }

        /// <summary>
        /// Plus is disabled once owned plus queued units reach ten. Minus is disabled when nothing
        /// is queued, and always during the tutorial; the early return there skips nothing else.
        /// </summary>
        private void CheckValuesOfPlusMinusButton()
        {
            CheckActivityForClearAndStartTraining();
            SkillsGain skillsGain = GetSelected();

            if (skillsGain.OwnedProgress == 10 || (skillsGain.OwnedProgress + skillsGain.CurrentSelection) >= 10)
            {
                _buttonPlus.interactable = false;
            }
            else
            {
                _buttonPlus.interactable = true;
            }

            if (skillsGain.CurrentSelection == 0)
            {
                _buttonMinus.interactable = false;
            }
            else
            {
                if (!MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
                {

                    _buttonMinus.interactable = false;
                    return;
                }
                _buttonMinus.interactable = true;
            }
        }

        /// <summary>
        /// During the tutorial the popup cannot be left. Otherwise queued units are cleared before
        /// switching to the workshop popup, so the cash cache never carries over.
        /// </summary>
        private void OnClickHomeIcon()
        {
            if (!MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
            {
                return;
            }
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);
            OnClickClear();

            MM_Client.UIManager.HidePopup(Enumerators.UIElementEnum.POPUP_TRAINING);
            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_WORKSHOP);
        }

        /// <summary>
        /// Removes every subscription from both Init and Show, and cancels all three deferred
        /// callbacks this class schedules.
        /// </summary>
        public void Dispose()
        {
            MM_Client.PlayerManager.onTrainFinished -= OnTrainingFinished;
            SkillsGain.toggleChangedEvent -= OnToggleChangedEventHandler;
            MM_Client.TimerManager.ServerTimeUpdate -= OnServerTimeUpdate;
            MM_Client.PlayerManager.ChangeCashEvent -= OnChangeDollarsValue;
            MM_Client.TimerManager.StopTimer(ShowChasisPopupTimer);
            MM_Client.TimerManager.StopTimer(OnClickUpgradeCont);
            MM_Client.TimerManager.StopTimer(OnClickMoreInfoCont);
        }



        #endregion

        #region CallBackEvent

        /// <summary>
        /// Reached through the static toggle event. It reads the row from GetSelected, not from the
        /// argument. Plus is disabled here only when OwnedProgress is 10. In the tutorial, when
        /// units are queued, the return skips CheckSelection.
        /// </summary>
        private void OnToggleChangedEventHandler(bool value)
        {
            SkillsGain skillGain = GetSelected();

            if (skillGain.OwnedProgress == 10)
            {
                _buttonPlus.interactable = false;
            }
            else
            {
                _buttonPlus.interactable = true;
            }

            if (skillGain.CurrentSelection == 0)
            {
                _buttonMinus.interactable = false;
            }
            else
            {
                if (!MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
                {
                    _buttonMinus.interactable = false;
                    return;
                }

                _buttonMinus.interactable = true;
            }
            CheckSelection();
        }

        /// <summary>
        /// Reacts only when the finished training belongs to the bird currently shown; other birds'
        /// completions are ignored.
        /// </summary>
        private void OnTrainingFinished(Enumerators.BirdType bird)
        {
            if (MM_Client.PlayerManager.GetCurrentBird.birdType == bird)
            {
                OnChangeBirdEventHandler(null);
            }
        }

        /// <summary>
        /// Resets both counters on every row and selects speed. It stops the pulse on rows whose
        /// skill is not training, then rebuilds with UpdateView, which restores CurrentSelection
        /// for rows that are still training.
        /// </summary>
        public void OnChangeBirdEventHandler(object newData)
        {
            _panelSkillsSpeed.OwnedProgress = 0;
            _panelSkillPower.OwnedProgress = 0;
            _panelSkillEnduranse.OwnedProgress = 0;
            _panelSkillAccuracy.OwnedProgress = 0;

            _panelSkillsSpeed.CurrentSelection = 0;
            _panelSkillPower.CurrentSelection = 0;
            _panelSkillEnduranse.CurrentSelection = 0;
            _panelSkillAccuracy.CurrentSelection = 0;
            // Setting the speed toggle on may raise toggleChangedEvent and run CheckSelection
            // before the values below are reloaded.
            _panelSkillsSpeed.SelectCurrectState();

            if (!MM_Client.PlayerManager.GetCurrentBird.skillUpdatingSpeed.CheckActivity())
            {
                _panelSkillsSpeed.CurrentSelection = 0;
                _panelSkillsSpeed.StopAnimTimer();
            }
            if (!MM_Client.PlayerManager.GetCurrentBird.skillUpdatingPower.CheckActivity())
            {
                _panelSkillPower.CurrentSelection = 0;
                _panelSkillPower.StopAnimTimer();
            }

            if (!MM_Client.PlayerManager.GetCurrentBird.skillUpdatingAccuracy.CheckActivity())
            {
                _panelSkillAccuracy.CurrentSelection = 0;
                _panelSkillAccuracy.StopAnimTimer();
            }

            if (!MM_Client.PlayerManager.GetCurrentBird.skillUpdatingEndur.CheckActivity())
            {
                _panelSkillEnduranse.CurrentSelection = 0;
                _panelSkillEnduranse.StopAnimTimer();
            }

            _trainPointIndexer = 0;
            CheckActivityForClearAndStartTraining();
            UpdateView();
        }

        /// <summary>
        /// On each server-time tick, every skill currently training gets its FC cost and remaining
        /// time refreshed. Idle rows are not touched.
        /// </summary>
        private void OnServerTimeUpdate(DateTime serverTime)
        {
            if (MM_Client.PlayerManager.GetCurrentBird.skillUpdatingPower.CheckActivity())
            {
                _panelSkillPower.SetFCScore(MM_Client.PlayerManager.GetCurrentBird.skillUpdatingPower.GetFcForTrain().ToString());
                _panelSkillPower.UpdateTrainingTime();
            }
            if (MM_Client.PlayerManager.GetCurrentBird.skillUpdatingSpeed.CheckActivity())
            {
                _panelSkillsSpeed.SetFCScore(MM_Client.PlayerManager.GetCurrentBird.skillUpdatingSpeed.GetFcForTrain().ToString());
                _panelSkillsSpeed.UpdateTrainingTime();
            }
            if (MM_Client.PlayerManager.GetCurrentBird.skillUpdatingEndur.CheckActivity())
            {
                _panelSkillEnduranse.SetFCScore(MM_Client.PlayerManager.GetCurrentBird.skillUpdatingEndur.GetFcForTrain().ToString());
                _panelSkillEnduranse.UpdateTrainingTime();
            }
            if (MM_Client.PlayerManager.GetCurrentBird.skillUpdatingAccuracy.CheckActivity())
            {
                _panelSkillAccuracy.SetFCScore(MM_Client.PlayerManager.GetCurrentBird.skillUpdatingAccuracy.GetFcForTrain().ToString());
                _panelSkillAccuracy.UpdateTrainingTime();
            }
        }

        /// <summary>
        /// When push notifications are enabled, the bird's notification is cancelled and then
        /// rescheduled for the latest finish time among its training skills. The id joins "2" with
        /// the bird type number as a string, so type 3 gives 23.
        /// </summary>
        public void CheckPushNatification(Bird bird)
        {
            if (MM_Client.PlayerManager.GetPlayerData.PushNotificationEnable)
            {
                var skillUpdating = new SkillUpdatingData[4] { bird.GetUpdatingDataBySkillType(Enumerators.StatType.SPEED),
            bird.GetUpdatingDataBySkillType(Enumerators.StatType.POWER),
            bird.GetUpdatingDataBySkillType(Enumerators.StatType.ENDURANCE), bird.GetUpdatingDataBySkillType(Enumerators.StatType.ACCURACY)};
                string id = 2 + string.Empty + (int)bird.birdType;
                LocalNotification.CancelNotification(Convert.ToInt32(id));
                // The delay is measured from server time, not device time. GetMaxTime receives the
                // same array both times, so both calls pick the same entry.
                TimeSpan timeForSend = skillUpdating[GetMaxTime(skillUpdating)].trainingFinshDate - MM_Client.TimerManager.ServerTime;
                // A notification is scheduled only when the chosen finish lies in the future and
                // that skill is training. Otherwise the earlier cancel leaves no notification for
                // this bird.
                if (timeForSend.TotalMilliseconds > 0 && skillUpdating[GetMaxTime(skillUpdating)].isTrainingInProgress)
                {
                    LocalNotification.SendNotification(Convert.ToInt32(id), (long)(timeForSend.TotalMilliseconds),
                        "Cockfighter",
                        "Bird training completed. Ready to FIGHT!",
                        new Color32(255, 68, 68, 255), true, true, true, "app_icon", null, "default");
                }
            }
        }

        /// <summary>
        /// Starts at index 0 and moves to any training entry whose finish date is later than the
        /// entry currently chosen. The result is an index into the passed array, never -1.
        /// </summary>
        private int GetMaxTime(SkillUpdatingData[] skillUpdating)
        {
            int index = 0;
            for (int i = 0; i < skillUpdating.Length; i++)
            {
                if (skillUpdating[i].isTrainingInProgress
                    && skillUpdating[index].trainingFinshDate < skillUpdating[i].trainingFinshDate)
                {
                    index = i;
                }
            }
            return index;
        }
        #endregion

        #region Translate Methods


        /// <summary>
        /// Applies only after the tutorial; during it, Clear and Start Training are set directly by
        /// the tutorial code paths. Zero queued clicks disables both buttons.
        /// </summary>
        public void CheckActivityForClearAndStartTraining()
        {
            if (MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
            {
                if (_trainPointIndexer == 0)
                {
                    _buttonClear.interactable = false;
                    _buttonStartTraining.interactable = false;
                }
                else
                {
                    _buttonClear.interactable = true;
                    _buttonStartTraining.interactable = true;
                }
            }
        }

        /// <summary>
        /// Any cash change makes _moneyCache stale, so the queue is cleared and every row is
        /// rebuilt from the real balance.
        /// </summary>
        private void OnChangeDollarsValue(object obj)
        {
            OnClickClear();
            UpdateView();
            CheckValuesOfPlusMinusButton();
            CheckSelection();
        }


        /// <summary>
        /// Clears each row's flag so the next SetRandomPanel call on each row makes a fresh random
        /// choice between the video and instant panels.
        /// </summary>
        public void SetRandomPanel()
        {
            _panelSkillsSpeed.isRandPanelSetted = false;
            _panelSkillPower.isRandPanelSetted = false;
            _panelSkillAccuracy.isRandPanelSetted = false;
            _panelSkillEnduranse.isRandPanelSetted = false;
            _panelSkillsSpeed.SetRandomPanel();
            _panelSkillPower.SetRandomPanel();
            _panelSkillAccuracy.SetRandomPanel();
            _panelSkillEnduranse.SetRandomPanel();
        }



        #endregion

        #region RefaktorClasses

        /// <summary>
        /// Data passed through SetDetailedInfoToMoreInfoPopup. It is filled only by
        /// OnClickMoreInfoCont.
        /// </summary>
        public class DetaildInfo
        {
            public DetaildInfo()
            {
            }
            public string CurrentAndNextScore { get; set; }
            public TimeSpan TrainingTillPoint { get; set; }
            public TimeSpan TimeToMax { get; set; }
            public float CostPerSecond { get; set; }
            public Enumerators.StatType StatType { get; set; }
        }
        /// <summary>
        /// One skill row, made of ten progress-bar images, a selection toggle, and panels of which
        /// SwitchPanel keeps one active. OwnedProgress counts bought units and CurrentSelection
        /// counts queued or training units. Their sum stays at ten or below, since ChangeValue
        /// stops at ten.
        /// </summary>
        public class SkillsGain
        {
            /// <summary>
            /// Assigned by SetValues. Until then it holds the enum's default value.
            /// </summary>
            public Enumerators.StatType statType { get; set; }
            /// <summary>
            /// While the row trains, UpdateValues overwrites this with the units being trained,
            /// taken from addingOwnedScorePoints.
            /// </summary>
            public int CurrentSelection { get; set; }
            public int OwnedProgress { get; set; }

            private GameObject _panelMax;
            private GameObject _panelWatchVideo;
            private GameObject _panelInstant;
            private GameObject _panelPanelBayOn;
            private GameObject _panelPanelBayOff;
            private GameObject _panelTrainingInProgress;

            private Text _textScoreSkill;
            private Text _textMaxScore;
            private Text _textFcScore;
            private Text _textPrice;
            private Text _textTimeProgress;
            private Text _textTimeBayOn;

            private Button _buttonFcBack;

            /// <summary>
            /// Slots 0 to 9, matched to children Image_SkillProgres1 to Image_SkillProgres10 in the
            /// constructor.
            /// </summary>
            private Image[] _skillProgress = new Image[10];

            /// <summary>
            /// Set by StopAnimTimer so that an animation callback already running does not schedule
            /// another tick.
            /// </summary>
            public bool isStopped;

            /// <summary>
            /// Static, so one event serves all rows of every SkillsGain. TrainingPopUp subscribes
            /// once in Init.
            /// </summary>
            public static event System.Action<bool> toggleChangedEvent;

            private readonly Toggle _toggleSkill;

            /// <summary>
            /// Per-slot state written by UpdateValues and read by ChangeValue and CheckSelection.
            /// GetProgressStatus returns this same array.
            /// </summary>
            Enumerators.TrainingProgressBarStatusType[] _progressBarStatuses = new Enumerators.TrainingProgressBarStatusType[10];

            /// <summary>
            /// These sprites are read in the constructor from slots 0, 3, 5 and 7 as authored in
            /// the prefab, so changing those slots' sprites changes how each state looks.
            /// </summary>
            private readonly Sprite _ownedSkillPoint;
            private readonly Sprite _selectedSkillPoint;
            private readonly Sprite _enableSkillPoint;
            private readonly Sprite _disableSkillPoint;

            /// <summary>
            /// Eighteen alpha values that fall from 1 to 0.55 and rise back to 0.95. The training
            /// animation indexes into them by slot plus a moving offset, which produces a
            /// travelling pulse.
            /// </summary>
            private float[] states = new float[] { 1, .95f, .9f, .85f, .8f, .75f, .7f, .65f, .6f, .55f, .6f, .65f, .7f, .75f, .8f, .85f, .9f, .95f };

            /// <summary>
            /// Filled by SetPrice and SetTime on each change of CurrentSelection, and used by
            /// StartTraining as the charge and the duration.
            /// </summary>
            private int costCache;
            private TimeSpan trainingTimeCache;
            public bool isTrainingInprogress;
            /// <summary>
            /// Keeps the random choice between video and instant panels fixed until UpdateValues or
            /// TrainingPopUp.SetRandomPanel clears it.
            /// </summary>
            public bool isRandPanelSetted;
            /// <summary>
            /// Finds the ten bar images by number, captures the state sprites, finds every panel
            /// and text, and wires the toggle and FC button. The row starts with only the off panel
            /// showing.
            /// </summary>
            public SkillsGain(GameObject Skill)
            {
                for (int i = 1; i < 11; i++)
                {
                    _skillProgress[i - 1] = Skill.transform.Find("Panel_SkillProgress/Image_SkillProgres" + i).GetComponent<Image>();
                }

                _ownedSkillPoint = _skillProgress[0].sprite;
                _selectedSkillPoint = _skillProgress[3].sprite;
                _enableSkillPoint = _skillProgress[5].sprite;
                _disableSkillPoint = _skillProgress[7].sprite;

                _panelMax = Skill.transform.Find("Panel_Max").gameObject;
                _panelTrainingInProgress = Skill.transform.Find("Panel_TrainingInProgress").gameObject;
                _panelWatchVideo = Skill.transform.Find("Panel_TrainingInProgress/Button_FcBack/Panel_WatchVideo").gameObject;
                _panelInstant = Skill.transform.Find("Panel_TrainingInProgress/Button_FcBack/Panel_Instant").gameObject;
                _panelPanelBayOn = Skill.transform.Find("Panel_PanelBayOn").gameObject;
                _panelPanelBayOff = Skill.transform.Find("Panel_PanelBayOff").gameObject;

                _textScoreSkill = Skill.transform.Find("Panel_NameSkill/Text_ScoreSkill").GetComponent<Text>();
                _textMaxScore = Skill.transform.Find("Text_MaxScore").GetComponent<Text>();
                _textFcScore = Skill.transform.Find("Panel_TrainingInProgress/Button_FcBack/Panel_Instant/Text_FcScore").GetComponent<Text>();
                _textPrice = Skill.transform.Find("Panel_PanelBayOn/Text_Price").GetComponent<Text>();
                _textTimeProgress = Skill.transform.Find("Panel_TrainingInProgress/Text_Time").GetComponent<Text>();
                _textTimeBayOn = Skill.transform.Find("Panel_PanelBayOn/Text_Time").GetComponent<Text>();

                _buttonFcBack = Skill.transform.Find("Panel_TrainingInProgress/Button_FcBack").GetComponent<Button>();

                _toggleSkill = Skill.transform.Find("Panel_NameSkill/Toggle_Skill").GetComponent<Toggle>();

                _toggleSkill.onValueChanged.AddListener((bool x) => { ToggleValueChanged(x); });
                _buttonFcBack.onClick.AddListener(OnClickFcBack);

                DeactivatePanels();
                _panelPanelBayOff.SetActive(true);

                // During the tutorial the player cannot change which row is selected;
                // TrainingPopUp sets the toggles itself.
                if (!MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
                {
                    _toggleSkill.interactable = false;
                }
            }

            /// <summary>
            /// Same effect as SetSelectionState(true). Unity only raises onValueChanged when the
            /// value actually changes.
            /// </summary>
            public void SelectCurrectState()
            {
                _toggleSkill.isOn = true;
            }

            public void SetSelectionState(bool state)
            {
                _toggleSkill.isOn = state;
            }

            /// <summary>
            /// Returns the toggle's isOn value.
            /// </summary>
            public bool CheckIsSelected()
            {
                if (_toggleSkill.isOn)
                    return true;

                return false;
            }

            /// <summary>
            /// Forwards every change, whether on or off, and always passes true. Listeners re-read
            /// the selection themselves.
            /// </summary>
            public void ToggleValueChanged(bool value)
            {
                if (null != toggleChangedEvent)
                {
                    toggleChangedEvent(true);
                }
            }

            /// <summary>
            /// Marks the bars: slots below owned become OWNED, the next CurrentSelection slots
            /// become SELECTED, and later slots become ENABLED while the cash still covers another
            /// unit, otherwise DISABLED. Example: owned 3, selected 2, money 250, cost 100 gives
            /// slots 0–2 owned, 3–4 selected, 5–6 enabled (250→150→50) and 7–9 disabled.
            /// OwnedProgress is only written when owned is above zero, so callers reset it first.
            /// </summary>
            public void UpdateValues(int owned, int money)
            {
                if (MM_Client.PlayerManager.GetCurrentBird.GetUpdatingDataBySkillType(statType).CheckActivity())
                {
                    isTrainingInprogress = true;
                    CurrentSelection = MM_Client.PlayerManager.GetCurrentBird.GetUpdatingDataBySkillType(statType).addingOwnedScorePoints;
                }
                else
                    isRandPanelSetted = false;
                // Each ENABLED slot consumes one unit cost from the local cash copy; the money
                // argument itself is not changed.
                int cost = MM_Client.PlayerManager.GetCurrentBird.GetCurrentCost(MM_Client.PlayerManager.GetCurrentBird.birdLevel);
                int cash = money;

                for (int i = 0; i < _skillProgress.Length; i++)
                {
                    if (i < owned)
                    {
                        _skillProgress[i].sprite = _ownedSkillPoint;
                        _progressBarStatuses[i] = Enumerators.TrainingProgressBarStatusType.OWNED;
                        OwnedProgress = i + 1;
                    }
                    else if (i >= owned && i < (owned + CurrentSelection))
                    {
                        _skillProgress[i].sprite = _selectedSkillPoint;
                        _progressBarStatuses[i] = Enumerators.TrainingProgressBarStatusType.SELECTED;

                    }
                    else if (i >= (owned + CurrentSelection))
                    {
                        if ((cash - cost) >= 0)
                        {
                            _skillProgress[i].sprite = _enableSkillPoint;
                            _progressBarStatuses[i] = Enumerators.TrainingProgressBarStatusType.ENABLED;
                            cash -= cost;
                        }
                        else
                        {
                            _skillProgress[i].sprite = _disableSkillPoint;
                            _progressBarStatuses[i] = Enumerators.TrainingProgressBarStatusType.DISABLED;
                        }
                    }
                }

                // A training row shows the in-progress panel with an instant or video choice.
                // Otherwise the buy panel or the off panel is shown, depending on the queue, and a
                // full row shows the max panel instead.
                if (MM_Client.PlayerManager.GetCurrentBird.GetUpdatingDataBySkillType(statType).CheckActivity())
                {
                    SwitchPanel(_panelTrainingInProgress);
                    SetRandomPanel();
                    isTrainingInprogress = true;
                }
                else
                {
                    if (CurrentSelection != 0)
                    {
                        SwitchPanel(_panelPanelBayOn);
                    }
                    else
                    {
                        SwitchPanel(_panelPanelBayOff);
                    }

                    if (OwnedProgress >= 10)
                    {
                        SwitchPanel(_panelMax);
                    }
                    isTrainingInprogress = false;
                }
            }

            /// <summary>
            /// Writes the current and maximum scores and the FC cost for finishing instantly. When
            /// the current value equals the maximum, only the max panel stays active.
            /// </summary>
            public void SetValues(float currentValue, float maxValue, Enumerators.StatType stat)
            {
                _textScoreSkill.text = currentValue.ToString();
                _textFcScore.text = (MM_Client.PlayerManager.GetCurrentBird.GetUpdatingDataBySkillType(statType).GetFcForTrain()).ToString();
                _textMaxScore.text = maxValue.ToString();
                this.statType = stat;
                if (currentValue == maxValue)
                {
                    DeactivatePanels();
                    _panelMax.SetActive(true);
                }
            }

            /// <summary>
            /// Builds "current/max" from the texts SetValues wrote, so it reflects the values from
            /// the last refresh.
            /// </summary>
            public string GetCurrentAndNextLevelValue()
            {
                return _textScoreSkill.text + "/" + _textMaxScore.text;
            }

            /// <summary>
            /// When the instant panel is showing, the FC cost is checked, charged and used to speed
            /// the training up; the notification is then rescheduled and the popup refreshed. When
            /// the video panel is showing instead, a rewarded ad is requested for this stat.
            /// </summary>
            private void OnClickFcBack()
            {
                if (_panelInstant.activeInHierarchy)
                {
                    if (MM_Client.PlayerManager.GetCurrentBird.GetUpdatingDataBySkillType(statType).GetFcForTrain() > MM_Client.PlayerManager.GetPlayerData.FC)
                    {
                        MM_Client.UIManager.ShowErrorPopup(ErrorPopUp.ErrorType.NOT_ENOUGH_FC);
                        return;
                    }

                    MM_Client.PlayerManager.ChangeFCCount(-MM_Client.PlayerManager.GetCurrentBird.GetUpdatingDataBySkillType(statType).GetFcForTrain(), false);
                    MM_Client.PlayerManager.GetCurrentBird.GetUpdatingDataBySkillType(statType).SpeedUpTraining();
                    ((TrainingPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_TRAINING)).CheckPushNatification(MM_Client.PlayerManager.GetCurrentBird);
                    MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Large_Purchase_Tap);
                    ((TrainingPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_TRAINING)).UpdateView();
                }
                else
                {
                    MM_Client.ADManager.ShowAD(Enumerators.AdsType.REWARDED, StatAdsConverter(statType));
                }
            }

            /// <summary>
            /// Starts this row's training using the time and cost cached by the last SetTime and
            /// SetPrice. The displayed duration is copied to the in-progress panel, the bar pulse
            /// starts, and the bird's notification is rescheduled.
            /// </summary>
            public void StartTraining()
            {
                MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.start_training);

                _textTimeProgress.text = _textTimeBayOn.text;

                SkillUpdatingData skill = MM_Client.PlayerManager.GetCurrentBird.GetUpdatingDataBySkillType(statType);

                skill.StartTraining(trainingTimeCache, CurrentSelection, false);

                MM_Client.PlayerManager.ChangeDollarsCount(-costCache, false);
                _panelPanelBayOn.SetActive(false);
                _panelTrainingInProgress.SetActive(true);
                SetRandomPanel();
                isTrainingInprogress = true;

                StartTrainAnimationTimer();
                _textFcScore.text = (MM_Client.PlayerManager.GetCurrentBird.GetUpdatingDataBySkillType(statType).GetFcForTrain()).ToString();
                ((TrainingPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_TRAINING)).CheckPushNatification(MM_Client.PlayerManager.GetCurrentBird);
            }


            /// <summary>
            /// Cancels any running pulse and gives the queued slots their starting alpha from
            /// states. It then schedules the first tick 0.04 seconds later with offset 0.
            /// </summary>
            public void StartTrainAnimationTimer()
            {
                StopAnimTimer();
                for (var i = OwnedProgress; i < (OwnedProgress + CurrentSelection); ++i)
                {
                    _skillProgress[i].color = new Color(1, 1, 1, states[i]);
                }

                isStopped = false;
                int coef = 0;
                MM_Client.TimerManager.AddTimer(StartTrainAnimation, new object[] { coef }, .04f);

            }

            /// <summary>
            /// For each queued slot i, the alpha is states[i + offset], with 18 added when the
            /// index is negative. The offset decreases by one per tick, so the pattern steps across
            /// the bars. Example: slot 3 uses 0.85 at offset 0 and 0.9 at offset -1. The next tick
            /// carries the offset inside a new parameter array.
            /// </summary>
            private void StartTrainAnimation(object[] param)
            {
                var coef = (int)param[0];
                for (var i = OwnedProgress; i < (OwnedProgress + CurrentSelection); ++i)
                {
                    // Unity's overloaded == reports a destroyed Image as null, so the loop stops
                    // for good when the row's UI is gone.
                    if (_skillProgress[i] == null)
                    {
                        MM_Client.TimerManager.StopTimer(StartTrainAnimation);
                        return;
                    }

                    var state = i + coef;
                    if (state < 0)
                        state += states.Length;

                    _skillProgress[i].color = new Color(0, 1, 0, states[state]);
                }

                coef -= 1;

                // The offset wraps once it drops below -18. Since slots only go up to 9, the index
                // then never falls below -18 and a single +18 is enough.
                if (coef < -states.Length)
                    coef += states.Length;

                if (!isStopped)
                    MM_Client.TimerManager.AddTimer(StartTrainAnimation, new object[] { coef }, .04f);
            }

            /// <summary>
            /// Resets all ten slots to opaque white before cancelling the timer, so no pulse colour
            /// is left behind.
            /// </summary>
            public void StopAnimTimer()
            {
                foreach (var l in _skillProgress)
                {
                    l.color = new Color(1, 1, 1, 1);
                }

                isStopped = true;
                MM_Client.TimerManager.StopTimer(StartTrainAnimation);
            }

            /// <summary>
            /// Adding needs at least one unit cost in money, a total below ten, and the next slot
            /// marked ENABLED. Removing needs the last queued slot to be SELECTED. A successful
            /// change refreshes the cached price and time.
            /// </summary>
            public bool ChangeValue(bool isIncrement, int money)
            {
                int cost = MM_Client.PlayerManager.GetCurrentBird.GetCurrentCost(MM_Client.PlayerManager.GetCurrentBird.birdLevel);

                if (isIncrement && ((money - cost) < 0))
                {
                    return false;
                }

                if (isIncrement)
                {
                    if ((OwnedProgress + CurrentSelection) >= 10)
                        return false;
                    else
                    {
                        if (_progressBarStatuses[OwnedProgress + CurrentSelection] == Enumerators.TrainingProgressBarStatusType.ENABLED)
                        {
                            CurrentSelection += 1;
                            SetPrice();
                            SetTime();
                            return true;
                        }
                        else
                            return false;
                    }
                }
                else
                {
                    if (_progressBarStatuses[OwnedProgress + CurrentSelection - 1] == Enumerators.TrainingProgressBarStatusType.SELECTED)
                    {
                        CurrentSelection -= 1;
                        SetPrice();
                        SetTime();
                        return true;
                    }
                    return false;
                }
            }

            /// <summary>
            /// Shows the buy panel only while units are queued. At 1000 or more the price is shown
            /// in thousands: 3 units at 450 gives 1350, shown as "1.35K"; 2 units at 300 shows
            /// "600".
            /// </summary>
            private void SetPrice()
            {
                if (CurrentSelection != 0)
                {
                    SwitchPanel(_panelPanelBayOn);
                }
                else
                {
                    SwitchPanel(_panelPanelBayOff);
                }
                int cost = MM_Client.PlayerManager.GetCurrentBird.GetCurrentCost(MM_Client.PlayerManager.GetCurrentBird.birdLevel);
                _textPrice.text = ((float)CurrentSelection * (float)cost) >= 1000f ? ((float)CurrentSelection * (float)cost) / 1000f + "K"
                    : CurrentSelection * cost + string.Empty;
                costCache = CurrentSelection * cost;
            }

            /// <summary>
            /// Multiplies the per-unit time for the bird's level by the queued units. Days and
            /// hours are left out when zero, minutes are always shown, and seconds are dropped.
            /// Example: 3 units of 50 minutes give "2h 30m".
            /// </summary>
            private void SetTime()
            {
                TimeSpan timeUpgrate = MM_Client.PlayerManager.GetCurrentBird.GetCurrentTrainingTime(MM_Client.PlayerManager.GetCurrentBird.birdLevel);

                TimeSpan timeResult = TimeSpan.FromMinutes(timeUpgrate.TotalMinutes * (CurrentSelection));

                string days = (timeResult.Days == 0) ? string.Empty : timeResult.Days + "d ";
                string hours = (timeResult.Hours == 0) ? string.Empty : timeResult.Hours + "h ";

                _textTimeBayOn.text = days + hours + timeResult.Minutes + "m";
                trainingTimeCache = timeResult;
            }

            /// <summary>
            /// Turns off all six panels. SwitchPanel then turns one back on, so exactly one remains
            /// active.
            /// </summary>
            private void DeactivatePanels()
            {
                _panelMax.SetActive(false);
                _panelWatchVideo.SetActive(false);
                _panelInstant.SetActive(false);
                _panelPanelBayOn.SetActive(false);
                _panelPanelBayOff.SetActive(false);
                _panelTrainingInProgress.SetActive(false);
            }

            private void SwitchPanel(GameObject panel)
            {
                DeactivatePanels();
                panel.SetActive(true);
            }

            /// <summary>
            /// DeactivatePanels is called again inside SwitchPanel, so this ends with only the off
            /// panel active.
            /// </summary>
            public void SetOffPanel()
            {
                DeactivatePanels();
                SwitchPanel(_panelPanelBayOff);
            }

            /// <summary>
            /// After the tutorial, the first call picks between the video and instant panels at
            /// random, and the video panel only when a rewarded ad is ready. Once the flag is set,
            /// later calls show video whenever an ad is ready and instant otherwise. During the
            /// tutorial only the instant panel is turned on.
            /// </summary>
            public void SetRandomPanel()
            {
                SetFCScore((MM_Client.PlayerManager.GetCurrentBird.skillUpdatingPower.GetFcForTrain()).ToString());
                _textFcScore.text = (MM_Client.PlayerManager.GetCurrentBird.GetUpdatingDataBySkillType(statType).GetFcForTrain()).ToString();

                if (MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
                {
                    if (isRandPanelSetted)
                    {
                        if (!MM_Client.ADManager.IsAdsReady(Enumerators.AdsType.REWARDED, StatAdsConverter(statType)))
                        {
                            _panelWatchVideo.SetActive(false);
                            _panelInstant.SetActive(true);
                        }
                        else
                        {
                            _panelWatchVideo.SetActive(true);
                            _panelInstant.SetActive(false);
                        }
                    }
                    else
                    {
                        // Random.Range with integer bounds excludes the upper bound, so coeff is 0
                        // or 1.
                        int coeff = UnityEngine.Random.Range(0, 2);
                        switch (coeff)
                        {
                            case 0:
                                if (MM_Client.ADManager.IsAdsReady(Enumerators.AdsType.REWARDED, StatAdsConverter(statType)))
                                {
                                    _panelWatchVideo.SetActive(true);
                                    _panelInstant.SetActive(false);
                                    isRandPanelSetted = true;
                                }
                                else
                                {
                                    _panelWatchVideo.SetActive(false);
                                    _panelInstant.SetActive(true);
                                    isRandPanelSetted = true;
                                }
                                break;
                            case 1:
                                _panelInstant.SetActive(true);
                                _panelWatchVideo.SetActive(false);
                                isRandPanelSetted = true;
                                break;
                        }
                    }
                }
                else
                {
                    _panelInstant.SetActive(true);
                }
            }


           


            /// <summary>
            /// Shows the remaining time reported by the skill's training data, and "0s" when it
            /// returns null.
            /// </summary>
            public void UpdateTrainingTime()
            {
                SkillUpdatingData skillUpdatingData = MM_Client.PlayerManager.GetCurrentBird.GetUpdatingDataBySkillType(statType);
                string value = skillUpdatingData.GetTrainingTime();
                if (value == null)
                {
                    _textTimeProgress.text = "0s";
                }
                else
                {
                    _textTimeProgress.text = value;
                }
            }

            private void SetTrainingTimeValue(string value)
            {
                if (_textTimeProgress != null)
                {
                    _textTimeProgress.text = value;
                }
            }

            public void TrainingFinished()
            {
            }

            /// <summary>
            /// The text is only updated while it is active in the hierarchy, so a hidden row keeps
            /// its last value.
            /// </summary>
            public void SetFCScore(string value)
            {
                if (_textFcScore.gameObject.activeInHierarchy)
                {
                    _textFcScore.text = value;
                }
            }

            /// <summary>
            /// Maps the stat to its ad caller. Any stat not listed falls back to SPEED.
            /// </summary>
            private Enumerators.AdsCaller StatAdsConverter(Enumerators.StatType type)
            {
                switch (type)
                {
                    case Enumerators.StatType.SPEED:
                        return Enumerators.AdsCaller.SPEED;
                    case Enumerators.StatType.POWER:
                        return Enumerators.AdsCaller.POWER;
                    case Enumerators.StatType.ENDURANCE:
                        return Enumerators.AdsCaller.ENDURANCE;
                    case Enumerators.StatType.ACCURACY:
                        return Enumerators.AdsCaller.ACCURACY;

                    default:
                        return Enumerators.AdsCaller.SPEED;
                }
            }

            /// <summary>
            /// Returns the live array, so callers see later changes made by UpdateValues.
            /// </summary>
            public Enumerators.TrainingProgressBarStatusType[] GetProgressStatus()
            {
                return _progressBarStatuses;
            }
            public class SkillProgressBar
            {
                public int Index { get; set; }

                public int Status { get; set; }

                public SkillProgressBar()
                {

                }
            }
            #endregion
        }
    }
}
