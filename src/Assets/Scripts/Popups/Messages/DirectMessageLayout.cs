/*
 * Shows a direct message in full, with title, sender, text, relative time and a reply button.
 * UpdatePanelDate fills the fields and caches the sender's name and id for replying. Reply turns
 * on the button's click animation and then waits 0.2 seconds on a timer. After that the
 * send-message panel opens with the cached sender, and this layout hides and clears itself.
 * Dispose cancels that pending timer.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace CockFighter.Client
{
    public class DirectMessageLayout
    {
        private GameObject _selfPanel;

        private Text _textTitle;
        private Text _textMessage;
        private Text _textTime;
        private Text _textSender;
        private Button _closeButton;
        private Button _buttonReply;
        private string _oppName;
        private string _oppId;

        public DirectMessageLayout(Transform panel)
        {
            _selfPanel = panel.gameObject;

            _textTitle = panel.Find("Text_Title").GetComponent<Text>();
            _textMessage = panel.Find("Text_Message").GetComponent<Text>();
            _textSender = panel.Find("Text_From").GetComponent<Text>();
            _textTime = panel.Find("Text_Time").GetComponent<Text>();
            _closeButton = panel.Find("Button_Close").GetComponent<Button>();
            _buttonReply = panel.Find("Button_Reply").GetComponent<Button>();
            // The click animation starts disabled. OnClickReply enables it only when the reply is
            // actually pressed.
            _buttonReply.GetComponent<ButtonClickAnim>().enabled = false;

            _closeButton.onClick.RemoveAllListeners();
            _closeButton.onClick.AddListener(OnCloseButtonClickEventHandler);

            _buttonReply.onClick.RemoveAllListeners();
            _buttonReply.onClick.AddListener(OnClickReply);

            SetActive(false);
        }

        private void OnCloseButtonClickEventHandler()
        {
            SetActive(false);
        }

        public void SetActive(bool value)
        {
            _selfPanel.SetActive(value);

            if (!value)
                ClearPanel();
        }

        public void UpdatePanelDate(string title, string message, DateTime time, string senderName, string id)
        {
            _textTitle.text = title;

            // hiding the 'FROM' word
            var crabs = title;
            // Replace removes every occurrence of "FROM" in the title, not just the first one. For
            // example, "MESSAGE FROM X" becomes "MESSAGE  X".
            if (crabs.Contains("FROM"))
            {
                 _textTitle.text = _textTitle.text.Replace("FROM", string.Empty);
            }

            _textMessage.text = message;

            // updating _textTime.text
            TimeSpan howLongWasForm = MM_Client.TimerManager.ServerTime - time;

            // For 2 hours 30 minutes the label reads "2h 30m  ago". With all parts zero it stays
            // empty.
            string durationDay = howLongWasForm.Days != 0 ? howLongWasForm.Days + "d " : string.Empty;
            string durationHour = howLongWasForm.Hours != 0 ? howLongWasForm.Hours + "h " : string.Empty;
            string durationMin = howLongWasForm.Minutes != 0 ? howLongWasForm.Minutes + "m " : string.Empty;

            _textTime.text = durationDay + durationHour + durationMin +
                             ((string.IsNullOrEmpty(durationDay) && string.IsNullOrEmpty(durationHour) && string.IsNullOrEmpty(durationMin)) ? string.Empty : " ago");
            // Negative minutes mean the message time is ahead of server time, and the label is
            // then replaced with "Now".
            if (howLongWasForm.Minutes < 0)
            {
                _textTime.text = "Now";
            }
            _textSender.text = "From: " + senderName;
            // These cached values are what the delayed reply passes to the messages popup.
            _oppName = senderName;
            _oppId = id;
        }

        private void ClearPanel()
        {
            _textTitle.text = string.Empty;
            _textMessage.text = string.Empty;
            _textTime.text = string.Empty;
            _textSender.text = string.Empty;
            _oppName = string.Empty;
            _oppId = string.Empty;
        }

        /// <summary>
        /// Lets the caller hide the reply option, for example for messages that should not be
        /// answered.
        /// </summary>
        public void SetReplyActive(bool state)
        {
            _buttonReply.gameObject.SetActive(state);
        }

        /// <summary>
        /// The 0.2 second timer lets the click animation play before the send panel opens.
        /// </summary>
        private void OnClickReply()
        {         
            _buttonReply.GetComponent<ButtonClickAnim>().enabled = true;
            MM_Client.TimerManager.AddTimer(OnClickReplyCont, null, 0.2f);  
        }

        /// <summary>
        /// OpenSendMessagePanel reads the sender's id and name before SetActive(false) clears them,
        /// so the order matters.
        /// </summary>
        private void OnClickReplyCont(object[] param)
        {          
                ((MessagesPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_MESSAGES)).OpenSendMessagePanel(_oppId, _oppName);
            SetActive(false);
        }

        //safety callback stop thing
        public void Dispose()
        {
            MM_Client.TimerManager.StopTimer(OnClickReplyCont);
        }
    }
}
