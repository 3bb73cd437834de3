/*
 * Runs the compose window for direct messages. When the player sends, the recipient id list is
 * built from the messages popup and passed with the typed text to the network manager. The send
 * button stays disabled until an edit ends with non-empty text. Every way of closing goes through
 * SetActive(false), which clears the text, recipient label and cached id and switches the messages
 * popup out of reply mode. Send must run before that clearing, because it reads the reply flag
 * that the clearing resets.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CockFighter.Client;

namespace CockFighter.Client
{
    public class SendMessagePanel
    {
        private GameObject _selfPanel;

        private Button _closeButton;
        private Button _buttonMessage;
        private InputField _inputField;
        private Text _reciver;
        /// <summary>
        /// Recipient id stored by SetDataToPanel and emptied whenever the panel closes.
        /// </summary>
        public string _idCache;

        public SendMessagePanel(Transform panel)
        {
            _selfPanel = panel.gameObject;
            _closeButton = panel.Find("Button_Close").GetComponent<Button>();
            _inputField = this._selfPanel.transform.Find("InputField").GetComponent<InputField>();
            _reciver = this._selfPanel.transform.Find("Text_Send_To").GetComponent<Text>();
            _buttonMessage = panel.Find("Button_Message").GetComponent<Button>();

            _closeButton.onClick.RemoveAllListeners();
            _closeButton.onClick.AddListener(OnCloseButtonClickEventHandler);

            _buttonMessage.onClick.AddListener(OnSendClick);
            // Starts disabled, so nothing can be sent before an edit has ended with text.
            _buttonMessage.interactable = false;

            _inputField.onEndEdit.RemoveAllListeners();
            _inputField.onEndEdit.AddListener(OnEndEditInputFielfEventHandler);
        }

        public void SetActive(bool isActive)
        {
            _selfPanel.SetActive(isActive);

            if (!isActive)
                ClearWindowDate();
        }

        private void OnCloseButtonClickEventHandler()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);
            SetActive(false);
        }

        /// <summary>
        /// OnClickSendMessages already closes the panel, so this close only repeats the same
        /// clearing.
        /// </summary>
        private void OnSendClick()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            OnClickSendMessages();
            SetActive(false);
        }

        /// <summary>
        /// Empty text disables sending. Text longer than 255 characters is cut to its first 255, so
        /// a 300-character entry keeps 255.
        /// </summary>
        public void OnEndEditInputFielfEventHandler(string data)
        {
            if (string.IsNullOrEmpty(data))
            {                
                _buttonMessage.interactable = false;
            }
            else
            {
                _buttonMessage.interactable = true;

                if (data.Length > 255)
                    _inputField.text = data.Remove(255);
            }
        }
        private void OnClickSendMessages()
        {
            Send();
            SetActive(false);
        }

        private void Send()
        {
            if (string.IsNullOrEmpty(_inputField.text))
                return;

            List<string> _idList = new List<string>();

            // Outside reply mode the recipients are the friend panels the messages popup holds in
            // friendsToRemove; in reply mode the only recipient is its replyId.
            if (!((MessagesPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_MESSAGES)).isReply)
            {
                List<FriendsPanel> _listMessageFriendsToRemove = ((MessagesPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_MESSAGES)).friendsToRemove;
                for (int i = 0; i < _listMessageFriendsToRemove.Count; i++)
                {
                    _idList.Add(_listMessageFriendsToRemove[i].GetIdCache());
                }
            }
            else
            {
                _idList.Add(((MessagesPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_MESSAGES)).replyId);
            }

            // The message goes out with WAITING status, the current server time and the typed
            // text, with the other string fields empty.
            MM_Client.NetworkManager.Request_SendDirectMessage(_idList,
                new GlobalDirectMessage("", Enumerators.GlobalMessageType.DIRECT_MESSAGE,
                Enumerators.GlobalMessageStatus.WAITING, MM_Client.TimerManager.ServerTime, "", _inputField.text, "", false));

            // The confirmation shows right after the request is issued, without waiting for a
            // reply, and the friends selected in the messages popup are deselected.
            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_INFORMATION);
            ((InformationPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_INFORMATION)).SetCaller(InformationPopUp.CallerType.NONE);
            ((MessagesPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_MESSAGES)).DeselectFriends();
            ((InformationPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_INFORMATION)).SetTextMessage("Message was sent");
        }

        private void ClearWindowDate()
        {
            _reciver.text = string.Empty;
            _inputField.text = string.Empty;
            _idCache = string.Empty;
            _buttonMessage.interactable = false;
            ((MessagesPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_MESSAGES)).SetReply(false);
        }

        /// <summary>
        /// Only fills the recipient label and cached id; it does not open the panel.
        /// </summary>
        public void SetDataToPanel(string id, string name)
        {
            _reciver.text = name;
            _idCache = id;
        }

        public GameObject GetPanel()
        {
            return _selfPanel;
        }
    }
}
