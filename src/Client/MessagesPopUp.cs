/*
 * Drives the in-game messaging popup, which has a message list and a friends list that share one
 * trash toggle and a send panel. Init looks up the scene objects once, turns the existing child
 * rows into pooled panels, and ends by hiding the page. Show subscribes to network and
 * player-manager events and fills the message rows. Hide and Dispose unsubscribe. Server replies
 * come back through those events and fill or reuse pooled rows, so each Show must be paired with a
 * Hide, since adding a handler twice makes it fire twice. _openedPanelType records which list is
 * open, and DeleteMessages uses it to choose what it deletes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CockFighter.Client
{
    public class MessagesPopUp : UIElement
    {
        private GameObject _canvas;
        private GameObject _page;
        private GameObject _panelFriendsAll;
        private GameObject _panelMessagesAll;
        private GameObject _messagesPrefab;
        private GameObject _playersPrefab;
        private Transform _messageHolder;
        private Transform _playersHolder;
        private Toggle _toggleTrash;
        private Button _buttonInviteAFight;
        private Button _buttonClosePopup;
        private Button _buttonNewMsg;

        /// <summary>
        /// Rows the user has marked, filled through AddMessageToRemoveList and
        /// AddFriendToRemoveList and emptied by DeleteMessages, OpenSendMessagePanel and
        /// DeselectFriends.
        /// </summary>
        public List<MessagePanel> messagesToRemove = new List<MessagePanel>();
        public List<FriendsPanel> friendsToRemove = new List<FriendsPanel>();
        /// <summary>
        /// Pools of row wrappers; rows are reused by id or by free slot and are only ever added to,
        /// never removed.
        /// </summary>
        private readonly List<MessagePanel> playerMessages = new List<MessagePanel>();
        private readonly List<FriendsPanel> playerFriendsList = new List<FriendsPanel>();
        /// <summary>
        /// Id buffers filled by DeleteMessages and cleared right after the server request is sent,
        /// so they are empty between deletes.
        /// </summary>
        private readonly List<string> idsToRemove = new List<string>();
        private readonly List<string> playerIdsToRemove = new List<string>();

        private Button _buttonSearchOk;

        private SendMessagePanel _sendMessagePanel;

        private InputField _inputfieldName;

        /// <summary>
        /// Set only by ActivateFriendsPanel: FRIENDS while the friends list is shown, MESSAGES
        /// otherwise.
        /// </summary>
        public Enumerators.MessageOpenedPanelType _openedPanelType;

        /// <summary>
        /// Set by the invite and new-message buttons and passed to every friend row's SetActive; in
        /// SEND_MESSAGE mode, selecting a friend opens the send panel.
        /// </summary>
        public Enumerators.TypeOfMessagePopupAction typeOfAction;

        /// <summary>
        /// Placeholder put into the name field whenever the messages view is shown;
        /// OnEndEditEventHandler treats this text like an empty search.
        /// </summary>
        public const string SEARCH_PLAYER_NAME = "Search player name";

        public bool isReply;
        public string replyId;

        /// <summary>
        /// Hold the last entry of the most recent search result; when several players match, the
        /// later entries overwrite the earlier ones.
        /// </summary>
        public string searchedPlayerId;
        public string searchedPlayerName;

        private DirectMessageLayout _directMessagePanel;

        private MessagePanel _messagePanel;

        private FriendsRequestPanel _friendsRequestPanel;

        private List<Sprite> _messagesIcons;

        /// <summary>
        /// Three decoration rects that _dotsMoover moves along _dotsMovesPoint, advanced once per
        /// Update while the page is active.
        /// </summary>
        private readonly RectTransform[] _imagesDots = new RectTransform[3];

        private readonly Vector2[] _dotsMovesPoint = new[]
        {
            new Vector2(-372, 388), new Vector2(-306, 455.5f), new Vector2(346, 455.5f),
            new Vector2(346, -434), new Vector2(280, -500), new Vector2(-372, -497)
        };

        private RectsMoover _dotsMoover;

        public void Init()
        {
            // Setup root object.
            _canvas = GameObject.Find("Canvas");

            // Setup popup page object.
            _page = Utilites.Find("MessagingPopUp", false);
            // Click animation starts disabled and is switched on only by the first click on the
            // button.
            _buttonInviteAFight = _page.transform.Find("Panel_Right/Button_InviteAFight").GetComponent<Button>();
            _buttonInviteAFight.GetComponent<ButtonClickAnim>().enabled = false;
            _buttonClosePopup = _page.transform.Find("Panel_Right/Button_ClosePopup").GetComponent<Button>();
            _buttonSearchOk = _page.transform.Find("Panel_Right/Panel_FriendsAll/Button_Search_Ok")
                .GetComponent<Button>();

            _panelFriendsAll = _page.transform.Find("Panel_Right/Panel_FriendsAll").gameObject;
            _inputfieldName = _page.transform.Find("Panel_Right/Panel_FriendsAll/InputField_Name")
                .GetComponent<InputField>();
            _panelMessagesAll = _page.transform.Find("Panel_Right/ScrollRect_Messages").gameObject;

            _toggleTrash = _page.transform.Find("Panel_Right/Toggle_Trash").GetComponent<Toggle>();

            // Setup message.
            _messageHolder = _page.transform.Find("Panel_Right/ScrollRect_Messages/Panel_Messages");

            _friendsRequestPanel =
                new FriendsRequestPanel(_page.transform.Find("PanelFriendRequest").gameObject);
            
            _friendsRequestPanel.SetActive(false);

            _messagesIcons = new List<Sprite>();

            // Reads one icon from each existing message row, in child order; GetMessageSprite
            // indexes up to 5, so the holder needs at least six children when Init runs.
            for (var i = 0; i < _messageHolder.childCount; i++)
            {
                _messagesIcons.Add(_messageHolder.GetChild(i).Find("Image_BlueBackSmallmage/Image_MessageIcon")
                    .GetComponent<Image>().sprite);
            }

            // Child 0 is kept as the template that OnShowMessagesRequestHandler clones when every
            // pooled row is busy.
            _messagesPrefab = _messageHolder.GetChild(0).gameObject;

            // The rows in the scene become the initial pool and start hidden.
            for (var i = 0; i < _messageHolder.childCount; i++)
            {
                playerMessages.Add(new MessagePanel(_messageHolder.GetChild(i).gameObject));
                playerMessages.LastOrDefault().SetActive(false);
            }

            // Setup players
            _playersHolder = _page.transform.Find("Panel_Right/Panel_FriendsAll/ScrollRect_Friends/Panel_Friends");
            // Child 0 is also the clone template for friend rows when every pooled row is busy.
            _playersPrefab = _playersHolder.GetChild(0).gameObject;

            for (var i = 0; i < _playersHolder.childCount; i++)
            {
                playerFriendsList.Add(new FriendsPanel(_playersHolder.GetChild(i).gameObject));
                playerFriendsList.LastOrDefault().SetActive(false, Enumerators.TypeOfMessagePopupAction.NONE);
            }

            // Setup events.
            _buttonInviteAFight.onClick.AddListener(OnClickInviteAFight);
            
            _toggleTrash.onValueChanged.AddListener(OnTogleTrashOn);
            
            // Committing the name field runs either a friends reload or a player search.
            _inputfieldName.onEndEdit.AddListener(x => OnEndEditEventHandler(x));
            
            // The trash toggle is never made interactable anywhere here; it changes only from
            // code, through the selection methods.
            _toggleTrash.interactable = false;

            _buttonNewMsg = _page.transform.Find("Panel_Right/Button_NewMsg").GetComponent<Button>();

            _buttonNewMsg.GetComponent<ButtonClickAnim>().enabled = false;
            _buttonClosePopup.onClick.AddListener(OnClickClosePopup);
            _buttonNewMsg.onClick.AddListener(OnClickNewMsg);
            _buttonSearchOk.onClick.AddListener(OnOkButtonClick);

            _directMessagePanel = new DirectMessageLayout(_page.transform.Find("Panel_Message"));

            _sendMessagePanel = new SendMessagePanel(_page.transform.Find("Panel_Send_Message"));

            _sendMessagePanel.SetActive(false);

            _imagesDots[0] = _page.transform.Find("Panel_Right/Image_BluePoint").GetComponent<RectTransform>();
            _imagesDots[1] = _page.transform.Find("Panel_Right/Image_BluePoint (2)").GetComponent<RectTransform>();
            _imagesDots[2] = _page.transform.Find("Panel_Right/Image_BluePoint (3)").GetComponent<RectTransform>();

            _dotsMoover = new RectsMoover(_imagesDots, _dotsMovesPoint);

            // The search OK button stays disabled until a search returns at least one player who
            // is not already listed.
            _buttonSearchOk.interactable = false;

            // Leaves the page inactive and hides the direct message panel; the -= calls in Hide do
            // nothing, because no handler is attached yet.
            Hide();
        }

        public void Update()
        {
            // The dots move only while the popup is visible.
            if (_page.activeInHierarchy)
            {
                _dotsMoover.MoveRectsBetweenPoints();
            }
        }

        public void Show()
        {
            // Enable network events.
            MM_Client.NetworkManager.Event_GetFriends += OnShowFriendsEventHandler;
            // Subscriptions last until Hide or Dispose removes them.
            MM_Client.NetworkManager.Event_FindPlayers += OnSearchedUsersEventHandler;
            MM_Client.PlayerManager.AddedNewMessageEvent += UpdateMessages;
            MM_Client.PlayerManager.MessagesRemoved += MessagesRemovedEventHandler;
            MM_Client.NetworkManager.Event_NewChatMsg += UpdateMessages;

            // Pooled rows from the last visit are cleared and hidden before the message list is
            // rebuilt.
            for (int i = 0; i < playerMessages.Count; i++)
            {
                if (playerMessages[i]._isInUsed)
                {
                    playerMessages[i].ClearData();
                    playerMessages[i].SetActive(false);
                }
            }

            _page.SetActive(true);
            // Every Show opens on the messages view.
            ActivateFriendsPanel(false);
            if (!MM_Client.SoundManager.CheckIsMusicPlaying(Enumerators.MusicCode.Workshop_screens))
            {
                MM_Client.SoundManager.PlayMusic(Enumerators.MusicCode.Workshop_screens, true);
            }

            // Fills rows from the cached message pack, so no server request is made here.
            RequestMessages();

            // Checks the music again after 0.5 seconds; Hide and Dispose stop this timer.
            MM_Client.TimerManager.AddTimer(MusicDaley, null, 0.5f);
            _buttonSearchOk.interactable = false;
        }

        private void MusicDaley(object obj)
        {
            if (!MM_Client.SoundManager.CheckIsMusicPlaying(Enumerators.MusicCode.Workshop_screens))
            {
                MM_Client.SoundManager.PlayMusic(Enumerators.MusicCode.Workshop_screens, true);
            }
        }

        public void Hide()
        {
            MM_Client.NetworkManager.Event_GetFriends -= OnShowFriendsEventHandler;
            MM_Client.NetworkManager.Event_FindPlayers -= OnSearchedUsersEventHandler;
            MM_Client.PlayerManager.AddedNewMessageEvent -= UpdateMessages;
            MM_Client.PlayerManager.MessagesRemoved -= MessagesRemovedEventHandler;
            MM_Client.NetworkManager.Event_NewChatMsg -= UpdateMessages;

            MM_Client.TimerManager.StopTimer(MusicDaley);

            // Closes the direct message view and hides its reply control before the page goes
            // inactive.
            OpenDirectMessage(false, MM_Client.TimerManager.ServerTime, string.Empty, string.Empty, string.Empty, true);
            _page.SetActive(false);
        }

        private void OnClickInviteAFight()
        {
            // Invite and new-message differ only in the typeOfAction they set; both clear the
            // reply state and the search text, then open the friends view, which requests the
            // friends list.
            _buttonInviteAFight.GetComponent<ButtonClickAnim>().enabled = true;
            _sendMessagePanel.SetActive(false);
            isReply = false;
            OpenDirectMessage(false, MM_Client.TimerManager.ServerTime, string.Empty, string.Empty, string.Empty, true);
            _inputfieldName.text = string.Empty;
            typeOfAction = Enumerators.TypeOfMessagePopupAction.SEND_FIGHT_INVITE;
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1, false);
            ActivateFriendsPanel(true);
        }

        private void OnClickNewMsg()
        {
            _buttonNewMsg.GetComponent<ButtonClickAnim>().enabled = true;
            _sendMessagePanel.SetActive(false);
            isReply = false;
            OpenDirectMessage(false, MM_Client.TimerManager.ServerTime, string.Empty, string.Empty, string.Empty, true);
            _inputfieldName.text = string.Empty;
            typeOfAction = Enumerators.TypeOfMessagePopupAction.SEND_MESSAGE;
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.NavigationButtonV1, false);
            ActivateFriendsPanel(true);
        }

        /// <summary>
        /// Runs through the EventTrigger that OnTogleTrashOn attaches, and opens the delete
        /// confirmation popup; that popup is shown through UIManager.
        /// </summary>
        private void OnClickDeleteMessages()
        {
            _sendMessagePanel.SetActive(false);
            OpenDirectMessage(false, MM_Client.TimerManager.ServerTime, string.Empty, string.Empty, string.Empty, true);
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation, false);
            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_DELETE_MESSAGE);
        }


        /// <summary>
        /// Closing works in two steps: from the friends view it returns to the message list; from
        /// the message list it resets lastCoordinates and leaves for the globe state.
        /// </summary>
        private void OnClickClosePopup()
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.Cancel_CloseoutNavigation, false);
            if (_panelFriendsAll.activeInHierarchy)
            {
                OpenDirectMessage(false, MM_Client.TimerManager.ServerTime, string.Empty, string.Empty, string.Empty,
                    true);
                _sendMessagePanel.SetActive(false);
                ActivateFriendsPanel(false);
            }
            else
            {
                MM_Client.GameManager.lastCoordinates = Vector3.zero;
                _sendMessagePanel.SetActive(false);
                MM_Client.StateManager.ChangeApplicationState(Enumerators.ApplicationState.STATE_MENU_GLOBE);
            }
        }

        private void OnEndEditEventHandler(string data)
        {
            // The OK button is disabled on every edit; only a search reply can enable it again.
            _buttonSearchOk.interactable = false;
            if (Main.IsUseSever == false)
            {
                return;
            }

            // Input of 255 characters or more is cut to 254: a 300-character name keeps its first
            // 254 characters.
            if (data.Length >= 255)
            {
                data = data.Remove(254);
            }

            // An empty field or the untouched placeholder reloads the friends list instead of
            // searching.
            if (data == string.Empty || data == SEARCH_PLAYER_NAME)
            {
                RequestFriends();
            }
            else
            {
                SearchRequest(data);
            }
        }

        /// <summary>
        /// Same unsubscriptions as Hide, plus disposal of the direct message panel; the page itself
        /// is left as it is.
        /// </summary>
        public void Dispose()
        {
            MM_Client.NetworkManager.Event_GetFriends -= OnShowFriendsEventHandler;
            MM_Client.NetworkManager.Event_FindPlayers -= OnSearchedUsersEventHandler;
            MM_Client.PlayerManager.AddedNewMessageEvent -= UpdateMessages;
            MM_Client.PlayerManager.MessagesRemoved -= MessagesRemovedEventHandler;
            MM_Client.NetworkManager.Event_NewChatMsg -= UpdateMessages;

            MM_Client.TimerManager.StopTimer(MusicDaley);

            _directMessagePanel.Dispose();
        }


        /// <summary>
        /// Keeps the message selection list in step with the row checkboxes and mirrors whether
        /// anything is selected onto the trash toggle. Setting isOn to a new value fires
        /// onValueChanged, which attaches or removes the delete trigger in OnTogleTrashOn.
        /// </summary>
        public void AddMessageToRemoveList(MessagePanel msg, bool isAdd)
        {
            if (isAdd)
            {
                messagesToRemove.Add(msg);
            }
            else
            {
                messagesToRemove.Remove(msg);
            }

            if (messagesToRemove.Count > 0)
            {
                _toggleTrash.isOn = true;
                _toggleTrash.interactable = false;
            }
            else
            {
                _toggleTrash.isOn = false;
                _toggleTrash.interactable = false;
            }
        }

        /// <summary>
        /// Keeps the friend selection list in step with the row checkboxes. In SEND_MESSAGE mode
        /// any selection opens the send panel. The trash toggle is switched on only when the count
        /// becomes exactly 1, so going from 2 to 3 selections leaves it alone. An empty selection
        /// turns the toggle off and hides the send panel.
        /// </summary>
        public void AddFriendToRemoveList(FriendsPanel frnd, bool isAdd)
        {
            if (isAdd)
            {
                friendsToRemove.Add(frnd);
            }
            else
            {
                friendsToRemove.Remove(frnd);
            }

            if (typeOfAction == Enumerators.TypeOfMessagePopupAction.SEND_MESSAGE)
            {
                if (friendsToRemove.Count != 0)
                {
                    if (_sendMessagePanel.GetPanel().activeInHierarchy == false)
                    {
                        _sendMessagePanel.SetActive(true);
                    }
                }
            }

            if (friendsToRemove.Count > 0)
            {
                if (friendsToRemove.Count == 1)
                {
                    _toggleTrash.isOn = true;
                    _toggleTrash.interactable = false;
                }
            }
            else
            {
                _toggleTrash.isOn = false;
                _toggleTrash.interactable = false;
                _sendMessagePanel.SetActive(false);
            }
        }

        /// <summary>
        /// Deletes the selection of the open view in three steps: it removes the rows, then the
        /// local data, then asks the server. The ids are copied out of the rows before DeleteMsg
        /// runs on them.
        /// </summary>
        public void DeleteMessages()
        {
            _sendMessagePanel.SetActive(false);
            if (_openedPanelType == Enumerators.MessageOpenedPanelType.MESSAGES)
            {
                for (int i = 0; i < messagesToRemove.Count; i++)
                {
                    idsToRemove.Add(messagesToRemove[i].GetIdCache());
                    messagesToRemove[i].DeleteMsg();
                }

                for (int i = 0; i < idsToRemove.Count; i++)
                {
                    // Each message is looked up by id in the player's pack and removed from it.
                    MM_Client.PlayerManager.GetPlayerData.globalMassagesPack.RemoveMessage(
                        MM_Client.PlayerManager.GetPlayerData.globalMassagesPack.GetMessageById(idsToRemove[i]));
                }

                messagesToRemove.Clear();
                _toggleTrash.isOn = false;
                _toggleTrash.interactable = false;
                // Passes the shared buffer, which is cleared right after the request call returns.
                SendDataToServerForRemove(idsToRemove);
            }
            else
            {
                for (int i = 0; i < friendsToRemove.Count; i++)
                {
                    playerIdsToRemove.Add(friendsToRemove[i].GetIdCache());
                }

                for (int i = 0; i < friendsToRemove.Count; i++)
                {
                    friendsToRemove[i].DeleteMsg();
                }

                for (int i = 0; i < playerIdsToRemove.Count; i++)
                {
                    // For friends, the id itself is the key removed from globalFriendsPack.
                    MM_Client.PlayerManager.GetPlayerData.globalFriendsPack.Remove(playerIdsToRemove[i]);
                }

                friendsToRemove.Clear();
                _toggleTrash.isOn = false;
                _toggleTrash.interactable = false;
                SendDataToServerForRemoveFriends(playerIdsToRemove);
            }
        }

        /// <summary>
        /// Switching on adds a new EventTrigger whose click opens the delete popup, and switching
        /// off destroys it; the two views do the same thing. Switching off expects the trigger that
        /// switching on added.
        /// </summary>
        private void OnTogleTrashOn(bool isOn)
        {
            if (_openedPanelType == Enumerators.MessageOpenedPanelType.MESSAGES)
            {
                if (isOn)
                {
                    // AddComponent runs on every switch on, so the toggle must go off between two
                    // switches on, or a second trigger is added.
                    EventTrigger trigger = _toggleTrash.gameObject.AddComponent<EventTrigger>();
                    EventTrigger.Entry entry = new EventTrigger.Entry {eventID = EventTriggerType.PointerClick};
                    entry.callback.AddListener(eventData => { OnClickDeleteMessages(); });
                    trigger.triggers.Add(entry);
                }
                else
                {
                    EventTrigger trigger = _toggleTrash.gameObject.GetComponent<EventTrigger>();
                    trigger.triggers.Clear();
                    UnityEngine.Object.Destroy(trigger);
                }
            }
            else
            {
                if (isOn)
                {
                    EventTrigger trigger = _toggleTrash.gameObject.AddComponent<EventTrigger>();
                    EventTrigger.Entry entry = new EventTrigger.Entry {eventID = EventTriggerType.PointerClick};
                    entry.callback.AddListener(eventData => { OnClickDeleteMessages(); });
                    trigger.triggers.Add(entry);
                }
                else
                {
                    EventTrigger trigger = _toggleTrash.gameObject.GetComponent<EventTrigger>();
                    trigger.triggers.Clear();
                    UnityEngine.Object.Destroy(trigger);
                }
            }
        }

        /// <summary>
        /// Switches the visible list. Opening friends always requests a fresh friends list, and
        /// returning to messages puts the placeholder back into the search field.
        /// </summary>
        public void ActivateFriendsPanel(bool isOn)
        {
            if (isOn)
            {
                _panelFriendsAll.SetActive(true);
                _panelMessagesAll.SetActive(false);
                _openedPanelType = Enumerators.MessageOpenedPanelType.FRIENDS;
                RequestFriends();
            }
            else
            {
                _inputfieldName.text = SEARCH_PLAYER_NAME;
                _panelFriendsAll.SetActive(false);
                _panelMessagesAll.SetActive(true);
                _openedPanelType = Enumerators.MessageOpenedPanelType.MESSAGES;
            }
        }

        /// <summary>
        /// Friend rows are cleared, then message rows are filled from the DataManager cache; no
        /// server request is made.
        /// </summary>
        private void RequestMessages()
        {
            for (int i = 0; i < playerFriendsList.Count; i++)
            {
                playerFriendsList[i].ClearData();
            }

            OnShowMessagesRequestHandler(MM_Client.DataManager.GetData.globalMassagesPack.packOfGlobalMessages);
        }

        /// <summary>
        /// Rows are cleared even when the server is off, and in that case no request is sent, so no
        /// reply refills them.
        /// </summary>
        private void RequestFriends()
        {
            for (int i = 0; i < playerFriendsList.Count; i++)
            {
                playerFriendsList[i].ClearData();
            }

            if (Main.IsUseSever == false)
            {
                return;
            }

            MM_Client.NetworkManager.Request_GetFriends();
        }

        private void SearchRequest(string data)
        {
            _sendMessagePanel.SetActive(false);
            // Searching for the player's own name sends nothing.
            if (data == MM_Client.PlayerManager.GetPlayerData.playerName)
            {
                return;
            }

            MM_Client.NetworkManager.Request_FindPlayerByName(data);
        }

        /// <summary>
        /// For each message, it reuses the row that already shows its id, then any unused row, and
        /// only clones the template when neither exists. So repeated refreshes update rows in place
        /// instead of duplicating them. At the end the rows are reordered by status and date.
        /// </summary>
        private void OnShowMessagesRequestHandler(List<GlobalMessage> messages)
        {
            if (messages == null)
            {
                return;
            }

            for (int i = 0; i < messages.Count; i++)
            {
                MessagePanel tmpPanel = playerMessages.FirstOrDefault(x => x.GetIdCache() == messages[i].gmMessageId);
                if (tmpPanel == null)
                {
                    tmpPanel = playerMessages.FirstOrDefault(x => x._isInUsed == false);
                    if (tmpPanel == null)
                    {
                        // The clone is made inactive before it is parented, and SetParent with
                        // false keeps its local layout instead of its world position.
                        GameObject newMessageGameObject = UnityEngine.Object.Instantiate(_messagesPrefab);
                        newMessageGameObject.SetActive(false);
                        newMessageGameObject.transform.SetParent(_messageHolder, false);
                        playerMessages.Add(new MessagePanel(newMessageGameObject));
                        tmpPanel = playerMessages.LastOrDefault();
                    }
                }

                if (tmpPanel == null)
                {
                    return;
                }

                tmpPanel.UpdateMessageData(messages[i].gmMessageId, messages[i].messageTitle, messages[i].messageData,
                    messages[i].messageDate, messages[i].gmType, messages[i].status,
                    GetMessageSprite(messages[i].gmType));
                tmpPanel.SetActive(true);
            }

            SortMessagesByTypeAndDateTime();
        }

        /// <summary>
        /// The reply carries an id-to-name dictionary in obj[0]. Every pooled row is reset first,
        /// then one row is filled per entry, cloning the template when the pool runs out. A null
        /// dictionary leaves the list empty.
        /// </summary>
        private void OnShowFriendsEventHandler(object[] obj)
        {
            if (obj == null)
            {
                return;
            }

            Dictionary<string, string> tmpDict = obj[0] as Dictionary<string, string>;
            for (int i = 0; i < playerFriendsList.Count; i++)
            {
                playerFriendsList[i].ClearData();
                playerFriendsList[i].SetActive(false, typeOfAction);
            }

            if (tmpDict != null)
            {
                foreach (KeyValuePair<string, string> kvp in tmpDict)
                {
                    FriendsPanel tmpPlayer = playerFriendsList.FirstOrDefault(x => x.IsInUse() == false);
                    if (tmpPlayer == null)
                    {
                        GameObject newPlayerGameObject = UnityEngine.Object.Instantiate(_playersPrefab);
                        newPlayerGameObject.SetActive(false);
                        newPlayerGameObject.transform.SetParent(_playersHolder, false);
                        playerFriendsList.Add(new FriendsPanel(newPlayerGameObject));
                        tmpPlayer = playerFriendsList.LastOrDefault();
                    }

                    tmpPlayer.UpdatePanel(kvp.Key, kvp.Value, true);
                    tmpPlayer.SetActive(true, typeOfAction);
                }
            }

            // Removes duplicate ids: for each pair of rows in use, row j is cleared and hidden
            // when it shows the same id as row i.
            for (int i = 0; i < playerFriendsList.Count; i++)
            {
                if (playerFriendsList[i].IsInUse() == false)
                {
                    continue;
                }

                for (int j = 0; j < playerFriendsList.Count; j++)
                {
                    if (playerFriendsList[j].IsInUse() == false)
                    {
                        continue;
                    }

                    if (i != j)
                    {
                        if (playerFriendsList[i].GetIdCache() == playerFriendsList[j].GetIdCache())
                        {
                            playerFriendsList[j].ClearData();
                            playerFriendsList[j].SetActive(false, typeOfAction);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// obj[0] is the dictionary of matching players, id to name; an empty result disables the
        /// OK button.
        /// </summary>
        private void OnSearchedUsersEventHandler(object[] obj)
        {
            Dictionary<string, string> tmpDict = obj[0] as Dictionary<string, string>;

            if (tmpDict.Count > 0)
            {
                _buttonSearchOk.interactable = true;
            }
            else
            {
                _buttonSearchOk.interactable = false;
            }

            foreach (KeyValuePair<string, string> kvp in tmpDict)
            {
                searchedPlayerId = kvp.Key;
                searchedPlayerName = kvp.Value;
            }

            for (int i = 0; i < playerFriendsList.Count; i++)
            {
                if (playerFriendsList[i].IsInUse() == false)
                {
                    continue;
                }

                // A match that is already in the friends list is moved to the top, and the OK
                // button is disabled, so the same player cannot be requested again.
                if (playerFriendsList[i].GetIdCache() == searchedPlayerId)
                {
                    playerFriendsList[i].GetPanelTransform().SetAsFirstSibling();
                    _buttonSearchOk.interactable = false;
                }
            }
            // Runs even when nothing matched, and then passes the values from the previous search.
            _friendsRequestPanel.SetFriendData(searchedPlayerName,searchedPlayerId);
        }

        /// <summary>
        /// Starts a reply to one player: it clears the friend selection, returns to the message
        /// list and fills the send panel with the recipient.
        /// </summary>
        public void OpenSendMessagePanel(string id,string name)
        {
            friendsToRemove.Clear();
            isReply = true;
            replyId = id;
            ActivateFriendsPanel(false);
            _sendMessagePanel.SetDataToPanel(id, name);
            _sendMessagePanel.SetActive(true);
        }

        /// <summary>
        /// The reply control is shown only when isSys is false, and the text is written only when
        /// the panel opens. The close calls pass isSys true, so the reply control is hidden as
        /// well.
        /// </summary>
        public void OpenDirectMessage(bool open, DateTime time, string title = "", string message = "",
            string senderName = "", bool isSys = true, string id = "")
        {
            _directMessagePanel.SetActive(open);
            if (isSys)
            {
                _directMessagePanel.SetReplyActive(false);
            }
            else
            {
                _directMessagePanel.SetReplyActive(true);
            }

            if (open)
            {
                _directMessagePanel.UpdatePanelDate(title, message, time, senderName, id);
            }
        }

        /// <summary>
        /// The event argument is ignored; the whole list is rebuilt from the cached pack.
        /// </summary>
        public void UpdateMessages(object newMessagePack)
        {
            OnShowMessagesRequestHandler(MM_Client.DataManager.GetData.globalMassagesPack.packOfGlobalMessages);
        }

        private void SendDataToServerForRemove(List<string> msgToSendToServer)
        {
            MM_Client.NetworkManager.Request_DeleteMessages(msgToSendToServer);
            idsToRemove.Clear();
        }

        private void SendDataToServerForRemoveFriends(List<string> msgToSendToServer)
        {
            MM_Client.NetworkManager.Request_RemoveFriend(msgToSendToServer);
            playerIdsToRemove.Clear();
        }

        /// <summary>
        /// Every row is cleared and hidden, then refilled from the cache, so rows of deleted
        /// messages disappear.
        /// </summary>
        public void MessagesRemovedEventHandler(object newData)
        {
            for (int i = 0; i < playerMessages.Count; i++)
            {
                playerMessages[i].ClearData();
                playerMessages[i].SetActive(false);
            }

            RequestMessages();
        }

        /// <summary>
        /// Orders rows by sibling index in two blocks, each newest first. WAITING and UPDATED
        /// messages come first, then the default status, VIEWED and REJECTED. With 2 waiting and 3
        /// viewed messages, the viewed rows get indices 2, 3 and 4. Every message in the pack needs
        /// a row with its id.
        /// </summary>
        private void SortMessagesByTypeAndDateTime()
        {
            List<MessagePanel> listWaitingUpdated = new List<MessagePanel>();
            List<MessagePanel> listViewed = new List<MessagePanel>();
            List<GlobalMessage> listWaitingUpdatedIds = MM_Client.PlayerManager.GetPlayerData.globalMassagesPack
                .packOfGlobalMessages
                .Where(x => x.status == Enumerators.GlobalMessageStatus.WAITING ||
                            x.status == Enumerators.GlobalMessageStatus.UPDATED).ToList();
            List<GlobalMessage> listViewedIds = MM_Client.PlayerManager.GetPlayerData.globalMassagesPack
                .packOfGlobalMessages
                .Where(x => x.status == default(Enumerators.GlobalMessageStatus) ||
                            x.status == Enumerators.GlobalMessageStatus.VIEWED ||
                            x.status == Enumerators.GlobalMessageStatus.REJECTED).ToList();

            if (listWaitingUpdatedIds != null)
            {
                listWaitingUpdatedIds = listWaitingUpdatedIds.OrderByDescending(x => x.messageDate).ToList();
                for (int i = 0; i < listWaitingUpdatedIds.Count; i++)
                {
                    MessagePanel msgPanel = playerMessages.FirstOrDefault(x => x.GetIdCache() == listWaitingUpdatedIds[i].gmMessageId);
                    listWaitingUpdated.Add(msgPanel);
                }

                for (int i = 0; i < listWaitingUpdatedIds.Count; i++)
                {
                    MessagePanel msgPanel = listWaitingUpdated.FirstOrDefault(x => x.GetIdCache() == listWaitingUpdatedIds[i].gmMessageId);

                    msgPanel.SetMSGPanelSibling(i);
                }
            }

            if (listViewedIds != null)
            {
                listViewedIds = listViewedIds.OrderByDescending(x => x.messageDate).ToList();
                for (int i = 0; i < listViewedIds.Count; i++)
                {
                    MessagePanel msgPanel = playerMessages.FirstOrDefault(x => x.GetIdCache() == listViewedIds[i].gmMessageId);
                    listViewed.Add(msgPanel);
                }

                for (int i = 0; i < listViewedIds.Count; i++)
                {
                    MessagePanel msgPanel = listViewed.FirstOrDefault(x => x.GetIdCache() == listViewedIds[i].gmMessageId);

                    msgPanel.SetMSGPanelSibling(listWaitingUpdatedIds.Count + i);
                }
            }
        }

        /// <summary>
        /// Maps each message type to an icon taken from the rows' order at Init; SYSTEM and any
        /// unlisted type use index 5.
        /// </summary>
        private Sprite GetMessageSprite(Enumerators.GlobalMessageType messageType)
        {
            switch (messageType)
            {
                case Enumerators.GlobalMessageType.CHALENGE_INVITE:
                    return _messagesIcons[0];
                case Enumerators.GlobalMessageType.CHALENGE_RESULT:
                case Enumerators.GlobalMessageType.TURNAMENT_ROUND_RESULT:
                case Enumerators.GlobalMessageType.COLONY_TITLE_FIGHT_RESULT:
                case Enumerators.GlobalMessageType.TOURNAMENT_WAGER_RESULT:
                    return _messagesIcons[1];
                case Enumerators.GlobalMessageType.SHARE_FIGHT_PROGRAM:
                    return _messagesIcons[4];
                case Enumerators.GlobalMessageType.FRIENDSHIP_REQUEST:
                    return _messagesIcons[3];
                case Enumerators.GlobalMessageType.DIRECT_MESSAGE:
                    return _messagesIcons[2];
                case Enumerators.GlobalMessageType.SYSTEM:
                default:
                    return _messagesIcons[5];
            }
        }

        /// <summary>
        /// Clears the marked friend rows and reopens the friends view, which requests the list
        /// again.
        /// </summary>
        public void DeselectFriends()
        {
            for (int i = 0; i < friendsToRemove.Count; i++)
            {
                friendsToRemove[i].ClearData();
            }

            friendsToRemove.Clear();
            ActivateFriendsPanel(true);
        }

        public Enumerators.MessageOpenedPanelType GetPanelCaller()
        {
            return _openedPanelType;
        }

        public void SetReply(bool state)
        {
            isReply = state;
        }

        /// <summary>
        /// Clears the search and shows the friend-request panel, which holds the data from the last
        /// search.
        /// </summary>
        private void OnOkButtonClick()
        {
            _inputfieldName.text = string.Empty;
            _buttonSearchOk.interactable = false;
            _friendsRequestPanel.SetActive(true);
        }
    }
}
