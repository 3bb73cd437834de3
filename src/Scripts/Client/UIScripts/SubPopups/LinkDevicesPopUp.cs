/*
 * Drives the popup that offers to link devices through Facebook. Init looks up the popup's
 * children, wires the fade backdrop and three buttons, and subscribes to the Facebook manager's
 * login event before hiding the popup. Each button click plays a sound, enables that button's
 * click animation and hands the real action to TimerManager with a 0.2 delay. While the popup is
 * active, Update moves three dot images along a fixed path. The Facebook button shows either its
 * connect-now or its connected text, chosen on Show and again on each login event. Init must run
 * before the other methods, and Dispose stops the Okay and Not Yet timers and removes the login
 * subscription.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace CockFighter.Client
{
	public class LinkDevicesPopUp : UIElement
	{
		private GameObject _canvas;

		private GameObject _popup;
		private GameObject _textConnectNow;
		private GameObject _textConnected;

		private Button _buttonOk;
		private Button _buttonNotYet;
		private Button _buttonFB;

		private Image _imageFade;

		private RectsMoover _dotsMoover;
		/// <summary>
		/// Three dot rects, filled in Init in a fixed order and handed to RectsMoover with the
		/// waypoints below.
		/// </summary>
		private RectTransform[] _imagesDots = new RectTransform[3];
		/// <summary>
		/// Six waypoints for the dots, given to RectsMoover together with the three rects.
		/// </summary>
		private Vector2[] _dotsMovesPoint = new Vector2[] 
		{
			new Vector2(-424.0f, 203.0f),
			new Vector2(-357.0f, 269.0f),
			new Vector2(425.0f, 269.0f),
			new Vector2(425.0f, -203.0f),
			new Vector2(359.0f, -270.0f),
			new Vector2(-425.0f, -270.0f),
		};

		public LinkDevicesPopUp()
		{
			
		}

		public void Init()
		{
			_canvas = GameObject.Find("Canvas");

			// Every later lookup is relative to this object, so if it is not found, Init throws at
			// the first child lookup.
			_popup = Utilites.Find("LinkDevicesPopUp", false);

			_imageFade = _popup.transform.Find("Image_Fade").GetComponent<Image>();
			// Image has no click event of its own, so an EventTrigger is added at runtime and a
			// click on the backdrop closes the popup.
			EventTrigger triggerFade = _imageFade.gameObject.AddComponent<EventTrigger>();
			EventTrigger.Entry entryFade = new EventTrigger.Entry();
			entryFade.eventID = EventTriggerType.PointerClick;
			entryFade.callback.AddListener((eventData) => { Hide(); });
			triggerFade.triggers.Add(entryFade);

			_buttonOk = _popup.transform.Find("Button_Okay").GetComponent<Button>();
			_buttonNotYet = _popup.transform.Find("Button_NotYet").GetComponent<Button>();
			// The path strings must match the hierarchy names exactly, spelling included, or
			// GetComponent is called on a null transform.
			_buttonFB = _popup.transform.Find("Buton_FConnected").GetComponent<Button>();

			_textConnectNow = _popup.transform.Find("Buton_FConnected/Text_ConnectNow").gameObject;
			_textConnected = _popup.transform.Find("Buton_FConnected/Text_Connected").gameObject;

			_buttonFB.onClick.AddListener(OnClickButtonFB);
			_buttonOk.onClick.AddListener(OnClickButtonOkay);
			_buttonNotYet.onClick.AddListener(OnClickButtonNotYet);

			// The click animations start disabled; each click handler enables its own button's
			// animation just before scheduling the action.
			_buttonOk.GetComponent<ButtonClickAnim>().enabled = false;
			_buttonNotYet.GetComponent<ButtonClickAnim>().enabled = false;
			_buttonFB.GetComponent<ButtonClickAnim>().enabled = false;

			_imagesDots[0] = _popup.transform.Find("Image_BluePoint").GetComponent<RectTransform>();
			_imagesDots[1] = _popup.transform.Find("Image_BluePoint (2)").GetComponent<RectTransform>();
			_imagesDots[2] = _popup.transform.Find("Image_BluePoint (3)").GetComponent<RectTransform>();

			_dotsMoover = new RectsMoover(_imagesDots, _dotsMovesPoint);
			(MM_Client.FacebookManager as FacebookManager).onLogIn += this.ChangeFBButtonText;

			// Hide comes last, after all lookups and the subscription, so the popup starts
			// inactive and Update does nothing until Show.
			Hide();
		}

		public void Update()
		{
			// activeInHierarchy is also false when a parent is inactive, so the dots stop in that
			// case too.
			if (_popup.activeInHierarchy)
			{
				_dotsMoover.MoveRectsBetweenPoints();
			}
		}

		public void Show()
		{
			_popup.SetActive(true);
			// The connected text appears only when the player data holds a non-empty FBAcc and the
			// manager reports a login. For example, a stored FBAcc with no live login still shows
			// connect now.
			ChangeFBButtonTextSimple(!string.IsNullOrEmpty(MM_Client.PlayerManager.GetPlayerData.FBAcc), MM_Client.FacebookManager.IsLogedIn);
		}

		public void Hide()
		{
			_popup.SetActive(false);
		}

		private void OnClickButtonFB()
		{
			MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
			_buttonFB.GetComponent<ButtonClickAnim>().enabled = true;
			MM_Client.TimerManager.AddTimer(this.OnClickButtonFBCont, null, 0.2f);
		}

        private void OnClickButtonFBCont(params object[] param)
        {
			// A fresh login happens only when there is neither a live login nor a stored FBAcc. In
			// every other case the manager logs out first and then logs in again.
			if (!MM_Client.FacebookManager.IsLogedIn && string.IsNullOrEmpty(MM_Client.PlayerManager.GetPlayerData.FBAcc))
            {
                MM_Client.FacebookManager.LogInFaceBook();
            }
            else
            {
                MM_Client.FacebookManager.LogOut();
                MM_Client.FacebookManager.LogInFaceBook();
            }
        }

        private void ChangeFBButtonText(bool isLogged)
		{
			// Both the event's flag and the manager's current state must be true for the connected
			// text.
			if (isLogged && MM_Client.FacebookManager.IsLogedIn)
			{
				ShowFBElements(3);
			}
			else
			{
				ShowFBElements(1);
			}
		}

		private void ChangeFBButtonTextSimple(bool isLogged, bool isFBLogedIn)
		{
			if (isLogged && isFBLogedIn)
			{
				ShowFBElements(3);
			}
			else if(!isLogged && !isFBLogedIn)
			{
				ShowFBElements(1);
			}
			else
			{
				ShowFBElements(1);
			}
		}

		/// <summary>
		/// Only 1 and 3 change the labels. Any other value leaves both texts as they were.
		/// </summary>
		private void ShowFBElements(int index)
		{
			switch (index)
			{
			case 1:
				_textConnectNow.SetActive(true);

				_textConnected.SetActive(false);

				break;
			case 3:
				_textConnectNow.SetActive(false);

				_textConnected.SetActive(true);

				break;
			default:
				break;
			}


		}

		public void OnClickButtonOkay()
		{
			MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
			_buttonOk.GetComponent<ButtonClickAnim>().enabled = true;
			MM_Client.TimerManager.AddTimer(this.OnClickButtonOkayCont, null, 0.2f);
		}

		/// <summary>
		/// Hides this popup, then opens settings and then retrieve data, in that order.
		/// </summary>
		public void OnClickButtonOkayCont(params object[] param)
		{
			Hide();
			MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_SETTINGS);
			MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_RETRIEVE_DATA);
		}

		public void OnClickButtonNotYet()
		{
			MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
			_buttonNotYet.GetComponent<ButtonClickAnim>().enabled = true;
			MM_Client.TimerManager.AddTimer(this.OnClickButtonNotYetCont, null, 0.2f);
		}

		public void OnClickButtonNotYetCont(params object[] param)
		{
			Hide();
		}

		public void Dispose()
		{
			MM_Client.TimerManager.StopTimer(OnClickButtonOkayCont);
			MM_Client.TimerManager.StopTimer(OnClickButtonNotYetCont);
			(MM_Client.FacebookManager as FacebookManager).onLogIn -= this.ChangeFBButtonText;
		}
	}
}
