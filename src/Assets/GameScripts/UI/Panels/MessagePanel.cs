/*
 * Wraps one row of the messages list. It binds a message's id, type and status to the row's icon,
 * unread indicators, age, title and description, and it routes clicks on the row and on its
 * selection toggle to the messages popup and other popups. UpdateMessageData must run before
 * OpenMsg or DeleteMsg, because both look the message up by the id it caches. Opening a message
 * reports it as read when it is waiting or updated, shows a popup chosen by the message type, and
 * then asks the messages popup to refresh. The toggle feeds that popup's remove list, and
 * ClearData or DeleteMsg put the row back into an unused state.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


namespace CockFighter.Client
{
    public class MessagePanel
    {
        /// <summary>
        /// The row's icon, whose sprite is replaced on every UpdateMessageData call.
        /// </summary>
        private Image _imageMessageIcon;
        private Image _imageColonyWestworeIcon;
        /// <summary>
        /// _msgPanel is the row's root object; the yellow cloud marks an updated message and the
        /// yellow point a waiting one.
        /// </summary>
        private GameObject _msgPanel, _imageYellowCloud, _imageYellowPoint;
        private Text _textTime, _textTitle, _textDescription;
        private Toggle _toggleSelection;

        /// <summary>
        /// Only SetFriendship and GetIsFriendButtonValue touch this flag here.
        /// </summary>
        public bool _isFriend;
        /// <summary>
        /// True once UpdateMessageData has bound a message, false again after ClearData.
        /// </summary>
        public bool _isInUsed;

        /// <summary>
        /// Id of the bound message; OpenMsg and DeleteMsg use it as their lookup key, and ClearData
        /// empties it.
        /// </summary>
        private string _messageIdCache;
        /// <summary>
        /// Chooses the OpenMsg branch; ClearData does not reset it, so it keeps the last bound type
        /// until the next UpdateMessageData.
        /// </summary>
        private Enumerators.GlobalMessageType _messageType;

        /// <summary>
        /// Looks up every child widget by its path under the row, so renaming or moving a child in
        /// the prefab makes that Find return null and the GetComponent call after it fail.
        /// </summary>
        public MessagePanel(GameObject MessagePanel)
        {
            _msgPanel = MessagePanel;

            // Existing listeners are removed first, so building a second MessagePanel over the
            // same object leaves the row button with only one OpenMsg handler.
            Button btn1 = _msgPanel.GetComponent<Button>();
            btn1.onClick.RemoveAllListeners();
            btn1.onClick.AddListener(() => OpenMsg());

            _imageMessageIcon = MessagePanel.transform.Find("Image_BlueBackSmallmage/Image_MessageIcon").GetComponent<Image>();
            _imageColonyWestworeIcon = MessagePanel.transform.Find("Image_BlueBackInfo/Image_ColonyWestworeIcon").GetComponent<Image>();
            _imageYellowCloud = MessagePanel.transform.Find("Image_BlueBackInfo/Image_YellowCloud").gameObject;
            _imageYellowPoint = MessagePanel.transform.Find("Image_BlueBackInfo/Image_YellowPoint").gameObject;
            _textTime = MessagePanel.transform.Find("Image_BlueBackInfo/Text_Time").GetComponent<Text>();
            _textTitle = MessagePanel.transform.Find("Image_BlueBackInfo/Text_Title").GetComponent<Text>();
            _textDescription = MessagePanel.transform.Find("Image_BlueBackInfo/Text_Description").GetComponent<Text>();
            _toggleSelection = MessagePanel.transform.Find("Toggle_Selection").GetComponent<Toggle>();

            // The toggle is switched off before the listener is attached, so construction itself
            // never calls OnSelectMessage.
            _toggleSelection.isOn = false;
            _toggleSelection.onValueChanged.AddListener(OnSelectMessage);
        }

        /// <summary>
        /// Toggle callback: turning the toggle on plays a navigation sound and passes true with
        /// this row to the messages popup's remove list; turning it off plays the cancel sound and
        /// passes false.
        /// </summary>
        public void OnSelectMessage(bool isSelect)
        {
            if (isSelect)
            {
                MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);
                ((MessagesPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_MESSAGES)).AddMessageToRemoveList(this, true);
            }
            else
            {
                MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation);
                ((MessagesPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_MESSAGES)).AddMessageToRemoveList(this, false);
            }
        }

        /// <summary>
        /// Setting isOn to false fires the toggle's onValueChanged only if it was on, so a selected
        /// row also gets OnSelectMessage(false); an unselected row gets no callback.
        /// </summary>
        public void Deselect()
        {
            _toggleSelection.isOn = false;
        }

        /// <summary>
        /// Hides the row, removes the bound message from the shared message pack and then clears
        /// the row, in that order, because ClearData empties the id that the lookup needs.
        /// </summary>
        public void DeleteMsg()
        {
            _msgPanel.SetActive(false); 
            // Passes the first pack message whose gmMessageId equals the cached id; FirstOrDefault
            // gives null when none matches.
            MM_Client.DataManager.GetData.globalMassagesPack.RemoveMessage(MM_Client.DataManager.GetData.globalMassagesPack.packOfGlobalMessages.FirstOrDefault(x => x.gmMessageId == _messageIdCache));
            ClearData();
        }

        /// <summary>
        /// Row click handler. Every branch fetches the message again by the cached id and casts it
        /// to the type it needs; a branch that returns early also skips the list refresh at the
        /// end.
        /// </summary>
        private void OpenMsg()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1);

            GlobalMessage currentMessage = MM_Client.DataManager.GetData.globalMassagesPack.GetMessageById(_messageIdCache);
            // Only WAITING and UPDATED messages are reported to the server as read; other statuses
            // go straight to the popup logic.
            if (currentMessage.status == Enumerators.GlobalMessageStatus.WAITING || currentMessage.status == Enumerators.GlobalMessageStatus.UPDATED)
            {
                // set Global Msg Was Read
                MM_Client.NetworkManager.Request_GlobalMsgWasRead(_messageIdCache, 0);
            }

            switch (_messageType)
            {
                // Passes the message id and chat id to the fight invite popup, shows it and hides
                // the messages popup.
                case Enumerators.GlobalMessageType.CHALENGE_INVITE:
                    {
                        GlobalInviteMessage message = MM_Client.DataManager.GetData.globalMassagesPack.GetMessageById(this._messageIdCache) as GlobalInviteMessage;
                        // A message that is missing or is not a GlobalInviteMessage ends the click
                        // here.
                        if (null == message)
                            return;

                        ((InviteAFightChatSystemPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_INVITE_A_FIGHT_CHAT_SYSTEM)).SetMsgId(message.gmMessageId, message.chatId);
                        MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_INVITE_A_FIGHT_CHAT_SYSTEM);
                        MM_Client.UIManager.HidePopup(Enumerators.UIElementEnum.POPUP_MESSAGES);
                    }
                    break;
                // Direct messages open inside the messages popup itself, so that popup stays
                // visible.
                case Enumerators.GlobalMessageType.DIRECT_MESSAGE:
                    {
                        GlobalDirectMessage message = MM_Client.DataManager.GetData.globalMassagesPack.GetMessageById(this._messageIdCache) as GlobalDirectMessage;
                        if (null == message)
                            return;
                        ((MessagesPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_MESSAGES)).OpenDirectMessage(true,
                                                                                                                                        message.messageDate,
                                                                                                                                        message.messageTitle,
                                                                                                                                        message.messageData,
                                                                                                                                        message.sender,
                                                                                                                                        false,
                                                                                                                                        message.senderId);
                    }
                    break;
                // Both system types open in the same viewer as direct messages, but pass
                // message.data where direct messages pass the sender, true for the sixth argument,
                // and an empty sender id.
                case Enumerators.GlobalMessageType.SYSTEM:
                case Enumerators.GlobalMessageType.SYSTEM_NOTIFICATION:
                    {
                        SystemNotificationMessage message = MM_Client.DataManager.GetData.globalMassagesPack.GetMessageById(this._messageIdCache) as SystemNotificationMessage;
                        if (null == message)
                            return;
                        ((MessagesPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_MESSAGES)).OpenDirectMessage(true,
                                                                                                                                        message.messageDate,
                                                                                                                                        message.messageTitle,
                                                                                                                                        message.messageData, message.data,
                                                                                                                                        true,
                                                                                                                                        string.Empty);
                    }
                    break;
                // The information popup is shown without hiding the messages popup, and it is
                // given the FIGHT_PROGRAM caller type and the message id.
                case Enumerators.GlobalMessageType.SHARE_FIGHT_PROGRAM:
                    {
                        ShareFightProgramMessage message = MM_Client.DataManager.GetData.globalMassagesPack.GetMessageById(this._messageIdCache) as ShareFightProgramMessage;
                        if (null == message)
                            return;
                        ((InformationPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_INFORMATION)).SetCaller(InformationPopUp.CallerType.FIGHT_PROGRAM);
                        ((InformationPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_INFORMATION)).SetTextMessage("You got a Fight Program from " + message.senderName);
                        ((InformationPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_INFORMATION)).SetMsgId(message.gmMessageId);
                        MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_INFORMATION);
                    }
                    break;
                // Challenge results, colony title results and tournament round results all fill
                // the sponsorship and results window and swap it in for the messages popup.
                case Enumerators.GlobalMessageType.CHALENGE_RESULT:
                    {
                        GlobalInviteResult message = MM_Client.DataManager.GetData.globalMassagesPack.GetMessageById(this._messageIdCache) as GlobalInviteResult;
                        if (null == message)
                            return;
                        ((SponsorshipAndResultsFightPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_SPONSORSHIP_AND_RESULTS_FIGHT)).UpdateWindowData(message);
                        MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_SPONSORSHIP_AND_RESULTS_FIGHT);
                        MM_Client.UIManager.HidePopup(Enumerators.UIElementEnum.POPUP_MESSAGES);
                    }
                    break;
                // Same window as a challenge result, but the type is passed as well so
                // UpdateWindowData gets the colony title case.
                case Enumerators.GlobalMessageType.COLONY_TITLE_FIGHT_RESULT:
                    {
                        GlobalInviteResult message = MM_Client.DataManager.GetData.globalMassagesPack.GetMessageById(this._messageIdCache) as GlobalInviteResult;
                        if (null == message)
                            return;
                        ((SponsorshipAndResultsFightPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_SPONSORSHIP_AND_RESULTS_FIGHT)).UpdateWindowData(message, Enumerators.GlobalMessageType.COLONY_TITLE_FIGHT_RESULT);
                        MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_SPONSORSHIP_AND_RESULTS_FIGHT);
                        MM_Client.UIManager.HidePopup(Enumerators.UIElementEnum.POPUP_MESSAGES);
                    }
                    break;
                // Uses the TurnamentRoundResult overload of UpdateWindowData.
                case Enumerators.GlobalMessageType.TURNAMENT_ROUND_RESULT:
                    {
                        TurnamentRoundResult message = MM_Client.DataManager.GetData.globalMassagesPack.GetMessageById(this._messageIdCache) as TurnamentRoundResult;
                        if (null == message)
                            return;
                        ((SponsorshipAndResultsFightPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_SPONSORSHIP_AND_RESULTS_FIGHT)).UpdateWindowData(message);
                        MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_SPONSORSHIP_AND_RESULTS_FIGHT);
                        MM_Client.UIManager.HidePopup(Enumerators.UIElementEnum.POPUP_MESSAGES);
                    }
                    break;
                // A friend request opens the information popup only for WAITING, VIEWED, UNDEFINED
                // or REJECTED; for ACCEPTED or UPDATED the click does nothing but refresh the
                // list.
                case Enumerators.GlobalMessageType.FRIENDSHIP_REQUEST:
                    {
                        GlobalMessage message = MM_Client.DataManager.GetData.globalMassagesPack.GetMessageById(this._messageIdCache);

                        InviteFriendRequest inviteFriendRequest = (InviteFriendRequest)message;
                        if (null == inviteFriendRequest)
                            return;

                        if (message.status == Enumerators.GlobalMessageStatus.WAITING ||
                            message.status == Enumerators.GlobalMessageStatus.VIEWED ||
                            message.status == Enumerators.GlobalMessageStatus.UNDEFINED ||
                            message.status == Enumerators.GlobalMessageStatus.REJECTED)
                        {
                            ((InformationPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_INFORMATION)).SetCaller(InformationPopUp.CallerType.FRIENDSHIP);
                            ((InformationPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_INFORMATION)).SetTextMessage("You got a friend request " + inviteFriendRequest.messageData);
                            ((InformationPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_INFORMATION)).SetMsgId(inviteFriendRequest.gmMessageId);
                            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_INFORMATION);
                        }
                    }
                    break;
                // The wager page opens only for WAITING, VIEWED or UNDEFINED, and replaces the
                // messages popup; other statuses fall through to the refresh.
                case Enumerators.GlobalMessageType.TOURNAMENT_WAGER_RESULT:
                    {
                        TournamentWagerResultMessage message = (TournamentWagerResultMessage)MM_Client.DataManager.GetData.globalMassagesPack.GetMessageById(this._messageIdCache);
                        if (null == message)
                            return;

                        if (message.status == Enumerators.GlobalMessageStatus.WAITING ||
                            message.status == Enumerators.GlobalMessageStatus.VIEWED ||
                            message.status == Enumerators.GlobalMessageStatus.UNDEFINED)
                        {
                            ((WagerMessagePage)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.PAGE_WAGER_MESSAGE)).UpdateWindowData(message, true);

                            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.PAGE_WAGER_MESSAGE);
                            MM_Client.UIManager.HidePopup(Enumerators.UIElementEnum.POPUP_MESSAGES);
                        }
                    }
                    break;
                // Unlisted types open nothing. They still reach the UpdateMessages(null) refresh
                // after the switch, which every branch reaches unless it returned early.
                default:
                    break;
            }
            ((MessagesPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_MESSAGES)).UpdateMessages(null);
        }

        /// <summary>
        /// Stores the flag that GetIsFriendButtonValue returns; nothing else in this class reads
        /// it.
        /// </summary>
        public void SetFriendship(bool isFriend)
        {
            _isFriend = isFriend;
        }

        public bool GetIsFriendButtonValue()
        {
            return _isFriend;
        }

        /// <summary>
        /// When shown, the row is moved to first in its parent's child order, so the row shown most
        /// recently sits at the top of the sibling list.
        /// </summary>
        public void SetActive(bool value)
        {
            _msgPanel.SetActive(value);
            if (value)
                _msgPanel.transform.SetAsFirstSibling();
        }

        /// <summary>
        /// Binds one message to the row and caches its id and type for later clicks.
        /// </summary>
        public void UpdateMessageData(string messageIdCache, string title, string description, DateTime messageTime, Enumerators.GlobalMessageType type, Enumerators.GlobalMessageStatus status, Sprite newSprite)
        {
            // If the row was selected, resetting the toggle fires OnSelectMessage(false), which
            // plays the cancel sound and reports the row to the remove list with false.
            _toggleSelection.isOn = false;
            _imageMessageIcon.sprite = newSprite;
            // WAITING shows the point only, UPDATED the cloud only, and ACCEPTED, REJECTED or
            // VIEWED neither; any other status leaves both indicators as they were last set.
            switch (status)
            {
                case Enumerators.GlobalMessageStatus.WAITING:
                    _imageYellowCloud.SetActive(false);
                    _imageYellowPoint.SetActive(true);
                    break;
                case Enumerators.GlobalMessageStatus.UPDATED:
                    _imageYellowCloud.SetActive(true);
                    _imageYellowPoint.SetActive(false);
                    break;
                case Enumerators.GlobalMessageStatus.ACCEPTED:
                case Enumerators.GlobalMessageStatus.REJECTED:
                case Enumerators.GlobalMessageStatus.VIEWED:
                    _imageYellowCloud.SetActive(false);
                    _imageYellowPoint.SetActive(false);
                    break;
            }
            _isInUsed = true;
            // Age is server time minus message time. Whole hours come from TotalHours truncated,
            // and minutes from the Minutes component (0–59). For example, 90 minutes gives "1h ",
            // "30m " and then "1h 30m  ago".
            TimeSpan result = (MM_Client.TimerManager.ServerTime - messageTime);
            int totalHours = (int)result.TotalHours;
            // Zero parts are dropped: exactly 2 hours gives "2h  ago", and 45 minutes gives "45m
            // ago".
            string hours = totalHours == 0 ? string.Empty : totalHours + "h ";
            string min = result.Minutes == 0 ? string.Empty : result.Minutes + "m ";

            string Astatus = hours +""+ min + " ago";
            // Anything under one minute, and so also a message time later than server time, reads
            // "Now".
            if (result.TotalMinutes < 1)
            {
                Astatus = "Now";
            }
            _textTime.text = Astatus;
            _textTitle.text = title;
            // A direct message shows its sender in cyan rich text instead of a description, looked
            // up through PlayerManager's player data rather than DataManager.
            if (type == Enumerators.GlobalMessageType.DIRECT_MESSAGE)
            {
                GlobalDirectMessage directMessage = MM_Client.PlayerManager.GetPlayerData.globalMassagesPack.GetMessageById(messageIdCache) as GlobalDirectMessage;
                _textDescription.text = "<color=#00ffffff>" + directMessage.sender + "</color>";
            }
            else
            {
                // Descriptions of 24 characters or more are cut to 20 characters plus "..."; a
                // 23-character description is shown whole.
                _textDescription.text = description.Length > 23 ? description.Substring(0, 20) + "..." : description;
            }

            // The id and type are stored last, after the lookup above, which used the
            // messageIdCache argument rather than this field.
            _messageIdCache = messageIdCache;
            _messageType = type;
        }

        /// <summary>
        /// Empties the texts and the id and marks the row unused; the icon, indicators, toggle and
        /// message type keep their values.
        /// </summary>
        public void ClearData()
        {
            _textTime.text = string.Empty;
            _textTitle.text = string.Empty;
            _textDescription.text = string.Empty;
            _messageIdCache = string.Empty;
            _isInUsed = false;
        }

        public string GetIdCache()
        {
            return _messageIdCache;
        }

        public Enumerators.GlobalMessageType GetMessageType()
        {
            return _messageType;
        }

        /// <summary>
        /// Places the row at a given index among its siblings; SetActive(true) moves it back to
        /// index 0.
        /// </summary>
        public void SetMSGPanelSibling(int value)
        {
            _msgPanel.transform.SetSiblingIndex(value);
        }
    }

}
