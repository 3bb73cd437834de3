/*
 * Shows a contact form prefilled with the player's name and tag, and passes its message, those two
 * labels and the entered email to the network manager as a support email. Init finds the controls,
 * wires the handlers and subscribes to name and tag change events; Dispose removes those and stops
 * any pending deferred send. The send button becomes interactable only after both input fields
 * pass their end-of-edit checks, tracked in key1 and key2, which Show resets together with the
 * fields.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using UnityEngine.EventSystems;

namespace CockFighter.Client
{
	public class ContactUsPopUp : UIElement
	{
		private GameObject _canvas;

		private GameObject _popup;

		private Button _buttonClose;
		private Button _buttonSendMessage;

		private Text _playerName;
		private Text _playerTag;
		private InputField _emailField;
		private InputField _messageField;

		private Image _imageFade;

		/// <summary>
		/// key1 is set while the email field holds a valid address and key2 while the message is
		/// non-empty; sending needs both.
		/// </summary>
		private bool key1;
		private bool key2;

		private RectsMoover _dotsMoover;
		private RectTransform[] _imagesDots = new RectTransform[3];
		private Vector2[] _dotsMovesPoint = 
		{
			new Vector2(-476, 454),
			new Vector2(-408, 520),
			new Vector2(478, 520),
			new Vector2(478, -452),
			new Vector2(413, -518),
			new Vector2(-478, -518)
		};

		public ContactUsPopUp()
		{

		}

		public void Init()
		{
			_canvas = GameObject.Find("Canvas");

			_popup = Utilites.Find("ContactUsPopUp", false);

			_imageFade = _popup.transform.Find ("Image_Fade").GetComponent<Image>();

            // Tapping the fade image closes the popup the same way as the close button, sound
            // included.
            EventTrigger eventTrigger = _imageFade.gameObject.AddComponent<EventTrigger>();
            EventTrigger.Entry selfDestructEntry = new EventTrigger.Entry();
            selfDestructEntry.eventID = EventTriggerType.PointerDown;
            selfDestructEntry.callback.AddListener((eventData) => OnClickButtonClose());
            eventTrigger.triggers.Add(selfDestructEntry);

            _playerName = _popup.transform.Find("Panel_PlayerName/Text_PlayerName").GetComponent<Text>();
			_playerTag = _popup.transform.Find ("Panel_PlayerTag/Text_PlayerTag").GetComponent<Text>();
			_emailField = _popup.transform.Find ("InputField_Email").GetComponent<InputField>();
			_messageField = _popup.transform.Find ("InputField_EnterMessageHere").GetComponent<InputField>();

			_buttonSendMessage = _popup.transform.Find ("Button_SendMessage").GetComponent<Button>();
			_buttonClose = _popup.transform.Find ("Button_Close").GetComponent<Button>();

			_buttonSendMessage.onClick.AddListener(OnClickButtonSenMessage);
			_buttonSendMessage.GetComponent<ButtonClickAnim> ().enabled = false;
			_buttonClose.onClick.AddListener(OnClickButtonClose);

			// Checks run only when editing ends, so typing alone never enables the send button.
			_emailField.onEndEdit.AddListener (delegate {OnEndEditEmail(_emailField.text);});
			_messageField.onEndEdit.AddListener (delegate {OnEndEditMessage(_messageField.text);});

			// Subscribed in Init, not Show, so the labels stay current while the popup is hidden;
			// they are removed only in Dispose.
			MM_Client.PlayerManager.ChangePlayerNameEvent += OnChangePlayerNameEvent;
			MM_Client.PlayerManager.ChangePlayerUniqIDEvent += OnChangePlayerUniqIDEvent;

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

		/// <summary>
		/// Every opening clears both fields and keys, so the player must fill in both fields again.
		/// </summary>
		public void Show() 
		{
			_popup.SetActive(true);

			_emailField.text = string.Empty;
			_messageField.text = string.Empty;
			_buttonSendMessage.interactable = false;

			key1 = false;
			key2 = false;

			_playerName.text = MM_Client.PlayerManager.GetPlayerData.playerName;
			_playerTag.text = MM_Client.PlayerManager.GetPlayerData.uniqID;
		}

		public void Hide() 
		{
			_popup.SetActive(false);
		}

		public void Dispose()
		{
			MM_Client.PlayerManager.ChangePlayerNameEvent -= OnChangePlayerNameEvent;
			MM_Client.PlayerManager.ChangePlayerUniqIDEvent -= OnChangePlayerUniqIDEvent;

			MM_Client.TimerManager.StopTimer(OnClickButtonSenMessageCont);
		}

		public void OnClickButtonSenMessage()
		{
			MM_Client.SoundManager.PlaySound (Enumerators.SFXCode.NavigationButtonV1);

			_buttonSendMessage.GetComponent<ButtonClickAnim> ().enabled = true;

			MM_Client.TimerManager.AddTimer (OnClickButtonSenMessageCont, null, 0.2f);
		}

		/// <summary>
		/// Sends the texts still in the fields and labels; Hide does not clear them, only Show
		/// does.
		/// </summary>
		public void OnClickButtonSenMessageCont(object[] param)
		{
			_buttonSendMessage.interactable = false;
			Hide ();

			MM_Client.NetworkManager.Request_SendSupportEmail(_messageField.text, _playerName.text, _playerTag.text, _emailField.text);
		}

		public void OnClickButtonClose()
		{
			Hide ();
			MM_Client.SoundManager.PlaySound (Enumerators.SFXCode.Cancel_CloseoutNavigation);
		}

	

		private void OnChangePlayerNameEvent(object newName)
		{
			_playerName.text = newName as string;
		}

		private void OnChangePlayerUniqIDEvent(object newId)
		{
			_playerTag.text = newId as string;
		}

		/// <summary>
		/// An empty or invalid email clears key1 and disables sending. A valid one enables sending
		/// only if key2 is already set: message first, then a valid email, enables the button.
		/// </summary>
		private void OnEndEditEmail(string email)
		{
			if (string.IsNullOrEmpty (_emailField.text)) 
			{
				key1 = false;
				_buttonSendMessage.interactable = false;
				return;
			}else if (!Utilites.IsValidEmail(_emailField.text))
			{
				key1 = false;
				_buttonSendMessage.interactable = false;
				return;
			}
				

			key1 = true;

			if (key1 && key2) 
			{
				_buttonSendMessage.interactable = true;  
			}
		}

		/// <summary>
		/// Any non-empty text counts, including whitespace only, since IsNullOrEmpty does not trim.
		/// </summary>
		private void OnEndEditMessage(string email)
		{
			if (string.IsNullOrEmpty (_messageField.text)) 
			{
				key2 = false;
				_buttonSendMessage.interactable = false;
				return;
			}

			key2 = true;

			if (key1 && key2) 
			{
				_buttonSendMessage.interactable = true;  
			}
		}
	}
}
