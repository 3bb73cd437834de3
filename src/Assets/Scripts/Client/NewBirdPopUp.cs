/*
 * Shows a popup for newly unlocked birds, one at a time, from the head of the player's
 * NewOpenedBirdsIndexes list. Init wires the scene objects and click handlers and hides the popup,
 * and it must run before Show or Update. Each Okay click removes the shown index and saves, then
 * shows the next bird, or switches to the fight-program panel if an index of 2 was seen, or hides.
 * The fight-program button, or a click on the fade image while that panel is up, changes the
 * application state to the program menu.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace CockFighter.Client
{
    public class NewBirdPopUp : UIElement
    {
        //---------------------------------------------------------------------
        // Variables
        //---------------------------------------------------------------------
        private GameObject _canvas;
        private GameObject _popup;

        private GameObject _panelBird;
        private GameObject _panelFightProgram;

        private Button _buttonOk;
        private Button _buttonFight;

        private BirdsPanel _panelBirdPlayer;
        private BirdsPanel _panelProgram;

        private Text _textColony;
        private Text _textNameColony;
        private Text _textUnlocked;

        private Image _imageFade;
        private Image _imageBorder;
        private Image _imageBird;

        private RectsMoover _dotsMoover;
        /// <summary>
        /// The three dot rects are moved by _dotsMoover along _dotsMovesPoint while the popup is
        /// visible.
        /// </summary>
        private RectTransform[] _imagesDots = new RectTransform[3];

        /// <summary>
        /// This is set by Show when index 2 is queued and cleared by OnClickButtonOkayCont once the
        /// queue is empty, so the program panel appears after the last bird, not right away.
        /// </summary>
        private bool _isShowFightProgramPanel;

        /// <summary>
        /// These are the waypoints handed to RectsMoover together with the three dot rects.
        /// </summary>
        private Vector2[] _dotsMovesPoint = new Vector2[6]
        {
            new Vector2(-565, 291),
            new Vector2(-499, 357),
            new Vector2(565, 357),
            new Vector2(565, -292),
            new Vector2(500, -359),
            new Vector2(-565, -359)
        };

        //---------------------------------------------------------------------
        // PUBLIC FUNCTIONS
        //---------------------------------------------------------------------
        public void Init()
        {
            _canvas = GameObject.Find("Canvas");
            _popup = Utilites.Find("NewBirdPopUp", false);

            _imageFade = _popup.transform.Find("Image_Fade").GetComponent<Image>();

            // A click on the fade image calls the matching continuation directly, with no sound,
            // click animation or timer delay. Which continuation runs depends on which panel is
            // active at click time.
            EventTrigger imageTrigger = _imageFade.gameObject.AddComponent<EventTrigger>();
            EventTrigger.Entry pointerClick = new EventTrigger.Entry();
            pointerClick.eventID = EventTriggerType.PointerClick;
            pointerClick.callback.AddListener(
                (eventData) => {
                    // _panelBird is assigned further down in Init. This works because the lambda
                    // reads the field only when a click happens.
                    if (_panelBird.activeSelf)
                    {
                        OnClickButtonOkayCont(null);
                    }
                    else
                    {
                        OnClickButtonFightProgramCont(null);
                    }
                });
            imageTrigger.triggers.Add(pointerClick);

            _panelBird = _popup.transform.Find("Panel_Bird").gameObject;
            _panelFightProgram = _popup.transform.Find("Panel_FightProgram").gameObject;

            _imageBird = _popup.transform.Find("Panel_Bird/Image_BirdBackYou").GetComponent<Image>();
            _panelBirdPlayer = new BirdsPanel(_popup.transform.Find("Panel_Bird/Image_BirdBackYou/Panel_Bird").gameObject, false, false, false);
            _panelProgram = new BirdsPanel(_popup.transform.Find("Panel_FightProgram/Image_Program").gameObject, false, true, false);

            _textColony = _popup.transform.Find("Panel_Bird/Text_Colony").GetComponent<Text>();
            _textNameColony = _popup.transform.Find("Panel_Bird/Text_NameColony").GetComponent<Text>();
            _textUnlocked = _popup.transform.Find("Panel_Bird/Text_Unlocked").GetComponent<Text>();
            _imageBorder = _popup.transform.Find("Panel_Bird/Image_Border").GetComponent<Image>(); ;

            _buttonOk = _popup.transform.Find("Panel_Bird/Button_Okay").GetComponent<Button>();
            _buttonFight = _popup.transform.Find("Panel_FightProgram/Button_Okay").GetComponent<Button>();

            _buttonOk.onClick.AddListener(OnClickButtonOkay);
            // The click animation stays off until its button is pressed.
            _buttonOk.GetComponent<ButtonClickAnim>().enabled = false;

            _buttonFight.onClick.AddListener(OnClickButtonFightProgram);
            _buttonFight.GetComponent<ButtonClickAnim>().enabled = false;

            _imagesDots[0] = _popup.transform.Find("Image_BluePoint").GetComponent<RectTransform>();
            _imagesDots[1] = _popup.transform.Find("Image_BluePoint (2)").GetComponent<RectTransform>();
            _imagesDots[2] = _popup.transform.Find("Image_BluePoint (3)").GetComponent<RectTransform>();

            _dotsMoover = new RectsMoover(_imagesDots, _dotsMovesPoint);

            // Init leaves the bird panel as the default view and the popup hidden.
            _panelBird.SetActive(true);
            _panelFightProgram.SetActive(false);
            Hide();
        }

        public void Update()
        {
            // activeInHierarchy is false while the popup or any parent is inactive, so the dots
            // move only while the popup can be seen.
            if(_popup.activeInHierarchy)
            {
                _dotsMoover.MoveRectsBetweenPoints();
            }
        }

        public void Show()
        {
            // CheckInfo reads NewOpenedBirdsIndexes[0], so the list must not be empty here.
            CheckInfo();

            // Contains checks the whole list, not only the head. So the colony text is hidden for
            // every bird shown while index 1 or 2 is still queued.
            if (MM_Client.PlayerManager.GetPlayerData.NewOpenedBirdsIndexes.Contains(1) ||
                MM_Client.PlayerManager.GetPlayerData.NewOpenedBirdsIndexes.Contains(2))
            {
                if (MM_Client.PlayerManager.GetPlayerData.NewOpenedBirdsIndexes.Contains(2))
                {
                    // The flag is only ever set here, and it lasts until the queue is drained.
                    _isShowFightProgramPanel = true;
                }

                _textColony.gameObject.SetActive(false);
                _textNameColony.gameObject.SetActive(false);
                _textUnlocked.gameObject.SetActive(false);
                _imageBorder.gameObject.SetActive(false);
                // With the colony text and border hidden, the bird image is centred horizontally.
                // The else branch shifts it to x = -336 to make room.
                _imageBird.transform.localPosition = new Vector2(0, 26);
            }
            else if (MM_Client.PlayerManager.GetPlayerData.NewOpenedBirdsIndexes.Contains(7))
            {
                _textColony.gameObject.SetActive(false);
                _textNameColony.gameObject.SetActive(false);
                _textUnlocked.gameObject.SetActive(false);
                _imageBorder.gameObject.SetActive(false);
                _imageBird.transform.localPosition = new Vector2(0, 26);

            }
            else
            {
                _textColony.gameObject.SetActive(true);
                _textNameColony.gameObject.SetActive(true);
                _textUnlocked.gameObject.SetActive(true);
                _imageBorder.gameObject.SetActive(true);
                _imageBird.transform.localPosition = new Vector2(-336, 26);

                // The colony number and the Colonies slot are offset from the bird index. For
                // example, index 5 shows "COLONY 4" and the name from Colonies[3].
                _textColony.text = "COLONY " + (MM_Client.PlayerManager.GetPlayerData.NewOpenedBirdsIndexes[0] - 1);
                _textNameColony.text = MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.PlayerManager.GetPlayerData.NewOpenedBirdsIndexes[0] - 2].name;
            }

            _panelBird.SetActive(true);
            _panelFightProgram.SetActive(false);
            _popup.SetActive(true);
        }

        private void CheckInfo()
        {
            // This always shows the bird at the head of the queue, and the earning sound plays on
            // every Show, including each re-show from OnClickButtonOkayCont.
            _panelBirdPlayer.SetBirdStat(MM_Client.PlayerManager.GetPlayerData.playerBirds[MM_Client.PlayerManager.GetPlayerData.NewOpenedBirdsIndexes[0]], -1, false, false);
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.EarningNewBird);
        }

        public void Hide()
        {
            _popup.SetActive(false);
        }

        public void Dispose()
        {
            // This stops a pending okay continuation that OnClickButtonOkay may have scheduled.
            MM_Client.TimerManager.StopTimer(OnClickButtonOkayCont);
        }

        //---------------------------------------------------------------------
        // EVENT HANDLERS
        //---------------------------------------------------------------------
        public void OnClickButtonOkay()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);
            _buttonOk.GetComponent<ButtonClickAnim>().enabled = true;
            // Playing the sound and turning on the click animation happen right away. The queue
            // change waits for TimerManager to fire OnClickButtonOkayCont with a .2F delay and
            // null parameters.
            MM_Client.TimerManager.AddTimer(OnClickButtonOkayCont, null, .2F);
        }


        public void OnClickButtonFightProgram()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);
            _buttonFight.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickButtonFightProgramCont, null, .2F);
        }

        public void OnClickButtonOkayCont(object[] param)
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.MassiveVictoryMusic);
            // Removing the head makes the next queued bird index [0] for the Show call below.
            // NeedSaving marks the change for PlayerManager to persist.
            MM_Client.PlayerManager.GetPlayerData.NewOpenedBirdsIndexes.RemoveAt(0);
            MM_Client.PlayerManager.NeedSaving = true;

            // The order matters. Remaining birds are shown first, the program panel second, and
            // the popup hides only when neither applies.
            if (MM_Client.PlayerManager.GetPlayerData.NewOpenedBirdsIndexes.Count > 0)
            {
                Show();
            }
            else if(_isShowFightProgramPanel)
            {
                // The flag is cleared before switching, so a later drain of the queue hides the
                // popup instead of showing the program panel again.
                _isShowFightProgramPanel = false;
                _panelBird.SetActive(false);
                _panelFightProgram.SetActive(true);
                // The program panel shows the program of playerBirds[0], whichever bird was just
                // unlocked.
                _panelProgram.SetProgram(MM_Client.PlayerManager.GetPlayerData.playerBirds[0].program, true, -1);
            }
            else
            {
                Hide();
            }
        }

        public void OnClickButtonFightProgramCont(object[] param)
        {
            // This continuation ignores its parameter array, so both the timer and the fade-image
            // click can call it with null.
            MM_Client.StateManager.ChangeApplicationState(Enumerators.ApplicationState.STATE_MENU_PROGRAM);
        }
    }

}
