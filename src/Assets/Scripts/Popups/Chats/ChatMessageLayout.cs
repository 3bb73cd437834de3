/*
 * Shows one received chat message in an expanded panel with text and a relative "how long ago"
 * label. The constructor looks up child widgets by name, wires the close button and starts hidden.
 * Hiding, whether from the close button or from outside, always blanks both text fields, so
 * UpdatePanelDate must be called after each SetActive(true) to fill it again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace CockFighter.Client
{
    public class ChatMessageLayout
    {
        private GameObject _selfPanel;

        private Text _textMessage;
        private Text _textTime;
        private Button _closeButton;

        public ChatMessageLayout(Transform panel)
        {
            _selfPanel = panel.gameObject;

            _textMessage = panel.Find("Text_Message").GetComponent<Text>();
            _textTime = panel.Find("Text_Time").GetComponent<Text>();
            _closeButton = panel.Find("Button_Close").GetComponent<Button>();

            // Existing listeners are dropped first, so building a second layout over the same
            // panel does not leave two handlers on the button.
            _closeButton.onClick.RemoveAllListeners();
            _closeButton.onClick.AddListener(OnCloseButtonClickEventHandler);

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

        /// <summary>
        /// The time label is built from the whole days, hours and minutes between server time and
        /// the message time. For 1 day 2 hours 5 minutes it reads "1d 2h 5m  ago". For 3 hours and
        /// 0 minutes it reads "3h 0 ago".
        /// </summary>
        public void UpdatePanelDate(string message, DateTime time)
        {
            _textMessage.text = message;

            // updating _textTime.text
            TimeSpan howLongWasForm = MM_Client.TimerManager.ServerTime - time;

            string durationDay = howLongWasForm.Days != 0 ? howLongWasForm.Days + "d " : string.Empty;
            string durationHour = howLongWasForm.Hours != 0 ? howLongWasForm.Hours + "h " : string.Empty;

            int denny = howLongWasForm.Minutes;

            // A message stamped slightly after server time gives negative minutes, which are
            // clamped to 0. Days and hours are not clamped.
            if (denny < 0)
            {
                denny = 0;
            }

            // Zero minutes becomes "0" rather than empty, so the minutes part is always present in
            // the label.
            string durationMin = denny != 0 ? denny + "m " : "0";
            _textTime.text = durationDay + durationHour + durationMin +
                             ((string.IsNullOrEmpty(durationDay) && string.IsNullOrEmpty(durationHour) && string.IsNullOrEmpty(durationMin)) ? string.Empty : " ago");
        }

        private void ClearPanel()
        {
            _textMessage.text = string.Empty;
            _textTime.text = string.Empty;
        }
    }
}
