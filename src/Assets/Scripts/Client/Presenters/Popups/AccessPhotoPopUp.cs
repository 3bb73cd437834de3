/*
 * Drives a pop-up page that is found in the scene, hidden at startup and animated with three dots
 * while visible. Init must run before anything else: it looks up the page and its children, wires
 * the fade backdrop and both buttons, and builds the dot mover. After that, Update moves the dots
 * only while the page is active, and Show and Hide just toggle the page.
 */
using CockFighter.Client;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Facebook.Unity;

namespace CockFighter.Client
{
	public class AccessPhotoPopUp : UIElement
	{
		private GameObject _canvas;
		private GameObject _page;

		private Button _buttonCancel;
		private Button _buttonOkay;
		private Image _imageFade;

        private RectsMoover _dotsMoover;

        private RectTransform[] _imagesDots = new RectTransform[3];

        /// <summary>
        /// Six waypoints that Init hands, together with the three dot transforms, to the mover.
        /// </summary>
        private Vector2[] _dotsMovesPoint =
        {
            new Vector2(-316, 154),
            new Vector2(-272, 197),
            new Vector2(321, 197),
            new Vector2(321, -160),
            new Vector2(278, -203),
            new Vector2(-316, -203)
        };

        public AccessPhotoPopUp()
        {
        }

		public void Init()
		{		
			_canvas = GameObject.Find("Canvas");
            _page = Utilites.Find("AccessPhotoPopUp", false);
            _imageFade = _page.transform.Find("Image_Fade").GetComponent<Image>();

			// Pressing anywhere on the fade backdrop counts as Cancel, so tapping outside the
			// dialog closes it.
			var trigger = _imageFade.gameObject.AddComponent<EventTrigger>();
			var pointerDown = new EventTrigger.Entry { eventID = EventTriggerType.PointerDown };
			pointerDown.callback.AddListener((eventData) => { OnClickCancel(); });
			trigger.triggers.Add(pointerDown);
			
			_buttonCancel = _page.transform.Find("Button_Cancel").GetComponent<Button>();
			_buttonOkay = _page.transform.Find("Button_Okay").GetComponent<Button>();		
			
			_buttonCancel.onClick.AddListener(OnClickCancel);
			_buttonOkay.onClick.AddListener(OnClickButtonOkay);

            // The mover receives this array when it is built, so all three slots must be filled
            // before that call.
            _imagesDots[0] = _page.transform.Find("Panel_Right/Image_BluePoint").GetComponent<RectTransform>();
            _imagesDots[1] = _page.transform.Find("Panel_Right/Image_BluePoint (2)").GetComponent<RectTransform>();
            _imagesDots[2] = _page.transform.Find("Panel_Right/Image_BluePoint (3)").GetComponent<RectTransform>();

            _dotsMoover = new RectsMoover(_imagesDots, _dotsMovesPoint);

            // Hides the page right after wiring, so the pop-up stays closed until Show is called.
            Hide();
		}
        public void Update()
        {
			// Skips the animation while the page is hidden, since Update still runs then.
			if (_page.activeInHierarchy)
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

		private void OnClickCancel()
		{
			MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);
            Hide();
		}

		/// <summary>
		/// Plays only the navigation sound; the page stays shown.
		/// </summary>
		private void OnClickButtonOkay()
		{
			MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
		}

		public void Dispose()
		{
		}
    }
}
