/*
 * Shows one row in the chat message list. The row displays a relative time and the message text,
 * and on click opens the full message in the invite-a-fight chat popup. UpdateMessageData shows
 * the row, caches the id, text and time, and sets the usage flags. Clear hides the row and resets
 * them. The cached text and time are what the click handler later passes on.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace CockFighter.Client
{
    public class ChatMessagePanel
    {
        private GameObject _selfPanel;

        private Text _textTime;
        private Text _textMessage;
        private Button _buttonMessage;

        //cache
        private string _msgIdCache;
        private string _textCache;
        private DateTime _dateTimeCache;
        /// <summary>
        /// Set only by UpdateMessageData and Clear. This lets the owner tell occupied rows from
        /// free ones in a pool.
        /// </summary>
        public bool IsInUse { get; set; }

        public bool IsPlayersMsg { get; set; }

        public ChatMessagePanel(GameObject MessagePanel)
        {
            _selfPanel = MessagePanel;
            _buttonMessage = MessagePanel.GetComponent<Button>();
            _textTime = MessagePanel.transform.Find("Text_Time").GetComponent<Text>();
            _textMessage = MessagePanel.transform.Find("Text_Message").GetComponent<Text>();

            _buttonMessage.onClick.RemoveAllListeners();
            _buttonMessage.onClick.AddListener(OnClickedPanelEventHandler);

            SetActive(false);
        }

        /// <summary>
        /// The row is shown directly without SetActive, so calling this does not move it to the top
        /// of its siblings.
        /// </summary>
        public void UpdateMessageData(string msgId, DateTime messageTime, string message, bool isInUse, bool isPlayersMsg)
        {
            _selfPanel.SetActive(true);

            _msgIdCache = msgId;
            _textCache = message;
            _dateTimeCache = messageTime;

            TimeSpan howLongWasForm = MM_Client.TimerManager.ServerTime - messageTime;

            string durationDay = howLongWasForm.Days != 0 ? howLongWasForm.Days + " d " : string.Empty;
            string durationHour = howLongWasForm.Hours != 0 ? howLongWasForm.Hours + " h " : string.Empty;
            string durationMin = howLongWasForm.Minutes != 0 ? howLongWasForm.Minutes + " m " : string.Empty;
            // The word "ago" is added only when at least one of days, hours or minutes is nonzero.
            string durationWard = (howLongWasForm.Days == 0 && howLongWasForm.Hours == 0 && howLongWasForm.Minutes == 0) ? string.Empty : "ago";

            _textTime.text = durationDay + durationHour + durationMin + durationWard;

            // Less than a minute of difference leaves every part empty, so the label falls back to
            // "Now". For example, 40 seconds shows "Now", while 1 hour 5 minutes shows "1 h 5 m
            // ago".
            if (_textTime != null && string.IsNullOrEmpty(_textTime.text))
            {
                _textTime.text = "Now";
            }
            _textMessage.text = message;

            IsInUse = isInUse;

            IsPlayersMsg = isPlayersMsg;
        }

        /// <summary>
        /// Making the row active also moves it to the first sibling, so in a layout group the most
        /// recently activated row is drawn first.
        /// </summary>
        public void SetActive(bool isOn)
        {
            _selfPanel.SetActive(isOn);

            if (isOn)
            {
                _selfPanel.transform.SetAsFirstSibling();
            }     
        }

        /// <summary>
        /// An empty string is passed as the first argument, together with the cached text and time
        /// of this row.
        /// </summary>
        private void OnClickedPanelEventHandler()
        {
            ((InviteAFightChatSystemPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_INVITE_A_FIGHT_CHAT_SYSTEM)).UpdateMessageLayout(
                string.Empty, 
                _textCache, 
                _dateTimeCache
            );
        }

        /// <summary>
        /// The message id and time caches are not reset here. Only the text cache is blanked.
        /// </summary>
        public void Clear()
        {
            _selfPanel.SetActive(false);
            _textCache = string.Empty;
            IsInUse = false;
            IsPlayersMsg = false;

            _textTime.text = string.Empty;
            _textMessage.text = string.Empty;
        }
    }
}
