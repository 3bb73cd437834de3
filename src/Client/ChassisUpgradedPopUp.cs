/*
 * Shows a popup that reports a chassis upgrade for the player's current bird, then closes it after
 * a short delay. Init finds the popup in the scene and keeps its texts, bird panel, OK button and
 * three dot images, then hides it. Show fills the panel and texts from PlayerManager's current
 * bird. A click on the OK button or on the fade backdrop goes through OnClickButtonOkay, which
 * plays a sound and schedules OnClickButtonOkayCont on TimerManager. Init must run before Update,
 * Show or the click handlers, because they all use the references it sets.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using static CockFighter.Client.MM_Client;

namespace CockFighter.Client
{
    public class ChassisUpgradedPopUp : UIElement
    {
        private GameObject _canvas;
        private GameObject _popup;
        private Button _buttonOk;

        private BirdsPanel _panelBirdPlayer;

        private Text _textLevel;
        private Text _textSpeed;
        private Text _textPower;
        private Text _textEndurance;
        private Text _textAccuracy;

        private Image _imageFade;

        private RectsMoover _dotsMoover;
        private RectTransform[] _imagesDots = new RectTransform[3];
        /// <summary>
        /// Six points that Init hands to RectsMoover together with the three dot rects; Update then
        /// has it move the dots between these points on each frame.
        /// </summary>
        private Vector2[] _dotsMovesPoint = new Vector2[6] {
            new Vector2(-565,291),
            new Vector2(-499,357),
            new Vector2(565,357),
            new Vector2(565,-292),
            new Vector2(500,-359),
            new Vector2(-565,-359)
        };

        public ChassisUpgradedPopUp()
        {
        }

        public void Init()
        {
            _canvas = GameObject.Find("Canvas");
            _popup = Utilites.Find("ChassisUpgradedPopUp");

            _imageFade = _popup.transform.Find("Image_Fade").GetComponent<Image>();
            // A pointer click on the fade image closes the popup through the same handler as the
            // OK button.
            EventTrigger triggerFade = (_imageFade).gameObject.AddComponent<EventTrigger>();
            EventTrigger.Entry entry = new EventTrigger.Entry { eventID = EventTriggerType.PointerClick };
            entry.callback.AddListener((eventData) => { OnClickButtonOkay(); });
            triggerFade.triggers.Add(entry);

            _panelBirdPlayer = new BirdsPanel(_popup.transform.Find("Image_BirdBackYou/Panel_Bird").gameObject, false, false, false);

            _textLevel = _popup.transform.Find("Panel_Upgrade/Text_Level").GetComponent<Text>();
            _textSpeed = _popup.transform.Find("Panel_Upgrade/Text_Speed").GetComponent<Text>();
            _textPower = _popup.transform.Find("Panel_Upgrade/Text_Power").GetComponent<Text>();
            _textEndurance = _popup.transform.Find("Panel_Upgrade/Text_Endurance").GetComponent<Text>();
            _textAccuracy = _popup.transform.Find("Panel_Upgrade/Text_Accuracy").GetComponent<Text>();

            _buttonOk = _popup.transform.Find("Button_Okay").GetComponent<Button>();
            _buttonOk.onClick.AddListener(OnClickButtonOkay);
            // The click animation stays off until OnClickButtonOkay turns it on.
            _buttonOk.GetComponent<ButtonClickAnim>().enabled = false;

            _imagesDots[0] = _popup.transform.Find("Image_BluePoint").GetComponent<RectTransform>();
            _imagesDots[1] = _popup.transform.Find("Image_BluePoint (2)").GetComponent<RectTransform>();
            _imagesDots[2] = _popup.transform.Find("Image_BluePoint (3)").GetComponent<RectTransform>();
            _dotsMoover = new RectsMoover(_imagesDots, _dotsMovesPoint);

            Hide();
        }

        public void Update()
        {
            // activeInHierarchy is false when the popup or any of its parents is inactive, so the
            // dots stop moving while the popup is hidden.
            if (_popup.activeInHierarchy)
            {
                _dotsMoover.MoveRectsBetweenPoints();
            }
        }

        public void Show()
        {
            _popup.SetActive(true);
            // The popup is activated first, and the panel and texts are refilled on every Show, so
            // they reflect the current bird at that moment.
            CheckInfo();
            UpdatePopupData();
        }

        private void CheckInfo()
        {
            _panelBirdPlayer.SetBirdStat(MM_Client.PlayerManager.GetCurrentBird, -1, false, false);
        }

        public void Hide()
        {
            _popup.SetActive(false);
        }

        private void UpdatePopupData()
        {
            Bird bird = MM_Client.PlayerManager.GetCurrentBird;
            // Before the tutorial is complete the level shows a fixed 2 instead of bird.birdLevel;
            // for example, birdLevel 5 with isTutorComplete false reads "Chassis Level 2".
            _textLevel.text = "Chassis Level " + (MM_Client.PlayerManager.GetPlayerData.isTutorComplete ? bird.birdLevel : 2);
            _textSpeed.text = "<b>SPEED</b> NEW MAX <b><color=#2AF50AFF>" + bird.speedToTrain + "</color></b>";
            _textPower.text = "<b>POWER</b> NEW MAX <b><color=#2AF50AFF>" + bird.powerToTrain + "</color></b>";
            _textEndurance.text = "<b>ENDURANCE</b>  <b><color=#2AF50AFF>" + bird.endurToTrain + "</color></b>";
            _textAccuracy.text = "<b>ACCURACY</b> NEW MAX <b><color=#2AF50AFF>" + bird.accuracyToTrain + "</color></b>";
        }

        public void OnClickButtonOkay()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);
            _buttonOk.GetComponent<ButtonClickAnim>().enabled = true;
            // Hiding waits 0.2 seconds on TimerManager, which gives the click animation just
            // enabled time to play before the popup closes.
            MM_Client.TimerManager.AddTimer(OnClickButtonOkayCont, null, 0.2f);
        }

        public void OnClickButtonOkayCont(System.Object[] param)
        {
            Hide();
            // During the tutorial, closing also notifies the tutorial popup, fetched from
            // UIManager and cast to TutorialPopUp, that the chassis step has closed.
            if (!MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
            {
                ((TutorialPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_TUTORIAL)).ClickCloseChasisTutor();
            }
        }

        public void Dispose()
        {
            // Cancels a pending delayed close, so OnClickButtonOkayCont does not run after
            // disposal.
            MM_Client.TimerManager.StopTimer(OnClickButtonOkayCont);
        }
    }
}
