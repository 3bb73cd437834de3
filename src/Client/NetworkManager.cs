/*
 * Runs the game client's link to its server over LiteNetLib. It opens the connection and
 * reconnects after drops, sends requests as typed string messages and routes replies to handlers
 * that update player state, raise events and switch application state. While disconnected, each
 * request method hands ConnectionLost a closure that calls itself again, and a 0.2-second timer
 * replays these one per tick. Local changes reported by PlayerManager collect in a list that a
 * 0.1-second timer turns into one batch message. Connection events and replies are handled only
 * inside Update's PollEvents call.
 */
using JsonFx.Json;
using LiteNetLib;
using LiteNetLib.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;
using Kochava;
using static CockFighter.Client.MM_Client;

namespace CockFighter.Client
{
    //==================================================================

    public class NetworkManager : INetworkManager, IService
    {
        //==================================================================

        public event ClientNetworkDataEvent Event_LoggedIn;
        /// <summary>
        /// These events hand parsed reply data to subscribers, such as a bool for Event_NameChecked
        /// or a dictionary of players for Event_FindPlayers; they are raised while PollEvents runs,
        /// so subscribers run on the thread that calls Update.
        /// </summary>
        public event ClientNetworkDataEvent Event_NameChecked;
        public event ClientNetworkDataEvent Event_NameSetted;
        public event ClientNetworkDataEvent Event_NameChanged;
        public event ClientNetworkDataEvent Event_GetCode;
        public event ClientNetworkDataEvent Event_GetFriends;
        public event ClientNetworkDataEvent Event_FindPlayers;
        public event ClientNetworkDataEvent Event_AddGlobalMsg;
        public event ClientNetworkDataEvent Event_RefreshInviteAFight;
        public event ClientNetworkDataEvent Event_NewChatMsg;
        public event ClientNetworkDataEvent Event_UpdateAllPlayerData;
        public event ClientNetworkDataEvent Event_GetInviteFilter;

        /// <summary>
        /// These events carry no payload and are invoked with no arguments; they mark connection,
        /// version replies, linking outcomes and play-permission checks.
        /// </summary>
        public event ClientNetworkEvent Event_Connect_False;
        public event ClientNetworkEvent Event_Connect_True;
        public event ClientNetworkEvent Event_GetVersion;
        public event ClientNetworkEvent Event_GetDataForNewDevice;
        public event ClientNetworkEvent Event_FBIntergrated;
        public event ClientNetworkEvent Event_SendWrongCode;
        public event ClientNetworkEvent Event_CheckIsCanPlay;

        /// <summary>
        /// One listener outlives every NetManager: RestartClient builds a new manager on this same
        /// instance, so handlers are removed before being added again to keep one subscription per
        /// event.
        /// </summary>
        EventBasedNetListener _listener = new EventBasedNetListener();
        /// <summary>
        /// Created in RunNetworking and replaced on every RestartClient; it stays null when the
        /// server is off, which Update checks before polling.
        /// </summary>
        NetManager _client;
        /// <summary>
        /// Assigned only in OnConnect, and every request is sent to it; before the first connection
        /// IsConnected is false, so requests are queued instead of reaching a null peer.
        /// </summary>
        NetPeer _serverPeer;
        /// <summary>
        /// Set true in OnConnect and false in Init, OnDisconnect and RestartClient; ConnectionLost
        /// reads it to decide whether a request is sent now or queued.
        /// </summary>
        public bool IsConnected { get; set; }
        /// <summary>
        /// Written by the version reply and by On_S_CheckIsCanPlay_C; when false, those handlers
        /// move the app from play screens to the globe menu.
        /// </summary>
        public bool IsCanPlay { get; set; }
        /// <summary>
        /// Turns true once UpdateAllPlayerData has applied a full snapshot; nothing here sets it
        /// back.
        /// </summary>
        public bool IsUpdateAllPlayerData { get; set; }
        /// <summary>
        /// Retry closures for requests made while disconnected, replayed from the front by
        /// TimerToSendUnsendedRequests at one per 0.2-second tick.
        /// </summary>
        List<Action> _requestsQueue = new List<Action>();
        bool _isReconnectStart = false;
        string _tmpNewName;
        /// <summary>
        /// Makes ADManager.Connect run on the first successful connection only, not on reconnects.
        /// </summary>
        bool _isAlreadyLoad = false;
        /// <summary>
        /// Pending local changes from PlayerManager.DataSynchonizedEvent; TimerToSyncData sends
        /// them as one batch and clears the list only after sending.
        /// </summary>
        List<SyncData> _dataToSync = new List<SyncData>();
        /// <summary>
        /// The flag passed to Main.ResolveIPversion during reconnects; RestartClient flips it on
        /// each attempt from the second one in a row.
        /// </summary>
        bool isIPv6 = true;
        /// <summary>
        /// Consecutive reconnect attempts since the last successful connection; OnConnect resets it
        /// to 0.
        /// </summary>
        int connectCount;

        /// <summary>
        /// The manager is replaced on each restart, so a reference held by a caller can point to a
        /// stopped instance.
        /// </summary>
        public NetManager Client
        {
            get { return _client; }
        }


        //==================================================================

        public NetworkManager()
        {
        }

        /// <summary>
        /// Stops the request replay timer when the instance is finalized.
        /// </summary>
        ~NetworkManager()
        {
            MM_Client.TimerManager.StopTimer(TimerToSendUnsendedRequests);
        }

        //==================================================================

        public void Init()
        {
            // Starts disconnected; RunNetworking opens the connection later.
            IsConnected = false;

            if (Main.IsUseSever)
            {
                // A repeating 0.1-second timer drains the change list; together with the
                // subscription below, a change reported while connected goes out within about one
                // tick.
                MM_Client.TimerManager.AddTimer(TimerToSyncData, null, 0.1f, true);
                MM_Client.PlayerManager.DataSynchonizedEvent += OnDataSynchonizedEvent;
            }
        }

        public void RunNetworking()
        {
            // Social login starts first and runs whether or not the server is used.
            MM_Client.SocialManager.LogIn();

            if (Main.IsUseSever)
            {
                // The second argument is the LiteNetLib connection key; the server has to use the
                // same key to accept this client.
                _client = new NetManager(_listener, "Cockfighter");
                // Started before connecting, so requests queued before the first connection are
                // retried as soon as it comes up.
                MM_Client.TimerManager.AddTimer(TimerToSendUnsendedRequests, null, 0.2f, true);
                StartClient();
            }
        }

        /// <summary>
        /// Each change is stored with its type and not serialized yet; TimerToSyncData serializes
        /// them, so several changes in one interval go out as one message.
        /// </summary>
        void OnDataSynchonizedEvent(Enumerators.DataSyncType dataSyncType, object syncData)
        {
            SyncData tmpData = new SyncData(dataSyncType, syncData);
            _dataToSync.Add(tmpData);
        }

        public void Update()
        {
            // Nothing is polled when the server is off or before RunNetworking has created a
            // manager.
            if (Main.IsUseSever)
            {
                if (_client != null)
                {
                    try
                    {
                        // PollEvents hands queued connect, disconnect and receive events to the
                        // listener on this thread, so every On_ handler below runs from here; any
                        // exception thrown during polling, including a parse error inside those
                        // handlers, is dropped and the next frame polls again.
                        _client.PollEvents();
                    }
                    catch (Exception)
                    {
                    }


                }
            }
        }

        public void FixedUpdate()
        {
        }

        //==================================================================

        #region CLIENT
        //==================================================================

        void StartClient()
        {
            // A second call while connected returns early, so the listener handlers are not added
            // twice.
            if (IsConnected)
            {
                MM_Client.DebugManager.Log("Already connected");
                return;
            }

            MM_Client.DebugManager.Log("Start connecting");
            // The manager is started before Connect; UpdateTime is the library's internal update
            // interval in milliseconds.
            _client.Start();
            _client.UpdateTime = 15;
            // The first connection always passes true; RestartClient varies the flag only from its
            // second consecutive attempt.
            _client.Connect(Main.ResolveIPversion(Main.GetIP, true), Main.GetPort);

            // Subscribing after Connect still catches the connect event, because the listener only
            // raises it later, inside PollEvents.
            _listener.PeerConnectedEvent += OnConnect;
            _listener.PeerDisconnectedEvent += OnDisconnect;
            _listener.NetworkReceiveEvent += OnGetMsg;
        }

        public void StopClient()
        {
            // Only a connected client is stopped; otherwise the method logs and returns before
            // touching the manager.
            if (IsConnected)
            {
                MM_Client.DebugManager.Log("Client was stopped");
            }
            else
            {
                MM_Client.DebugManager.Log("Already stopped");
                return;
            }
            // Handlers are removed after stopping so that a later StartClient can add them exactly
            // once.
            _client.Stop();

            _listener.PeerConnectedEvent -= OnConnect;
            _listener.PeerDisconnectedEvent -= OnDisconnect;
            _listener.NetworkReceiveEvent -= OnGetMsg;
        }

        public void RestartClient()
        {


            // Before RunNetworking has created a manager, only the wait popup and the internet
            // check run.
            if (Main.IsUseSever)
            {
                // The wait popup stays up until OnConnect calls ClientWait(false).
                ClientWait(true);
                Main.Instance.CheckInternetConnection();
                if (_client != null)
                {
                    // IsConnected is cleared first, so requests made during the restart are queued
                    // instead of being sent to the old peer.
                    IsConnected = false;
                    _client.Stop();

                    _listener.PeerConnectedEvent -= OnConnect;
                    _listener.PeerDisconnectedEvent -= OnDisconnect;
                    _listener.NetworkReceiveEvent -= OnGetMsg;

                    _client = null;

                    // A new manager is built on the same listener with the same key and started
                    // with the same update interval as StartClient.
                    _client = new NetManager(_listener, "Cockfighter");

                    _client.Start();
                    _client.UpdateTime = 15;

                    // Worked example, starting from OnConnect's reset to 0 with isIPv6 true: the
                    // first restart makes connectCount 1 and connects with true; the second makes
                    // it 2, flips isIPv6 to false and connects with false; the third flips back to
                    // true, and the flag keeps alternating until a connection succeeds.
                    connectCount++;
                    // Keeps the counter from passing int.MaxValue; resetting it to 2 keeps it in
                    // the alternating branch.
                    if (connectCount >= int.MaxValue)
                    {
                        connectCount = 2;
                    }
                    if (connectCount < 2)
                    {
                        _client.Connect(Main.ResolveIPversion(Main.GetIP, true), Main.GetPort);
                    }
                    else
                    {
                        isIPv6 = !isIPv6;
                        _client.Connect(Main.ResolveIPversion(Main.GetIP, isIPv6), Main.GetPort);
                    }
                    // As in StartClient, handlers go back on after Connect; the connect event is
                    // not raised before the next PollEvents.
                    _listener.PeerConnectedEvent += OnConnect;
                    _listener.PeerDisconnectedEvent += OnDisconnect;
                    _listener.NetworkReceiveEvent += OnGetMsg;

                }
            }
        }

        /// <summary>
        /// Showing the wait popup is immediate, but hiding goes through a one-shot 0.5-second timer
        /// that calls TimerToStopWait, and that timer hides the popup whenever it fires.
        /// </summary>
        public void ClientWait(bool doesWait)
        {
            if (doesWait)
            {
                MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_WAIT);
            }
            else
            {
                MM_Client.TimerManager.AddTimer(TimerToStopWait, null, 0.5f, false, true);
            }
        }

