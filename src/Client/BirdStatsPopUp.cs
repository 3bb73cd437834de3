/*
 * Shows the current bird's name, overall rating and six stat rows in a popup, and routes its
 * buttons to other popups or application states. Init resolves every child object once by path,
 * wires the buttons and ends hidden. Show subscribes to PlayerManager's bird-change event and
 * fills the texts; Hide goes through Dispose, which drops that subscription and any pending button
 * continuations. The Program and Okay buttons play a sound, enable their click animation and hand
 * the real navigation to a TimerManager callback with 0.2f. While the page is active, Update
 * advances three dot images along six fixed points.
 */
using static CockFighter.Client.MM_Client;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace CockFighter.Client
{
    public class BirdStatsPopUp : UIElement
    {
        GameObject _canvas;

        GameObject _page;

        Text _textBirdName;

        Button _buttonProgram;
        Button _buttonOKAY;
        Button _buttonHomeIcon;

        Text _textOverallScore;

        /// <summary>
        /// Slot k holds Panel_Parameter(k+1), and SetParametr's switch assumes this order: 0 level,
        /// 1 speed, 2 power, 3 endurance, 4 accuracy, 5 sponsor count.
        /// </summary>
        Parameters[] _parameter = new Parameters[6];

        RectTransform[] _imagesDots = new RectTransform[3] { null, null, null };
        RectsMoover _dotsMoover;

        /// <summary>
        /// Six fixed positions handed to RectsMoover together with the three dot rects; each popup
        /// keeps its own list matching its own layout.
        /// </summary>
        Vector2[] _dotsMovesPoint = new Vector2[6] { new Vector2(-285f, 386f),
            new Vector2(-217f, 455f),
            new Vector2(292f, 455f),
            new Vector2(292f, -431f),
            new Vector2(225f, -498f),
            new Vector2(-285f, -498f) };


        public BirdStatsPopUp()
        {
        }

        public void Init()
        {

            _canvas = GameObject.Find("Canvas");

            _page = Utilites.Find("BirdStatsPopUpNew");

            _textBirdName = _page.transform.Find("Panel_Right/Text_BirdName").GetComponent<Text>();

            _buttonProgram = _page.transform.Find("Panel_Right/VerticalLayoutGroup_Buttons/Panel_ButtonFightProgram/Button_FightProgram").GetComponent<Button>();
            _buttonOKAY = _page.transform.Find("Panel_Right/VerticalLayoutGroup_Buttons/Button_Okay").GetComponent<Button>();

            _buttonHomeIcon = _page.transform.Find("Panel_Right/Button_HomeIcon").GetComponent<Button>();

            _textOverallScore = _page.transform.Find("Panel_Right/Text_OverallScore").GetComponent<Text>();

            // Panel paths are numbered from one (Panel_Parameter1 to Panel_Parameter6) while the
            // array is zero-based, hence the i - 1.
            for (int i = 1; i < 7; i++)
            {
                _parameter[i - 1] = new Parameters(_page.transform.Find("Panel_Right/VerticalLayoutGroup_Parameters/Panel_Parameter" + i).gameObject);
            }

            _buttonProgram.onClick.AddListener(OnClickButtonProgramm);
            _buttonOKAY.onClick.AddListener(OnClickButtonOKAY);

            // Both click animations start disabled; only the matching click handler turns one on.
            _buttonProgram.GetComponent<ButtonClickAnim>().enabled = false;
            _buttonOKAY.GetComponent<ButtonClickAnim>().enabled = false;

            _buttonHomeIcon.onClick.AddListener(OnClickButtonHomeIcon);

            _imagesDots[0] = _page.transform.Find("Panel_Right/Image_BluePoint").GetComponent<RectTransform>();
            _imagesDots[1] = _page.transform.Find("Panel_Right/Image_BluePoint (2)").GetComponent<RectTransform>();
            _imagesDots[2] = _page.transform.Find("Panel_Right/Image_BluePoint (3)").GetComponent<RectTransform>();
            _dotsMoover = new RectsMoover(_imagesDots, _dotsMovesPoint);

            // Ending hidden also runs Dispose, so the bird-change subscription starts absent and
            // only Show adds it.
            Hide();
        }

        public void Update()
        {
            // Animates only while the page is active in the hierarchy; calls made while it is
            // hidden do nothing.
            if (_page.activeInHierarchy)
            {
                _dotsMoover.MoveRectsBetweenPoints();
            }
        }

        public void Show()
        {
            // Starts the fight_programming track only if it is not already playing, so reopening
            // the popup does not restart the music.
            if (!MM_Client.SoundManager.CheckIsMusicPlaying(Enumerators.MusicCode.fight_programming))
            {
                MM_Client.SoundManager.PlayMusic(Enumerators.MusicCode.fight_programming, true, 0.0f);
            }
            // Each Show adds one handler and each Hide removes one; calling Show twice without a
            // Hide in between would leave two handlers and refill the texts twice per bird change.
            MM_Client.PlayerManager.ChangeCurrentBirdEvent += OnChangeBird;

            SetParametrs();

            _page.SetActive(true);
        }

        public void Hide()
        {
            Dispose();
            _page.SetActive(false);
        }

        void SetParametrs()
        {
            // GetCurrentBird is read on every call, so after OnChangeBird the texts show whichever
            // bird is current at that moment.
            _textBirdName.text = MM_Client.PlayerManager.GetCurrentBird.birdName;

            _textOverallScore.text = MM_Client.PlayerManager.GetCurrentBird.overallRating.ToString();


            // Index i is both the row slot and the switch case in Parameters.SetParametr, so row
            // order and stat order must stay aligned.
            for (int i = 0; i < _parameter.Length; i++)
            {
                int currentIndex = i;
                _parameter[i].SetParametr(currentIndex);
            }
        }

        void OnClickRepair()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1, false, null, 0f);

            Hide();
            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_REPAIR);
        }

        void OnClickButtonTrain()
        {

            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1, false, null, 0f);
            Hide();
            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_TRAINING);
        }

        void OnClickButtonCustomize()
        {

            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1, false, null, 0f);

            MM_Client.StateManager.ChangeApplicationState(Enumerators.ApplicationState.STATE_MENU_CUSTOMIZE);
        }


        /// <summary>
        /// Acts at once with no timer or animation, and switches to the workshop state without
        /// calling Hide here.
        /// </summary>
        void OnClickButtonHomeIcon()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation, false, null, 0f);
            MM_Client.StateManager.ChangeApplicationState(Enumerators.ApplicationState.STATE_MENU_WORKSHOP);
        }
        
        /// <summary>
        /// Plays the sound and enables the animation immediately, then passes
        /// OnClickButtonProgrammCont to TimerManager with 0.2f so the popup switch runs from the
        /// timer callback; Dispose stops this timer if the page closes first.
        /// </summary>
        void OnClickButtonProgramm()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1, false, null, 0f);
            _buttonProgram.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickButtonProgrammCont, null, 0.2f);
        }
        void OnClickButtonProgrammCont(object[] param)
        {
            // Closes through UIManager with this popup's enum value instead of calling Hide
            // directly, then opens the fight program popup.
            MM_Client.UIManager.HidePopup(Enumerators.UIElementEnum.POPUP_BIRD_STATS);
            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_FIGHT_PROGRAM);
        }


        /// <summary>
        /// Same deferred pattern as the program button; the continuation hides this popup through
        /// UIManager and switches to the globe state.
        /// </summary>
        void OnClickButtonOKAY()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1, false, null, 0f);
            _buttonOKAY.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickButtonOKAYCont, null, 0.2f);
        }
        void OnClickButtonOKAYCont(object[] param)
        {
            MM_Client.GameManager.GetLastPagesCount();
            MM_Client.UIManager.HidePopup(Enumerators.UIElementEnum.POPUP_BIRD_STATS);
            MM_Client.StateManager.ChangeApplicationState(Enumerators.ApplicationState.STATE_MENU_GLOBE);
        }

        void OnChangeBird(object param)
        {
            SetParametrs();
        }

        /// <summary>
        /// Undoes what Show and the click handlers set up: the bird-change subscription and both
        /// pending continuations, so a closed popup cannot navigate afterwards.
        /// </summary>
        public void Dispose()
        {
            MM_Client.PlayerManager.ChangeCurrentBirdEvent -= OnChangeBird;
            MM_Client.TimerManager.StopTimer(OnClickButtonOKAYCont);
            MM_Client.TimerManager.StopTimer(OnClickButtonProgrammCont);


        }


        /// <summary>
        /// Binds one stat row's Max label, Yes image and score text, found by child name under the
        /// panel passed in.
        /// </summary>
        public class Parameters
        {

            GameObject _textMax;
            GameObject _imageYes;

            Text _textScore;

            public Parameters(GameObject Parameter)
            {
                _textMax = Parameter.transform.Find("Text_Max").gameObject;
                _imageYes = Parameter.transform.Find("Image_Yes").gameObject;
                _textScore = Parameter.transform.Find("Text_Score").GetComponent<Text>();
            }

            /// <summary>
            /// Takes the row index, pulls the matching stat from the current bird, prints it and
            /// shows the Max label and Yes image only when the value exactly equals its train
            /// limit.
            /// </summary>
            public void SetParametr(int i)
            {
                Bird currentBird = MM_Client.PlayerManager.GetCurrentBird;

                float value = 0f;
                // -1 stays in place for rows 0 and 5, which set no limit; a sponsor Count is never
                // negative, so row 5 never shows the Max markers.
                float maxValue = -1f;

                switch (i)
                {
                    case 0:
                        value = currentBird.birdLevel;
                        break;

                    case 1:

                        value = currentBird.speed;
                        maxValue = currentBird.speedToTrain;
                        break;

                    case 2:

                        value = currentBird.power;
                        maxValue = currentBird.powerToTrain;
                        break;

                    case 3:

                        value = currentBird.endur;
                        maxValue = currentBird.endurToTrain;
                        break;

                    case 4:
                        value = currentBird.accuracy;
                        maxValue = currentBird.accuracyToTrain;
                        break;

                    case 5:
                        // Row 5 shows how many sponsors the bird has rather than a stat value.
                        value = currentBird.sponosrs.Count;
                        break;
                }

                _textScore.text = value.ToString();

                // Exact float comparison: speed 7 with speedToTrain 7 shows both markers, while 6
                // against 7 hides them.
                if (value == maxValue)
                {
                    _textMax.gameObject.SetActive(true);
                    _imageYes.gameObject.SetActive(true);
                }
                else
                {
                    _textMax.gameObject.SetActive(false);
                    _imageYes.gameObject.SetActive(false);
                }
            }
        }


    }
}
