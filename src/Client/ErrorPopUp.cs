/*
 * Shows one error panel chosen by an ErrorType value, taking its message, anchored position and
 * height from three arrays indexed by the enum's integer value. A repeating timer then grows the
 * panel vertically from zero scale to full scale. Closing runs the reverse timer, which calls Hide
 * once the scale reaches zero, and a press on the background starts that closing. Some types also
 * show a tutorial arrow or schedule a follow-up: the store popup after one second for missing
 * credits, or a video-reward popup for missing cash. Hide calls Dispose, which stops both scale
 * timers and the pending video-reward popup.
 */
using static CockFighter.Client.MM_Client;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CockFighter.Client
{
    public class ErrorPopUp : UIElement
    {
        /// <summary>
        /// Each member's integer value indexes positions, _errors and sizes, so member order must
        /// match entry order in all three arrays; a new type needs an entry appended to each, or
        /// ShowError throws IndexOutOfRangeException.
        /// </summary>
        public enum ErrorType
        {
            LOW_POWER_UNITS,
            NEED_REPAIR,
            NOT_ENOUGH_FC,
            NAME_TAKEN,
            LATIN_CHARAKTER,
            NO_DOLLORS,
            BIRD_IS_RESERVED,
            PROGRAMM_NOT_LOADED,
            THIS_BIRD_IS_TOO_STRONG,
            THE_PROGRAM_IS_RESERVED,
            ONLY_YOUR_OPPONENT_CAN_CLICK_FIGHT,
            ADS_IS_IN_COOLDOWN,
            FIGHT_PROGRAM_NAME_ERROR,
            ONLY_YOUR_OPPONENT_CAN_COUNTER_WAGER,
            DO_NOT_HAVE_ENOUGH_POWER_UNITS,
            BIRD_NAME_IS_BUSY,
            PLAYER_LOCK,
            CREATE_NEW_FIGHT_PROGRAM,
            MAX_FIGHT_PROGRAMS,
        }

        GameObject _canvas;
        GameObject _popup;

        GameObject _panel;
        GameObject _panelArrow;
        RectTransform _parentRT;

        Image _imageBack;
        Image _imageBackground;

        Text _textError;

        float _timerToClose;
        int _step;

        /// <summary>
        /// Anchored panel position per ErrorType in enum order; for example index 3, NAME_TAKEN,
        /// places the panel at (-169, 259).
        /// </summary>
        public Vector2[] positions = new Vector2[] { new Vector2(-330, 0), new Vector2(-330, -380),
                                                      new Vector2(-330, 380), new Vector2(-169, 259),
                                                      new Vector2(-169, 259), new Vector2(-250, 200),
                                                      new Vector2(-330, 380), new Vector2(-330, -380),
                                                      new Vector2(-330, 380),
                                                      new Vector2(-330, 380), new Vector2(-330, 380),
                                                      new Vector2(-330, 380), new Vector2(-330, 380),
                                                      new Vector2(-330, 380), new Vector2(-330, 380),
                                                      new Vector2(-330, 380), new Vector2(-330, 380),
                                                      new Vector2(-330, -380), new Vector2(-330, 380)};

        /// <summary>
        /// Message per ErrorType in enum order. The last entry is built no later than construction,
        /// so it shows the value Main.maxFightPrograms had at that point, not any later value.
        /// </summary>
        readonly string[] _errors = new string[] { "REFILL POWER UNITS TO RUN THE EQUIPPED FIGHT PROGRAM!",
                                                    "REPAIR YOUR BIRD FIRST!", 
                                                    "NOT ENOUGH FREEDOM CREDITS!",
                                                    "THIS NAME IS TAKEN",
                                                    "PLEASE ENTER ONLY LETTERS AND NUMBERS.",
                                                    "NOT ENOUGH CASH!",
                                                    "THIS BIRD IS BUSY TRAINING OR IN A TOURNAMENT",
                                                    "THE PROGRAM WAS NOT LOADED.",
                                                    "THIS BIRD NOT ALLOWED TO FIGHT IN THIS COLONY. CHOOSE ANOTHER BIRD.",
                                                    "EDITING TEMPORARILY DISABLED, THIS PROGRAM IS BEING USED IN A TOURNAMENT",
                                                    "ONLY YOUR OPPONENT CAN CLICK FIGHT",
                                                    "ADS IS ON COOLDOWN",
                                                    "PLEASE USE ONLY LETTERS AND NUMBERS",
                                                    "ONLY YOUR OPPONENT CAN COUNTER WAGER NOW",
                                                    "THIS BIRD DOESN’T HAVE ENOUGH POWER UNITS TO RUN THIS PROGRAM.",
                                                    "BIRD NAME IS BUSY",
                                                    "PLAYER IS LOCK IN TOURNAMENT\nOR\nINVITED TO A FIGHT",
                                                    "GO TO WORKSHOP TO CREATE A NEW FIGHT PROGRAM.",
                                                    "A MAXIMUM OF " + Main.maxFightPrograms + " PROGRAMS IS ALLOWED."};

        /// <summary>
        /// Parent height per ErrorType: entries 0, 8 and 9 (LOW_POWER_UNITS,
        /// THIS_BIRD_IS_TOO_STRONG, THE_PROGRAM_IS_RESERVED) get 260 and the rest get 140, while
        /// ShowError fixes the width at 960.
        /// </summary>
        readonly int[] sizes = new int[] { 260, 140, 140, 140, 140, 140, 140, 140, 260, 260, 140, 140, 140, 140, 140, 140, 140, 140, 140 };

        public ErrorPopUp()
        {
        }

        /// <summary>
        /// Resolves children by path under the ErrorPopUp object, so renaming any of them in the
        /// scene makes Find return null and this method throw.
        /// </summary>
        public void Init()
        {
            _canvas = GameObject.Find("Canvas");
            _popup = Utilites.Find("ErrorPopUp");

            _panel = _popup.transform.Find("Panel").gameObject;
            _textError = _popup.transform.Find("Panel/Parent/Text_Error").GetComponent<Text>();
            _imageBack = _popup.transform.Find("Panel/Parent/Image").GetComponent<Image>();

            _parentRT = _popup.transform.Find("Panel/Parent").GetComponent<RectTransform>();

            _imageBackground = _popup.transform.Find("Image_Background").GetComponent<Image>();
            // A press on the background cancels a pending WaitActivate and any running grow
            // animation, then starts the shrink animation, which ends in Hide.
            EventTrigger trigger = _imageBackground.gameObject.AddComponent<EventTrigger>();
            EventTrigger.Entry entry = new EventTrigger.Entry
            {
                eventID = EventTriggerType.PointerDown
            };
            entry.callback.AddListener((eventData) => {
                MM_Client.TimerManager.StopTimer(WaitActivate);
                MM_Client.TimerManager.StopTimer(TimerToChangeScaleUp);
                MM_Client.TimerManager.AddTimer(TimerToChangeScaleDown, null, 0f, true);
            });

            trigger.triggers.Add(entry);

            _panelArrow = _popup.transform.Find("Panel/Panel_ArrowTutorial").gameObject;

            // Starts collapsed (y scale 0) with a fully transparent background, so the first
            // ShowError grows the panel from nothing.
            _panel.transform.localScale = new Vector3(1, 0, 1);
            _imageBackground.color = new Color(0, 0, 0, 0);

            Hide();
        }

        public void Update()
        {
        }

        /// <summary>
        /// Only activates the object with the panel collapsed; the message and grow animation come
        /// from ShowError, which does not itself call SetActive.
        /// </summary>
        public void Show()
        {
            _panel.transform.localScale = new Vector3(1, 0, 1);

            _popup.SetActive(true);
        }

        /// <summary>
        /// Clearing the text and collapsing the panel here means the next display never starts with
        /// the previous message at full size.
        /// </summary>
        public void Hide()
        {
            _popup.SetActive(false);

            _panel.transform.localScale = new Vector3(1, 0, 1);
            _textError.text = string.Empty;

            Dispose();
        }

        public void Dispose()
        {
            MM_Client.TimerManager.StopTimer(TimerToChangeScaleUp);
            MM_Client.TimerManager.StopTimer(TimerToChangeScaleDown);
            MM_Client.TimerManager.StopTimer(ShowWatchVideoForDollors);
        }

        /// <summary>
        /// Can be called while an earlier error is still open: it stops both scale timers and
        /// collapses the panel before reusing it, so the new message always animates from zero.
        /// </summary>
        public void ShowError(ErrorType type)
        {
            // Sets the tutorial arrow; PROGRAMM_NOT_LOADED and ADS_IS_IN_COOLDOWN match no case
            // and leave the arrow as the previous error left it.
            switch (type)
            {
                case ErrorType.LOW_POWER_UNITS:
                case ErrorType.NEED_REPAIR:
                case ErrorType.NO_DOLLORS:
                case ErrorType.CREATE_NEW_FIGHT_PROGRAM:
                    _panelArrow.SetActive(true);

                    if (type == ErrorType.NO_DOLLORS)
                    {
                        // After one second the video-reward popup opens; Hide stops this timer if
                        // the panel closes first.
                        MM_Client.TimerManager.AddTimer(ShowWatchVideoForDollors, null, 1.0f);
                    }

                    break;
                case ErrorType.NOT_ENOUGH_FC:
                    // After one second WaitActivate closes this panel and opens the credits store;
                    // a background press within that second stops it.
                    MM_Client.TimerManager.AddTimer(WaitActivate, null, 1.0f);
                    _panelArrow.SetActive(true);
                    break;
                case ErrorType.NAME_TAKEN:
                case ErrorType.LATIN_CHARAKTER:
                case ErrorType.BIRD_IS_RESERVED:
                case ErrorType.THIS_BIRD_IS_TOO_STRONG:
                case ErrorType.THE_PROGRAM_IS_RESERVED:
                case ErrorType.ONLY_YOUR_OPPONENT_CAN_CLICK_FIGHT:
                case ErrorType.FIGHT_PROGRAM_NAME_ERROR:
                case ErrorType.ONLY_YOUR_OPPONENT_CAN_COUNTER_WAGER:
                case ErrorType.DO_NOT_HAVE_ENOUGH_POWER_UNITS:
                case ErrorType.BIRD_NAME_IS_BUSY:
                case ErrorType.PLAYER_LOCK:
                case ErrorType.MAX_FIGHT_PROGRAMS:
                    _panelArrow.SetActive(false);

                    break;
            }

            // For every type not listed here the menu popup is asked to show its menu. The empty
            // catch discards any exception, including the null from a failed cast, so the error
            // still displays.
            if (type != ErrorType.BIRD_IS_RESERVED &&
                type != ErrorType.BIRD_NAME_IS_BUSY &&
                type != ErrorType.PLAYER_LOCK &&
                type != ErrorType.THIS_BIRD_IS_TOO_STRONG &&
                type != ErrorType.MAX_FIGHT_PROGRAMS &&
                type != ErrorType.ONLY_YOUR_OPPONENT_CAN_COUNTER_WAGER &&
                type != ErrorType.ONLY_YOUR_OPPONENT_CAN_CLICK_FIGHT &&
                type != ErrorType.LATIN_CHARAKTER)
            {
                try
                {
                    (MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_MENU) as MenuPopUp).OnClickShowMenu();
                }
                catch { }
            }

            MM_Client.TimerManager.StopTimer(TimerToChangeScaleUp);
            MM_Client.TimerManager.StopTimer(TimerToChangeScaleDown);

            _panel.transform.localScale = new Vector3(1, 0, 1);
            // A type outside 0 to 18 throws here, before the text is set.
            _panel.GetComponent<RectTransform>().anchoredPosition = positions[(int)type];

            _textError.text = _errors[(int)type];

            // Registered with zero delay and true as the last argument, the same form the shrink
            // timer uses; TimerToChangeScaleUp stops itself once the panel reaches full scale.
            MM_Client.TimerManager.AddTimer(TimerToChangeScaleUp, null, 0f, true);

            _parentRT.sizeDelta = new Vector2(960, sizes[(int)type]);
        }

        /// <summary>
        /// Timer callback for NOT_ENOUGH_FC: starts shrinking this panel and opens the credits
        /// store in the same step.
        /// </summary>
        public void WaitActivate(object[] param)
        {
            MM_Client.TimerManager.AddTimer(TimerToChangeScaleDown, null, 0f, true);

            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_FC_STORE);
        }

        public void HideArrow()
        {
            _panelArrow.SetActive(false);
        }

        void TimerToChangeScaleUp(object[] param)
        {
            Vector3 scale = _panel.transform.localScale;

            // Unscaled time keeps the animation running when Time.timeScale is 0. At 3 units per
            // second the panel opens in about a third of a second: with unscaledDeltaTime 0.02, y
            // grows by 0.06 per tick and reaches 1 on the 17th tick.
            scale.y += 3f * Time.unscaledDeltaTime;

            _panel.transform.localScale = scale;

            // Overshoot is clamped to exactly one before the timer stops itself.
            if (_panel.transform.localScale.y >= 1)
            {
                _panel.transform.localScale = Vector3.one;

                MM_Client.TimerManager.StopTimer(TimerToChangeScaleUp);
            }
        }

        void TimerToChangeScaleDown(object[] param)
        {
            Vector3 scale = _panel.transform.localScale;

            scale.y -= 3f * Time.unscaledDeltaTime;

            _panel.transform.localScale = scale;

            // When y falls to zero or below, it is clamped to 0 and the timer stops. Hide then
            // deactivates the popup, clears the text and stops the remaining timers.
            if (_panel.transform.localScale.y <= 0)
            {
                _panel.transform.localScale = new Vector3(1, 0, 1);

                MM_Client.TimerManager.StopTimer(TimerToChangeScaleDown);

                Hide();
            }
        }

        /// <summary>
        /// Callback of the one-second NO_DOLLORS timer; opens the video-reward popup without
        /// closing this panel.
        /// </summary>
        void ShowWatchVideoForDollors(object obj)
        {
            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_WATCH_QIUCK_VIDEO_FOR_REWARD);
        }
    }
}