        /// <summary>
        /// Returns false when connected, which tells the caller to send now. Otherwise it logs,
        /// queues request unless it is null or equal to an entry already queued, and returns true
        /// so the caller stops. Callers pass a closure that calls themselves with the same
        /// arguments, so a replay re-enters the same method and meets this check again.
        /// </summary>
        bool ConnectionLost(string error, Action request)
        {
            if (IsConnected)
            {
                return false;
            }

            MM_Client.DebugManager.Log(error + " No connection!");

            // Each queued entry is compared with == delegate equality before a new one is added.
            foreach (var item in _requestsQueue)
            {
                if (request == item)
                {
                    return true;
                }
            }

            // A null request, as TimerToSyncData passes, is not queued; that caller keeps its own
            // pending list.
            if (request != null)
            {
                _requestsQueue.Add(request);
            }

            return true;
        }
        /// <summary>
        /// Applies a full player snapshot laid out by position: 0 name, 1 unique id, 2 FC count, 3
        /// dollars count, 4 FBid, 5 Androidid, 6 IOSd, 7 birds, 8 fight programs, 9 skins, 10
        /// server time, 11 and 12 tournaments and dates, 13 global messages, 14 sponsors, 16 title
        /// holders, 17 a PlayerLight list, 18 tournament birds, 19, 20 and 22 ads data, 21 gold
        /// list, 23 and 24 tick counts. Index 15 is the result flag that callers read.
        /// </summary>
        void UpdateAllPlayerData(string[] data)
        {
            // With no player data object yet, nothing is applied, since every step below writes
            // into it.
            if (MM_Client.PlayerManager.GetPlayerData != null)
            {
                // Missing colony data is set up before any part of the snapshot is applied.
                if (MM_Client.PlayerManager.GetPlayerData.Colonies == null)
                {
                    MM_Client.DataManager.SetColonyData();
                }

                MM_Client.PlayerManager.SetPlayerUniqID(data[1]);
                // int.Parse throws on a non-numeric field; the catch around PollEvents in Update
                // absorbs such an exception and leaves the snapshot only partly applied.
                MM_Client.PlayerManager.ChangeFCCount(int.Parse(data[2]), true, true, false);
                MM_Client.PlayerManager.ChangeDollarsCount(int.Parse(data[3]), true, true, false);
                MM_Client.PlayerManager.SetPlayerFBid(data[4]);
                MM_Client.PlayerManager.SetPlayerAndroidid(data[5]);
                MM_Client.PlayerManager.SetPlayerIOSd(data[6]);
                // The bird list is replaced whole, not merged; the training loop below walks this
                // new list.
                MM_Client.PlayerManager.GetPlayerData.playerBirds = Parser.DeParse<List<Bird>>(data[7]);
                MM_Client.PlayerManager.ChangePlayerName(data[0], true);
                MM_Client.PlayerManager.GetPlayerData.fightProgramms = Parser.DeParse<List<FightProgramm>>(data[8]);
                MM_Client.PlayerManager.GetPlayerData.skins = Parser.DeParse<List<Skin>>(data[9]);
                MM_Client.TimerManager.ServerTime = Parser.DeParse<DateTime>(data[10]);
                // ChangeTournaments receives the lists from indices 11, 12 and 17 together in one
                // call.
                MM_Client.PlayerManager.ChangeTournaments(Parser.DeParse<List<Tournament>>(data[11]), Parser.DeParse<List<DateTime>>(data[12]), Parser.DeParse<List<PlayerLight>>(data[17]));
                Dictionary<int, List<PlayerLight>> titleHolders = Parser.DeParse<Dictionary<int, List<PlayerLight>>>(data[16]);
                MM_Client.PlayerManager.ChangeTitleHolders(titleHolders);
                List<List<string>> goldList = Parser.DeParse<List<List<string>>>(data[21]);
                MM_Client.GameManager.CalculateGold(goldList);

                // Clucks Train
                for (int i = 0; i < MM_Client.PlayerManager.GetPlayerData.playerBirds.Count; i++)
                {
                    // Each bird rechecks its training data once the whole new list is in place.
                    MM_Client.PlayerManager.GetPlayerData.playerBirds[i].CheckLoadedDataOfTraining();
                }
                #region GlobalMessage
                // An empty or null field skips message handling and leaves the current message
                // list as it is.
                if (!String.IsNullOrEmpty(data[13]))
                {
                    // Each raw message first gets its type from Parser.FindeType, and the numeric
                    // type is joined in front with '|'; the next loop splits it apart again.
                    // Example: a raw message whose type value is 4 becomes "4|" followed by the
                    // raw text.
                    List<string> allMessages = Parser.DeParse<List<string>>(data[13]);
                    List<string> tmp = new List<string>();
                    if (allMessages != null)
                    {
                        List<int> msgTypes = new List<int>();
                        foreach (string item in allMessages)
                        {
                            msgTypes.Add((int)Parser.FindeType<Enumerators.GlobalMessageType>(item, -3, 1));
                        }
                        for (int i = 0; i < allMessages.Count; i++)
                        {
                            string msgToDeParse = msgTypes[i] + "|" + allMessages[i];
                            tmp.Add(msgToDeParse);
                        }
                    }

                    List<GlobalMessage> messages = new List<GlobalMessage>();
                    GlobalMessage globalMessage = null;
                    for (int i = 0; i < tmp.Count; i++)
                    {
                        string[] msg = tmp[i].Split('|');
                        // Enum.Parse accepts the numeric string written above, so "4" maps to the
                        // member whose value is 4.
                        Enumerators.GlobalMessageType globalMessageType = (Enumerators.GlobalMessageType)Enum.Parse(typeof(Enumerators.GlobalMessageType), msg[0]);

                        // SYSTEM and SYSTEM_NOTIFICATION share one message class, as do the two
                        // result types; every case reads its text with Parser.MODE_WIRE.
                        switch (globalMessageType)
                        {
                            case Enumerators.GlobalMessageType.SYSTEM:
                            case Enumerators.GlobalMessageType.SYSTEM_NOTIFICATION:
                                globalMessage = Parser.DeParse<SystemNotificationMessage>(msg[1], Parser.MODE_WIRE);
                                break;
                            case Enumerators.GlobalMessageType.CHALENGE_INVITE:
                                globalMessage = Parser.DeParse<GlobalInviteMessage>(msg[1], Parser.MODE_WIRE);
                                break;
                            case Enumerators.GlobalMessageType.CHALENGE_RESULT:
                            case Enumerators.GlobalMessageType.COLONY_TITLE_FIGHT_RESULT:
                                globalMessage = Parser.DeParse<GlobalInviteResult>(msg[1], Parser.MODE_WIRE);
                                break;
                            case Enumerators.GlobalMessageType.TURNAMENT_ROUND_RESULT:
                                globalMessage = Parser.DeParse<TurnamentRoundResult>(msg[1], Parser.MODE_WIRE);
                                break;
                            case Enumerators.GlobalMessageType.SHARE_FIGHT_PROGRAM:
                                globalMessage = Parser.DeParse<ShareFightProgramMessage>(msg[1], Parser.MODE_WIRE);
                                break;
                            case Enumerators.GlobalMessageType.FRIENDSHIP_REQUEST:
                                globalMessage = Parser.DeParse<InviteFriendRequest>(msg[1], Parser.MODE_WIRE);
                                break;
                            case Enumerators.GlobalMessageType.DIRECT_MESSAGE:
                                globalMessage = Parser.DeParse<GlobalDirectMessage>(msg[1], Parser.MODE_WIRE);
                                break;
                            case Enumerators.GlobalMessageType.TOURNAMENT_WAGER_RESULT:
                                globalMessage = Parser.DeParse<TournamentWagerResultMessage>(msg[1], Parser.MODE_WIRE);
                                break;
                            default:
                                break;
                        }
                        messages.Add(globalMessage);
                    }

                    // The whole parsed list goes to PlayerManager in one call.
                    MM_Client.PlayerManager.ChangeMessages(messages);
                }
                #endregion
                #region SPONSOR
                // Sponsors are replaced only when the field is non-empty; otherwise the current
                // list stays.
                if (!String.IsNullOrEmpty(data[14]))
                {
                    List<Sponsor> sponsors = Parser.DeParse<List<Sponsor>>(data[14]);
                    MM_Client.PlayerManager.ChangeSposorsList(sponsors, true);
                }
                #endregion
                // Bird counts and reservations are recomputed only after birds and sponsors are
                // both in place.
                MM_Client.PlayerManager.GetPlayerData.CalctulateBirdsCount();
                MM_Client.PlayerManager.CheckBirdsReserving();
                // Tournament birds come from index 18; Parser.DeParse reads it even when earlier
                // optional sections were skipped.
                MM_Client.PlayerManager.SetTournamentsBirds(Parser.DeParse<List<string>>(data[18]));
                List<string> adsData1 = Parser.DeParse<List<string>>(data[19]);
                List<string> adsData2 = Parser.DeParse<List<string>>(data[20]);
                List<string> adsData3 = Parser.DeParse<List<string>>(data[22]);
                // long.Parse throws on an empty field, so indices 23 and 24 must hold tick counts
                // for new DateTime even when no time is set.
                long fcAds = long.Parse(data[23]);
                MM_Client.PlayerManager.FCAdsTime = new DateTime(fcAds);
                // The three ads lists from indices 19, 20 and 22 go to ADManager together, in that
                // order.
                MM_Client.ADManager.InitAdsData(adsData1, adsData2, adsData3);
                long purchase = long.Parse(data[24]);
                MM_Client.PlayerManager.LastPurchasedTime = new DateTime(purchase);

                // Flags the new snapshot for saving; the save itself happens elsewhere.
                MM_Client.PlayerManager.NeedSaving = true;

                // Subscribers are told before IsUpdateAllPlayerData turns true, so a handler that
                // reads the flag during the first snapshot still sees false.
                if (Event_UpdateAllPlayerData != null)
                {
                    Event_UpdateAllPlayerData.Invoke(null);
                }

                IsUpdateAllPlayerData = true;

                // Applies only when bird models are fewer than birds plus one and fewer than 8.
                // Example: 6 birds and 5 models give 7 > 5 and 5 < 8, so loadingNum is 7 - 6 = 1
                // and LoadingNum is (7 - 4) - 1 = 2; the formula always works out to models minus
                // 3. In every other case LoadingNum is 0.
                if (Main.Instance.bm != null && (MM_Client.PlayerManager.GetPlayerData.playerBirds.Count + 1) > Main.Instance.bm.BirdModels.Count && Main.Instance.bm.BirdModels.Count < 8)
                {
                    int loadingNum = (MM_Client.PlayerManager.GetPlayerData.playerBirds.Count + 1) - (Main.Instance.bm.BirdModels.Count + 1);
                    MM_Client.StateManager.LoadingNum = ((MM_Client.PlayerManager.GetPlayerData.playerBirds.Count + 1) - 4) - loadingNum;
                }
                else
                {
                    MM_Client.StateManager.LoadingNum = 0;
                }

                // A completed tutorial turns push notifications on; when they are on, notification
                // id 3 is cancelled and then scheduled again, so only one copy is pending.
                if (MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
                {
                    MM_Client.PlayerManager.GetPlayerData.PushNotificationEnable = true;
                }

                if (MM_Client.PlayerManager.GetPlayerData.PushNotificationEnable)
                {
                    // The delay comes from Main.RePermissionPopUpMilliseconds.
                    LocalNotification.CancelNotification(3);
                    LocalNotification.SendNotification(3, Main.RePermissionPopUpMilliseconds, "Cockfighter", "Get back in the fight!", new Color32(0xff, 0x44, 0x44, 255), true, true, true, "app_icon", null, "default");
                }
            }
        }
        //==================================================================

        public void NoInternetConnection()
        {
            // Schedules a one-shot check in 1 second; TImerToShowNoInternet shows the popup only
            // if the client is still disconnected by then.
            if (!IsConnected)
            {
                MM_Client.DebugManager.Log("Reconnecting...");
                MM_Client.TimerManager.AddTimer(TImerToShowNoInternet, null, 1.0f, false, true);
            }
        }
        #endregion

        #region SENDMSG
        //==================================================================

        void Request_GetVersion()
        {
            // Shared pattern for the request methods: return at once when the server is off, give
            // ConnectionLost a retry closure and stop while disconnected, then show the wait popup
            // where the method does so, and send.
            if (!Main.IsUseSever)
            {
                return;
            }
            if (ConnectionLost("Can`t check version.", () => { Request_GetVersion(); }))
            {
                return;
            }

            ClientWait(true);

            // A null player object is tolerated here and an empty id is sent, since OnConnect
            // calls this on every connection, whether or not player data exists yet.
            string id = string.Empty;
            if (MM_Client.PlayerManager.GetPlayerData != null)
            {
                id = MM_Client.PlayerManager.GetPlayerData.uniqID;
            }
            MM_Client.DebugManager.Log("Try to get version.");
            // NetMsg.SendMsg takes the message type, the peer and the string fields in order; any
            // reply comes back later through OnGetMsg.
            NetMsg.SendMsg(NetMsg.MsgType.Request_GetVersion, _serverPeer, id);
        }


        #region SOCIAL

        //==================================================================
        public void Request_LogIn
        (
        string Uid,
        string FBId,
        string AndroidId,
        string IOSId
        )
        {
            if (!Main.IsUseSever)
            {
                return;
            }
            // The retry closure captures all four ids, so a queued login replays with the same
            // values.
            if (ConnectionLost("Can`t Login.", () => { Request_LogIn(Uid, FBId, AndroidId, IOSId); }))
            {
                return;
            }

            // On_S_LogInResult_C hides this popup when it processes the result.
            ClientWait(true);

            MM_Client.DebugManager.Log("Try to login.");
            NetMsg.SendMsg(NetMsg.MsgType.Request_LogIn, _serverPeer, Uid, FBId, AndroidId, IOSId);
        }
        //==================================================================
        public void Request_CheckName(string name)
        {
            if (!Main.IsUseSever)
            {
                return;
            }
            // A queued retry replays the same name; subscribers get the answer as a bool through
            // Event_NameChecked.
            if (ConnectionLost("Can`t Check name.", () => { Request_CheckName(name); }))
            {
                return;
            }

            ClientWait(true);

            MM_Client.DebugManager.Log("Try to check is name avaliable.");
            NetMsg.SendMsg(NetMsg.MsgType.Request_CheckName, _serverPeer, name);
        }
        //==================================================================
        public void Request_SetName(string name, string FBAcc, string GPGID, string GCID)
        {
            if (!Main.IsUseSever)
            {
                return;
            }
            if (ConnectionLost("Can`t Set name.", () => { Request_SetName(name, FBAcc, GPGID, GCID); }))
            {
                return;
            }

            ClientWait(true);

            _tmpNewName = name;
            MM_Client.DebugManager.Log("Try to set name: " + name);
            // The fields go in the order name, FBAcc, GPGID, GCID.
            NetMsg.SendMsg(NetMsg.MsgType.Request_SetName, _serverPeer, name, FBAcc, GPGID, GCID);
        }
        //==================================================================
        public void Request_PlatformIntegration(Enumerators.PlatformIntegrationType type, string id)
        {
            if (!Main.IsUseSever)
            {
                return;
            }
            if (ConnectionLost("Can`t PlatformIntegration.", () => { Request_PlatformIntegration(type, id); }))
            {
                return;
            }

            ClientWait(true);

            MM_Client.DebugManager.Log("Platform integration to server.");
            // The type is sent as its enum name via ToString; uniqID is read directly, so player
            // data must already be loaded.
            NetMsg.SendMsg(NetMsg.MsgType.Request_PlatformIntegration, _serverPeer, MM_Client.PlayerManager.GetPlayerData.uniqID, id, type.ToString());
        }
        //==================================================================
        public void Request_SendSupportEmail(string message, string playerName, string playerTag, string playerMail)
        {
            if (!Main.IsUseSever)
            {
                return;
            }
            if (ConnectionLost("Can`t SendSupportEmail.", () => { Request_SendSupportEmail(message, playerName, playerTag, playerMail); }))
            {
                return;
            }

            // No wait popup here. The player's text is followed by a fixed block of labelled lines
            // with the mail, name and tag plus device model and OS from SystemInfo, closed by an
            // underscore line, all sent as one field.
            string tmpMessage = message +
                                "\n\nPlease Do Not Modify This\n\n" +
                                "Player Mail: " + playerMail + "\n\n" +
                                "Player Name: " + playerName + "\n\n" +
                                "Player Tag: " + playerTag + "\n\n" +
                                "Model: " + SystemInfo.deviceModel + "\n\n" +
                                "OS: " + SystemInfo.operatingSystem + "\n\n" +
                                "________";

            MM_Client.DebugManager.Log("SendSupportEmail.");
            NetMsg.SendMsg(NetMsg.MsgType.Request_SendSupportEmail, _serverPeer, tmpMessage);
        }
        //==================================================================
        public void Request_GenerateLinkCode()
        {
            if (!Main.IsUseSever)
            {
                return;
            }
            if (ConnectionLost("Can`t GenerateLinkCode.", () => { Request_GenerateLinkCode(); }))
            {
                return;
            }

            ClientWait(true);

            MM_Client.DebugManager.Log("GenerateLinkCode.");
            // Only the unique id is sent; On_S_CodeWasGenerated_C later raises the code string
            // through Event_GetCode.
            NetMsg.SendMsg(NetMsg.MsgType.Request_GenerateLinkCode, _serverPeer, MM_Client.PlayerManager.GetPlayerData.uniqID);
        }
        //==================================================================
        public void Request_SendCodeForLink(string code)
        {
            if (!Main.IsUseSever)
            {
                return;
            }
            if (ConnectionLost("Can`t SendCodeForLink.", () => { Request_SendCodeForLink(code); }))
            {
                return;
            }

            ClientWait(true);

            MM_Client.DebugManager.Log("SendCodeForLink.");
            // The code is the only field; On_S_SendDataForNewDevice_C and On_S_SendWrongCode_C
            // both call ClientWait(false), so either outcome hides the popup.
            NetMsg.SendMsg(NetMsg.MsgType.Request_SendCodeForLink, _serverPeer, code);
        }
        //==================================================================
        public void Request_CheckIsCanPlay()
        {
            if (!Main.IsUseSever)
            {
                return;
            }

            if (ConnectionLost("Can`t CheckIsForPlay.", () => { Request_CheckIsCanPlay(); }))
            {
                return;
            }

            ClientWait(true);
            MM_Client.DebugManager.Log("Check Is Can Play.");
            // The message type sent is Request_CheckIsForPlay, whose name differs from the
            // method's; uniqID is read directly, so player data must exist.
            NetMsg.SendMsg(NetMsg.MsgType.Request_CheckIsForPlay, _serverPeer, MM_Client.PlayerManager.GetPlayerData.uniqID);
        }
        //==================================================================
        #endregion
        #region FRIENDS
        //==================================================================
        public void Request_GetFriends()
        {
            if (!Main.IsUseSever)
            {
                return;
            }
            if (ConnectionLost("Can`t Request_GetFriends.", () => { Request_GetFriends(); }))
            {
                return;
            }
            // No wait popup; On_S_SendFriends_C raises the list through Event_GetFriends, or null
            // when the first entry is empty.
            MM_Client.DebugManager.Log("Request_GetFriends. ");
            NetMsg.SendMsg(NetMsg.MsgType.Request_GetFriends, _serverPeer, MM_Client.PlayerManager.GetPlayerData.uniqID);
        }
        //==================================================================
        public void Request_FindPlayerByName(string name)
        {
            if (!Main.IsUseSever)
            {
                return;
            }
            if (ConnectionLost("Can`t FindPlayerByName.", () => { Request_FindPlayerByName(name); }))
            {
                return;
            }
            MM_Client.DebugManager.Log("Request_FindPlayerByName. " + name);
            // Only the search text is sent; no player id is attached.
            NetMsg.SendMsg(NetMsg.MsgType.Request_FindPlayerByName, _serverPeer, name);
        }
        //==================================================================
        public void Request_DoBid(int colonyIndex, int tournamentIndex, int[] wager)
        {
            if (!Main.IsUseSever)
            {
                return;
            }
            if (ConnectionLost("Can`t Request_DoBid.", () => { Request_DoBid(colonyIndex, tournamentIndex, wager); }))
            {
                return;
            }

            // Joins the wager values with commas and no trailing comma: {10, 20, 30} becomes
            // "10,20,30", and an empty array becomes an empty string.
            string w = string.Empty;
            for (int i = 0; i < wager.Length; i++)
            {
                w += (i < wager.Length - 1) ? wager[i] + "," : wager[i] + string.Empty;
            }

            MM_Client.DebugManager.Log("Request_DoBid.");
            // Fields: unique id, colony index, tournament index, then the joined wager.
            NetMsg.SendMsg(NetMsg.MsgType.Request_DoBid, _serverPeer, MM_Client.PlayerManager.GetPlayerData.uniqID, colonyIndex.ToString(), tournamentIndex.ToString(), w);
        }
        //==================================================================
        public void Request_SendFriendInvite(string friendID)
        {
            if (!Main.IsUseSever)
            {
                return;
            }
            if (ConnectionLost("Can`t Request_SendFriendInvite.", () => { Request_SendFriendInvite(friendID); }))
            {
                return;
            }
            MM_Client.DebugManager.Log("Request_SendFriendInvite.");
            // Fields: the player's own unique id, then the friend id.
            NetMsg.SendMsg(NetMsg.MsgType.Request_SendFriendInvite, _serverPeer, MM_Client.PlayerManager.GetPlayerData.uniqID, friendID);
        }
        //==================================================================
        public void Request_OnFriendInviteAction(string msgID, bool isAccept)
        {
            if (!Main.IsUseSever)
            {
                return;
            }
            if (ConnectionLost("Can`t Request_OnFriendInviteAction.", () => { Request_OnFriendInviteAction(msgID, isAccept); }))
            {
                return;

            }
            MM_Client.DebugManager.Log("Request_OnFriendInviteAction.");
            // The bool is sent as "True" or "False", as bool.ToString writes it.
            NetMsg.SendMsg(NetMsg.MsgType.Request_OnFriendInviteAction, _serverPeer, MM_Client.PlayerManager.GetPlayerData.uniqID, msgID, isAccept.ToString());
        }
        //==================================================================
        public void Requst_InviteAFight(GlobalInviteMessage msg)
        {
            if (!Main.IsUseSever)
            {
                return;
            }
            if (ConnectionLost("Can`t Requst_InviteAFight.", () => { Requst_InviteAFight(msg); }))
            {
                return;
            }
            MM_Client.DebugManager.Log("Requst_InviteAFight.");
            // The whole invite object is serialized with Parser.Parse into one field; the player's
            // id is not sent separately.
            NetMsg.SendMsg(NetMsg.MsgType.Request_InviteAFight, _serverPeer, Parser.Parse(msg));
        }
        //==================================================================
        public void Requst_RefreshInviteAFight(string msgID)
        {
            if (!Main.IsUseSever)
            {
                return;
            }
            if (ConnectionLost("Can`t Requst_RefreshInviteAFight.", () => { Requst_RefreshInviteAFight(msgID); }))
            {
                return;
            }
            MM_Client.DebugManager.Log("Requst_RefreshInviteAFight.");
            // Fields: the player's unique id, then the message id.
            NetMsg.SendMsg(NetMsg.MsgType.Request_RefreshInviteAFight, _serverPeer, MM_Client.PlayerManager.GetPlayerData.uniqID, msgID);
        }
        //==================================================================
        public void Requst_ChangeInviteAFight(string msgID, int fc)
        {
            if (!Main.IsUseSever)
            {
                return;
            }
            if (ConnectionLost("Can`t Requst_ChangeInviteAFight.", () => { Requst_ChangeInviteAFight(msgID, fc); }))
            {
                return;
            }
            MM_Client.DebugManager.Log("Requst_ChangeInviteAFight.");
            // fc is sent as decimal text after the player id and message id.
            NetMsg.SendMsg(NetMsg.MsgType.Request_ChangeInviteAFight, _serverPeer, MM_Client.PlayerManager.GetPlayerData.uniqID, msgID, fc.ToString());
        }
        //==================================================================
        public void Request_DoInviteAFight(string msgID)
        {
            if (!Main.IsUseSever)
            {
                return;
            }
            if (ConnectionLost("Can`t Request_DoInviteAFight.", () => { Request_DoInviteAFight(msgID); }))
            {
                return;
            }
            MM_Client.DebugManager.Log(" Request_DoInviteAFight.");
            // Fields: the player's unique id and the message id; no wait popup.
            NetMsg.SendMsg(NetMsg.MsgType.Request_DoInviteAFight, _serverPeer, MM_Client.PlayerManager.GetPlayerData.uniqID, msgID);
        }
        //==================================================================
        public void RequestSendChatMsg(string chatID, string msg, string opponentID)
        {
            if (!Main.IsUseSever)
            {
                return;
            }

            if (ConnectionLost("Can`t RequestSendChatMsg.", () => { RequestSendChatMsg(chatID, msg, opponentID); }))
            {
                return;
            }
            MM_Client.DebugManager.Log(" RequestSendChatMsg.");
            // Fields: unique id, chat id, message text, opponent id; no wait popup, and incoming
            // chat messages arrive through Event_NewChatMsg.
            NetMsg.SendMsg(NetMsg.MsgType.Request_SendChatMsg, _serverPeer, MM_Client.PlayerManager.GetPlayerData.uniqID, chatID, msg, opponentID);
        }
        //==================================================================
        public void Request_DeleteMessages(List<string> messagesIds)
        {
            if (!Main.IsUseSever)
            {
                return;
            }
            if (ConnectionLost("Can`t Request_DeleteMessages.", () => { Request_DeleteMessages(messagesIds); }))
            {
                return;
            }
            MM_Client.DebugManager.Log(" Request_DeleteMessages.");
            // The id list is serialized with Parser.Parse into one field after the player id.
            NetMsg.SendMsg(NetMsg.MsgType.Request_DeleteMessages, _serverPeer, MM_Client.PlayerManager.GetPlayerData.uniqID, Parser.Parse(messagesIds));
        }
        //==================================================================
        public void Request_SendDirectMessage(List<string> opponentsIDs, GlobalDirectMessage message)
        {
            if (!Main.IsUseSever)
            {
                return;
            }
            if (ConnectionLost("Can`t Request_SendDirrectMessage.", () => { Request_SendDirectMessage(opponentsIDs, message); }))
            {
                return;
            }
            MM_Client.DebugManager.Log(" Request_SendDirrectMessage.");
            // Recipients and message are serialized into two separate fields after the sender's
            // id.
            NetMsg.SendMsg(NetMsg.MsgType.Request_SendDirrectMessage, _serverPeer, MM_Client.PlayerManager.GetPlayerData.uniqID, Parser.Parse(opponentsIDs), Parser.Parse(message));
        }
        //==================================================================
        public void Request_GlobalMsgWasRead(string messageId, int param = 0)
        {
            if (!Main.IsUseSever)
            {
                return;
            }
            if (ConnectionLost("Can`t Request_GlobalMsgWasRead.", () => { Request_GlobalMsgWasRead(messageId, 0); }))
            {
                return;
            }
            MM_Client.DebugManager.Log(" Request_GlobalMsgWasRead.");
            // A param of 0 sends an empty string in place of a number, so 0 itself cannot be sent
            // as a value.
            NetMsg.SendMsg(NetMsg.MsgType.Request_GlobalMsgWasRead, _serverPeer, MM_Client.PlayerManager.GetPlayerData.uniqID, messageId, (param == 0 ? string.Empty : param.ToString()));
        }
        //==================================================================
        public void Request_GetTournament(int colonyIndex, int tournIndex)
        {
            if (!Main.IsUseSever)
            {
                return;
            }
            if (ConnectionLost("Can`t Request_GetTournament.", () => { Request_GetTournament(colonyIndex, tournIndex); }))
            {
                return;
            }

            MM_Client.DebugManager.Log(" Request_GetTournament.");
            // On_S_NeedUpdateTournament_C calls this with the colony's stored tournament index; no
            // popup is shown here.
            NetMsg.SendMsg(NetMsg.MsgType.Request_GetTournament, _serverPeer, MM_Client.PlayerManager.GetPlayerData.uniqID, colonyIndex.ToString(), tournIndex.ToString());
        }
        //==================================================================
        public void Request_ShareProgramm(string opponentID, FightProgramm program)
        {
            if (!Main.IsUseSever)
            {
                return;
            }
            if (ConnectionLost("Can`t Request_ShareProgramm.", () => { Request_ShareProgramm(opponentID, program); }))
            {
                return;
            }
            MM_Client.DebugManager.Log(" Request_ShareProgramm.");
            // The program is serialized into one field after the player and opponent ids.
            NetMsg.SendMsg(NetMsg.MsgType.Request_ShareProgramm, _serverPeer, MM_Client.PlayerManager.GetPlayerData.uniqID, opponentID, Parser.Parse(program));
        }
        //==================================================================
        public void Request_GetInviteAFightFilter(string opponentID)
        {
            if (!Main.IsUseSever)
            {
                return;
            }
            if (ConnectionLost("Can`t Request_GetInviteAFightFilter.", () => { Request_GetInviteAFightFilter(opponentID); }))
            {
                return;
            }
            MM_Client.DebugManager.Log(" Request_GetInviteAFightFilter.");
            // Fields: the player's id and the opponent's id; the filter data arrives through
            // Event_GetInviteFilter.
            NetMsg.SendMsg(NetMsg.MsgType.Request_GetInviteAFightFilter, _serverPeer, MM_Client.PlayerManager.GetPlayerData.uniqID, opponentID);
        }
        //==================================================================
        public void Request_OnGetProgramAction(string msgID, bool isAccept)
        {
            if (!Main.IsUseSever)
            {
                return;
            }
            if (ConnectionLost("Can`t Request_OnGetProgramAction.", () => { Request_OnGetProgramAction(msgID, isAccept); }))
            {
                return;
            }
            MM_Client.DebugManager.Log(" Request_OnGetProgramAction.");
            // As with friend invites, the bool goes as "True" or "False".
            NetMsg.SendMsg(NetMsg.MsgType.Request_OnGetProgramAction, _serverPeer, MM_Client.PlayerManager.GetPlayerData.uniqID, msgID, isAccept.ToString());
        }
        //==================================================================
        #endregion
        #region TOURNAMNET
        //==================================================================
        public void Request_EnterTournament(int colonyIndex, int tournamnetUniqIndex, Enumerators.BirdType birdType)
        {
            if (!Main.IsUseSever)
            {
                return;
            }
            if (ConnectionLost("Can`t Request_EnterTournament.", () => { Request_EnterTournament(colonyIndex, tournamnetUniqIndex, birdType); }))
            {
                return;
            }

            // Shows the wait popup; handlers that call ClientWait(false) include
            // On_S_CanEnterAnotherTournament_C and On_S_TournamentUpdated_C.
            ClientWait(true);

            MM_Client.DebugManager.Log(" Request_EnterTournament.");
            // The bird type is sent as its underlying int, so a member with value 2 sends "2";
            // Request_ADSReport, by contrast, sends enum names.
            NetMsg.SendMsg(NetMsg.MsgType.Request_EnterTournament, _serverPeer, MM_Client.PlayerManager.GetPlayerData.uniqID, colonyIndex.ToString(), tournamnetUniqIndex.ToString(), ((int)birdType).ToString());
        }
        //==================================================================
        public void Request_ExitTournament(int colonyIndex, int tournamnetUniqIndex)
        {
            if (!Main.IsUseSever)
            {
                return;
            }
            if (ConnectionLost("Can`t Request_ExitTournament.", () => { Request_ExitTournament(colonyIndex, tournamnetUniqIndex); }))
            {
                return;
            }

            MM_Client.DebugManager.Log(" Request_ExitTournament.");
            // No wait popup for leaving; On_S_PlayerExitedTournament_C clears the colony's
            // opponent and its notifications.
            NetMsg.SendMsg(NetMsg.MsgType.Request_ExitTournament, _serverPeer, MM_Client.PlayerManager.GetPlayerData.uniqID, colonyIndex.ToString(), tournamnetUniqIndex.ToString());
        }

        //==================================================================
        public void Request_BotFight(int colonyID, int titleID, BattleProgram battleProgram, PlayerLight defHolder, PlayerLight atackHolder)
        {
            if (!Main.IsUseSever)
            {
                return;
            }
            if (ConnectionLost("Can`t Request_BotFight.", () => { Request_BotFight(colonyID, titleID, battleProgram, defHolder, atackHolder); }))
            {
                return;
            }
            MM_Client.DebugManager.Log(" Request_BotFight.");
            // Neither fight request sends the player's unique id; colony and title ids go first,
            // then three serialized objects.
            NetMsg.SendMsg(NetMsg.MsgType.Request_BotFight, _serverPeer, colonyID.ToString(), titleID.ToString(), Parser.Parse(battleProgram), Parser.Parse(defHolder), Parser.Parse(atackHolder));
        }
        //==================================================================
        public void Request_TitleFight(int colonyID, int titleID, BattleProgram battleProgram, PlayerLight opponentHolder, PlayerLight playerHolder)
        {
            if (!Main.IsUseSever)
            {
                return;
            }
            if (ConnectionLost("Can`t Request_TitleFight.", () => { Request_TitleFight(colonyID, titleID, battleProgram, opponentHolder, playerHolder); }))
            {
                return;
            }
            MM_Client.DebugManager.Log(" Request_TitleFight.");
            // Same layout as Request_BotFight: colony, title, battle program, then the opponent
            // holder before the player holder.
            NetMsg.SendMsg(NetMsg.MsgType.Request_TitleFight, _serverPeer, colonyID.ToString(), titleID.ToString(),
                           Parser.Parse(battleProgram), Parser.Parse(opponentHolder), Parser.Parse(playerHolder));
        }

        //==================================================================
        public void Request_SetWager(int colonyID, int titleID, int wager)
        {
            if (!Main.IsUseSever)
            {
                return;
            }
            if (ConnectionLost("Can`t Request_SetWager.", () => { Request_SetWager(colonyID, titleID, wager); }))
            {
                return;
            }
            MM_Client.DebugManager.Log(" Request_SetWager.");
            // All three numbers go as text after the player's unique id.
            NetMsg.SendMsg(NetMsg.MsgType.Request_SetWager, _serverPeer, MM_Client.PlayerManager.GetPlayerData.uniqID, colonyID.ToString(), titleID.ToString(), wager.ToString());
        }

        public void Request_Swap(int colonyID, int titleID, PlayerLight oldOpponent)
        {
            if (!Main.IsUseSever)
            {
                return;
            }
            if (ConnectionLost("Can`t Request_Swap.", () => { Request_Swap(colonyID, titleID, oldOpponent); }))
            {
                return;
            }
            // Shows the wait popup; On_S_OpponentSwaped_C releases it before installing the new
            // holder.
            ClientWait(true);
            MM_Client.DebugManager.Log(" Request_Swap.");
            NetMsg.SendMsg(NetMsg.MsgType.Request_Swap, _serverPeer, MM_Client.PlayerManager.GetPlayerData.uniqID, colonyID.ToString(), titleID.ToString(), Parser.Parse(oldOpponent));
        }

        #endregion
        #region OTHER
        //==================================================================
        public void Request_RemoveFriend(List<string> friendsIDsToRemove)
        {
            if (!Main.IsUseSever)
            {
                return;
            }
            if (ConnectionLost("Can`t Request_RemoveFriend.", () => { Request_RemoveFriend(friendsIDsToRemove); }))
            {
                return;
            }
            MM_Client.DebugManager.Log(" Request_RemoveFriend.");
            // The whole id list is serialized with Parser.Parse into one field.
            NetMsg.SendMsg(NetMsg.MsgType.Request_RemoveFriend, _serverPeer, MM_Client.PlayerManager.GetPlayerData.uniqID, Parser.Parse(friendsIDsToRemove));
        }

        public void Request_SetReplanishADTime(int adIndex, string newTime)
        {
            if (!Main.IsUseSever)
            {
                return;
            }
            if (ConnectionLost("Can`t Request_SetReplanishADTime.", () => { Request_SetReplanishADTime(adIndex, newTime); }))
            {
                return;
            }
            MM_Client.DebugManager.Log(" Request_SetReplanishADTime.");
            // newTime is passed through as given; its format is not checked here.
            NetMsg.SendMsg(NetMsg.MsgType.Request_SetReplanishADTime, _serverPeer, MM_Client.PlayerManager.GetPlayerData.uniqID, adIndex.ToString(), newTime);
        }
        //==================================================================
        public void Request_SetTrainADTime(int adIndex, string newTime)
        {
            if (!Main.IsUseSever)
            {
                return;
            }
            if (ConnectionLost("Can`t Request_SetTrainADTime.", () => { Request_SetTrainADTime(adIndex, newTime); }))
            {
                return;
            }
            MM_Client.DebugManager.Log(" Request_SetTrainADTime.");
            // Same field layout as the replenish request: unique id, ad index, then newTime as
            // given.
            NetMsg.SendMsg(NetMsg.MsgType.Request_SetTrainADTime, _serverPeer, MM_Client.PlayerManager.GetPlayerData.uniqID, adIndex.ToString(), newTime);
        }
        //==================================================================
        //	Request_ADSReport = 39
        public void Request_ADSReport(Enumerators.BirdType birdType, Enumerators.AdsCaller eventType)
        {
            if (!Main.IsUseSever)
            {
                return;
            }
            if (ConnectionLost("Can`t Request_ADSReport.", () => { Request_ADSReport(birdType, eventType); }))
            {
                return;
            }

            // Three ad kinds go out without the wait popup and every other kind shows it; both
            // enums are sent as names.
            if (eventType != Enumerators.AdsCaller.WATCH_FREE_ADS && eventType != Enumerators.AdsCaller.GET_DOLLARS_ADS && eventType != Enumerators.AdsCaller.GET_FC_ADS)
            {
                ClientWait(true);
            }
            MM_Client.DebugManager.Log(" Request_ADSReport.");
            NetMsg.SendMsg(NetMsg.MsgType.Request_ADSReport, _serverPeer, MM_Client.PlayerManager.GetPlayerData.uniqID, birdType.ToString(), eventType.ToString());
        }

        public void Request_SetDollarsADTime(int adIndex, string newTime)
        {
            if (!Main.IsUseSever)
            {
                return;
            }
            if (ConnectionLost("Can`t Request_SetDollarsADTime.", () => { Request_SetDollarsADTime(adIndex, newTime); }))
            {
                return;
            }
            MM_Client.DebugManager.Log(" Request_SetDollarsADTime.");
            // Same field layout as the other ad-time requests: unique id, ad index, then newTime.
            NetMsg.SendMsg(NetMsg.MsgType.Request_SetDollarsADTime, _serverPeer, MM_Client.PlayerManager.GetPlayerData.uniqID, adIndex.ToString(), newTime);
        }


        //==================================================================
        #endregion
        #region PURCHASE
        //==================================================================
        public void Request_PurchaseComplete()
        {
            if (!Main.IsUseSever)
            {
                return;
            }
            if (ConnectionLost("Can`t Request_PurchaseComplete.", () => { Request_PurchaseComplete(); }))
            {
                return;
            }
            MM_Client.DebugManager.Log(" Request_PurchaseComplete.");
            // Only the unique id is sent; no purchase details travel in this message.
            NetMsg.SendMsg(NetMsg.MsgType.Request_PurchaseComplete, _serverPeer, MM_Client.PlayerManager.GetPlayerData.uniqID);
        }
        #endregion
        #endregion
        #region RESPONCE
        //==================================================================

        void OnConnect(NetPeer peer)
        {
            // A successful connection ends the reconnect cycle, so the next restart begins again
            // at the first-attempt branch.
            connectCount = 0;
            _serverPeer = peer;
            IsConnected = true;
            MM_Client.DebugManager.Log("Client Connected to server");
            _isReconnectStart = false;
            if (Event_Connect_True != null)
            {
                Event_Connect_True.Invoke();
            }
            // DataManager.LoadingParts goes up by one here and again in On_S_SendVersion_C.
            MM_Client.DataManager.LoadingParts++;
            MM_Client.DebugManager.Log("Event_Connect_True " + MM_Client.DataManager.LoadingParts);

            if (!_isAlreadyLoad)
            {
                _isAlreadyLoad = true;
                MM_Client.ADManager.Connect();
            }

            // The popup from the reconnect is set to hide, and the version request right after
            // shows it again for its own reply.
            ClientWait(false);

            // Every connection, reconnects included, starts with a version check whose reply may
            // also carry a full snapshot.
            Request_GetVersion();
        }


        void OnDisconnect(NetPeer peer, DisconnectInfo error)
        {
            // The flag is cleared first, so requests made from now on go to the queue.
            IsConnected = false;
            ClientWait(true);
            MM_Client.DebugManager.Log("Client Disconnected from server");
            // Each disconnect starts another attempt right away, so a run of failures steps
            // through the alternating flag in RestartClient.
            RestartClient();
        }

        void OnGetMsg(NetPeer peer, NetDataReader reader)
        {
            MM_Client.DebugManager.Log("Try ReadMsg");
            // ReadMsg returns the type in element 0 and the fields in element 1; Enum.Parse reads
            // the type's text as either a member name or a number.
            object[] netMsg = NetMsg.ReadMsg(reader);
            MM_Client.DebugManager.Log("Try Get type");
            NetMsg.MsgType netMsgType = (NetMsg.MsgType)Enum.Parse(typeof(NetMsg.MsgType), netMsg[0].ToString());
            MM_Client.DebugManager.Log("Try Get msgData");
            // as gives null when element 1 is not a string array; most handlers then return at
            // their null check.
            string[] data = netMsg[1] as string[];
            MM_Client.DebugManager.Log("Try switch type");
            switch (netMsgType)
            {
                // NONE and any type without a case are ignored.
                case NetMsg.MsgType.NONE:
                    break;

                //====================================================
                case NetMsg.MsgType.S_SendVersion_C:
                    On_S_SendVersion_C(data);
                    break;
                //====================================================
                case NetMsg.MsgType.S_LogInResult_C:
                    On_S_LogInResult_C(data);
                    break;
                //====================================================
                case NetMsg.MsgType.S_NameChecked_C:
                    On_S_NameChecked_C(data);
                    break;
                //====================================================
                case NetMsg.MsgType.S_SetNameResult_C:
                    On_S_SetNameResult_C(data);
                    break;
                //====================================================
                case NetMsg.MsgType.S_ChangeDataByIntegration_C:
                    On_S_ChangeDataByIntegration_C(data);
                    break;
                //====================================================
                case NetMsg.MsgType.S_PlatformIntegrated_C:
                    On_S_PlatformIntegrated_C_C(data);
                    break;
                //====================================================
                case NetMsg.MsgType.S_CodeWasGenerated_C:
                    On_S_CodeWasGenerated_C(data);
                    break;
                //====================================================
                case NetMsg.MsgType.S_SendDataForNewDevice_C:
                    On_S_SendDataForNewDevice_C(data);
                    break;
                //====================================================
                case NetMsg.MsgType.S_SendWrongCode_C:
                    // The wrong-code reply uses no fields.
                    On_S_SendWrongCode_C();
                    break;
                //====================================================
                case NetMsg.MsgType.S_SendFriends_C:
                    On_S_SendFriends_C(data);
                    break;
                //====================================================
                case NetMsg.MsgType.S_PlayersFinded_C:
                    On_S_PlayersFinded_C(data);
                    break;
                //====================================================
                case NetMsg.MsgType.S_AddGlobalMsg_C:
                    On_S_AddGlobalMsg_C(data);
                    break;
                //==================================================== 
                case NetMsg.MsgType.S_RefreshInviteAFightResult_C:
                    On_S_RefreshInviteAFightResult_C(data);
                    break;
                //====================================================
                case NetMsg.MsgType.S_CheckIsCanPlay_C:
                    On_S_CheckIsCanPlay_C(data);
                    break;
                //====================================================
                case NetMsg.MsgType.S_NewChatMsg_C:
                    On_S_NewChatMsg_C(data);
                    break;
                //====================================================
                case NetMsg.MsgType.S_MessagesWasDeleted_C:
                    On_S_MessagesWasDeleted_C(data);
                    break;
                //====================================================
                case NetMsg.MsgType.S_TournChangeDollars_C:
                    On_S_TournChangeDollars_C(data);
                    break;
                //====================================================
                case NetMsg.MsgType.S_TournChangeFC_C:
                    On_S_TournChangeFC_C(data);
                    break;
                //====================================================
                case NetMsg.MsgType.S_NeedUpdateTournament_C:
                    On_S_NeedUpdateTournament_C(data);
                    break;
                //====================================================
                case NetMsg.MsgType.S_TournamentUpdated_C:
                    On_S_TournamentUpdated_C(data);
                    break;
                //====================================================
                case NetMsg.MsgType.S_SendInviteFilter_C:
                    On_S_SendInviteFilter_C(data);
                    break;
                //====================================================
                case NetMsg.MsgType.S_AddFightProgram_C:
                    On_S_AddFightProgram_C(data);
                    break;
                //====================================================
                case NetMsg.MsgType.S_DataWasSync_C:
                    On_S_DataWasSync_C(data);
                    break;
                //====================================================
                case NetMsg.MsgType.S_CanEnterAnotherTournament_C:
                    On_S_CanEnterAnotherTournament_C(data);
                    break;
                //====================================================
                case NetMsg.MsgType.S_PlayerExitedTournament_S:
                    // The member matched here ends in _S, unlike the handler it calls.
                    On_S_PlayerExitedTournament_C(data);
                    break;
                //==================================================== 
                case NetMsg.MsgType.S_TitleCheck_C:
                    On_S_TitleCheck_C(data);
                    break;
                //====================================================
                case NetMsg.MsgType.S_WagerWasSetted_C:
                    On_S_WagerWasSetted_C(data);
                    break;
                //====================================================
                case NetMsg.MsgType.S_OpponentSwaped_C:
                    On_S_OpponentSwaped_C(data);
                    break;

                //====================================================
                default:
                    break;
            }
        }

        /// <summary>
        /// Fields: data[0] server version, data[1] play-permission flag, and from data[2] on an
        /// optional full snapshot.
        /// </summary>
        void On_S_SendVersion_C(string[] data)
        {
            if (data == null)
            {
                return;
            }
            ClientWait(false);
            MM_Client.DebugManager.Log("Server version : " + data[0] + " | Client version : " + Main.ClientVersion);

            if (MM_Client.PlayerManager.GetPlayerData != null)
            {
                // Copies everything from index 2 on, so the snapshot keeps UpdateAllPlayerData's
                // own numbering: data[2] becomes tmpData[0]. With 27 fields, tmpData holds 25.
                string[] tmpData = new string[data.Length - 2];
                for (int i = 2; i < data.Length; i++)
                {
                    tmpData[i - 2] = data[i];
                }

                // An empty first snapshot field, the name, means nothing is applied.
                if (!String.IsNullOrEmpty(tmpData[0]))
                {
                    UpdateAllPlayerData(tmpData);
                }
            }

            // bool.Parse accepts only true or false text, in any letter case.
            IsCanPlay = bool.Parse(data[1]);

            // Versions are compared as single numbers: text from the first 'b' on is dropped and
            // the three parts are weighted 100, 10 and 1, so "1.4.2b7" becomes 142. A client at
            // 141 against a server at 142 gets the fail-version page.
            string[] serverVersionString = data[0].Split('b')[0].Split('.');
            int srV0 = int.Parse(serverVersionString[0]) * 100;
            int srV1 = int.Parse(serverVersionString[1]) * 10;
            int srV2 = int.Parse(serverVersionString[2]);
            int serverVersion = srV0 + srV1 + srV2;

            string[] clientString = Main.ClientVersion.Split('b')[0].Split('.');
            int cV0 = int.Parse(clientString[0]) * 100;
            int cV1 = int.Parse(clientString[1]) * 10;
            int cV2 = int.Parse(clientString[2]);
            int clientVersion = cV0 + cV1 + cV2;
            if (clientVersion < serverVersion)
            {
                MM_Client.UIManager.ShowPage(Enumerators.UIElementEnum.POPUP_FAIL_VERSION);
            }
            else
            {
                // Play permission is enforced only when the client is not behind; loading and
                // globe states are left alone, and a running fight is shut down before moving to
                // the globe.
                if (!IsCanPlay && MM_Client.StateManager.AppState != Enumerators.ApplicationState.STATE_START_LOADING && MM_Client.StateManager.AppState != Enumerators.ApplicationState.STATE_MENU_GLOBE)
                {
                    if (MM_Client.StateManager.AppState == Enumerators.ApplicationState.STATE_GAME)
                    {
                        MM_Client.PlayerManager.ShowBird();
                        MM_Client.GameManager.IsFighting = false;
                        MM_Client.GameManager.OffEvents();
                        MM_Client.GameManager.OffParticles();
                    }
                    MM_Client.StateManager.ChangeApplicationState(Enumerators.ApplicationState.STATE_MENU_GLOBE);
                }
                if (Event_CheckIsCanPlay != null)
                {
                    Event_CheckIsCanPlay.Invoke();
                }
            }
            // Event_GetVersion fires on both branches, after the version decision has been made.
            if (Event_GetVersion != null)
            {
                Event_GetVersion.Invoke();
            }
            // Counts as a loading step whether or not the versions matched.
            MM_Client.DataManager.LoadingParts++;
            MM_Client.DebugManager.Log("Event_GetVersion " + MM_Client.DataManager.LoadingParts);
        }

        void On_S_LogInResult_C(string[] data)
        {
            if (data == null)
            {
                return;
            }
            // The result flag sits at index 15 of the same array as the snapshot, a slot
            // UpdateAllPlayerData does not read.
            bool result = bool.Parse(data[15]);
            if (result)
            {
                // A successful login during the tutorial marks it complete before the snapshot is
                // applied.
                if (MM_Client.StateManager.AppState == Enumerators.ApplicationState.STATE_TUTORIAL)
                {
                    MM_Client.PlayerManager.GetPlayerData.isTutorComplete = true;
                }
                UpdateAllPlayerData(data);
                MM_Client.DebugManager.Log("Client successfully login on server!");
            }
            else
            {
                MM_Client.DebugManager.Log("Client failed login on server!");
                // A failed login resets local player data; from the loading state this leads into
                // the tutorial.
                MM_Client.DataManager.ResetPlayerData();
            }

            // Routing: from loading, success goes to the globe if the tutorial is complete,
            // otherwise to the tutorial, and failure always goes to the tutorial; in the tutorial,
            // success goes to the globe and saves, while failure lets the retrieve-data popup
            // close.
            if (MM_Client.StateManager.AppState == Enumerators.ApplicationState.STATE_START_LOADING)
            {
                if (result)
                {
                    if (MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
                    {
                        MM_Client.StateManager.ChangeApplicationState(Enumerators.ApplicationState.STATE_MENU_GLOBE);
                    }
                    else
                    {
                        MM_Client.StateManager.ChangeApplicationState(Enumerators.ApplicationState.STATE_TUTORIAL);
                    }
                }
                else
                {
                    MM_Client.StateManager.ChangeApplicationState(Enumerators.ApplicationState.STATE_TUTORIAL);
                }
            }
            else if (MM_Client.StateManager.AppState == Enumerators.ApplicationState.STATE_TUTORIAL && result)
            {
                MM_Client.StateManager.ChangeApplicationState(Enumerators.ApplicationState.STATE_MENU_GLOBE);
                MM_Client.PlayerManager.NeedSaving = true;
            }
            else if (MM_Client.StateManager.AppState == Enumerators.ApplicationState.STATE_TUTORIAL)
            {
                ((RetrieveDataPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_RETRIEVE_DATA)).isCanExit = true;
            }

            // The wait popup is released on every path once the result is handled.
            ClientWait(false);
        }

        void On_S_NameChecked_C(string[] data)
        {
            if (data == null)
            {
                return;
            }
            MM_Client.DebugManager.Log("Is name avaliable: " + data[0]);
            // bool.Parse throws on anything but true or false text, so Event_NameChecked then does
            // not fire.
            bool nameAvaliable = bool.Parse(data[0]);

            if (Event_NameChecked != null)
            {
                Event_NameChecked.Invoke(nameAvaliable);
            }

            ClientWait(false);

        }

        void On_S_SetNameResult_C(string[] data)
        {
            MM_Client.DebugManager.Log("On_S_SetNameResult_C");
            if (data == null)
            {
                return;
            }

            ClientWait(false);

            // As in login, index 15 is the result and the rest is a full snapshot, so data[0] and
            // data[1] given to the Kochava event are the name and unique id under that layout.
            bool result = bool.Parse(data[15]);
            if (result)
            {
                MM_Client.DebugManager.Log("Client successfully set name!");
                MM_Client.KochavaManager.SendEvent(Kochava.EventType.AccessRequested, data[0], data[1]);
                UpdateAllPlayerData(data);
            }
            else
            {
                MM_Client.DebugManager.Log("Client failed set name on server! Name already taken.");
            }

            // Subscribers get the bool whether or not the name was taken.
            if (Event_NameSetted != null)
            {
                Event_NameSetted.Invoke(result);
            }
        }

        void On_S_ChangeDataByIntegration_C(string[] data)
        {
            if (data == null)
            {
                return;
            }

            MM_Client.DebugManager.Log("Got responce on Server change data.");
            // Server data replaces the local data, then the data-changed popup appears and the
            // retrieve-data popup is allowed to close.
            UpdateAllPlayerData(data);
            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_DATACHANGED);
            ClientWait(false);
            RetrieveDataPopUp popUp = (RetrieveDataPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_RETRIEVE_DATA);
            popUp.isCanExit = true;
            MM_Client.KochavaManager.SendEvent(Kochava.EventType.AccessProvided, data[0], data[1]);
        }

        void On_S_PlatformIntegrated_C_C(string[] data)
        {
            if (data == null)
            {
                return;
            }

            // The platform type arrives by name. IOS and ANDROID carry the id in data[1]; FB uses
            // data[1] as a flag, data[2] as the id and data[3] as a count.
            switch ((Enumerators.PlatformIntegrationType)Enum.Parse(typeof(Enumerators.PlatformIntegrationType), data[0].ToString()))
            {
                case Enumerators.PlatformIntegrationType.IOS:
                    MM_Client.PlayerManager.SetPlayerIOSd(data[1]);
                    MM_Client.DebugManager.Log("Got responce:  IOSIntegrationSuccess.");
                    ClientWait(false);
                    MM_Client.KochavaManager.SendEvent(Kochava.EventType.IOSLinked, null);
                    RetrieveDataPopUp popUp = (RetrieveDataPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_RETRIEVE_DATA);
                    popUp.isCanExit = true;
                    break;
                case Enumerators.PlatformIntegrationType.ANDROID:
                    MM_Client.PlayerManager.SetPlayerAndroidid(data[1]);
                    MM_Client.DebugManager.Log("Got responce:  AndroidIntegrationSuccess.");
                    ClientWait(false);
                    RetrieveDataPopUp popUp1 = (RetrieveDataPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_RETRIEVE_DATA);
                    popUp1.isCanExit = true;
                    MM_Client.KochavaManager.SendEvent(Kochava.EventType.AndroidLinked, null);
                    break;
                case Enumerators.PlatformIntegrationType.FB:
                    MM_Client.PlayerManager.SetPlayerFBid(data[2]);
                    MM_Client.DebugManager.Log("Got responce:  FBIntegrationSuccess. Tokens recieved - " + data[3]);
                    // When the flag is false, data[3] goes to ChangeFCCount and
                    // Event_FBIntergrated fires; when true, neither happens.
                    if (!bool.Parse(data[1]))
                    {
                        MM_Client.PlayerManager.ChangeFCCount(int.Parse(data[3]), true, true, false);
                        if (Event_FBIntergrated != null)
                        {
                            Event_FBIntergrated.Invoke();
                        }
                    }
                    MM_Client.KochavaManager.SendEvent(Kochava.EventType.FacebookLinked, null);
                    ClientWait(false);
                    RetrieveDataPopUp popUp2 = (RetrieveDataPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_RETRIEVE_DATA);
                    popUp2.isCanExit = true;
                    break;
                default:
                    break;
            }

            // Saving is flagged for every type, an unmatched one included.
            MM_Client.PlayerManager.NeedSaving = true;
        }

        void On_S_CodeWasGenerated_C(string[] data)
        {
            if (data == null)
            {
                return;
            }

            MM_Client.DebugManager.Log("Got responce on Request_GenerateLinkCode.");
            if (Event_GetCode != null)
            {
                // The code text is raised as received.
                Event_GetCode.Invoke(data[0]);
            }
            ClientWait(false);
        }

        void On_S_SendDataForNewDevice_C(string[] data)
        {
            if (data == null)
            {
                return;
            }

            MM_Client.DebugManager.Log("Got responce on Request_SendCodeFromNewDevice.");

            // The tutorial is marked complete before the transferred snapshot is applied, and
            // saving is flagged afterwards.
            MM_Client.PlayerManager.GetPlayerData.isTutorComplete = true;
            UpdateAllPlayerData(data);
            MM_Client.PlayerManager.NeedSaving = true;
            MM_Client.KochavaManager.SendEvent(Kochava.EventType.MergeCompleted, null);
            if (Event_GetDataForNewDevice != null)
            {
                Event_GetDataForNewDevice.Invoke();
            }
            ClientWait(false);
        }

        void On_S_SendWrongCode_C()
        {
            MM_Client.DebugManager.Log("Got responce: WrongCode.");
            if (Event_SendWrongCode != null)
            {
                Event_SendWrongCode.Invoke();
            }
            ClientWait(false);
        }

        void On_S_CheckIsCanPlay_C(string[] data)
        {
            if (data == null)
            {
                return;
            }
            // Same rules as the version reply: a false IsCanPlay outside loading and globe ends a
            // running fight and moves to the globe, and subscribers are notified in every case.
            IsCanPlay = bool.Parse(data[0]);

            if (!IsCanPlay && MM_Client.StateManager.AppState != Enumerators.ApplicationState.STATE_START_LOADING && MM_Client.StateManager.AppState != Enumerators.ApplicationState.STATE_MENU_GLOBE)
            {
                if (MM_Client.StateManager.AppState == Enumerators.ApplicationState.STATE_GAME)
                {
                    MM_Client.PlayerManager.ShowBird();
                    MM_Client.GameManager.IsFighting = false;
                    MM_Client.GameManager.OffEvents();
                    MM_Client.GameManager.OffParticles();
                }
                MM_Client.StateManager.ChangeApplicationState(Enumerators.ApplicationState.STATE_MENU_GLOBE);
            }
            if (Event_CheckIsCanPlay != null)
            {
                Event_CheckIsCanPlay.Invoke();
            }
            MM_Client.DebugManager.Log("Got responce:  Can Play. " + bool.Parse(data[0]));
            ClientWait(false);
        }
        void On_S_SendFriends_C(string[] data)
        {
            Dictionary<string, string> findedPlayer = new Dictionary<string, string>();

            // An empty first entry means no friends, and subscribers get null. Otherwise each
            // entry is split on '►' and its first two parts become key and value; a repeated key
            // makes Dictionary.Add throw.
            if (!String.IsNullOrEmpty(data[0]))
            {
                for (int i = 0; i < data.Length; i++)
                {
                    string[] info = data[i].Split('►');
                    findedPlayer.Add(info[0], info[1]);
                }
                if (Event_GetFriends != null)
                {
                    Event_GetFriends.Invoke(findedPlayer);
                }
            }
            else
            {
                if (Event_GetFriends != null)
                {
                    Event_GetFriends.Invoke(null);
                }
            }
            MM_Client.DebugManager.Log("Got friends.");
        }

        void On_S_PlayersFinded_C(string[] data)
        {
            if (data == null)
            {
                return;
            }
            Dictionary<string, string> findedPlayer = new Dictionary<string, string>();
            // An empty array returns without raising Event_FindPlayers, so a search with no hits
            // leaves subscribers without a reply.
            if (data.Length == 0)
            {
                return;
            }
            for (int i = 0; i < data.Length; i++)
            {
                // Same entry format as the friends list: first part key, second part value, split
                // on '►'.
                string[] info = data[i].Split('►');
                findedPlayer.Add(info[0], info[1]);
            }
            if (Event_FindPlayers != null)
            {
                Event_FindPlayers.Invoke(findedPlayer);
            }
            MM_Client.DebugManager.Log("Got finded players.");
        }

        void On_S_AddGlobalMsg_C(string[] data)
        {
            if (data == null)
            {
                return;
            }

            // The first field holds the type, then '|', then the message text; the type part may
            // be a name or a number.
            string[] header = data[0].Split('|');
            Enumerators.GlobalMessageType msgType = (Enumerators.GlobalMessageType)Enum.Parse(typeof(Enumerators.GlobalMessageType), header[0]);

            GlobalMessage msg = null;
            // Same type-to-class mapping as the snapshot path, with Kochava events added for
            // challenge and title results, rounds, shared programs, friend requests and wager
            // results.
            switch (msgType)
            {
                case Enumerators.GlobalMessageType.SYSTEM:
                case Enumerators.GlobalMessageType.SYSTEM_NOTIFICATION:
                    msg = Parser.DeParse<SystemNotificationMessage>(header[1], Parser.MODE_WIRE);
                    break;
                case Enumerators.GlobalMessageType.CHALENGE_INVITE:
                    msg = Parser.DeParse<GlobalInviteMessage>(header[1], Parser.MODE_WIRE);
                    break;
                case Enumerators.GlobalMessageType.CHALENGE_RESULT:
                    msg = Parser.DeParse<GlobalInviteResult>(header[1], Parser.MODE_WIRE);
                    MM_Client.KochavaManager.SendEvent(Kochava.EventType.ChallengeInstall, null);
                    break;
                case Enumerators.GlobalMessageType.COLONY_TITLE_FIGHT_RESULT:
                    msg = Parser.DeParse<GlobalInviteResult>(header[1], Parser.MODE_WIRE);
                    MM_Client.KochavaManager.SendEvent(Kochava.EventType.TitleFightInstall, null);
                    break;
                case Enumerators.GlobalMessageType.TURNAMENT_ROUND_RESULT:
                    msg = Parser.DeParse<TurnamentRoundResult>(header[1], Parser.MODE_WIRE);
                    // A final-won event is sent only in round 8 when the player's name is both the
                    // winner and the owner of birdOpponent in the battle program.
                    if ((msg as TurnamentRoundResult).currentRound == 8 && (msg as TurnamentRoundResult).battleProgram.winer == MM_Client.PlayerManager.GetPlayerData.playerName && (msg as TurnamentRoundResult).battleProgram.birdOpponent.ownerName == MM_Client.PlayerManager.GetPlayerData.playerName)
                    {
                        MM_Client.KochavaManager.SendEvent(Kochava.EventType.TournamentoFinalWon, (msg as TurnamentRoundResult).colonyId);
                    }
                    MM_Client.KochavaManager.SendEvent(Kochava.EventType.TournamentoRound, null);
                    break;
                case Enumerators.GlobalMessageType.SHARE_FIGHT_PROGRAM:
                    MM_Client.KochavaManager.SendEvent(Kochava.EventType.SharedProgram, null);
                    msg = Parser.DeParse<ShareFightProgramMessage>(header[1], Parser.MODE_WIRE);
                    break;
                case Enumerators.GlobalMessageType.FRIENDSHIP_REQUEST:
                    MM_Client.KochavaManager.SendEvent(Kochava.EventType.FriendshipRequest, null);
                    msg = Parser.DeParse<InviteFriendRequest>(header[1], Parser.MODE_WIRE);
                    break;
                case Enumerators.GlobalMessageType.DIRECT_MESSAGE:
                    msg = Parser.DeParse<GlobalDirectMessage>(header[1], Parser.MODE_WIRE);
                    break;
                case Enumerators.GlobalMessageType.TOURNAMENT_WAGER_RESULT:
                    MM_Client.KochavaManager.SendEvent(Kochava.EventType.NewTournament, null);
                    msg = Parser.DeParse<TournamentWagerResultMessage>(header[1], Parser.MODE_WIRE);
                    break;
                default:
                    break;
            }

            // msg stays null for an unmatched type and is still passed to subscribers.
            if (Event_AddGlobalMsg != null)
            {
                Event_AddGlobalMsg.Invoke(msg);
            }
            MM_Client.DebugManager.Log("Got new global msg.");
        }

        void On_S_RefreshInviteAFightResult_C(string[] data)
        {
            if (data == null)
            {
                return;
            }
            // data[0] is the opponent's bird list and data[1] a chat whose messages field is
            // itself serialized, so it is parsed a second time with MODE_WIRE before going into a
            // new Chat.
            List<Bird> opponentBirds = Parser.DeParse<List<Bird>>(data[0]);
            NetChat netChat = Parser.DeParse<NetChat>(data[1]);
            List<ChatMessage> cm = Parser.DeParse<List<ChatMessage>>(netChat.messages, Parser.MODE_WIRE);
            Chat chat = new Chat();
            chat.chatUniqId = netChat.uniqID;
            chat.chatMessage = cm;
            if (Event_RefreshInviteAFight != null)
            {
                Event_RefreshInviteAFight.Invoke(opponentBirds, chat);
            }
            MM_Client.DebugManager.Log("Got refreshed invite a fight.");
        }

        void On_S_NewChatMsg_C(string[] data)
        {
            if (data == null)
            {
                return;
            }
            // The single field is one serialized chat message, parsed without MODE_WIRE.
            ChatMessage msg = Parser.DeParse<ChatMessage>(data[0]);
            if (Event_NewChatMsg != null)
            {
                Event_NewChatMsg.Invoke(msg);
            }
            MM_Client.DebugManager.Log("Got new chat msg.");
        }

        void On_S_MessagesWasDeleted_C(string[] data)
        {
            if (data == null)
            {
                return;
            }
            // The server's list of ids is passed on whole; PlayerManager does the removal.
            List<string> msgForRemove = Parser.DeParse<List<string>>(data[0]);
            MM_Client.PlayerManager.GotListOfMessagesForRemove(msgForRemove);
            MM_Client.DebugManager.Log("Need to clean msgs");
        }

        void On_S_TournChangeDollars_C(string[] data)
        {
            if (data == null)
            {
                return;
            }
            int[] dolars = Parser.DeParse<int[]>(data[0]);
            // The array must hold at least three values: dolars[0] is the first argument of
            // ChangeDollarsCount and the other two fill its last two parameters.
            MM_Client.PlayerManager.ChangeDollarsCount(dolars[0], true, true, false, dolars[1], dolars[2]);
            MM_Client.DebugManager.Log("Dollars was changed");
        }

        void On_S_TournChangeFC_C(string[] data)
        {
            if (data == null)
            {
                return;
            }
            int tournFC = int.Parse(data[0]);
            // The single field is parsed as an int and passed to ChangeFCCount with the same flags
            // used in the snapshot path.
            MM_Client.PlayerManager.ChangeFCCount(tournFC, true, true, false);
            MM_Client.DebugManager.Log("FC was changed");
        }

        void On_S_NeedUpdateTournament_C(string[] data)
        {
            if (data == null)
            {
                return;
            }
            // Ignored while loading and before the tutorial is complete.
            if (MM_Client.StateManager.AppState == Enumerators.ApplicationState.STATE_START_LOADING)
            {
                return;
            }
            if (!MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
            {
                return;
            }
            int tournColInd = 0;
            // Maps the colony name to its index, so "SLIGO" gives 2; an unlisted name leaves 0,
            // and the first colony is refreshed.
            switch (data[0])
            {
                case "WESTMORE":
                    tournColInd = 0;
                    break;
                case "DONNEGAUL":
                    tournColInd = 1;
                    break;
                case "SLIGO":
                    tournColInd = 2;
                    break;
                case "NEW CARLO":
                    tournColInd = 3;
                    break;
                case "BREAKBEAK":
                    tournColInd = 4;
                    break;
            }
            // Asks for that colony's current tournament using the index already stored locally.
            Request_GetTournament(tournColInd, MM_Client.PlayerManager.GetPlayerData.Colonies[tournColInd].tournament.index);
        }

        void On_S_TournamentUpdated_C(string[] data)
        {
            if (data == null)
            {
                return;
            }

            ClientWait(false);
            // Field layout: 0 colony index, 1 tournament, 2 date, 3 PlayerLight, 4 tournament
            // birds, 5 server time; server time and birds are applied before the tournament
            // itself.
            int colIndex = int.Parse(data[0]);
            MM_Client.TimerManager.ServerTime = Parser.DeParse<DateTime>(data[5]);
            MM_Client.PlayerManager.SetTournamentsBirds(Parser.DeParse<List<string>>(data[4]));
            MM_Client.PlayerManager.ChangeTournament(colIndex, Parser.DeParse<Tournament>(data[1]), Parser.DeParse<DateTime>(data[2]), Parser.DeParse<PlayerLight>(data[3]));

            MM_Client.DebugManager.Log("Tournament was updated");
        }

        void On_S_SendInviteFilter_C(string[] data)
        {
            if (data == null)
            {
                return;
            }
            // Two dictionaries of int lists and a bird type list, raised together through
            // Event_GetInviteFilter.
            Dictionary<int, List<int>> colType = Parser.DeParse<Dictionary<int, List<int>>>(data[0]);
            Dictionary<int, List<int>> titleType = Parser.DeParse<Dictionary<int, List<int>>>(data[1]);
            List<Enumerators.BirdType> birdTypes = Parser.DeParse<List<Enumerators.BirdType>>(data[2]);

            MM_Client.DebugManager.Log("Get Invite Filter");
            if (Event_GetInviteFilter != null)
            {
                Event_GetInviteFilter.Invoke(colType, titleType, birdTypes);
            }
        }

        void On_S_AddFightProgram_C(string[] data)
        {
            if (data == null)
            {
                return;
            }
            FightProgramm prog = Parser.DeParse<FightProgramm>(data[0]);
            // The program is appended to the list directly, without going through PlayerManager's
            // create or edit calls.
            MM_Client.PlayerManager.GetPlayerData.fightProgramms.Add(prog);
            MM_Client.DebugManager.Log("Get Fight prog");
        }

        void On_S_DataWasSync_C(string[] data)
        {
            if (data == null)
            {
                return;
            }
            // data[0] is a confirmation id; every later entry is "Type┼payload", the same format
            // TimerToSyncData sends.
            string confirmId = data[0];

            for (int i = 1; i < data.Length; i++)
            {
                string[] d = data[i].Split('┼');
                Enumerators.DataSyncType dataSyncType = (Enumerators.DataSyncType)Enum.Parse(typeof(Enumerators.DataSyncType), d[0]);
                string dataSyncObj = d[1];

                switch (dataSyncType)
                {
                    case Enumerators.DataSyncType.Name:
                        // The name payload is "bool▄newName"; the name is applied only when the
                        // flag is true, and Event_NameChanged fires either way.
                        string[] nameChanged = dataSyncObj.Split('▄');
                        bool result = bool.Parse(nameChanged[0]);
                        if (result)
                        {
                            MM_Client.PlayerManager.ChangePlayerName(nameChanged[1], true);
                            MM_Client.DataManager.GetData.isNameWasChanged = true;
                            MM_Client.DebugManager.Log("Changing name successed!");
                        }
                        else
                        {
                            MM_Client.DebugManager.Log("Client failed change name on server! Name busy.");
                        }
                        if (Event_NameChanged != null)
                        {
                            Event_NameChanged.Invoke(result);
                        }
                        break;
                    case Enumerators.DataSyncType.UniqID:
                        break;
                    case Enumerators.DataSyncType.FC:
                        // FC and Dollars payloads reuse the tournament handlers by wrapping the
                        // payload in a one-element array.
                        On_S_TournChangeFC_C(new string[] { dataSyncObj });
                        break;
                    case Enumerators.DataSyncType.Dollars:
                        On_S_TournChangeDollars_C(new string[] { dataSyncObj });
                        break;
                    case Enumerators.DataSyncType.Bird:
                        // The bird payload holds a bird type and a list of stats, applied through
                        // ChangeBirdData.
                        SyncBirdData syncBird = Parser.DeParse<SyncBirdData>(dataSyncObj);
                        Enumerators.BirdType birdType = syncBird.dataSyncBirdType;
                        List<StatsBirdData> datasBirds = syncBird.dataSyncBirdObj;
                        MM_Client.PlayerManager.ChangeBirdData(birdType, datasBirds, true);
                        MM_Client.DebugManager.Log(birdType.ToString());
                        MM_Client.DebugManager.Log("Bird data was changed");
                        break;
                    case Enumerators.DataSyncType.List_Birds:
                        break;
                    case Enumerators.DataSyncType.Sponsor:
                        break;
                    case Enumerators.DataSyncType.List_Sponsors:
                        MM_Client.PlayerManager.ChangeSposorsList(Parser.DeParse<List<Sponsor>>(dataSyncObj), true);
                        MM_Client.DebugManager.Log("Sponsors was changed");
                        break;
                    case Enumerators.DataSyncType.FightProgram_Create:
                        MM_Client.PlayerManager.Create_EditProgram(Parser.DeParse<FightProgramm>(dataSyncObj), true);
                        MM_Client.DebugManager.Log("Fight Program Created");
                        break;
                    case Enumerators.DataSyncType.FightProgram_Edit:
                        // The edit payload is split on '┬', and only its second part is parsed.
                        string[] editProgr = dataSyncObj.Split('┬');
                        MM_Client.PlayerManager.Create_EditProgram(Parser.DeParse<FightProgramm>(editProgr[1]), true);
                        MM_Client.DebugManager.Log("Fight Program Edited");
                        break;
                    case Enumerators.DataSyncType.FightProgram_Delete:
                        // DeleteProgram is called with only the flag; nothing from the payload is
                        // passed.
                        MM_Client.PlayerManager.DeleteProgram(true);
                        MM_Client.DebugManager.Log("Fight Program Deleted");
                        break;
                    case Enumerators.DataSyncType.FightProgram_Updated:
                        MM_Client.PlayerManager.UpdateFightProgram(Parser.DeParse<FightProgramm>(dataSyncObj), true);
                        MM_Client.DebugManager.Log("Fight Program Updated");
                        break;
                    case Enumerators.DataSyncType.Skin:
                        // The skin payload is an integer passed to OpenSkin; int.Parse throws on
                        // anything else.
                        MM_Client.PlayerManager.OpenSkin(int.Parse(dataSyncObj), true);
                        MM_Client.DebugManager.Log("Skin was Updated");
                        break;
                    default:
                        break;
                }
            }
        }

        void On_S_CanEnterAnotherTournament_C(string[] data)
        {
            if (data == null)
            {
                return;
            }
            int tournamentCashId = int.Parse(data[0]);
            // The id is stored on the colony the player last entered, GameManager.EnteredColonyID,
            // not on a colony named in the message.
            MM_Client.PlayerManager.GetPlayerData.Colonies[MM_Client.GameManager.EnteredColonyID].tournametCashID = tournamentCashId;
            MM_Client.DebugManager.Log("Can Enter Another tourn");
            ClientWait(false);
            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_FULL_TOURNAMENT);
        }

        void On_S_PlayerExitedTournament_C(string[] data)
        {
            if (data == null)
            {
                return;
            }
            int colID = int.Parse(data[0]);
            MM_Client.PlayerManager.GetPlayerData.Colonies[colID].tournamentOpponent = null;
            if (MM_Client.PlayerManager.GetPlayerData.PushNotificationEnable)
            {
                // Cancels 8 ids built as text: "1", then the colony id, then j. For colony 2 that
                // gives 120 through 127; for colony 12, 1120 through 1127.
                for (int j = 0; j < 8; j++)
                {
                    string idUnique = "1" + string.Empty + colID + string.Empty + j;
                    LocalNotification.CancelNotification(Convert.ToInt32(idUnique));
                }
            }

            // Buttons on the tournament popup are reactivated only while that menu is showing.
            if (MM_Client.StateManager.AppState == Enumerators.ApplicationState.STATE_MENU_TOURNAMENT)
            {
                ((ColonyChampionshipTournamentPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_COLONY_CHAMPIONSHIP_TOURNAMENT)).ActivateButtons();

            }
            MM_Client.DebugManager.Log("Player Exit tourn");
        }

        void On_S_TitleCheck_C(string[] data)
        {
            if (data == null)
            {
                return;
            }
            // Fields: colony id, tournament id, battle result, opponent, player holder; TitleFight
            // takes the holder before the opponent, so its argument order differs from the
            // message.
            int colId = int.Parse(data[0]);
            int tournamentId = int.Parse(data[1]);
            BattleProgram battleResult = Parser.DeParse<BattleProgram>(data[2]);
            PlayerLight opponent = Parser.DeParse<PlayerLight>(data[3]);
            PlayerLight playerHolder = Parser.DeParse<PlayerLight>(data[4]);
            MM_Client.DebugManager.Log("Player Get title");

            MM_Client.PlayerManager.TitleFight(colId, tournamentId, battleResult, playerHolder, opponent, true);
        }

        void On_S_WagerWasSetted_C(string[] data)
        {
            if (data == null)
            {
                return;
            }
            int colId = int.Parse(data[0]);
            int titleId = int.Parse(data[1]);
            int wager = int.Parse(data[2]);
            MM_Client.DebugManager.Log("Wager was setted");
            // The three numbers are parsed in message order and applied with SetTitleWager.
            MM_Client.PlayerManager.SetTitleWager(colId, titleId, wager, true);
        }

        void On_S_OpponentSwaped_C(string[] data)
        {
            if (data == null)
            {
                return;
            }
            // Releases the popup shown by Request_Swap before the new holder is installed.
            ClientWait(false);

            int colId = int.Parse(data[0]);
            int titleId = int.Parse(data[1]);
            PlayerLight opponent = Parser.DeParse<PlayerLight>(data[2]);
            MM_Client.DebugManager.Log("Opponent swapped");
            MM_Client.PlayerManager.ChangeTitleHolder(colId, titleId, opponent);

        }

        #endregion
        #region TIMERS
        //==================================================================

        void TimerToStopWait(params object[] param)
        {
            // Runs from the one-shot timer that ClientWait(false) sets.
            MM_Client.UIManager.HidePopup(Enumerators.UIElementEnum.POPUP_WAIT);
        }

        void TImerToShowNoInternet(params object[] param)
        {
            // Rechecks when it fires, so a reconnect within the second shows nothing.
            if (Main.IsUseSever && !IsConnected)
            {
                MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_NOINTERNET);
            }
        }

