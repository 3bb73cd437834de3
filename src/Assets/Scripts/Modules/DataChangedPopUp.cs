/*
 * Shows a popup whose single button returns the application to the globe menu. Init finds the
 * popup, wires Button_Restart to Restart, gives three dots to a RectsMoover and hides the popup.
 * Restart plays a sound and enables the button animation, and after a 0.2 timer the state changes.
 * Dispose stops that pending timer.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace CockFighter.Client
{
    public class DataChangedPopUp : UIElement
    {
        #region Private and protected variables

        private GameObject _canvas;
        private GameObject _popup;
        private Button _buttonLogIn;
        private RectsMoover _dotsMoover;
        private RectTransform[] _imagesDots = new RectTransform[3];
        /// <summary>
        /// Six dot positions for this popup; DataWillReplacedPopUp uses the same values.
        /// </summary>
        private Vector2[] _dotsMovesPoint = new Vector2[]
        {
            new Vector2(-316.0f, 154.0f),
            new Vector2(-272.0f, 197.0f),
            new Vector2( 321.0f, 197.0f),
            new Vector2( 321.0f,-160.0f),
            new Vector2( 278.0f,-203.0f),
            new Vector2(-316.0f,-203.0f)
        };
        private bool _isActive;
        #endregion

        #region Methods realization

        public void Init()
        {
            _canvas = GameObject.Find("Canvas");
            _popup = Utilites.Find("DataChangedPopUp");
            _buttonLogIn = _popup.transform.Find("Button_Restart").GetComponent<Button>();

            _buttonLogIn.onClick.AddListener(Restart);

            // Stays disabled until Restart enables it, so the click animation plays only once the
            // button is pressed.
            _buttonLogIn.GetComponent<ButtonClickAnim>().enabled = false;

            _imagesDots[0] = _popup.transform.Find("Image_BluePoint").GetComponent<RectTransform>();
            _imagesDots[1] = _popup.transform.Find("Image_BluePoint (2)").GetComponent<RectTransform>();
            _imagesDots[2] = _popup.transform.Find("Image_BluePoint (3)").GetComponent<RectTransform>();
            _dotsMoover = new RectsMoover(_imagesDots, _dotsMovesPoint);

            Hide();
        }

        public void Update()
        {
            if (_popup.activeInHierarchy)
            {
                _dotsMoover.MoveRectsBetweenPoints();
            }
        }

        public void Show()
        {
            _popup.SetActive(true);
            _isActive = true;
        }

        public void Hide()
        {
            _isActive = false;
            _popup.SetActive(false);
        }

        #region Click events

        private void Restart()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            _buttonLogIn.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(RestartCont, null, 0.2f);
        }

        /// <summary>
        /// The state change is the only effect; this continuation does not call Hide.
        /// </summary>
        private void RestartCont(object[] param)
        {
            MM_Client.StateManager.ChangeApplicationState(Enumerators.ApplicationState.STATE_MENU_GLOBE);
        }

        #endregion

        public void Dispose()
        {
            MM_Client.TimerManager.StopTimer(RestartCont);
        }

        #endregion
    }
}
