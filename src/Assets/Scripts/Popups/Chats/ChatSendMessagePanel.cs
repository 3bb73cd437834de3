/*
 * Controls the compose window used to send a chat message. SetDataToPanel stores the chat id and
 * the opponent id. The input field turns the send button on once it has non-empty text and trims
 * the text to 255 characters. Send passes both ids and the text to the network manager, then
 * closes. Hiding always disables the button and clears the label, the input and the chat id.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CockFighter.Client
{
    public class ChatSendMessagePanel
    {
        private GameObject _selfPanel;

        private Button _closeButton;
        private Button _buttonMessage;

        private InputField _inputField;

        private Text _reciver;

        /// <summary>
        /// Public and set by SetDataToPanel. Send passes it as the chat identifier. It is blanked
        /// whenever the panel is hidden.
        /// </summary>
        public string _idCache;
        public string _idOpponent;

        public ChatSendMessagePanel(Transform panel)
        {
            _selfPanel = panel.gameObject;

            _closeButton = panel.Find("Button_Close").GetComponent<Button>();
            _buttonMessage = panel.Find("Button_Message").GetComponent<Button>();

            _inputField = panel.transform.Find("InputField").GetComponent<InputField>();

            _reciver = panel.transform.Find("Text_Send_To").GetComponent<Text>();

            _closeButton.onClick.RemoveAllListeners();
            _closeButton.onClick.AddListener(OnCloseButtonClickEventHandler);

            // The send button starts non-interactable and becomes usable only through the end-edit
            // handler, once the field holds text.
            _buttonMessage.onClick.AddListener(OnSendClick);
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
        /// OnClickSendMessages also hides the panel, so the hide here runs a second time on an
        /// already cleared window.
        /// </summary>
        private void OnSendClick()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
            OnClickSendMessages();
            SetActive(false);
        }

        /// <summary>
        /// This runs when editing ends, not on every keystroke. An empty or null result disables
        /// sending, so text cleared by the user cannot be sent.
        /// </summary>
        public void OnEndEditInputFielfEventHandler(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                _buttonMessage.interactable = false;
                return;
            }

            _buttonMessage.interactable = true;
           
            // Remove(255) keeps the first 255 characters. A 300-character entry becomes 255
            // characters.
            if (data.Length > 255)
            {
                _inputField.text = data.Remove(255);
            }
                
        }

        /// <summary>
        /// Send must run before the hide, because hiding clears the input field and the chat id
        /// that Send reads.
        /// </summary>
        private void OnClickSendMessages()
        {
            Send();
            SetActive(false);
        }

        private void Send()
        {
            MM_Client.NetworkManager.RequestSendChatMsg(_idCache, _inputField.text, _idOpponent);
            ((InviteAFightChatSystemPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_INVITE_A_FIGHT_CHAT_SYSTEM)).DeactivateSendMessagePanel();
        }

        /// <summary>
        /// The opponent id is not touched here and keeps its last value until SetDataToPanel runs
        /// again.
        /// </summary>
        private void ClearWindowDate()
        {
            _buttonMessage.interactable = false;

            _reciver.text = string.Empty;
            _inputField.text = string.Empty;
            _idCache = string.Empty;
        }

        /// <summary>
        /// The receiver label is blanked rather than filled. The name argument is not used by this
        /// method.
        /// </summary>
        public void SetDataToPanel(string idChat, string idOpponent, string name)
        {
            _reciver.text = string.Empty;
            _idCache = idChat;
            _idOpponent = idOpponent;
        }
    }
}
