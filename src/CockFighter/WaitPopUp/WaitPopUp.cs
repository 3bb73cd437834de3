/*
 * Shows a wait indicator made of a spinning image and three dots circling the popup's edge. Init
 * looks up the popup. It also finds a no-internet popup and the tutorial popup's CanvasGroup, but
 * only if they already exist under the Canvas. While the wait popup shows, the tutorial is made
 * fully transparent, and on hide its opacity returns unless the no-internet popup is still active.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CockFighter.Client
{
    public class WaitPopUp : UIElement
    {
        private GameObject _canvas;
        private GameObject _popup;
        private GameObject _popUp;
        private Image _imageRotate;

        private CanvasGroup _tutorialCG;
        private bool _isActive;

        private RectsMoover _dotsMoover;
        private RectTransform[] _imagesDots = new RectTransform[3];
        private Vector2[] _dotsMovesPoint = {new Vector2(-316f, 154f), new Vector2(-272f, 197f), new Vector2(321f, 197f), new Vector2(321f, -160f), new Vector2(278f, -203f), new Vector2(-316f, -203f)};

        public WaitPopUp() { }

        public void Init()
        {
            _canvas = GameObject.Find("Canvas");
            _popup = Utilites.Find("WaitPopUp", false);

            // The clone is found only if it exists when Init runs. Otherwise it stays null and
            // Hide treats it as absent.
            Transform pop = _canvas.transform.Find("NoInternetPopUp(Clone)");
            if (pop != null)
                _popUp = pop.gameObject;

            Transform tut = _canvas.transform.Find("GameTutorialPopUp(Clone)");
            if (tut != null)
                _tutorialCG = tut.GetComponent<CanvasGroup>();

            _imageRotate = _popup.transform.Find("WaitPanel/Image_Rotate").GetComponent<Image>();


            _imagesDots[0] = _popup.transform.Find("Image_BluePoint").GetComponent<RectTransform>();
            _imagesDots[1] = _popup.transform.Find("Image_BluePoint (2)").GetComponent<RectTransform>();
            _imagesDots[2] = _popup.transform.Find("Image_BluePoint (3)").GetComponent<RectTransform>();
            _dotsMoover = new RectsMoover(_imagesDots, _dotsMovesPoint);  

            Hide();

        }

        public void Update()
        {
            if (_isActive)
            {
                // Turns 3 degrees clockwise each frame, so the spin speed follows the frame rate.
                _imageRotate.rectTransform.Rotate(Vector3.forward, -3.0f);
            }

            if (_popup.activeInHierarchy)
            {
                _dotsMoover.MoveRectsBetweenPoints();
            }
        }
        public void Show()
        {
            if (_popup != null)
            {
                // The tutorial is made invisible rather than deactivated, so its state is kept for
                // when Hide restores it.
                if (_tutorialCG != null)
                    _tutorialCG.alpha = 0;

                _popup.SetActive(true);
                _isActive = true;
            }
        }

        public void Hide()
        {
            _isActive = false;

            // Restores the tutorial only if no no-internet popup was found or it is inactive. If
            // that popup is still showing, the tutorial stays transparent behind it.
            if (_tutorialCG != null && (_popUp == null || !_popUp.activeSelf))
                _tutorialCG.alpha = 1f;

            if (_popup != null)
                _popup.SetActive(false);
        }



        public void Dispose()
        {

        }
    }
}