        void TimerToSendUnsendedRequests(params object[] param)
        {
            // Takes one request per tick from the front; if still disconnected, that request's own
            // ConnectionLost call puts it back at the end, so the queue cycles instead of stalling
            // on one entry.
            if (_requestsQueue != null)
            {
                if (_requestsQueue.Count > 0)
                {
                    Action request = _requestsQueue[0];
                    _requestsQueue.RemoveAt(0);
                    // Removing the entry before running it keeps the equality check in
                    // ConnectionLost from blocking the same entry from being re-added.
                    request();
                }
            }
        }

        void TimerToSyncData(params object[] param)
        {
            // Nothing pending, server off or no connection all leave the list for the next
            // 0.1-second tick.
            if (_dataToSync.Count == 0)
            {
                return;
            }

            if (!Main.IsUseSever)
            {
                return;
            }

            if (ConnectionLost("Can`t SyncData.", null))
            {
                return;
            }
            MM_Client.DebugManager.Log("Synchronize Data");

            // Slot 0 is the player's unique id, then one entry per pending change. Example:
            // pending FC and Bird changes give three strings: the id, then "FC┼" and "Bird┼" each
            // followed by its payload.
            string[] messages = new string[_dataToSync.Count + 1];
            messages[0] = MM_Client.PlayerManager.GetPlayerData.uniqID;

            for (int i = 0; i < _dataToSync.Count; i++)
            {
                // Dollars, Bird, List_Sponsors and FightProgram_Create payloads are serialized
                // with Parser.Parse and written back into the pending entry; other types are
                // turned into text by the string join below.
                switch (_dataToSync[i].dataSyncType)
                {
                    case Enumerators.DataSyncType.Name:
                        break;
                    case Enumerators.DataSyncType.UniqID:
                        break;
                    case Enumerators.DataSyncType.FC:
                        break;
                    case Enumerators.DataSyncType.Dollars:
                        _dataToSync[i].dataSyncObj = Parser.Parse(_dataToSync[i].dataSyncObj);
                        break;
                    case Enumerators.DataSyncType.Bird:
                        _dataToSync[i].dataSyncObj = Parser.Parse((SyncBirdData)_dataToSync[i].dataSyncObj);
                        break;
                    case Enumerators.DataSyncType.List_Birds:
                        break;
                    case Enumerators.DataSyncType.Sponsor:
                        break;
                    case Enumerators.DataSyncType.List_Sponsors:
                        _dataToSync[i].dataSyncObj = Parser.Parse(_dataToSync[i].dataSyncObj);
                        break;
                    case Enumerators.DataSyncType.FightProgram_Create:
                        _dataToSync[i].dataSyncObj = Parser.Parse(_dataToSync[i].dataSyncObj);
                        break;
                    case Enumerators.DataSyncType.FightProgram_Edit:
                        break;
                    case Enumerators.DataSyncType.FightProgram_Delete:
                        break;
                    case Enumerators.DataSyncType.FightProgram_Updated:
                        break;
                    case Enumerators.DataSyncType.Skin:
                        break;
                    default:
                        break;
                }
                // The type is written by name, which Enum.Parse in On_S_DataWasSync_C reads back
                // on the receiving side.
                messages[i + 1] = _dataToSync[i].dataSyncType + "┼" + _dataToSync[i].dataSyncObj;
            }

            // The connection is checked again just before sending.
            if (ConnectionLost("Can`t SyncData.", null))
            {
                return;
            }
            NetMsg.SendMsg(NetMsg.MsgType.Request_DataWasSync, _serverPeer, messages);
            // The list is cleared only after SendMsg, so every change queued before this point
            // goes out in this batch.
            _dataToSync.Clear();
        }
        //==================================================================
        #endregion
    }
}
