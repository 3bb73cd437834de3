/*
 * Runs a pop-up page with two photo buttons and three animated dots. Init must run first: it finds
 * the page, wires a click on the fade image to close the pop-up, hooks both buttons, builds a
 * mover over the dots and six points, then hides the page. Update moves the dots only while the
 * page is active, and Show and Hide just toggle the page.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CockFighter.Client
{
    public class TakePhotoPopUp : UIElement
	{
        private GameObject _canvas;
        private GameObject _page;

        private Image _imageFade;

        private Button _buttonTakePhoto;
        private Button _buttonMyPhotos;

        private RectsMoover _dotsMoover;
        /// <summary>
        /// Filled by Init in index order, so the mover receives the dots in that order.
        /// </summary>
        private RectTransform[] _imagesDots = new RectTransform[3] { null, null, null };
        /// <summary>
        /// These six positions are handed with the dots to RectsMoover; the first three have
        /// positive y and the last three negative y.
        /// </summary>
        private Vector2[] _dotsMovesPoint = new Vector2[6]
        {
            new Vector2(-317, 153),
            new Vector2(-271, 198),
            new Vector2(321, 198),

            new Vector2(321, -161),
            new Vector2(278, -203),
            new Vector2(-317, -203)
        };

        public void Init()
        {
            _canvas = GameObject.Find("Canvas");
            _page = Utilites.Find("TakePhotoPopUp", false);

            _imageFade = _page.transform.Find("Image_Fade").GetComponent<Image>();

            // The fade image is not a Button, so an EventTrigger gives it a click that closes the
            // pop-up.
            EventTrigger eventTrigger = _imageFade.gameObject.AddComponent<EventTrigger>();
            EventTrigger.Entry pointerClick = new EventTrigger.Entry();
            pointerClick.eventID = EventTriggerType.PointerClick;
            pointerClick.callback.AddListener((eventData) => { Hide(); });
            eventTrigger.triggers.Add(pointerClick);

            _buttonTakePhoto = _page.transform.Find("Button_TakePhoto").GetComponent<Button>();
            _buttonMyPhotos = _page.transform.Find("Button_MyPhotos").GetComponent<Button>();

            _buttonTakePhoto.onClick.AddListener(OnClickTakePhoto);
            _buttonMyPhotos.onClick.AddListener(OnClickMyPhoto);

            _imagesDots[0] = _page.transform.Find("Image_BluePoint").GetComponent<RectTransform>();
            _imagesDots[1] = _page.transform.Find("Image_BluePoint (2)").GetComponent<RectTransform>();
            _imagesDots[2] = _page.transform.Find("Image_BluePoint (3)").GetComponent<RectTransform>();
            _dotsMoover = new RectsMoover(_imagesDots, _dotsMovesPoint);

            // Hiding last leaves the pop-up closed, with every reference set, until Show is
            // called.
            Hide();
        }

        public void Update()
        {
            // Needs Init to have set _page; while hidden, the dots stay still.
            if (_page.activeInHierarchy == true)
            {
                _dotsMoover.MoveRectsBetweenPoints();
            }
        }

        public void Show()
        {
            _page.SetActive(true);
        }

        public void Hide()
        {
            _page.SetActive(false);
        }

        /// <summary>
        /// Both click handlers only play the navigation sound.
        /// </summary>
        private void OnClickTakePhoto()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1, false, null, 0f, false);
        }

        private void OnClickMyPhoto()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1, false, null, 0f, false);
        }

        public void Dispose()
        {
        }
    }
}
