/*
 * Controls a pop-up that shows one of two alternative panels and closes through three buttons or a
 * click on its fade backdrop. Init must run before anything else: it finds the pop-up and its
 * children by name, wires the handlers, builds the dot animator and leaves the pop-up hidden.
 * Update then moves three dots only while the pop-up is active. Okay closes after a 0.2 second
 * timer; Dispose stops that timer.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CockFighter.Client
{
	public class RePermissionPopUp : UIElement
	{
		private RectTransform[] _imagesDots = new RectTransform[3];
		private GameObject _canvas;
		private GameObject _popup;
		private GameObject _panelPermission3Sessions;
		private GameObject _panelPermissionOngoing;
		private Button _buttonOk;
		private Button _buttonClose;
		private Button _buttonNotYet;
		private Image _imageFade;
		private RectsMoover _dotsMoover;

		/// <summary>
		/// Path points for the three dots, handed to RectsMoover together with the dot rects in
		/// Init.
		/// </summary>
		private readonly Vector2[] _dotsMovesPoint =
		{
			new Vector2(-565f, 291f),
			new Vector2(-499f, 357f),
			new Vector2(565f, 357f),
			new Vector2(565f, -292f),
			new Vector2(500f, -359f),
			new Vector2(-565f, -359f)
		};

		public void Init()
		{
			_canvas = GameObject.Find("Canvas");
			_popup = Utilites.Find("RePermissionPopUp", false);

            _imageFade = _popup.transform.Find("Image_Fade").GetComponent<Image>();
            // The EventTrigger is added at runtime, so a click on the fade image hides the pop-up
            // just as the close buttons do.
            EventTrigger et = _imageFade.gameObject.AddComponent<EventTrigger>();
            EventTrigger.Entry entry = new EventTrigger.Entry{eventID = EventTriggerType.PointerClick};

            entry.callback.AddListener((eventData) =>{ Hide(); });

            et.triggers.Add(entry);

            _panelPermission3Sessions = _popup.transform.Find("Panel_Permission3Sessions").gameObject;
			_panelPermissionOngoing = _popup.transform.Find("Panel_PermissionOngoing").gameObject;

			_buttonNotYet = _popup.transform.Find("Button_NOT_NOW").GetComponent<Button>();
			_buttonOk = _popup.transform.Find("Button_Okay").GetComponent<Button>();
            _buttonClose = _popup.transform.Find("Button_Close").GetComponent<Button>();

            _buttonNotYet.onClick.AddListener(OnClickButtonNotYet);
			_buttonOk.onClick.AddListener(OnClickButtonOkay);
            _buttonClose.onClick.AddListener(OnClickButtonClose);

            // The click animation starts disabled; only OnClickButtonOkay turns it on, for the
            // Okay button.
            _buttonNotYet.GetComponent<ButtonClickAnim>().enabled = false;
			_buttonOk.GetComponent<ButtonClickAnim>().enabled = false;

            _imagesDots[0] = _popup.transform.Find("Image_BluePoint").GetComponent<RectTransform>();
            _imagesDots[1] = _popup.transform.Find("Image_BluePoint (2)").GetComponent<RectTransform>();
            _imagesDots[2] = _popup.transform.Find("Image_BluePoint (3)").GetComponent<RectTransform>();
            _dotsMoover = new RectsMoover(_imagesDots, _dotsMovesPoint);

			// Leaves the pop-up inactive until Show is called.
			Hide();
		}

		public void Update()
		{
			// The dots advance only while the pop-up is visible.
			if(_popup.activeInHierarchy)
                _dotsMoover.MoveRectsBetweenPoints();
		}

		public void Show()
		{          
			_popup.SetActive(true);
		}

		public void Hide()
		{
			_popup.SetActive(false);
		}

		public void Dispose()
		{
			MM_Client.TimerManager.StopTimer(OnClickButtonOkayCont);
		}

		public void ShowRepermissionPanel(bool value)
		{
			// True shows the three-sessions panel and false the ongoing one, so exactly one panel
			// is active.
			if (value)
			{
				_panelPermission3Sessions.SetActive(true);
				_panelPermissionOngoing.SetActive(false);
			}
			else
			{
				_panelPermission3Sessions.SetActive(false);
				_panelPermissionOngoing.SetActive(true);
			}
		}

		public void OnClickButtonOkay()
		{
			MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);
			_buttonOk.GetComponent<ButtonClickAnim>().enabled = true;
			// Hiding waits 0.2 seconds so the enabled click animation can play first.
			MM_Client.TimerManager.AddTimer(OnClickButtonOkayCont, null, 0.2f);
		}

		public void OnClickButtonNotYet()
		{
			MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);
			Hide();
		}

		public void OnClickButtonClose()
		{
			MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);
			Hide();
		}

		public void OnClickButtonOkayCont(object[] param)
		{
			Hide();
		}
	}
}
