/*
 * Runs the game server's network side on LiteNetLib. Init clears stored connection records, gives
 * every stored player a lock object, starts the server and registers a restart timer. Update then
 * polls network events and, every twelve hours of accumulated frame time, copies and mails the
 * database files. Each incoming message is mapped by type in OnGetMsg to an On_C_* handler, which
 * does its work inside a MM_Server.ThreadManager.RunBack callback. There it locks the players it
 * touches through LockID, loads NetPlayer rows, edits their serialized fields, saves them and
 * answers through NetMsg. Two stores tie connections to players: the in-memory _connections map
 * from LiteNetLib connect IDs to player IDs, and each player's stored listConnections and APCid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LiteNetLib;
using UnityEngine;
using Ionic.Zlib;
using Ionic.Zip;

namespace CockFighter.Server
{
	/// <summary>
	/// Holds the server instance, the connection map and the per-player lock table that all
	/// handlers share. Init must run before any handler, because LockID only runs an action for IDs
	/// that Init (or a later IDLock entry) registered, and the handlers use _server directly.
	/// </summary>
	public class NetworkManager : INetworkManager, IService
	{
		#region PRIVATE VARS

		/// <summary>
		/// Created in StartServer and set back to null by StopServer. GetConnectionsCount, Update
		/// and TimerCheckIfServerOffAndRun dereference it, so they need a started server.
		/// </summary>
		NetManager _server;

		/// <summary>
		/// One listener object serves every server instance; StartServer and StopServer attach and
		/// detach this class's handlers on it.
		/// </summary>
		EventBasedNetListener _listener = new EventBasedNetListener();

		/// <summary>
		/// Maps a LiteNetLib ConnectId to the uniqID of the player bound to that connection.
		/// CheckConnection adds entries, RemoveConnection drops them, and OnClientDisconnect and
		/// On_C_SyncData_S read them under _startLock.
		/// </summary>
		Dictionary<long, string> _connections = new Dictionary<long, string>();

		/// <summary>
		/// One plain object per player uniqID, used as the monitor for LockID. Init fills it from
		/// every player row in the MAIN database.
		/// </summary>
		Dictionary<string, object> _idLock = new Dictionary<string, object>();

		/// <summary>
		/// Guards both the Init setup block and the _connections dictionary, so connection
		/// bookkeeping from many RunBack callbacks is serialized on this single monitor.
		/// </summary>
		object _startLock = new object();

		float _timer = 0f;
		float _timerServerTime = 0f;
		/// <summary>
		/// Seconds of Update frame time since the last database backup; Update resets it to zero
		/// when it reaches 43200, which is twelve hours.
		/// </summary>
		private float _timerBackup = 0f;

		#endregion

		#region CONSTRUCTORS

		/// <summary>
		/// Does no setup; everything that needs the database or network happens in Init.
		/// </summary>
		public NetworkManager()
		{

		}

		#endregion

		#region PROPS

		/// <summary>
		/// Peer count of the current NetManager; with _server null this throws, so it is only
		/// meaningful while a server exists.
		/// </summary>
		public int GetConnectionsCount
		{
			get
			{
				return _server.PeersCount;
			}
		}

		/// <summary>
		/// Gives callers the live NetManager, which is null between StopServer and the next
		/// StartServer.
		/// </summary>
		public NetManager GetServer
		{
			get
			{
				return _server;
			}
		}
		/// <summary>
		/// Local machine time, not UTC. It stamps messages, chat lines and purchase times and is
		/// sent to clients as the server clock.
		/// </summary>
		private DateTime ServerTime
		{
			get
			{
				return DateTime.Now;
			}
		}
		/// <summary>
		/// Recreates the dictionary if the field was ever set to null, so callers never see a null
		/// table; a recreated table is empty and LockID would then skip every ID.
		/// </summary>
		public Dictionary<string, object> IDLock
		{
			get
			{
				if (_idLock == null)
				{
					_idLock = new Dictionary<string, object>();
				}

				return _idLock;
			}
		}

		#endregion

		#region METHODS

		#region INIT METHODS

		/// <summary>
		/// Startup order matters: stored connection data is cleared, the per-player locks are
		/// built, the server is started and the restart timer is registered. A database error in
		/// the first phase is logged and startup continues, so the server can run with an
		/// incomplete lock table.
		/// </summary>
		public void Init()
		{
			// Holds _startLock while the lock table is built so connection bookkeeping that also
			// takes _startLock cannot run against a half-filled table.
			lock (_startLock)
			{
				try
				{
					//DBPLAYERCONNECTIONS
					MM_Server.DataBaseManager.CleanPlayersConnectionsData();

					//IDLock
					var players = MM_Server.DataBaseManager.GetAllFromTable<NetPlayer>(DataBaseManager.dbType.MAIN);

					// Dictionary.Add throws on a duplicate uniqID; the exception jumps to the
					// catch below, so players after the duplicate get no lock object and LockID
					// will refuse them.
					for (int i = 0; i < players.Count; i++)
					{
						IDLock.Add(players[i].uniqID, new object());
					}
				}
				catch (Exception e)
				{
					// The log tag carries the exception text; nothing is rethrown, so StartServer
					// still runs.
					MM_Server.DebugManager.LogError("Init:" + e);
				}
			}

			// Called outside _startLock; the timer registered next calls
			// TimerCheckIfServerOffAndRun, which restarts the server whenever IsRunning is false.
			StartServer();

			//START TIMER FOR SERVER OFF
			MM_Server.TimerManager.AddTimer(TimerCheckIfServerOffAndRun, null, 2, true, false, 0, 0, false);
		}

		/// <summary>
		/// Update networing manager.
		/// </summary>
		public void Update()
		{
			// PollEvents raises the listener events on the calling thread, so OnClientConnect,
			// OnClientDisconnect and OnGetMsg all start here before handing their work to RunBack.
			_server.PollEvents();

			// deltaTime is in seconds, so the counter measures real frame time; long pauses
			// between frames still count in full.
			_timerBackup += UnityEngine.Time.deltaTime;

			//COPY DB in 12 h
			if (_timerBackup >= 43200)
			{
				// Reset before scheduling so the next frame does not start a second backup while
				// this one runs in the background.
				_timerBackup = 0f;

				// The backup runs in a RunBack callback at Highest thread priority, so the frame
				// loop is not blocked by file copying, zipping and mailing.
				MM_Server.ThreadManager.RunBack(() =>
				{
					// Takes the colonies calculation lock and then the MAIN database lock, in that
					// order, and holds both only while the three files are copied, so the copies
					// are not taken mid-write of a colony calculation or a MAIN update.
					lock (MM_Server.ColoniesManager.CalcStart)
					{
						lock (MM_Server.DataBaseManager.Lock(DataBaseManager.dbType.MAIN))
						{
							CopyDB();
						}
					}

					// Runs after both locks are released; it works on the copies, so compressing
					// and mailing do not delay database access.
					SendDbBackup();

				}, System.Threading.ThreadPriority.Highest);
			}
		}

		/// <summary>
		/// FixedUpdate server manager.
		/// </summary>
		public void FixedUpdate()
		{
			
		}

		/// <summary>
		/// Please use only for restart server :)
		/// </summary>
		private void StartServer()
		{
			//START NEW SERVER
			if (_server != null)
			{
				// A running server is left alone and the method returns; a stopped but non-null
				// server falls through and is replaced by a new NetManager below.
				if (_server.IsRunning)
				{
					MM_Server.DebugManager.Log("Already Initialized");
					return;
				}
				else
				{
					// Reached when a previous instance exists but is not running, as after
					// TimerCheckIfServerOffAndRun; the old object is simply dropped when _server
					// is reassigned.
					MM_Server.DebugManager.Log("Server was started");
				}
			}

			//RUDP
			_server = new NetManager(_listener, 10000, "Cockfighter");
			// Binds to the port from Main.GetPort; the NetManager constructor above takes the
			// shared listener, a connection limit and the key string clients must present.
			_server.Start(Main.GetPort);
			_server.DiscoveryEnabled = true;
			// LiteNetLib's internal update interval, in milliseconds.
			_server.UpdateTime = 15;

			//EVENTS
			_listener.PeerConnectedEvent -= OnClientConnect;
			_listener.PeerDisconnectedEvent -= OnClientDisconnect;
			_listener.NetworkReceiveEvent -= OnGetMsg;
			// The removals just before these lines are no-ops when nothing is attached, so after
			// any number of restarts each handler is subscribed exactly once and no event is
			// delivered twice.
			_listener.PeerConnectedEvent += OnClientConnect;
			_listener.PeerDisconnectedEvent += OnClientDisconnect;
			_listener.NetworkReceiveEvent += OnGetMsg;

			// Raised after the handlers are attached, so subscribers can rely on the server
			// already accepting traffic.
			if (Event_ServerStart != null)
			{
				Event_ServerStart();
			}
		}
		/// <summary>
		/// Stop current server.
		/// </summary>
		public void StopServer()
		{
			// Expects _server to be non-null; a stopped server only logs and returns, leaving
			// _server set, which StartServer then treats as a stopped instance to replace.
			if (_server.IsRunning)
			{
				MM_Server.DebugManager.Log("Server was stopped");
			}
			else
			{
				MM_Server.DebugManager.Log("Server already stopped");
				return;
			}

			// Stops the socket first, then detaches the handlers, raises the stop event and
			// finally clears _server, so subscribers of Event_ServerStop can still read GetServer.
			_server.Stop();

			//EVENTS
			_listener.PeerConnectedEvent -= OnClientConnect;
			_listener.PeerDisconnectedEvent -= OnClientDisconnect;
			_listener.NetworkReceiveEvent -= OnGetMsg;

			if (Event_ServerStop != null)
			{
				Event_ServerStop();
			}

			//CLEAR
			_server = null;
		}

		#endregion

		#region UTILIT METHODS

		/// <summary>
		/// Check if need add connection to player data,
		/// after add player connection to connections dict with key most be the same as in PlayerConnection table.
		/// </summary>
		/// <param name="player"></param>
		/// <param name="peer"></param>
		private void CheckConnection(NetPlayer player, NetPeer peer)
		{
			// The in-memory map is changed under _startLock; the player's stored connection list
			// is changed afterwards without it, so callers must already hold this player's LockID
			// and must save the player themselves, since this method does not write to the
			// database.
			lock (_startLock)
			{
				try
				{
					// An existing mapping wins: if this connect ID is already bound, even to
					// another player, the entry is kept as it is.
					if (!_connections.ContainsKey(peer.ConnectId))
					{
						_connections.Add(peer.ConnectId, player.uniqID);
					}

					MM_Server.DebugManager.Log("Connections count: " + _connections.Count);
				}
				catch (Exception e)
				{
					MM_Server.DebugManager.LogError("CheckConnection" + e);
					// Logged and rethrown, so the caller's LockID block aborts and nothing after
					// CheckConnection in it runs.
					throw;
				}
			}

			// Worked example: an empty listConnections with connect ID 7 becomes a serialized list
			// holding 7; a list holding 5 becomes 5 and 7; if 7 is already present the field is
			// left untouched.
			if (string.IsNullOrEmpty(player.listConnections))
			{
				player.listConnections = Parser.Parse<List<long>>(new List<long>() { peer.ConnectId });
			}
			else
			{
				var listConection = Parser.DeParse<List<long>>(player.listConnections);

				if (!listConection.Contains(peer.ConnectId))
				{
					listConection.Add(peer.ConnectId);
					player.listConnections = Parser.Parse<List<long>>(listConection);
				}
			}
		}

		/// <summary>
		/// Remove connection from player data, remove connection from dict,
		/// Also check if this connection was current active player connection, 
		/// then make him inactive max connection id.
		/// </summary>
		/// <param name="peer"></param>
		private void RemoveConnection(NetPeer peer)
		{
			// Reverses CheckConnection for one peer. It finds the bound player through
			// _connections, removes the connect ID from the stored list, clears APCid if this was
			// the active connection, saves the player and then drops the map entry. A peer with no
			// entry changes nothing in the database; exceptions are logged and rethrown.
			lock (_startLock)
			{
				try
				{
					NetPlayer player = null;

					if (_connections.ContainsKey(peer.ConnectId))
					{
						// Loads a fresh copy of the player from MAIN; a caller holding its own
						// NetPlayer object will not see these changes and overwrites them if it
						// saves that object later.
						player = MM_Server.DataBaseManager.GetPlayerByID(_connections[peer.ConnectId]);
					}

					//
					//REMOVE PLAYER CONNECTION
					//
					if (player != null)
					{
						var listConection = Parser.DeParse<List<long>>(player.listConnections);

						for (int i = 0; i < listConection.Count; i++)
						{
							if (listConection[i] == peer.ConnectId)
							{
								listConection.RemoveAt(i);
							}
						}

						// -1 is the "no active connection" marker that On_C_GetVersion_S and
						// On_C_CheckIsCanPlay_S test for before letting a connection claim the
						// player.
						if (player.APCid == peer.ConnectId)
						{
							player.APCid = -1;
						}

						player.listConnections = Parser.Parse<List<long>>(listConection);

						// Unlike CheckConnection, this method persists the player itself.
						MM_Server.DataBaseManager.UpdateInTable<NetPlayer>(DataBaseManager.dbType.MAIN, player);
					}

					//REMOVE FROM DICT CONNECTIONS
					if (_connections.ContainsKey(peer.ConnectId))
					{
						// Removed after the database write, so a failure above leaves the mapping
						// in place and the catch rethrows.
						_connections.Remove(peer.ConnectId);
					}
				}
				catch (Exception e)
				{
					MM_Server.DebugManager.LogError("RemoveConnection" + e);
					throw;
				}
			}
		}

		/// <summary>
		/// Two player IDs in the one order in which a pair is always locked, so two threads locking the same
		/// pair cannot each hold one and wait for the other.
		/// </summary>
		private static (string, string) LockOrder(string a, string b)
		{
			// Ordinal comparison is culture-independent, so every thread sorts a pair the same
			// way: ("b7", "a3") and ("a3", "b7") both give ("a3", "b7"). Equal IDs return the same
			// ID twice, and the nested LockID then re-enters a monitor the thread already owns,
			// which C# lock allows.
			return string.CompareOrdinal(a, b) <= 0 ? (a, b) : (b, a);
		}

		/// <summary>
		/// Lock by ID.
		/// </summary>
		/// <param name="ID"></param>
		/// <param name="action"></param>
		/// <returns></returns>
		public bool LockID(string ID, Action action)
		{
			// Runs action while holding the monitor registered for ID and returns true; an ID
			// absent from IDLock is logged, the action is not run and false is returned. Every
			// handler's work therefore depends on the player having a lock object.
			if (IDLock.ContainsKey(ID))
			{
				MM_Server.DebugManager.Log("Try lock ID: " + ID);

				// lock releases the monitor even when action throws; the exception then leaves
				// LockID and the "Release" log line below is skipped.
				lock (IDLock[ID])
				{
					action();

					MM_Server.DebugManager.Log("Release lock ID: " + ID);
				}

				// True means the action ran to completion; most callers ignore the result, so a
				// refused ID silently skips the handler's work and its reply.
				return true;
			}
			else
			{
				MM_Server.DebugManager.LogError("IDLock doesn't contain ID: " + ID);
			}

			return false;
		}
		/// <summary>
		/// Send support email.
		/// </summary>
		/// <param name="mail"></param>
		private void SendSupportMail(string mail)
		{
			int supportCounter = MM_Server.DataBaseManager.GetSupportMessagesCounter();

			string title = string.Empty;

			// The counter is zero-padded to five digits: 42 becomes 00042. Above 99999 the number
			// is used as is, since padding a string to its own length adds nothing.
			if (supportCounter > 99999)
			{
				title = "SuperCockfighter/SupportTicket #" + supportCounter.ToString().PadLeft(supportCounter.ToString().Length, '0');
			}
			else
			{
				title = "SuperCockfighter/SupportTicket #" + supportCounter.ToString("00000");
			}

			string message = mail;

			// The client's text is sent unchanged as the body; the subject carries the numbered
			// ticket title built above.
			Utilites.SendEmail("game-server@mail.example", "support@studio.example",
										   "SuperCockFighter Server", "SMTP_PASSWORD_PLACEHOLDER", title, message, 587);
		}
		/// <summary>
		/// Get all player data.
		/// </summary>
		/// <param name="player"></param>
		/// <param name="isWithResponseSuccessResult"></param>
		/// <returns></returns>
		private string[] GetAllPlayerData(NetPlayer player, bool isWithResponseSuccessResult = false, bool result = false)
		{
			//NetPlayer 1
			string[] toReturn = new string[25];
			// Builds the 25-slot reply the client reads by position: 0 to 9 are account fields, 10
			// the server time, 11 and 12 tournaments and round starts, 13 and 14 messages and
			// sponsors, 15 the optional success flag, 16 title holders, 17 and 18 tournament
			// opponents and bird types, 19 to 24 ad and purchase times. It also changes
			// player.skins and player.tournIndexes and may insert NetTitles and NetCash rows, so
			// callers save the player after it returns.
			toReturn[0] = player.name;
			toReturn[1] = player.uniqID;
			toReturn[2] = player.fc.ToString();
			toReturn[3] = player.dollars.ToString();
			toReturn[4] = player.FBAcc;
			toReturn[5] = player.androidID;
			toReturn[6] = player.iosID;
			toReturn[7] = player.birds;
			toReturn[8] = player.fightProgramms;

			//FIX FOR SKINS
			List<Skin> skins = Parser.DeParse<List<Skin>>(player.skins);
			// Pads the stored skins with the default skins the player lacks: 3 stored and 5
			// defaults appends defaults 3 and 4. A longer stored list makes the loop run zero
			// times and is re-serialized unchanged.
			if (skins.Count != Main.defaultSkins.Count)
			{
				for (int i = skins.Count; i < Main.defaultSkins.Count; i++)
				{
					skins.Add(Main.defaultSkins[i]);
				}

				player.skins = Parser.Parse<List<Skin>>(skins);
			}

			// Read after the padding above, so the client receives the padded list.
			toReturn[9] = player.skins;

			// The server clock lets the client compare its own time with stored times such as the
			// ad and cash times further down.
			toReturn[10] = Parser.Parse<DateTime>(ServerTime);

			//Check colonies indexes
			var tournIndexes = Parser.DeParse<List<int>>(player.tournIndexes);

			#region TOURNAMENTS

			// The stored list must hold at least five entries, one per colony. ColoniesManager may
			// return different tournaments, and the stored indexes are then replaced with the
			// indexes of the returned ones.
			var tournaments = MM_Server.ColoniesManager.GetTournaments(new int[] {tournIndexes[0], tournIndexes[1], tournIndexes[2], tournIndexes[3], tournIndexes[4] }, player.uniqID);

			// Clearing and refilling makes the stored list mirror exactly the tournaments sent in
			// slot 11.
			tournIndexes.Clear();
			for (int i = 0; i < tournaments.Count; i++)
			{
				tournIndexes.Add(tournaments[i].index);
			}

			player.tournIndexes = Parser.Parse<List<int>>(tournIndexes);

			#endregion

			// Serialized after the index update; tournIndexes is the refreshed list and is reused
			// for the opponents in slot 17.
			toReturn[11] = Parser.Parse<List<Tournament>>(tournaments);

			//tournRonudsStart
			toReturn[12] = Parser.Parse<List<DateTime>>(MM_Server.ColoniesManager.GetTournamentsRoundsStart());

			//NetPlayer 2
			toReturn[13] = player.globalMessages;
			toReturn[14] = player.sponsors;

			// When the flag is false slot 15 stays null; the login and account-creation handlers
			// pass true, true so the client reads "True" there.
			if (isWithResponseSuccessResult)
			{
				toReturn[15] = result.ToString();
			}

			//TITLE HOLDERS
			Dictionary<int, List<PlayerLight>> opponents = new Dictionary<int, List<PlayerLight>>();

			//CHECK TITLES TABLE
			if (MM_Server.DataBaseManager.IsTableContain<NetTitles>(DataBaseManager.dbType.COLONIES, Enumerators.TitleHolderParam.uniqID.ToString(), player.uniqID))
			{
				// Builds a 5 by 10 grid, colony by title, filled with nulls and then with the
				// stored holders, so the shape matches what FindOpponentsByOverall produces in the
				// other branch.
				for (int i = 0; i < 5; i++)
				{
					opponents.Add(i, new List<PlayerLight>() { null, null, null, null, null, null, null, null, null, null});
				}

				// Read from the COLONIES database by player ID; GetHolder returns a PlayerLight
				// for each colony and title index.
				NetTitles netTitle = MM_Server.DataBaseManager.GetTitlesHolders(player.uniqID);

				for (int i = 0; i < opponents.Count; i++)
				{
					for (int j = 0; j < opponents[i].Count; j++)
					{
						opponents[i][j] = netTitle.GetHolder(i, j);
					}
				}
			}

			//IF NOT CONTAIN IN TABLE CREATE
			else
			{
				// First call for this player: opponents are chosen by the player's overall rating
				// and written to a new NetTitles row, so the next call takes the branch above and
				// sends the same holders.
				opponents = MM_Server.DataManager.FindOpponentsByOverall(player);

				// A fresh NetTitles keyed by the player's uniqID is filled slot by slot from the
				// generated grid.
				NetTitles netTitles = new NetTitles(player.uniqID);

				for (int i = 0; i < opponents.Count; i++)
				{
					for (int j = 0; j < opponents[i].Count; j++)
					{
						netTitles.SetHolder(i, j, opponents[i][j]);
					}
				}

				// Inserted before the player row exists for brand-new accounts, because
				// On_C_SetName_S calls this method before inserting the player.
				MM_Server.DataBaseManager.InsertInTable<NetTitles>(DataBaseManager.dbType.COLONIES, netTitles);
			}

			// Slot 16 carries the whole colony to title-holder map.
			toReturn[16] = Parser.Parse<Dictionary<int, List<PlayerLight>>>(opponents);

			//CoponiesOpponents holders.
			var tOpponents = MM_Server.ColoniesManager.FindTournamentsOpponents(tournIndexes, new List<string>() {player.tourn1BirdType, player.tourn2BirdType, player.tourn3BirdType, player.tourn4BirdType, player.tourn5BirdType } ,player);
			// Opponents for the five tournaments, found with the just refreshed indexes and the
			// five stored bird types.
			toReturn[17] = Parser.Parse<List<PlayerLight>>(tOpponents);
			var tPlayType = new List<string>() { player.tourn1BirdType, player.tourn2BirdType, player.tourn3BirdType, player.tourn4BirdType, player.tourn5BirdType };
			// Slot 18 lists the bird type each of the five tournaments is played with, in
			// tournament order.
			toReturn[18] = Parser.Parse<List<string>>(tPlayType);

			//SERVER TIMES
			toReturn[19] = player.replenishADTime;

			toReturn[20] = player.trainADTime;

			//COLONIES CASH
			var cashTimes = new List<List<string>>();
			NetCash netCash = null;

			// Existing cash times are read, otherwise a new NetCash row is inserted so later
			// ChangePlayerCashTime calls find one.
			if (MM_Server.DataBaseManager.IsTableContain<NetCash>(DataBaseManager.dbType.COLONIES, Enumerators.TitleCashParam.uniqID.ToString(), player.uniqID))
			{
				netCash = MM_Server.DataBaseManager.GetCashTimes(player.uniqID);
			}
			else
			{
				// A new NetCash is inserted as constructed; its times are whatever the constructor
				// sets.
				netCash = new NetCash(player.uniqID);
				MM_Server.DataBaseManager.InsertInTable<NetCash>(DataBaseManager.dbType.COLONIES, netCash);
			}

			// Flattens the cash times into five lists of ten strings, the same colony by title
			// layout as the titles grid.
			for (int i = 0; i < 5; i++)
			{
				cashTimes.Add(new List<string>());
				for (int j = 0; j < 10; j++)
				{
					cashTimes[i].Add(netCash.GetTime(i, j));
				}
			}

			// Slots 21 to 24 close the array; the client depends on this fixed order.
			toReturn[21] = Parser.Parse<List<List<string>>>(cashTimes);
			toReturn[22] = player.dollarsADTime;
			toReturn[23] = player.freeFCADTime;
			toReturn[24] = player.lastPurchasedTime;

			return toReturn;
		}

		/// <summary>
		/// Method which form player titles.
		/// </summary>
		private Dictionary<int, List<PlayerLight>> GetPlayerTitles(string playerID)
		{
			//TITLE HOLDERS
			NetTitles netTitle = MM_Server.DataBaseManager.GetFromTable<NetTitles>(DataBaseManager.dbType.COLONIES, new string[] { Enumerators.TitleHolderParam.uniqID.ToString() }, new object[] { playerID });

			// Needs an existing NetTitles row for playerID; rows are created by GetAllPlayerData.
			Dictionary<int, List<PlayerLight>> toReturn = new Dictionary<int, List<PlayerLight>>();

			// Always yields 5 colonies by 10 titles, unlike the count-driven loops in
			// GetAllPlayerData.
			for (int i = 0; i < 5; i++)
			{
				toReturn.Add(i, new List<PlayerLight>());
				for (int j = 0; j < 10; j++)
				{
					toReturn[i].Add(netTitle.GetHolder(i, j));
				}
			}

			return toReturn;
		}

		/// <summary>
		/// Get Json string holder by colony id and title id.
		/// </summary>
		/// <param name="playerOpponents"></param>
		/// <param name="colonyID"></param>
		/// <param name="tytleID"></param>
		/// <returns></returns>
		public string GetPlayerTitleHolder(NetTitles playerOpponents, int colonyID, int tytleID)
		{
			// Maps zero-based indexes to the one-based field names, with the colony number first:
			// colony 2 and title 9 return c3t10, colony 0 and title 0 return c1t1.
			switch (colonyID)
			{
				case 0:
					switch (tytleID)
					{
						case 0:
							return playerOpponents.c1t1;

						case 1:
							return playerOpponents.c1t2;

						case 2:
							return playerOpponents.c1t3;

						case 3:
							return playerOpponents.c1t4;

						case 4:
							return playerOpponents.c1t5;

						case 5:
							return playerOpponents.c1t6;

						case 6:
							return playerOpponents.c1t7;

						case 7:
							return playerOpponents.c1t8;

						case 8:
							return playerOpponents.c1t9;

						case 9:
							return playerOpponents.c1t10;

						default:
							break;
					}
					break;

				case 1:
					switch (tytleID)
					{
						case 0:
							return playerOpponents.c2t1;

						case 1:
							return playerOpponents.c2t2;

						case 2:
							return playerOpponents.c2t3;

						case 3:
							return playerOpponents.c2t4;

						case 4:
							return playerOpponents.c2t5;

						case 5:
							return playerOpponents.c2t6;

						case 6:
							return playerOpponents.c2t7;

						case 7:
							return playerOpponents.c2t8;

						case 8:
							return playerOpponents.c2t9;

						case 9:
							return playerOpponents.c2t10;

						default:
							break;
					}
					break;

				case 2:
					switch (tytleID)
					{
						case 0:
							return playerOpponents.c3t1;

						case 1:
							return playerOpponents.c3t2;

						case 2:
							return playerOpponents.c3t3;

						case 3:
							return playerOpponents.c3t4;

						case 4:
							return playerOpponents.c3t5;

						case 5:
							return playerOpponents.c3t6;

						case 6:
							return playerOpponents.c3t7;

						case 7:
							return playerOpponents.c3t8;

						case 8:
							return playerOpponents.c3t9;

						case 9:
							return playerOpponents.c3t10;

						default:
							break;
					}
					break;

				case 3:
					switch (tytleID)
					{
						case 0:
							return playerOpponents.c4t1;

						case 1:
							return playerOpponents.c4t2;

						case 2:
							return playerOpponents.c4t3;

						case 3:
							return playerOpponents.c4t4;

						case 4:
							return playerOpponents.c4t5;

						case 5:
							return playerOpponents.c4t6;

						case 6:
							return playerOpponents.c4t7;

						case 7:
							return playerOpponents.c4t8;

						case 8:
							return playerOpponents.c4t9;

						case 9:
							return playerOpponents.c4t10;

						default:
							break;
					}
					break;

				case 4:
					switch (tytleID)
					{
						case 0:
							return playerOpponents.c5t1;

						case 1:
							return playerOpponents.c5t2;

						case 2:
							return playerOpponents.c5t3;

						case 3:
							return playerOpponents.c5t4;

						case 4:
							return playerOpponents.c5t5;

						case 5:
							return playerOpponents.c5t6;

						case 6:
							return playerOpponents.c5t7;

						case 7:
							return playerOpponents.c5t8;

						case 8:
							return playerOpponents.c5t9;

						case 9:
							return playerOpponents.c5t10;

						default:
							break;
					}
					break;

				default:
					break;
			}
			// Any colony outside 0 to 4 or title outside 0 to 9 falls through to here and gets an
			// empty string.
			return string.Empty;
		}

		/// <summary>
		/// Get list of global message.
		/// </summary>
		/// <param name="jsonMessages"></param>
		/// <returns></returns>
		public List<GlobalMessage> GetPlayerMessages(string jsonMessages)
		{
			// The stored field is a list of strings, each one message serialized in wire mode and
			// parsed below into its concrete class.
			var playerMessagesStrings = Parser.DeParse<List<string>>(jsonMessages);

			List<GlobalMessage> toReturn = new List<GlobalMessage>();

			for (int i = 0; i < playerMessagesStrings.Count; i++)
			{
				GlobalMessage newObj = null;

				// Parser.FindeType reads the message's type from the serialized text; the two
				// numeric arguments are passed through as they stand.
				var type = Parser.FindeType<Enumerators.GlobalMessageType>(playerMessagesStrings[i], -3, 1);

				switch (type)
				{
					case Enumerators.GlobalMessageType.SYSTEM:
					case Enumerators.GlobalMessageType.SYSTEM_NOTIFICATION:
						newObj = Parser.DeParse<SystemNotificationMessage>(playerMessagesStrings[i], Parser.MODE_WIRE);
						break;

					case Enumerators.GlobalMessageType.CHALENGE_INVITE:
						newObj = Parser.DeParse<GlobalInviteMessage>(playerMessagesStrings[i], Parser.MODE_WIRE);
						break;

					case Enumerators.GlobalMessageType.CHALENGE_RESULT:
					case Enumerators.GlobalMessageType.COLONY_TITLE_FIGHT_RESULT:
						newObj = Parser.DeParse<GlobalInviteResult>(playerMessagesStrings[i], Parser.MODE_WIRE);
						break;

					case Enumerators.GlobalMessageType.TURNAMENT_ROUND_RESULT:
						newObj = Parser.DeParse<TurnamentRoundResult>(playerMessagesStrings[i], Parser.MODE_WIRE);
						break;

					case Enumerators.GlobalMessageType.SHARE_FIGHT_PROGRAM:
						newObj = Parser.DeParse<ShareFightProgramMessage>(playerMessagesStrings[i], Parser.MODE_WIRE);
						break;

					case Enumerators.GlobalMessageType.FRIENDSHIP_REQUEST:
						newObj = Parser.DeParse<InviteFriendRequest>(playerMessagesStrings[i], Parser.MODE_WIRE);
						break;

					case Enumerators.GlobalMessageType.DIRECT_MESSAGE:
						newObj = Parser.DeParse<GlobalDirectMessage>(playerMessagesStrings[i], Parser.MODE_WIRE);
						break;
                    
					case Enumerators.GlobalMessageType.TOURNAMENT_WAGER_RESULT:
						newObj = Parser.DeParse<TournamentWagerResultMessage>(playerMessagesStrings[i], Parser.MODE_WIRE);
						break;

					default:
						break;
				}

				// A type with no case above adds null, so the list keeps one entry per stored
				// string and the positions match the stored list.
				toReturn.Add(newObj);
			}

			return toReturn;
		}

		/// <summary>
		/// Add global message toplayer messages and send it to player.
		/// </summary>
		/// <param name="player"></param>
		public void AddGlobalMessage(NetPlayer player, GlobalMessage newMessage, Enumerators.GlobalMessageType msgType)
		{
			// Loads the player's messages, appends the new one, trims to 100 and stores the list
			// back in player.globalMessages. It does not save the player; each caller does that.
			List<GlobalMessage> playerMessages = GetPlayerMessages(player.globalMessages);

			playerMessages.Add(newMessage);

			//Every player can contain only 100 messages,
			if (playerMessages.Count > 100)
			{
				// The oldest message (index 0) goes through DeleteMessages, so an invite dropped
				// this way also refunds and unreserves its bird and tells both players.
				DeleteMessages(player, playerMessages, new List<string>() { playerMessages[0].gmMessageId });
			}

			// Serialized after trimming, so the stored list never exceeds the cap because of this
			// call.
			player.globalMessages = Parser.Parse<List<GlobalMessage>>(playerMessages);

			// The push carries "TYPE|payload" so the client can pick the class before parsing.
			NetMsg.SendMsg(NetMsg.MsgType.SERVER_ADD_MESSAGE_TO_PLAYER, player, msgType + "|" + Parser.Parse<GlobalMessage>(newMessage, Parser.MODE_WIRE));
		}

		/// <summary>
		/// Add global message toplayer messages and send it to player.
		/// </summary>
		/// <param name="player"></param>
		public void AddGlobalMessage(NetPlayer player, List<GlobalMessage> playerMessages, GlobalMessage newMessage, Enumerators.GlobalMessageType msgType)
		{
			// Works on the caller's list, which is changed in place; callers that keep using that
			// list see the added message and any trimming.
			playerMessages.Add(newMessage);

			//Every player can contain only 100 messages,
			while (playerMessages.Count > 100)
			{
				// A loop rather than a single check, so a list already above the cap is brought
				// back to 100.
				DeleteMessages(player, playerMessages, new List<string>() { playerMessages[0].gmMessageId });
			}

			player.globalMessages = Parser.Parse<List<GlobalMessage>>(playerMessages);

			NetMsg.SendMsg(NetMsg.MsgType.SERVER_ADD_MESSAGE_TO_PLAYER, player, msgType + "|" + Parser.Parse<GlobalMessage>(newMessage, Parser.MODE_WIRE));
		}

		/// <summary>
		/// Delete <see cref="GlobalMessage"/> from message list and from data base.
		/// And send response to player.
		/// </summary>
		/// <param name="player"></param>
		/// <param name="playerMessages"></param>
		/// <param name="messagesToDelete"></param>
		private void DeleteMessages(NetPlayer player, List<GlobalMessage> playerMessages, List<string> messagesToDelete)
		{
			// Removes the listed IDs from playerMessages in place and refunds every removed fight
			// invite. It neither saves nor re-serializes the requesting player; the caller does
			// both, and must hold that player's lock.
			List<GlobalInviteMessage> invitesToDelete = new List<GlobalInviteMessage>();

			//Client send list of messages which must be deleted.
			for (int i = 0; i < messagesToDelete.Count; i++)
			{
				//Loop all player gm and find one which exsit in client removed list.
				for (int j = 0; j < playerMessages.Count; j++)
				{
					// Each requested ID removes at most one message, the first match.
					if (string.Equals(messagesToDelete[i], playerMessages[j].gmMessageId))
					{
						switch (playerMessages[j].gmType)
						{
							case Enumerators.GlobalMessageType.CHALENGE_INVITE:
								invitesToDelete.Add(playerMessages[j] as GlobalInviteMessage);
								break;

							default:
								break;
						}

						// The break right after RemoveAt keeps j from moving onto a shifted index;
						// the next requested ID starts a fresh scan.
						playerMessages.RemoveAt(j);
						break;
					}
				}
			}

			// Invite cleanup runs after all removals so the scan above is not mixed with database
			// work for the other participant.
			foreach (var item in invitesToDelete)
			{
				#region INVITE MSGS

				var inviteMsg = item as GlobalInviteMessage;
				string chatId = inviteMsg.chatId;

				// The invite's chat row is deleted only when it still exists, so deleting an
				// invite twice does not fail here.
				if (MM_Server.DataBaseManager.IsTableContain<NetChat>(DataBaseManager.dbType.MESSAGES, Enumerators.ChatParam.uniqID.ToString(), chatId))
				{
					//Delete chat
					NetChat chat = MM_Server.DataBaseManager.GetFromTable<NetChat>(DataBaseManager.dbType.MESSAGES, new string[] { Enumerators.ChatParam.uniqID.ToString() }, new object[] { chatId });
					MM_Server.DataBaseManager.DeleteInTable<NetChat>(DataBaseManager.dbType.MESSAGES, chat);
				}

				int titleID = inviteMsg.titleIndex;
				Enumerators.TitlesColorType colonieID = inviteMsg.titleType;
				Enumerators.BirdType birdType = inviteMsg.birdType;

				string creatorID = inviteMsg.creatorId;
				string opponentID = inviteMsg.opponentId;
				
				// The other participant is whichever of creator and opponent is not the requesting
				// player.
				string anotherPlayerID = string.Equals(player.uniqID, creatorID) ? opponentID : creatorID;

				// Runs while the caller still holds the requesting player's lock, so both
				// participants stay locked for the refund.
				LockID(anotherPlayerID, () =>
				{
					var anotherPlayer = MM_Server.DataBaseManager.GetPlayerByID(anotherPlayerID);

					//REFOUND
					if (string.Equals(player.uniqID, creatorID))
					{
						player.dollars += inviteMsg.entryFee;
						player.fc += inviteMsg.wager;

						NetMsg.SendMsg(NetMsg.MsgType.SERVER_SEND_FC, player, player.fc.ToString());
						NetMsg.SendMsg(NetMsg.MsgType.SERVER_SEND_DOLLARS, player, Parser.Parse<int[]>(new int[] { player.dollars, -1, -1 }));

						//BIRD
						Bird currentBird = GetPlayerBirdByType(player, birdType, (originalBird) =>
						{
							originalBird.isReserved = Enumerators.Reserved.NONE;
						});

						List<StatsBirdData> birdDataSync = new List<StatsBirdData>();
						//Clear bird reserv
						birdDataSync.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_BIRD_RESERV, 0));

						// BirdGlobalUpdate updates player.birds and notifies the client; the
						// requesting player is saved by the caller.
						BirdGlobalUpdate(ref player, currentBird, birdDataSync);
					}
					else
					{
						anotherPlayer.dollars += inviteMsg.entryFee;
						anotherPlayer.fc += inviteMsg.wager;

						NetMsg.SendMsg(NetMsg.MsgType.SERVER_SEND_FC, anotherPlayer, anotherPlayer.fc.ToString());
						NetMsg.SendMsg(NetMsg.MsgType.SERVER_SEND_DOLLARS, anotherPlayer, Parser.Parse<int[]>(new int[] { anotherPlayer.dollars, -1, -1 }));

						//BIRD
						Bird currentBird = GetPlayerBirdByType(anotherPlayer, birdType, (originalBird) =>
						{
							originalBird.isReserved = Enumerators.Reserved.NONE;
						});

						List<StatsBirdData> birdDataSync = new List<StatsBirdData>();
						//Clear bird reserv
						birdDataSync.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_BIRD_RESERV, 0));

						BirdGlobalUpdate(ref anotherPlayer, currentBird, birdDataSync);
					}

					//REMOVE FROM INVITE PLAYER MESSAGES
					List<string> topCreator = new List<string>();
					// The other participant's copy of the same invite is found by message ID and
					// removed from their list.
					List<GlobalMessage> toCreatorMessages = GetPlayerMessages(anotherPlayer.globalMessages);
					foreach (var msgToDelete in toCreatorMessages)
					{
						if (msgToDelete.gmMessageId == inviteMsg.gmMessageId)
						{
							GlobalInviteMessage originInvite = msgToDelete as GlobalInviteMessage;

							// Removing from a list while enumerating it is only possible because
							// the loop breaks straight after; continuing would make foreach throw
							// InvalidOperationException.
							toCreatorMessages.Remove(originInvite);
							topCreator.Add(originInvite.gmMessageId);

							//Return title.
							PlayerLight playerHolder = string.Equals(player.uniqID, originInvite.creatorId) ? originInvite.creatorHolder : originInvite.opponentHolder;
							PlayerLight anotherHolder = string.Equals(anotherPlayer.uniqID, originInvite.creatorId) ? originInvite.creatorHolder : originInvite.opponentHolder;

							// Both holders exist only for invites with a title; those slots are
							// written back to each player's titles and pushed to both clients.
							if (playerHolder != null && anotherHolder != null)
							{
								string playerHolderJSON = Parser.Parse<PlayerLight>(playerHolder);
								string anotherHolderJSON = Parser.Parse<PlayerLight>(anotherHolder);

								ChangePlayerTitle(player.uniqID, (int)colonieID, titleID, playerHolderJSON);
								ChangePlayerTitle(anotherPlayer.uniqID, (int)colonieID, titleID, anotherHolderJSON);

								NetMsg.SendMsg(NetMsg.MsgType.SERVER_CHANGE_TITLE, player, ((int)colonieID).ToString(), titleID.ToString(), playerHolderJSON);
								NetMsg.SendMsg(NetMsg.MsgType.SERVER_CHANGE_TITLE, anotherPlayer, ((int)colonieID).ToString(), titleID.ToString(), anotherHolderJSON);
							}

							break;
						}
					}

					// The other participant's list is saved here; the requesting player's list is
					// saved by the caller.
					anotherPlayer.globalMessages = Parser.Parse<List<GlobalMessage>>(toCreatorMessages);

					//SAVE ANOTHER PLAYER DATA
					MM_Server.DataBaseManager.UpdateInTable<NetPlayer>(DataBaseManager.dbType.MAIN, anotherPlayer);

					//REMOVE INVITE MESSAGE FROM SENDER
					NetMsg.SendMsg(NetMsg.MsgType.SERVER_DELETE_GM_MESSAGES, anotherPlayer, Parser.Parse<List<string>>(topCreator));

					#endregion
				});
			}

			//REMOVE IT FROM REQUEST PLAYER MESSAGE
			NetMsg.SendMsg(NetMsg.MsgType.SERVER_DELETE_GM_MESSAGES, player, Parser.Parse<List<string>>(messagesToDelete));
		}

		/// <summary>
		/// Get <see cref="Bird"/> by type.
		/// </summary>
		/// <param name="player"></param>
		/// <param name="birdType"></param>
		/// <param name="onFindAction"></param>
		/// <returns></returns>
		public Bird GetPlayerBirdByType(NetPlayer player, Enumerators.BirdType birdType, Action<Bird> onFindAction = null)
		{
			// Deserializes the stored birds and returns a deep copy of the first bird of the given
			// type, or null if there is none.
			var currentBirds = Parser.DeParse<List<Bird>>(player.birds);

			for (int i = 0; i < currentBirds.Count; i++)
			{
				var storedType = currentBirds[i].birdType;

				if (birdType == storedType)
				{
					// The serialize-and-parse round trip makes a copy, so onFindAction changes
					// only the copy and player.birds stays unchanged until BirdGlobalUpdate stores
					// it.
					var toReturn = Parser.DeParse<Bird>(Parser.Parse<Bird>(currentBirds[i]));

					if (onFindAction != null)
					{
						onFindAction(toReturn);
					}

					return toReturn;
				}
			}

			// No bird of that type: onFindAction is not called.
			return null;
		}

		#endregion

		#region COLONIES

		/// <summary>
		/// Change player time json.
		/// </summary>
		/// <param name="playerID"></param>
		/// <param name="colonyID"></param>
		/// <param name="titleID"></param>
		/// <param name="newTime"></param>
		public void ChangePlayerCashTime(string playerID, int colonyID, int titleID, string newTime)
		{
			// Read, change, write on one NetCash row; the row must exist. Callers pass
			// DateTime.Now text to start a period or an empty string to reset it.
			NetCash player = MM_Server.DataBaseManager.GetFromTable<NetCash>(DataBaseManager.dbType.COLONIES, new string[] { Enumerators.TitleCashParam.uniqID.ToString() }, new object[] { playerID });

			player.SetTime(colonyID, titleID, newTime);

			MM_Server.DataBaseManager.UpdateInTable<NetCash>(DataBaseManager.dbType.COLONIES, player);
		}

		/// <summary>
		/// Change player title in <see cref="NetTitles"/> according to <see cref="PlayerLight"/>.
		/// </summary>
		/// <param name="playerID"></param>
		/// <param name="colonyID"></param>
		/// <param name="tytleID"></param>
		/// <param name="titleHolder"></param>
		public void ChangePlayerTitle(string playerID, int colonyID, int tytleID, PlayerLight titleHolder)
		{
			// Stores a PlayerLight object in one colony and title slot of playerID's titles and
			// saves the row at once.
			NetTitles player = MM_Server.DataBaseManager.GetFromTable<NetTitles>(DataBaseManager.dbType.COLONIES, new string[] { Enumerators.TitleHolderParam.uniqID.ToString() }, new object[] { playerID });

			player.SetHolder(colonyID, tytleID, titleHolder);

			MM_Server.DataBaseManager.UpdateInTable<NetTitles>(DataBaseManager.dbType.COLONIES, player);
		}

		/// <summary>
		/// Change player title in <see cref="NetTitles"/> according to <see cref="PlayerLight"/> json.
		/// </summary>
		/// <param name="playerID"></param>
		/// <param name="colonyID"></param>
		/// <param name="tytleID"></param>
		/// <param name="titleHolderJSON"></param>
		public void ChangePlayerTitle(string playerID, int colonyID, int tytleID, string titleHolderJSON)
		{
			// Same as the PlayerLight overload but takes the holder already serialized, so many
			// players can receive the same text.
			NetTitles player = MM_Server.DataBaseManager.GetFromTable<NetTitles>(DataBaseManager.dbType.COLONIES, new string[] { Enumerators.TitleHolderParam.uniqID.ToString() }, new object[] { playerID });

			player.SetHolder(colonyID, tytleID, titleHolderJSON);

			MM_Server.DataBaseManager.UpdateInTable<NetTitles>(DataBaseManager.dbType.COLONIES, player);
		}

		#endregion

		#region DB BACKUP

		private void CopyDB()
		{
			try
			{
				// Each copy has its own try so a failure on one file does not skip the others.
				// File.Copy without an overwrite flag throws when the target exists, so a copy
				// left from a failed earlier run makes that file's copy fail and be logged.
				System.IO.File.Copy(Application.dataPath + "/mainDB.bytes", Application.dataPath + "/mainDBcopy.bytes");
			}
			catch (Exception e)
			{
				MM_Server.DebugManager.LogError(e.ToString());
			}
			try
			{
				System.IO.File.Copy(Application.dataPath + "/coloniesDB.bytes", Application.dataPath + "/coloniesDBcopy.bytes");
			}
			catch (Exception e)
			{
				MM_Server.DebugManager.LogError(e.ToString());
			}
			try
			{
				System.IO.File.Copy(Application.dataPath + "/messagesDB.bytes", Application.dataPath + "/messagesDBcopy.bytes");
			}
			catch (Exception e)
			{
				MM_Server.DebugManager.LogError(e.ToString());
			}
		}

		private void SendDbBackup()
		{
			try
			{
				// Builds one archive from the three copies made by CopyDB at the highest
				// compression level.
				ZipFile zip = new ZipFile(Application.dataPath + "/DBs.zip");
				zip.CompressionLevel = CompressionLevel.BestCompression;

				zip.AddFile(Application.dataPath + "/mainDBcopy.bytes");
				zip.AddFile(Application.dataPath + "/coloniesDBcopy.bytes");
				zip.AddFile(Application.dataPath + "/messagesDBcopy.bytes");

				// Written into the data folder; the mail call then attaches it.
				zip.Save(Application.dataPath + "/DBs.zip");

				Utilites.SendEmail("game-server@mail.example", "support@studio.example",
										   "SuperCockFighter Server", "SMTP_PASSWORD_PLACEHOLDER", "SuperCockFighter/DBs_Backup " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), string.Empty, 587, new List<string>() { "/DBs.zip" });

				// Cleanup runs only when zipping and mailing succeed; any exception jumps to the
				// catch and leaves the archive and the copies in place.
				System.IO.File.Delete(Application.dataPath + "/DBs.zip");

				System.IO.File.Delete(Application.dataPath + "/mainDBcopy.bytes");
				System.IO.File.Delete(Application.dataPath + "/coloniesDBcopy.bytes");
				System.IO.File.Delete(Application.dataPath + "/messagesDBcopy.bytes");

			}
			catch (Exception e)
			{
				MM_Server.DebugManager.LogError(e.ToString());
			}
		}

		#endregion

		#endregion

		#region CLIENT INPUT METHODS

		/// <summary>
		/// Client if connected or disconnect or get data from there, RUDP method event.
		/// </summary>
		/// <param name="peer"></param>
		private void OnClientConnect(NetPeer peer)
		{
			// Logs and raises the count event only; a connection is bound to a player later, when
			// the client sends its ID with a version, login or link message.
			MM_Server.ThreadManager.RunBack(() =>
			{
				MM_Server.DebugManager.Log("Server got client: " + peer.ConnectId);

				if (Event_ChangeConnectionsCount != null)
				{
					Event_ChangeConnectionsCount();
				}
			}, System.Threading.ThreadPriority.Normal);
		}
		private void OnClientDisconnect(NetPeer peer, DisconnectInfo disconnectInfo)
		{
			// Work runs in a RunBack callback so PollEvents is not held up by the database update.
			MM_Server.ThreadManager.RunBack(() =>
			{
				MM_Server.DebugManager.Log("Server lost client: " + peer.ConnectId);

				//Remove connection from player connections list, if last was TRUE for this connection
				//Choose another active connection
				string disconnectedId = null;
				// Only the lookup needs _startLock; RemoveConnection takes it again for the actual
				// removal.
				lock (_startLock)
				{
					_connections.TryGetValue(peer.ConnectId, out disconnectedId);
				}

				// A peer that never identified a player has nothing stored to clean up.
				if (disconnectedId != null)
				{
					LockID(disconnectedId, () =>
					{
						RemoveConnection(peer);
					});
				}

				MM_Server.DebugManager.Log("Connections count: " + _connections.Count);

				if (Event_ChangeConnectionsCount != null)
				{
					Event_ChangeConnectionsCount();
				}
			}, System.Threading.ThreadPriority.Normal);
		}

		/// <summary>
		/// Check incoming msg.
		/// </summary>
		/// <param name="peer"></param>
		/// <param name="reader"></param>
		private void OnGetMsg(NetPeer peer, LiteNetLib.Utils.NetDataReader reader)
		{
			// ReadMsg yields the type name at index 0 and the string payload at index 1; the
			// as-cast gives null for any other payload, which every handler checks before touching
			// data.
			object[] getData = NetMsg.ReadMsg(reader);

			// A name that is not a member of MsgType makes Enum.Parse throw here, before any
			// handler runs.
			NetMsg.MsgType msgType = (NetMsg.MsgType)Enum.Parse(typeof(NetMsg.MsgType), getData[0].ToString());
			string[] data = getData[1] as string[];

			// Each handler returns right after scheduling its own RunBack work, so this dispatch
			// stays short while PollEvents is running.
			switch (msgType)
			{
				#region AUTORIZATION AND REGISTRATION

				case NetMsg.MsgType.NONE:
					break;

				case NetMsg.MsgType.C_GetVersion_S:
					On_C_GetVersion_S(peer, data);
					break;

				case NetMsg.MsgType.C_LogInUid_S:
					On_C_LogInUid_S(peer, data);
					break;

				case NetMsg.MsgType.C_CheckName_S:
					On_C_CheckName_S(peer, data);
					break;

				case NetMsg.MsgType.C_SetName_S:
					On_C_SetName_S(peer, data);
					break;

				case NetMsg.MsgType.C_PlatformIntegration_S:
					On_C_PlatformIntegration_S(peer, data);
					break;

				case NetMsg.MsgType.C_SendSupportEmail_S:
					On_C_SendSupportEmail_S(data);
					break;

				case NetMsg.MsgType.C_GenerateLinkCode_S:
					On_C_GenerateLinkCode_S(peer, data);
					break;

				case NetMsg.MsgType.C_SendCodeForLink_S:
					On_C_SendCodeForLink_S(peer, data);
					break;

				case NetMsg.MsgType.C_CheckIsCanPlay_S:
					On_C_CheckIsCanPlay_S(peer, data);
					break;

				#endregion

				#region FRIENDS AND MESSAGES

				case NetMsg.MsgType.C_GetFriends_S:
					On_C_GetFriends_S(peer, data);
					break;

				case NetMsg.MsgType.C_FindPlayerByName_S:
					On_C_FindPlayerByName_S(peer, data);
					break;

				case NetMsg.MsgType.C_DoBid_S:
					On_C_DoBid_S(peer, data);
					break;

				case NetMsg.MsgType.C_SendFriendInvite_C:
					On_C_SendFriendInvite_C(peer, data);
					break;

				case NetMsg.MsgType.C_OnFriendInviteAction_S:
					On_C_OnFriendInviteAction_S(peer, data);
					break;

				case NetMsg.MsgType.C_InviteAFight_S:
					On_C_InviteAFight_S(peer, data);
					break;

				case NetMsg.MsgType.C_RefreshInviteAFight_S:
					On_C_RefreshInviteAFight_S(peer, data);
					break;

				case NetMsg.MsgType.C_ChangeInviteAFight_S:
					On_C_ChangeInviteAFight_S(peer, data);
					break;

				case NetMsg.MsgType.C_DoInviteAFight_S:
					On_C_DoInviteAFight_S(peer, data);
					break;

				case NetMsg.MsgType.C_SendChatMsg_S:
					On_C_SendChatMsg_S(peer, data);
					break;

				case NetMsg.MsgType.C_DeleteMessages_S:
					On_C_DeleteMessages_S(peer, data);
					break;

				case NetMsg.MsgType.C_DirectMessage_S:
					On_C_DirectMessage_S(peer, data);
					break;

				case NetMsg.MsgType.C_GlobalMsgWasRead_S:
					On_C_GlobalMsgWasRead_S(peer, data);
					break;

				case NetMsg.MsgType.C_GetTournament_S:
					On_C_GetTournament_S(peer, data);
					break;

				case NetMsg.MsgType.C_ShareProgramm_S:
					On_C_ShareProgramm_S(peer, data);
					break;

				case NetMsg.MsgType.C_GetInviteFilter_S:
					On_C_GetInviteFilter_S(peer, data);
					break;

				case NetMsg.MsgType.C_OnGetProgramAction_S:
					On_C_OnGetProgramAction_S(peer, data);
					break;

				#endregion

				#region SUPER GAME

				case NetMsg.MsgType.C_SyncData_S:
					On_C_SyncData_S(peer, data);
					break;

				case NetMsg.MsgType.C_EnterTournament_S:
					On_C_EnterTournament_S(peer, data);
					break;

				case NetMsg.MsgType.C_ExitTournament_S:
					On_C_ExitTournament_S(peer, data);
					break;

				case NetMsg.MsgType.C_BotFight_S:
					On_C_BotFight_S(peer, data);
					break;

				case NetMsg.MsgType.C_TitleFight_S:
					On_C_TitleFight_S(peer, data);
					break;

				case NetMsg.MsgType.C_SetWager_S:
					On_C_SetWager_S(peer, data);
					break;

				case NetMsg.MsgType.C_Swap_S:
					On_C_Swap_S(peer, data);
					break;

				case NetMsg.MsgType.C_RemoveFriends_S:
					On_C_RemoveFriends_S(peer, data);
					break;

				case NetMsg.MsgType.C_SetReplanishADTime_S:
					On_C_SetReplanishADTime_S(peer, data);
					break;

				case NetMsg.MsgType.C_SetTrainADTime_S:
					On_C_SetTrainADTime_S(peer, data);
					break;

				case NetMsg.MsgType.C_ADSReport_S:
					On_C_ADSReport_S(peer, data);
					break;

				case NetMsg.MsgType.C_SetDollarsADTime_S:
					On_C_SetDollarsADTime_S(peer, data);
					break;

				case NetMsg.MsgType.C_PurchaseComplete_S:
					On_C_PurchaseComplete_S(peer, data);
					break;

				#endregion
				default:
					break;
			}
		}

		/// <summary>
		/// Check client version and send result.
		/// </summary>
		/// <param name="peer"></param>
		/// <param name="data"></param>
		private void On_C_GetVersion_S(NetPeer peer, string[] data)
		{
			// Reply layout: slot 0 the server's client version, slot 1 whether this connection may
			// play, then the 25 GetAllPlayerData slots when a known player ID was sent.
			MM_Server.ThreadManager.RunBack(() =>
			{
				if (data == null)
					return;

				MM_Server.DebugManager.Log("Send version: " + Main.ClientVersion + " to client.");

				string uniqID = data[0];

				//PLAYER IS CAN BE LOGGED IN
				bool playerCanPlay = true;
				// Without an ID only the version reply is sent. With an ID that has no IDLock
				// entry, LockID skips the block and no reply is sent.
				if (!string.IsNullOrEmpty(uniqID))
				{
					LockID(uniqID, () =>
					{
						NetPlayer player = MM_Server.DataBaseManager.GetPlayerByID(uniqID);

						if (player != null)
						{
							//ADD CONNECTION DATA TO PLAYER
							CheckConnection(player, peer);

							//CHECK IS ALREADY LOGGED IN:
							//PLAYER IS LOGGED IN ON NEW CONNECTION
							//OR REPEAT CONNECTION FROM ACTIVE CONNECTION, OLD CONNECTION WAS LOST
							if (player.APCid == -1 || player.APCid == peer.ConnectId)
							{
								// Claiming as active connection: a fresh login (APCid -1) or a
								// reconnect from the same connect ID; the player is saved only
								// when APCid actually changes.
								if (player.APCid != peer.ConnectId)
								{
									player.APCid = peer.ConnectId;
									MM_Server.DataBaseManager.UpdateInTable<NetPlayer>(DataBaseManager.dbType.MAIN, player);
								}

								// Any other case means another connect ID is recorded as active.
								playerCanPlay = true;
							}

							//SAME PLAYER WANT USE OTHER CONNECTIONS
							else
							{
								//TRY TO FIND ACTIVE PEER
								foreach (var curPeer in _server.GetPeers())
								{
									// If the recorded active connection is still among the live
									// peers, this connection may not play; if that peer has gone,
									// the new connection takes over.
									if (curPeer.ConnectId == player.APCid)
									{
										playerCanPlay = false;

										break;
									}
								}

								//CURRENT PLAYER CONNECTION IS ACTIVE
								if (playerCanPlay)
								{
									//CLEAR CONECTIONS LIST
									player.APCid = peer.ConnectId;
									// Takeover keeps just this connection in the stored list,
									// dropping stale IDs of peers that vanished.
									player.listConnections = Parser.Parse<List<long>>(new List<long>() { peer.ConnectId });

									MM_Server.DataBaseManager.UpdateInTable<NetPlayer>(DataBaseManager.dbType.MAIN, player);
								}
							}
						}

						// Default reply for an unknown player: version, play flag and an empty
						// third slot.
						string[] sendData = new string[3];

						sendData[0] = Main.ClientVersion;
						sendData[1] = playerCanPlay.ToString();

						if (player != null)
						{
							//NETPLAYER DATA
							string[] playerData = GetAllPlayerData(player);

							// Saved after GetAllPlayerData because that call changes skins and
							// tournament indexes.
							MM_Server.DataBaseManager.UpdateInTable<NetPlayer>(DataBaseManager.dbType.MAIN, player);

							// 2 header slots plus 25 player slots gives 27.
							sendData = new string[2 + playerData.Length];

							sendData[0] = Main.ClientVersion;
							sendData[1] = playerCanPlay.ToString();

							// Copies player slot k into reply slot k + 2.
							for (int i = 2; i < sendData.Length; i++)
							{
								sendData[i] = playerData[i - 2];
							}
						}

						// Sent inside the lock so the reply matches exactly the state that was
						// just saved.
						NetMsg.SendMsg(NetMsg.MsgType.SERVER_SET_CLIENT_VERSION, peer, sendData);

					});
				}
				else
				{
					// Same three-slot shape as the unknown-player reply above.
					string[] sendData = new string[3];

					sendData[0] = Main.ClientVersion;
					sendData[1] = playerCanPlay.ToString();

					NetMsg.SendMsg(NetMsg.MsgType.SERVER_SET_CLIENT_VERSION, peer, sendData);
				}

			}, System.Threading.ThreadPriority.Normal);
		}

		/// <summary>
		/// Log in for already setted up player by uid.
		/// </summary>
		/// <param name="peer"></param>
		/// <param name="data"></param>
		private void On_C_LogInUid_S(NetPeer peer, string[] data)
		{
			// Payload: uniqID, Facebook ID, Android ID, iOS ID. Lookup order: the Android ID if
			// present, otherwise the iOS ID; if that finds nothing, the Facebook ID with a
			// fallback to uniqID, or uniqID directly when no Facebook ID was sent.
			MM_Server.ThreadManager.RunBack(() =>
			{
				if (data == null)
					return;

				MM_Server.DebugManager.Log("Try login client.");

				bool logInResult = false;

				NetPlayer player = null;

				// The four IDs are read by position; a shorter payload throws here.
				string uniqID = data[0];
				string FBId = data[1];
				string AndroidId = data[2];
				string IOSId = data[3];

				string findedType = string.Empty;

				// When an Android ID is sent the iOS ID is never tried, even if the Android lookup
				// fails.
				if (!string.IsNullOrEmpty(AndroidId))
				{
					MM_Server.DebugManager.Log("Try check by Anrd");

					player = MM_Server.DataBaseManager.GetFromTable<NetPlayer>(DataBaseManager.dbType.MAIN, new string[] { Enumerators.PlayerParam.AndroidID.ToString() }, new object[] { AndroidId });

					if (player != null)
					{
						MM_Server.DebugManager.Log("Find by Android");

						findedType = "Android";

						logInResult = true;
					}

				}
				else if(!string.IsNullOrEmpty(IOSId))
				{
					MM_Server.DebugManager.Log("Try check by IOS");

					player = MM_Server.DataBaseManager.GetFromTable<NetPlayer>(DataBaseManager.dbType.MAIN, new string[] { Enumerators.PlayerParam.iosID.ToString() }, new object[] { IOSId });

					if (player != null)
					{
						MM_Server.DebugManager.Log("Find by IOS");

						findedType = "iOS";

						logInResult = true;
					}
				}

				//If don't find by Android send to check by FB.
				if (!logInResult)
				{
					// A Facebook ID that matches no account still falls back to the uniqID lookup
					// below.
					if (!string.IsNullOrEmpty(FBId))
					{
						MM_Server.DebugManager.Log("Try check by FB");

						player = MM_Server.DataBaseManager.GetFromTable<NetPlayer>(DataBaseManager.dbType.MAIN, new string[] { Enumerators.PlayerParam.FBAcc.ToString() }, new object[] { FBId });

						if (player != null)
						{
							MM_Server.DebugManager.Log("Find by FB");

							findedType = "FB";

							logInResult = true;
						}
						else
						{
							MM_Server.DebugManager.Log("Try check by ID");

							player = MM_Server.DataBaseManager.GetPlayerByID(uniqID);

							if (player != null)
							{
								MM_Server.DebugManager.Log("Find by ID");

								findedType = "ID";

								logInResult = true;
							}
						}
					}
					//Else check by uniqID and logged by this parameter.
					else
					{
						MM_Server.DebugManager.Log("Try check by ID");

						player = MM_Server.DataBaseManager.GetPlayerByID(uniqID);

						if (player != null)
						{
							MM_Server.DebugManager.Log("Find by ID");

							findedType = "ID";

							logInResult = true;
						}
					}
				}

				// findedType records which key matched so the same key can be used again once the
				// lock is held.
				if (logInResult)
				{
					// Locks by the found player's real uniqID, which can differ from the uniqID
					// the client sent.
					LockID(player.uniqID, () =>
					{
						//Check and if need update player data.
						if (findedType.Equals("Android"))
						{
							player = MM_Server.DataBaseManager.GetFromTable<NetPlayer>(DataBaseManager.dbType.MAIN, new string[] { Enumerators.PlayerParam.AndroidID.ToString() }, new object[] { AndroidId });
						}
						else if  (findedType.Equals("iOS"))
						{
							player = MM_Server.DataBaseManager.GetFromTable<NetPlayer>(DataBaseManager.dbType.MAIN, new string[] { Enumerators.PlayerParam.iosID.ToString() }, new object[] { IOSId });
						}
						else if (findedType.Equals("FB"))
						{
							player = MM_Server.DataBaseManager.GetFromTable<NetPlayer>(DataBaseManager.dbType.MAIN, new string[] { Enumerators.PlayerParam.FBAcc.ToString() }, new object[] { FBId });
						}
						else if (findedType.Equals("ID"))
						{
							// Each branch re-reads the player under the lock, so changes saved by
							// other handlers between the first lookup and the lock are not lost
							// when this copy is saved.
							player = MM_Server.DataBaseManager.GetPlayerByID(uniqID);
						}

						//ADD CONNECTION DATA TO PLAYER
						RemoveConnection(peer);
						// RemoveConnection first unbinds this peer from any account it was tied to
						// before; CheckConnection then binds it to the found player.
						CheckConnection(player, peer);

						MM_Server.DebugManager.Log("Client logged in!");

						//If add Android or iOS adding to player.
						if (!string.IsNullOrEmpty(AndroidId))
						{
							// A device ID is stored only if the account has none, so an existing
							// link to another device is kept.
							if (string.IsNullOrEmpty(player.androidID))
							{
								player.androidID = AndroidId;
							}
						}
						else if (!string.IsNullOrEmpty(IOSId))
						{
							if (string.IsNullOrEmpty(player.iosID))
							{
								player.iosID = IOSId;
							}
						}


						//NETPLAYER DATA
						string[] playerData = GetAllPlayerData(player, true, true);

						// Saved after GetAllPlayerData for the same reason as in
						// On_C_GetVersion_S.
						MM_Server.DataBaseManager.UpdateInTable<NetPlayer>(DataBaseManager.dbType.MAIN, player);


						NetMsg.SendMsg(NetMsg.MsgType.SERVER_LOG_IN_UID, peer, playerData);
					});
				}
				else
				{
					MM_Server.DebugManager.Log("Fail logged in Client!");
					// The failure reply is 17 slots with "False" at index 15, the position where a
					// successful reply carries its success flag.
					NetMsg.SendMsg(NetMsg.MsgType.SERVER_LOG_IN_UID, peer, new string[] { null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, false.ToString(), null });
				}

			}, System.Threading.ThreadPriority.Normal);}

		/// <summary>
		/// Check if name avaliable by naming.
		/// </summary>
		/// <param name="peer"></param>
		/// <param name="data"></param>
		private void On_C_CheckName_S(NetPeer peer, string[] data)
		{
			// Answers whether a name is free: "True" when no player row has it.
			MM_Server.ThreadManager.RunBack(() =>
			{
				if (data == null)
					return;

				MM_Server.DebugManager.Log("Try check name: " + data[0] + " for client");

				string[] responce = new string[1];

				try
				{
					// The negation turns "name exists" into "name available".
					responce[0] = (!MM_Server.DataBaseManager.IsTableContain<NetPlayer>(DataBaseManager.dbType.MAIN, Enumerators.PlayerParam.name.ToString(), data[0])).ToString();
				}
				catch (Exception e)
				{
					MM_Server.DebugManager.LogError(e + " Unexpected symbol in: " + data[0]);
					// A failing lookup is logged with the name and answered as unavailable rather
					// than left without a reply.
					responce[0] = false.ToString();
				}

				MM_Server.DebugManager.Log("Is name avaliable: " + responce[0]);

				NetMsg.SendMsg(NetMsg.MsgType.SERVER_CHEK_NAME_RESPONSE, peer, responce);
			}, System.Threading.ThreadPriority.Normal);
		}

		/// <summary>
		/// Create player, check name and send response.
		/// </summary>
		/// <param name="peer"></param>
		/// <param name="data"></param>
		private void On_C_SetName_S(NetPeer peer, string[] data)
		{
			// Payload: name, Facebook ID, Android ID, iOS ID. A taken name gets the 17-slot
			// failure reply; otherwise a new player with starting money, birds, programs and skins
			// is built and inserted, and the full player data is sent. No LockID is used here and
			// no IDLock entry is added for the new ID.
			MM_Server.ThreadManager.RunBack(() =>
			{
				if (data == null)
					return;

				// The four fields are read by position before any check, so a shorter payload
				// throws inside the RunBack callback.
				string name = data[0];

				//Integrated platform.
				string FBId = data[1];
				string AndroidId = data[2];
				string iosID = data[3];

				MM_Server.DebugManager.Log("Try set name: " + name + " for client");

				//Check if name avaliable.
				if (MM_Server.DataBaseManager.IsTableContain<NetPlayer>(DataBaseManager.dbType.MAIN, Enumerators.PlayerParam.name.ToString(), name))
				{
					// Same failure shape as a failed login: slot 15 is "False".
					MM_Server.DebugManager.Log("Such name already busy!");
					//String name busy player send about this
					NetMsg.SendMsg(NetMsg.MsgType.SERVER_SET_CLIENT_DATA, peer, new string[] { null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, false.ToString(), null });
					return;
				}

				MM_Server.DebugManager.Log("Create new player and set name!");

				//GENERATE ID
				NetPlayer player = new NetPlayer(MM_Server.DataManager.CreateUniqueID<NetPlayer>(true, DataBaseManager.dbType.MAIN, Enumerators.PlayerParam.uniqID.ToString(), 7), name, string.IsNullOrEmpty(AndroidId) ? string.Empty : AndroidId, string.IsNullOrEmpty(iosID) ? string.Empty : iosID, false, peer);
				// Binds this peer to the new ID in _connections and the player's connection list;
				// the database row is inserted further down.
				CheckConnection(player, peer);

				//GIVE BASE IN ACC
				player.fc = 100;
				// Starting balances: 100 fc and 10000 dollars.
				player.dollars = 10000;

				//GIVE BIRDS
				List<Bird> newBirdsList = new List<Bird>();

				#region ORIGINAL LOGIC

				// All three starting birds are built from the same per-type tables in Main,
				// indexed by bird type.
				Bird smallBird = new Bird(Enumerators.BirdType.SmallBird, Main.birdsBasicStats[Enumerators.BirdType.SmallBird], Main.birdsSponsorsPlaces[Enumerators.BirdType.SmallBird], Main.birdsNames[Enumerators.BirdType.SmallBird], false, string.Empty, false);
				Bird medBird = new Bird(Enumerators.BirdType.MedBird, Main.birdsBasicStats[Enumerators.BirdType.MedBird], Main.birdsSponsorsPlaces[Enumerators.BirdType.MedBird], Main.birdsNames[Enumerators.BirdType.MedBird], false, string.Empty, false);
				Bird hugeBird = new Bird(Enumerators.BirdType.HugeBird, Main.birdsBasicStats[Enumerators.BirdType.HugeBird], Main.birdsSponsorsPlaces[Enumerators.BirdType.HugeBird], Main.birdsNames[Enumerators.BirdType.HugeBird], false, string.Empty, false);

				// The small bird gets fixed power, endurance and accuracy before SetValuesToMax;
				// the medium and huge birds keep their table stats.
				smallBird.power = 44;
				smallBird.endur = 55;
				smallBird.accuracy = 47;
				smallBird.SetValuesToMax();

				// Energy, maximum health and current health all take power as it stands after
				// SetValuesToMax, so for a power of 44 all three are 44.
				smallBird.currentPower = smallBird.power;
				smallBird.maxHealth = smallBird.power;
				smallBird.currentHealth = smallBird.maxHealth;

				newBirdsList.Add(smallBird);
				newBirdsList.Add(medBird);
				newBirdsList.Add(hugeBird);

				for (int i = 0; i < newBirdsList.Count; i++)
				{
					newBirdsList[i].ownerName = player.name;

					// Index 0 is the small bird; only the medium and huge birds are given the
					// first default fight program.
					if (i > 0)
					{
						newBirdsList[i].program = MM_Server.DataManager.GetDefaultsProgramms[0];
					}
				}

				#endregion

				player.birds = Parser.Parse<List<Bird>>(newBirdsList);
				// topOverall is the highest overallRating among the three new birds; opponent
				// searches use it.
				player.topOverall = newBirdsList.Max(x => x.overallRating);

				//GIVE BASE PROGRAMMS
				player.fightProgramms = Parser.Parse<List<FightProgramm>>(MM_Server.DataManager.GetDefaultsProgramms);

				//GIVE BASE SKIN
				player.skins = Parser.Parse<List<Skin>>(Main.defaultSkins);

				//NETPLAYER DATA
				string[] playerData = GetAllPlayerData(player, true, true);

				// Inserted after GetAllPlayerData, which has already created this player's titles
				// and cash rows in COLONIES.
				MM_Server.DataBaseManager.InsertInTable<NetPlayer>(DataBaseManager.dbType.MAIN, player);


				NetMsg.SendMsg(NetMsg.MsgType.SERVER_SET_CLIENT_DATA, peer, playerData);

				MM_Server.DebugManager.Log("Player was created, responce was send.");
			}, System.Threading.ThreadPriority.Normal);
		}

		/// <summary>
		/// Check in database if such asscount with needed param exsits,
		/// if yes load this account to player
		/// if not change name to auto-generated name and save them id to param,
		/// also send response 3 success and new account data.
		/// </summary>
		/// <param name="peer"></param>
		/// <param name="data"></param>
		private void On_C_PlatformIntegration_S(NetPeer peer, string[] data)
		{
			// Payload: uniqID, account ID, integration type name. If another account already owns
			// the account ID, this connection switches to that account; otherwise the ID is
			// attached to the current player.
			MM_Server.ThreadManager.RunBack(() =>
			{
				if (data == null)
					return;

				string uniqID = data[0];
				string accID = data[1];
				// A name that is not a PlatformIntegrationType member makes Enum.Parse throw
				// before any lookup.
				Enumerators.PlatformIntegrationType type = (Enumerators.PlatformIntegrationType)Enum.Parse(typeof(Enumerators.PlatformIntegrationType), data[2].ToString());

				switch (type)
				{
					case Enumerators.PlatformIntegrationType.FB:
						MM_Server.DebugManager.Log("Player with id " + uniqID + " registered facebook id " + accID);
						break;

					case Enumerators.PlatformIntegrationType.ANDROID:
						MM_Server.DebugManager.Log("Player with id " + uniqID + " registered android id " + accID);
						break;

					case Enumerators.PlatformIntegrationType.IOS:
						MM_Server.DebugManager.Log("Player with id " + uniqID + " registered ios id " + accID);
						break;

					default:
						break;
				}

				// Column name used in the lookups below; the Android case uses a literal column
				// name instead of a PlayerParam value.
				string acc = string.Empty;

				switch (type)
				{
					case Enumerators.PlatformIntegrationType.FB:
						acc = Enumerators.PlayerParam.FBAcc.ToString();
						break;
					case Enumerators.PlatformIntegrationType.ANDROID:
						// The ANDROID column name is written out as a string here while the other
						// two come from Enumerators.PlayerParam.
						acc = "androidID";
						break;
					case Enumerators.PlatformIntegrationType.IOS:
						acc = Enumerators.PlayerParam.iosID.ToString();
						break;
					default:
						break;
				}

				//Check if account with such ID was created, then delete current player
				//Logged into exist one.
				if (MM_Server.DataBaseManager.IsTableContain<NetPlayer>(DataBaseManager.dbType.MAIN, acc, data[1]))
				{
					//DELETE CURRENT PLAYER
					LockID(_connections[peer.ConnectId], () =>
					{
						// The peer must already have a _connections entry; its current account is
						// unbound before the connection switches to the existing one.
						RemoveConnection(peer);
					});

					// The existing account is loaded by the account-ID column; it is marked active
					// on this connection and its full data is sent, preceded by a "False" CAN_PLAY
					// message.
					LockID(uniqID, () =>
					{
						//LOGGED ANOTHER PLAYER DATA
						NetPlayer player = MM_Server.DataBaseManager.GetFromTable<NetPlayer>(DataBaseManager.dbType.MAIN, new string[] { acc.ToString() }, new object[] { accID });

						CheckConnection(player, peer);

						// Set directly, without the live-peer check the version handler performs.
						player.APCid = peer.ConnectId;

						string[] playerData = GetAllPlayerData(player);

						MM_Server.DataBaseManager.UpdateInTable<NetPlayer>(DataBaseManager.dbType.MAIN, player);

						NetMsg.SendMsg(NetMsg.MsgType.SERVER_PLAYER_CAN_PLAY, peer, player, false.ToString());

						NetMsg.SendMsg(NetMsg.MsgType.SERVER_LOG_IN_FACEBOOK_SURCCESS, peer, playerData);
					});
				}
				//Else equal id with this current id and give base for this action.
				else
				{
					// No account has this ID yet, so it is attached to the current player and the
					// client is told through SERVER_NETWORK_INTEGRATION.
					LockID(uniqID, () =>
					{
						//GATHERING PLAYER
						NetPlayer player = MM_Server.DataBaseManager.GetPlayerByID(data[0]);

						switch (type)
						{
							case Enumerators.PlatformIntegrationType.FB:
								//Add fc if first sync.
								bool repeat = true;
								// The 5 fc bonus is given only on the first Facebook link; repeat
								// tells the client whether this was a relink.
								if (string.IsNullOrEmpty(player.FBAcc))
								{
									repeat = false;
									player.fc += 5;
								}

								// Overwrites any earlier Facebook ID on this account.
								player.FBAcc = accID;

								MM_Server.DataBaseManager.UpdateInTable<NetPlayer>(DataBaseManager.dbType.MAIN, player);

								var passData = player.FBAcc;
								var passFc = player.fc;

								//Send integration.
								NetMsg.SendMsg(NetMsg.MsgType.SERVER_NETWORK_INTEGRATION, player, type.ToString(), repeat.ToString(), passData, passFc.ToString());
								break;

							case Enumerators.PlatformIntegrationType.ANDROID:
								//SET ID
								player.androidID = accID;

								MM_Server.DataBaseManager.UpdateInTable<NetPlayer>(DataBaseManager.dbType.MAIN, player);

								NetMsg.SendMsg(NetMsg.MsgType.SERVER_NETWORK_INTEGRATION, player, type.ToString(), player.androidID);
								break;

							case Enumerators.PlatformIntegrationType.IOS:
								player.iosID = accID;

								MM_Server.DataBaseManager.UpdateInTable<NetPlayer>(DataBaseManager.dbType.MAIN, player);

								NetMsg.SendMsg(NetMsg.MsgType.SERVER_NETWORK_INTEGRATION, player, type.ToString(), player.iosID);
								break;

							default:
								break;
						}
					});
				}
			}, System.Threading.ThreadPriority.Normal);
		}

		private void On_C_SendSupportEmail_S(string[] data)
		{
			MM_Server.ThreadManager.RunBack(() =>
			{
				if (data == null)
					return;

				MM_Server.DebugManager.Log("Send support email.");

				// The client's text goes straight into SendSupportMail, which numbers the ticket.
				SendSupportMail(data[0]);
			}, System.Threading.ThreadPriority.Normal);
		}

		/// <summary>
		/// Creates a ten-digit code that another device can send to take over this account, stores
		/// it on the player, sends it to this peer and schedules its clearing.
		/// </summary>
		private void On_C_GenerateLinkCode_S(NetPeer peer, string[] data)
		{
			MM_Server.ThreadManager.RunBack(() =>
			{
				if (data == null)
					return;

				// The whole generation and save run under this player's lock; an unknown ID sends
				// nothing.
				string playerID = data[0];

				MM_Server.DebugManager.Log("Player with id: " + playerID + " want code for old device.");

				LockID(playerID, () =>
				{
					NetPlayer player = MM_Server.DataBaseManager.GetPlayerByID(playerID);

					if (player != null)
					{
						string code = string.Empty;
						//Loop while genered code exist in DB.
						do
						{
							// The outer loop starts over with an empty code whenever the finished
							// code is already stored on some player.
							code = string.Empty;
							//Generate code with random numbers.
							System.Security.Cryptography.RandomNumberGenerator rng = System.Security.Cryptography.RandomNumberGenerator.Create();
							// A single byte is drawn at a time from the cryptographic generator.
							byte[] randomByte = new byte[1];
							for (int i = 0; i < 10; i++)
							{
								do
								{
									// Bytes 252 to 255 are drawn again. 252 is 28 times 9, so the
									// remaining values 0 to 251 give each remainder 0 to 8 exactly
									// 28 ways and every digit is equally likely.
									rng.GetBytes(randomByte);
								} while (randomByte[0] >= 252);

								// Each digit is the byte modulo 9, so codes use the digits 0 to 8.
								code += (randomByte[0] % 9).ToString();
							}
						} while (MM_Server.DataBaseManager.IsTableContain<NetPlayer>(DataBaseManager.dbType.MAIN, Enumerators.PlayerParam.linkCode.ToString(), code));


						//Save code in player and db.
						player.linkCode = code;
						// Saved before the code is sent, so a fast reply from the other device can
						// already find it.
						MM_Server.DataBaseManager.UpdateInTable<NetPlayer>(DataBaseManager.dbType.MAIN, player);

						// Sent to the requesting peer directly rather than through the player's
						// active connection.
						NetMsg.SendMsg(NetMsg.MsgType.SERVER_GENERATE_DEVICE_CODE, peer, code);

						// The timer registered next clears the code through
						// TimerToCleanPlayerCode.
						MM_Server.DebugManager.Log("Send code for client old device!");

						//START TIMER FOR PLAYER TO CLEAN THIER CODE IF 90 S PASS
						MM_Server.TimerManager.AddTimer(TimerToCleanPlayerCode, new object[] { player.uniqID }, 92);
					}
				});
			}, System.Threading.ThreadPriority.Normal);
		}

		/// <summary>
		/// Finds the account holding the entered code and moves this connection onto it; an unknown
		/// code gets the wrong-code message.
		/// </summary>
		private void On_C_SendCodeForLink_S(NetPeer peer, string[] data)
		{
			MM_Server.ThreadManager.RunBack(() =>
			{
				if (data == null)
					return;

				string code = data[0];

				MM_Server.DebugManager.Log("Player enter code: " + code + " for new device.");

				// Looked up before any lock, by the linkCode column; the code itself is not
				// cleared here.
				NetPlayer player = MM_Server.DataBaseManager.GetFromTable<NetPlayer>(DataBaseManager.dbType.MAIN, new string[] { Enumerators.PlayerParam.linkCode.ToString() }, new object[] { code });

				if (player != null)
				{
					// The account is locked only after it is known, since its ID comes from the
					// lookup.
					LockID(player.uniqID, () =>
					{
						// Unbinds this peer from whatever account it had, then binds it to the
						// linked one.
						RemoveConnection(peer);

						CheckConnection(player, peer);

						// The new device becomes the active connection without checking whether
						// the old one is still live.
						player.APCid = peer.ConnectId;

						string[] playerData = GetAllPlayerData(player);

						MM_Server.DataBaseManager.UpdateInTable<NetPlayer>(DataBaseManager.dbType.MAIN, player);

						NetMsg.SendMsg(NetMsg.MsgType.SERVER_PLAYER_CAN_PLAY, peer, player, false.ToString());

						NetMsg.SendMsg(NetMsg.MsgType.SERVER_LOG_IN_AUTOREGOCNITION, peer, playerData);

						MM_Server.DebugManager.Log("Send data for client new device!");
					});
				}
				else
				{
					// This message carries no payload.
					NetMsg.SendMsg(NetMsg.MsgType.SERVER_LOG_IN_AUTOREGOCNITION_WRONG_CODE, peer);

					MM_Server.DebugManager.Log("Wrong Code!");
				}
			}, System.Threading.ThreadPriority.Normal);
		}

		private void On_C_CheckIsCanPlay_S(NetPeer peer, string[] data)
		{
			// Same play decision as On_C_GetVersion_S but without recording the connection, and
			// the reply is only the flag.
			MM_Server.ThreadManager.RunBack(() =>
			{
				MM_Server.DebugManager.Log("CheckIsForPlay");

				try
				{
					if (data == null)
						return;

					// Stays true for an empty ID, an unknown player or an ID LockID refuses.
					bool playerCanPlay = true;
					string playerID = data[0];

					// The lambda runs synchronously inside LockID, so playerCanPlay holds its
					// final value when the reply below is built.
					if (!string.IsNullOrEmpty(playerID))
					{
						// Same rules as the version handler: claim when APCid is -1 or this
						// connection, refuse while the recorded peer is still live, otherwise take
						// over and reset the stored list.
						LockID(playerID, () =>
						{
							NetPlayer player = MM_Server.DataBaseManager.GetPlayerByID(playerID);

							if (player != null)
							{
								//CHECK IS ALREADY LOGGED IN:
								//PLAYER IS LOGGED IN ON NEW CONNECTION
								//OR REPEAT CONNECTION FROM ACTIVE CONNECTION, OLD CONNECTION WAS LOST
								if (player.APCid == -1 || player.APCid == peer.ConnectId)
								{
									if (player.APCid != peer.ConnectId)
									{
										player.APCid = peer.ConnectId;
										MM_Server.DataBaseManager.UpdateInTable<NetPlayer>(DataBaseManager.dbType.MAIN, player);
									}

									playerCanPlay = true;
								}
								//SAME PLAYER WANT USE OTHER CONNECTIONS
								else
								{
									//TRY TO FIND ACTIVE PEER
									foreach (var curPeer in _server.GetPeers())
									{
										if (curPeer.ConnectId == player.APCid)
										{
											playerCanPlay = false;

											break;
										}
									}

									//CURRENT PLAYER CONNECTION IS ACTIVE
									if (playerCanPlay)
									{
										//CLEAR CONECTIONS LIST
										player.APCid = peer.ConnectId;
										player.listConnections = Parser.Parse<List<long>>(new List<long>() { peer.ConnectId });

										MM_Server.DataBaseManager.UpdateInTable<NetPlayer>(DataBaseManager.dbType.MAIN, player);
									}
								}
							}
						});
					}

					// Sent after the lock is released; the try/catch logs any failure and sends
					// nothing in that case.
					NetMsg.SendMsg(NetMsg.MsgType.SERVER_PLAYER_CAN_PLAY, peer, playerCanPlay.ToString());
					MM_Server.DebugManager.Log("Player with id " + data[0] + " can play: " + playerCanPlay);
				}
				catch (Exception e)
				{
					MM_Server.DebugManager.LogError("On_C_CheckIsCanPlay_S error " + e);
				}

			}, System.Threading.ThreadPriority.Normal);
		}

		#region FRIENDS AND MESSAGES

		/// <summary>
		/// Payload: player ID, two indexes and a comma list of numbers passed to
		/// ColoniesManager.DoBid.
		/// </summary>
		private void On_C_DoBid_S(NetPeer peer, string[] data)
		{
			MM_Server.ThreadManager.RunBack(() =>
			{
				if (data == null)
					return;

				string playerID = data[0];
				// Parsed outside any lock; a non-number throws inside the RunBack callback and the
				// bid is dropped.
				int i = int.Parse(data[1]);
				int j = int.Parse(data[2]);

				string[] strings = data[3].Split(new char[] { ',' });

				// Fixed length 12: "5,0,3" gives 5, 0, 3 followed by nine zeros; more than twelve
				// items throws IndexOutOfRangeException.
				int[] ints = new int[12];

				for (int a = 0; a < strings.Length; a++)
				{
					ints[a] = int.Parse(strings[a]);
				}

				// Passed to ColoniesManager without LockID; any locking is up to DoBid.
				MM_Server.ColoniesManager.DoBid(i, j, playerID, ints);
			}, System.Threading.ThreadPriority.Normal);
		}

		/// <summary>
		/// Sends the friend list as "uniqID►name" strings.
		/// </summary>
		private void On_C_GetFriends_S(NetPeer peer, string[] data)
		{
			MM_Server.ThreadManager.RunBack(() =>
			{
				if (data == null)
					return;

				// Read without LockID; this handler only reads.
				NetPlayer player = MM_Server.DataBaseManager.GetPlayerByID(data[0]);

				List<string> friendIDs;
				try
				{
					// An unparsable field, or a null player, ends in the catch and an empty list.
					friendIDs = Parser.DeParse<List<string>>(player.friendsIDs);
				}
				catch
				{
					friendIDs = new List<string>();
				}

				List<NetPlayer> friendsPlayers = MM_Server.DataBaseManager.GetPlayersByIDs(friendIDs.ToList());

				string[] sendData = new string[friendsPlayers.Count];
				for (int i = 0; i < friendsPlayers.Count; i++)
				{
					// The ► character separates ID from name for the client.
					sendData[i] = friendsPlayers[i].uniqID + "►" + friendsPlayers[i].name;
				}

				//EMPTY LIST RETURNING NULL
				if (sendData.Length == 0)
				{
					// The client then receives one entry that is null.
					sendData = new string[1];
				}

				MM_Server.DebugManager.Log("Send Friends.");

				NetMsg.SendMsg(NetMsg.MsgType.SERVER_SEND_OPONENT_DATA, peer, sendData);
			}, System.Threading.ThreadPriority.Normal);
		}

		/// <summary>
		/// Searches by name or ID and sends "uniqID►name" entries.
		/// </summary>
		private void On_C_FindPlayerByName_S(NetPeer peer, string[] data)
		{
			MM_Server.ThreadManager.RunBack(() =>
			{
				if (data == null)
					return;

				string findParam = data[0];

				List<NetPlayer> findedPlayers = new List<NetPlayer>();

				try
				{
					// A failing search is logged and leaves the empty list, so nothing is sent.
					findedPlayers = MM_Server.DataBaseManager.GetPlayersByNameOrId(findParam);
				}
				catch (Exception e)
				{
					MM_Server.DebugManager.LogError(e + " Unexpected symbol in: " + findParam);
				}

				string[] sendData = new string[findedPlayers.Count];
				for (int i = 0; i < findedPlayers.Count; i++)
				{
					sendData[i] = findedPlayers[i].uniqID + "►" + findedPlayers[i].name;
				}

				MM_Server.DebugManager.Log("Send FindedPlayers.");

				if (sendData.Length > 0) NetMsg.SendMsg(NetMsg.MsgType.SERVER_SEND_FINDED_PLAYERS, peer, sendData); // an empty list would arrive as one empty entry
			}, System.Threading.ThreadPriority.Normal);
		}

		/// <summary>
		/// Payload: sender ID, target ID. Both players are locked in LockOrder order so two invites
		/// between the same pair in opposite directions cannot deadlock.
		/// </summary>
		private void On_C_SendFriendInvite_C(NetPeer peer, string[] data)
		{
			MM_Server.ThreadManager.RunBack(() =>
			{
				if (data == null)
					return;

				// Locks are taken in sorted order, but players[0] and players[1] below still mean
				// sender and target.
				var (firstLockId, secondLockId) = LockOrder(data[0], data[1]);

				LockID(firstLockId, () =>
				{
					LockID(secondLockId, () =>
					{
						// The code reads players[0] as the sender and players[1] as the target,
						// matching the order of the ID list.
						List<NetPlayer> players = MM_Server.DataBaseManager.GetPlayersByIDs(new List<string>() { data[0], data[1] });

						// Bots cannot receive friendship requests.
						if (players[1].isBot)
							return;

						// The message ID comes from the chat ID generator over the MESSAGES
						// database.
						InviteFriendRequest gmSend = new InviteFriendRequest(MM_Server.DataManager.CreateUniqueID<NetChat>(false, DataBaseManager.dbType.MESSAGES, Enumerators.ChatParam.uniqID.ToString()),
						Enumerators.GlobalMessageType.FRIENDSHIP_REQUEST,
						Enumerators.GlobalMessageStatus.WAITING, ServerTime, MM_Server.DataManager.GetMessagesTitles[DataManager.msgTitle.FRIENDSHIP_REQUEST], "from " + players[0].name, players[0].uniqID, players[1].uniqID);

						#region ORIGINAL LOGIC

						// The target's current messages are checked for a pending request from the
						// same sender.
						List<GlobalMessage> opponentMessages = GetPlayerMessages(players[1].globalMessages);

						bool notContain = true;
						//Check if invite msg with this user exist. 
						for (int i = 0; i < opponentMessages.Count; i++)
						{
							// A second request from the same sender is not stored while the first
							// is still in the list.
							if (opponentMessages[i].gmType == gmSend.gmType)
							{
								if ((opponentMessages[i] as InviteFriendRequest).senderId == gmSend.senderId)
								{
									notContain = false;
									break;
								}
							}
						}

						#endregion

						// Only the target is saved; the sender's data is not changed.
						if (notContain)
						{
							AddGlobalMessage(players[1], opponentMessages, gmSend, gmSend.gmType);
							MM_Server.DataBaseManager.UpdateInTable<NetPlayer>(DataBaseManager.dbType.MAIN, players[1]);
						}
					});
				});

			}, System.Threading.ThreadPriority.Normal);
		}

		/// <summary>
		/// Payload: player ID, message ID, "True" to accept or "False" to reject.
		/// </summary>
		private void On_C_OnFriendInviteAction_S(NetPeer peer, string[] data)
		{
			MM_Server.ThreadManager.RunBack(() =>
			{
				if (data == null)
					return;

				string playerID = data[0];
				string msgID = data[1];
				// bool.Parse accepts "True" and "False" in any letter case and throws on anything
				// else.
				bool isAccept = bool.Parse(data[2]);

				LockID(playerID, () =>
				{
					NetPlayer player = MM_Server.DataBaseManager.GetPlayerByID(playerID);

					List<GlobalMessage> playerMessages = GetPlayerMessages(player.globalMessages);

					// Read before the message search, so an unparsable friend list throws even for
					// a rejection.
					List<string> playerFriends = Parser.DeParse<List<string>>(player.friendsIDs);

					#region ORIGINAL LOGIC

					InviteFriendRequest neededMsg = null;
					for (int i = 0; i < playerMessages.Count; i++)
					{
						if (playerMessages[i].gmMessageId == msgID)
						{
							neededMsg = playerMessages[i] as InviteFriendRequest;
							break;
						}
					}

					// An unknown message ID ends the handler without a reply.
					if (neededMsg == null)
						return;

					string senderId = neededMsg.senderId;

					#endregion

					// The sender's lock is taken while the player's lock is held.
					LockID(senderId, () =>
					{
						NetPlayer sender = MM_Server.DataBaseManager.GetPlayerByID(senderId);

						List<string> senderFriends = Parser.DeParse<List<string>>(sender.friendsIDs);
						// Accepting adds each player to the other's list, skipping IDs already
						// present, and saves both players in one call.
						if (isAccept)
						{
							if (!senderFriends.Contains(playerID))
							{
								senderFriends.Add(playerID);
								sender.friendsIDs = Parser.Parse<List<string>>(senderFriends);
							}

							if (!playerFriends.Contains(senderId))
							{
								playerFriends.Add(sender.uniqID);
								player.friendsIDs = Parser.Parse<List<string>>(playerFriends);
							}

							// The request disappears from the player's list in both the accept and
							// the reject branch.
							playerMessages.Remove(neededMsg);
							player.globalMessages = Parser.Parse<List<GlobalMessage>>(playerMessages);

							//SAVE PLAYER DATA
							MM_Server.DataBaseManager.UpdateListInTable<NetPlayer>(DataBaseManager.dbType.MAIN, new List<NetPlayer>() { player, sender });
						}
						else
						{
							// Rejecting leaves the sender's data untouched.
							playerMessages.Remove(neededMsg);
							player.globalMessages = Parser.Parse<List<GlobalMessage>>(playerMessages);

							//SAVE PLAYER DATA
							MM_Server.DataBaseManager.UpdateInTable<NetPlayer>(DataBaseManager.dbType.MAIN, player);
						}

						//Now we can delete player gl msg.
						NetMsg.SendMsg(NetMsg.MsgType.SERVER_DELETE_GM_MESSAGES, player, Parser.Parse<List<string>>(new List<string>() { msgID }));
					});
				});
			}, System.Threading.ThreadPriority.Normal);
		}

		/// <summary>
		/// Payload: one serialized GlobalInviteMessage from the creator. The server overwrites its
		/// ID, title, text, date and chat, reserves the creator's bird, charges the creator, and
		/// stores the invite for both players.
		/// </summary>
		private void On_C_InviteAFight_S(NetPeer peer, string[] data)
		{
			MM_Server.ThreadManager.RunBack(() =>
			{
				if (data == null)
					return;

				//Send to server game invite msg.
				GlobalInviteMessage inviteMsg = Parser.DeParse<GlobalInviteMessage>(data[0]);

				// Creator and opponent are locked in LockOrder order.
				var (firstLockId, secondLockId) = LockOrder(inviteMsg.creatorId, inviteMsg.opponentId);

				LockID(firstLockId, () =>
				{
					LockID(secondLockId, () =>
					{
						//Get first player, attacker.
						//Get second player, defender.
						NetPlayer creator = MM_Server.DataBaseManager.GetPlayerByID(inviteMsg.creatorId);
						// Both players are loaded inside both locks, so their balances and
						// messages cannot change underneath.
						NetPlayer opponent = MM_Server.DataBaseManager.GetPlayerByID(inviteMsg.opponentId);

						//Checking, if there are already GM with entry Id exists -> change Id to unique.
						inviteMsg.gmMessageId = MM_Server.DataManager.CreateUniqueID<NetChat>(false, DataBaseManager.dbType.MESSAGES, Enumerators.ChatParam.uniqID.ToString());

						//Title normal
						inviteMsg.messageTitle = MM_Server.DataManager.GetMessagesTitles[DataManager.msgTitle.INVITE_A_FIGHT_CHALLENGE];

						//data string normal
						inviteMsg.messageData = creator.name + " VS " + opponent.name;

						//date normal
						inviteMsg.messageDate = ServerTime;

						//CREATE NEW CHAT
						NetChat chat = new NetChat(true);

						//INSERT CHAT TO DB
						MM_Server.DataBaseManager.InsertInTable<NetChat>(DataBaseManager.dbType.MESSAGES, chat);

						//add chat id to invite msg
						inviteMsg.chatId = chat.uniqID;

						//LOCK BIRDS
						inviteMsg.creatorBird = GetPlayerBirdByType(creator, inviteMsg.birdType, (originalBird) =>
						{
							// Reserving marks the creator's bird as bound to this invite;
							// BirdGlobalUpdate stores the copy and tells the client.
							originalBird.isReserved = Enumerators.Reserved.INVITE;
						});

						// The sync entry carries the Reserved value as an integer.
						List<StatsBirdData> birdDataSync = new List<StatsBirdData>();
						birdDataSync.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_BIRD_RESERV, (int)Enumerators.Reserved.INVITE));

						BirdGlobalUpdate(ref creator, inviteMsg.creatorBird, birdDataSync);

						// The opponent's bird is only copied into the invite, not reserved.
						inviteMsg.opponentBird = GetPlayerBirdByType(opponent, inviteMsg.birdType);

						//PAY FDE
						creator.dollars -= inviteMsg.entryFee;

						//PAY FC
						creator.fc -= inviteMsg.wager;

						//CANGE TITLE
						PlayerLight newOpponent = null;

						// For a title fight, both players' current holders of that slot are stored
						// in the invite so they can be restored if it is dropped, and the
						// creator's slot is given a new opponent found by overall.
						if (inviteMsg.titleType != Enumerators.TitlesColorType.NONE)
						{
							NetTitles northWest = MM_Server.DataBaseManager.GetFromTable<NetTitles>(DataBaseManager.dbType.COLONIES, new string[] { Enumerators.TitleHolderParam.uniqID.ToString() }, new object[] { creator.uniqID });

							// GetPlayerTitleHolder returns the serialized holder, parsed here into
							// a PlayerLight.
							inviteMsg.creatorHolder = Parser.DeParse<PlayerLight>(GetPlayerTitleHolder(northWest, (int)inviteMsg.titleType, inviteMsg.titleIndex));

							NetTitles southWest = MM_Server.DataBaseManager.GetFromTable<NetTitles>(DataBaseManager.dbType.COLONIES, new string[] { Enumerators.TitleHolderParam.uniqID.ToString() }, new object[] { opponent.uniqID });

							inviteMsg.opponentHolder = Parser.DeParse<PlayerLight>(GetPlayerTitleHolder(southWest, (int)inviteMsg.titleType, inviteMsg.titleIndex));

							// The replacement is chosen by the creator's topOverall for the same
							// colony and title.
							newOpponent = MM_Server.DataManager.FindOpponentByOverall(creator.topOverall, (int)inviteMsg.titleType, inviteMsg.titleIndex);

							ChangePlayerTitle(creator.uniqID, (int)inviteMsg.titleType, inviteMsg.titleIndex, newOpponent);
						}

						// Both players are saved together at the end with this list.
						List<NetPlayer> playersForInviteMessage = new List<NetPlayer>() { creator, opponent };

						foreach (var player in playersForInviteMessage)
						{
							// Bots get no message.
							if (player.isBot)
								continue;

							// messageData is set right before each AddGlobalMessage, which
							// serializes the invite at that moment, so the creator stores
							// "pending" text and the opponent stores "creator VS opponent".
							if (player.uniqID == creator.uniqID)
							{
								inviteMsg.messageData = "Invite-a-fight pending";
							}
							else if (player.uniqID == opponent.uniqID)
							{
								inviteMsg.messageData = creator.name + " VS " + opponent.name;
							}

							// Each call also pushes the message to that player's client.
							AddGlobalMessage(player, inviteMsg, inviteMsg.gmType);
						}

						//SAVE PLAYER DATA
						MM_Server.DataBaseManager.UpdateListInTable<NetPlayer>(DataBaseManager.dbType.MAIN, playersForInviteMessage);

						//UPDATE RESOURCES
						NetMsg.SendMsg(NetMsg.MsgType.SERVER_SEND_FC, creator, creator.fc.ToString());
						// Balance pushes carry the new dollars followed by -1, -1, the layout the
						// Dollars sync uses for "no cash time change".
						NetMsg.SendMsg(NetMsg.MsgType.SERVER_SEND_DOLLARS, creator, Parser.Parse<int[]>(new int[] { creator.dollars, -1, -1 }));

						// Only the creator's title slot changed, so only the creator is told.
						if (inviteMsg.titleType != Enumerators.TitlesColorType.NONE)
						{
							NetMsg.SendMsg(NetMsg.MsgType.SERVER_CHANGE_TITLE, creator, ((int)inviteMsg.titleType).ToString(), inviteMsg.titleIndex.ToString(), Parser.Parse<PlayerLight>(newOpponent));
						}

					});

				});


			}, System.Threading.ThreadPriority.Normal);
		}

		/// <summary>
		/// Payload: sender ID, invite message ID. Copies both players' current birds of the
		/// invite's type into the invite, marks it viewed for the sender and sends the birds and
		/// the chat to this peer.
		/// </summary>
		private void On_C_RefreshInviteAFight_S(NetPeer peer, string[] data)
		{
			MM_Server.ThreadManager.RunBack(() =>
			{
				if (data == null)
					return;

				// The sender is locked first and the other participant inside it.
				string senderID = data[0];

				LockID(senderID, () =>
				{
					// Loaded under the sender's lock.
					NetPlayer sender = MM_Server.DataBaseManager.GetPlayerByID(senderID);

					string msgID = data[1];

					List<GlobalMessage> oldSenderMessages = GetPlayerMessages(sender.globalMessages);
					List<Bird> birds = new List<Bird>();
					GlobalInviteMessage neededMsg = null;

					// The invite is looked up in the sender's stored messages by ID.
					foreach (var msg in oldSenderMessages)
					{
						if (msg.gmMessageId == msgID)
						{
							neededMsg = msg as GlobalInviteMessage;
							break;
						}
					}

					//Now we do not know which one from players breaks fight off.
					//Also both creator birds must be lock for current fight.
					string anotherPlayerFromFightID = string.Equals(sender.uniqID, neededMsg.creatorId) ? neededMsg.opponentId : neededMsg.creatorId;

					// The other participant is whichever side of the invite the sender is not.
					LockID(anotherPlayerFromFightID, () =>
					{
						// Index 0 is the sender and index 1 the other participant; the birds list
						// follows the same order.
						List<NetPlayer> players = new List<NetPlayer>() { sender, MM_Server.DataBaseManager.GetPlayerByID(anotherPlayerFromFightID) };

						for (int i = 0; i < players.Count; i++)
						{
							// Fresh copies, so stat changes since the invite was created show up
							// in the refreshed invite.
							Bird birdForAdd = GetPlayerBirdByType(players[i], neededMsg.birdType);

							if (players[i].uniqID == neededMsg.creatorId)
							{
								neededMsg.creatorBird = birdForAdd;
							}
							else
							{
								neededMsg.opponentBird = birdForAdd;
							}

							// birds is what the client receives, in sender-then-other order.
							birds.Add(birdForAdd);
						}

						#region ORIGINAL LOGIC

						GlobalInviteMessage newGm = null;

						List<GlobalMessage> newSenderMessages = GetPlayerMessages(players[0].globalMessages);

						// The sender's stored copy of the invite is replaced with the refreshed
						// one and marked VIEWED.
						for (int i = 0; i < newSenderMessages.Count; i++)
						{
							if (newSenderMessages[i].gmMessageId == neededMsg.gmMessageId)
							{
								newSenderMessages[i] = neededMsg;
								newGm = neededMsg;
								newSenderMessages[i].status = Enumerators.GlobalMessageStatus.VIEWED;
								break;
							}
						}

						// For a bot the message list is left alone, but the player row is still
						// saved below.
						if (!players[0].isBot)
						{
							players[0].globalMessages = Parser.Parse<List<GlobalMessage>>(newSenderMessages);
						}

						#endregion

						//SAVE PLAYER DATA
						MM_Server.DataBaseManager.UpdateInTable<NetPlayer>(DataBaseManager.dbType.MAIN, players[0]);

						// Loaded by the chat ID stored in the invite.
						NetChat tmpChat = MM_Server.DataBaseManager.GetFromTable<NetChat>(DataBaseManager.dbType.MESSAGES, new string[] { Enumerators.ChatParam.uniqID.ToString() }, new object[] { neededMsg.chatId });

						MM_Server.DebugManager.Log("Refresh invite a fight");

						// Goes to the requesting peer, not through the player's active connection.
						NetMsg.SendMsg(NetMsg.MsgType.SERVER_SEND_INVITE_UPDATE, peer, Parser.Parse<List<Bird>>(birds), Parser.Parse<NetChat>(tmpChat));

						// The refreshed invite is pushed so the client replaces its local copy.
						if (newGm != null)
						{
							string[] chalMessStr = new string[] { newGm.gmType + "|" + Parser.Parse<GlobalInviteMessage>(newGm, Parser.MODE_WIRE) };

							NetMsg.SendMsg(NetMsg.MsgType.SERVER_ADD_MESSAGE_TO_PLAYER, players[0], chalMessStr);
						}
					});
				});
			}, System.Threading.ThreadPriority.Normal);
		}

		/// <summary>
		/// Payload: ID of the invite's receiver, message ID, new wager. The receiver answers with a
		/// counter-offer: the old creator is refunded and their title slot restored, creator and
		/// opponent swap roles, and the receiver pays the new wager and the entry fee as the new
		/// creator.
		/// </summary>
		private void On_C_ChangeInviteAFight_S(NetPeer peer, string[] data)
		{
			MM_Server.ThreadManager.RunBack(() =>
			{
				if (data == null)
					return;

				string changeInviteSenderId = data[0];
				string msgId = data[1];
				// The new wager is parsed before any lock and throws on a non-number.
				int newfc = int.Parse(data[2]);

				// The receiver is locked first and the old creator inside it.
				LockID(changeInviteSenderId, () =>
				{

					NetPlayer changeInviteSender = MM_Server.DataBaseManager.GetPlayerByID(changeInviteSenderId);

					List<GlobalMessage> oldSenderMessages = GetPlayerMessages(changeInviteSender.globalMessages);
					GlobalInviteMessage findedMsg = null;

					// The invite is found in the receiver's own stored messages.
					foreach (var msg in oldSenderMessages)
					{
						if (msg.gmMessageId == msgId)
						{
							findedMsg = msg as GlobalInviteMessage;
							break;
						}
					}

					// Assigned inside the nested LockID below and used after it returns; LockID
					// runs the lambda before returning, so it is set by then.
					NetPlayer oldInviteCreator = null;

					// The old creator gets back the old wager in fc and the entry fee in dollars,
					// and a title invite puts back the holder they had before inviting.
					LockID(findedMsg.creatorId, () =>
					{
						//Return payment for old invite creator
						oldInviteCreator = MM_Server.DataBaseManager.GetPlayerByID(findedMsg.creatorId);

						// Uses the old wager, before findedMsg.wager is changed below.
						oldInviteCreator.fc += findedMsg.wager;
						oldInviteCreator.dollars += findedMsg.entryFee;

						NetMsg.SendMsg(NetMsg.MsgType.SERVER_SEND_FC, oldInviteCreator, oldInviteCreator.fc.ToString());
						NetMsg.SendMsg(NetMsg.MsgType.SERVER_SEND_DOLLARS, oldInviteCreator, Parser.Parse<int[]>(new int[] { oldInviteCreator.dollars, -1, -1 }));

						//SEND SERVER MSG WITH TYE INFO FOR START
						if (findedMsg.titleType != Enumerators.TitlesColorType.NONE)
						{
							// creatorHolder is what the old creator's slot held before the invite
							// replaced it.
							ChangePlayerTitle(oldInviteCreator.uniqID, (int)findedMsg.titleType, findedMsg.titleIndex, findedMsg.creatorHolder);

							NetMsg.SendMsg(NetMsg.MsgType.SERVER_CHANGE_TITLE, oldInviteCreator, ((int)findedMsg.titleType).ToString(), findedMsg.titleIndex.ToString(), Parser.Parse<PlayerLight>(findedMsg.creatorHolder));
						}
					});

					// The new wager applies from here on, including to what the receiver is
					// charged.
					findedMsg.wager = newfc;

					//BIRD
					List<NetPlayer> players = new List<NetPlayer>() { changeInviteSender, oldInviteCreator };

					// The old creator's bird is released and the receiver's bird reserved for the
					// invite.
					for (int i = 0; i < players.Count; i++)
					{
						Bird curBird = null;
						Enumerators.Reserved reservType = Enumerators.Reserved.NONE;

						// The lambda reads reservType when GetPlayerBirdByType calls it, which
						// happens within that call, so each bird gets the value set just before.
						if (string.Equals(players[i].uniqID, findedMsg.creatorId))
						{
							reservType = Enumerators.Reserved.NONE;
							curBird = GetPlayerBirdByType(players[i], findedMsg.birdType, (originalBird) =>
							{
								originalBird.isReserved = reservType;
							});
							findedMsg.creatorBird = curBird;
						}
						else
						{
							// The receiver's bird is reserved because the receiver becomes the
							// creator.
							reservType = Enumerators.Reserved.INVITE;
							curBird = GetPlayerBirdByType(players[i], findedMsg.birdType, (originalBird) =>
							{
								originalBird.isReserved = reservType;
							});
							findedMsg.opponentBird = curBird;
						}

						List<StatsBirdData> birdDataSync = new List<StatsBirdData>();
						birdDataSync.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_BIRD_RESERV, (int)reservType));

						// A local is needed because BirdGlobalUpdate takes the player by ref and a
						// list element cannot be passed that way.
						NetPlayer curPlayer = players[i];
						BirdGlobalUpdate(ref curPlayer, curBird, birdDataSync);

					}

					//Saving titles message holders
					if (findedMsg.titleType != Enumerators.TitlesColorType.NONE)
					{
						// For a title invite the receiver's current holder of the slot is recorded
						// as the opponent-side holder before the swap.
						NetTitles southWest = MM_Server.DataBaseManager.GetFromTable<NetTitles>(DataBaseManager.dbType.COLONIES, new string[] { Enumerators.TitleHolderParam.uniqID.ToString() }, new object[] { changeInviteSenderId });

						findedMsg.opponentHolder = Parser.DeParse<PlayerLight>(GetPlayerTitleHolder(southWest, (int)findedMsg.titleType, findedMsg.titleIndex));
					}

					//Changing messages between players.
					string firstPlayerID = findedMsg.creatorId;

					// The swap below exchanges IDs, birds and holders, so the receiver becomes
					// creator and the old creator becomes opponent.
					string secondPlayerID = findedMsg.opponentId;

					Bird firstPlayerBird = findedMsg.creatorBird;
					Bird secondPlayerBird = findedMsg.opponentBird;

					PlayerLight firstHolder = null;
					PlayerLight secondHolder = null;

					if (findedMsg.titleType != Enumerators.TitlesColorType.NONE)
					{
						firstHolder = findedMsg.creatorHolder;
						secondHolder = findedMsg.opponentHolder;
					}

					// After this, findedMsg.creatorId is the receiver's ID.
					findedMsg.creatorId = secondPlayerID;
					findedMsg.opponentId = firstPlayerID;

					findedMsg.creatorBird = secondPlayerBird;
					findedMsg.opponentBird = firstPlayerBird;

					if (findedMsg.titleType != Enumerators.TitlesColorType.NONE)
					{
						findedMsg.creatorHolder = secondHolder;
						findedMsg.opponentHolder = firstHolder;
					}

					// The receiver pays the new wager in fc and the unchanged entry fee in
					// dollars.
					changeInviteSender.fc -= newfc;
					changeInviteSender.dollars -= findedMsg.entryFee;

					NetMsg.SendMsg(NetMsg.MsgType.SERVER_SEND_FC, changeInviteSender, changeInviteSender.fc.ToString());
					NetMsg.SendMsg(NetMsg.MsgType.SERVER_SEND_DOLLARS, changeInviteSender, Parser.Parse<int[]>(new int[] { changeInviteSender.dollars, -1, -1 }));

					//NEW CREATOR
					if (findedMsg.titleType != Enumerators.TitlesColorType.NONE)
					{
						// The new creator's title slot gets a new opponent by overall, as the
						// original creator's did in On_C_InviteAFight_S.
						PlayerLight newOpponent = MM_Server.DataManager.FindOpponentByOverall(changeInviteSender.topOverall, (int)findedMsg.titleType, findedMsg.titleIndex);

						ChangePlayerTitle(changeInviteSender.uniqID, (int)findedMsg.titleType, findedMsg.titleIndex, newOpponent);

						NetMsg.SendMsg(NetMsg.MsgType.SERVER_CHANGE_TITLE, changeInviteSender, ((int)findedMsg.titleType).ToString(), findedMsg.titleIndex.ToString(), Parser.Parse<PlayerLight>(newOpponent));
					}

					//Changing in GM invited and inviter players.
					for (int i = 0; i < players.Count; i++)
					{
						// Each player's stored copy of the invite is replaced; text and status are
						// set right before the assignment because the list is serialized per
						// player.
						List<GlobalMessage> playerMessages = GetPlayerMessages(players[i].globalMessages);

						for (int j = 0; j < playerMessages.Count; j++)
						{
							if (string.Equals(playerMessages[j].gmMessageId, findedMsg.gmMessageId))
							{
								// The new creator sees it as pending and viewed.
								if (players[i].uniqID == findedMsg.creatorId)
								{
									findedMsg.messageData = "Invite a fight pending.";
									findedMsg.status = Enumerators.GlobalMessageStatus.VIEWED;
								}
								else if (players[i].uniqID == findedMsg.opponentId) //Invite opponent
								{
									// players[0] is the receiver and players[1] the old creator,
									// so the text reads "receiver VS old creator".
									findedMsg.messageData = players[0].name + " VS " + players[1].name;
									findedMsg.status = Enumerators.GlobalMessageStatus.WAITING;
								}

								playerMessages[j] = findedMsg;
								break;
							}
						}

						// Serialized now, while findedMsg holds this player's text and status.
						players[i].globalMessages = Parser.Parse<List<GlobalMessage>>(playerMessages);

						// The same text is pushed to the client, so client and store agree.
						NetMsg.SendMsg(NetMsg.MsgType.SERVER_ADD_MESSAGE_TO_PLAYER, players[i], Enumerators.GlobalMessageType.CHALENGE_INVITE + "|" + Parser.Parse<GlobalInviteMessage>(findedMsg, Parser.MODE_WIRE));
					}

					//SAVE PLAYER DATA
					MM_Server.DataBaseManager.UpdateListInTable<NetPlayer>(DataBaseManager.dbType.MAIN, players);
				});
			}, System.Threading.ThreadPriority.Normal);
		}

		/// <summary>
		/// Payload: opponent ID, invite message ID. The opponent accepts: the invite is removed
		/// from both players, its chat deleted, the fight resolved on the server from both stored
		/// birds, balances, titles and birds updated, and a result message stored and sent to both.
		/// </summary>
		private void On_C_DoInviteAFight_S(NetPeer peer, string[] data)
		{
			MM_Server.ThreadManager.RunBack(() =>
			{
				if (data == null)
					return;

				// The accepting player is the invite's opponent; the creator ID comes from the
				// message.
				string inviteOpponentId = data[0];
				string msgId = data[1];

				// The opponent is locked first and the creator inside it.
				LockID(inviteOpponentId, () =>
				{
					GlobalInviteMessage findedMsg = null;
					NetPlayer creator = null;
					List<GlobalMessage> creatorMessages = null;

					// Loaded under the opponent's lock; the invite is taken from this list.
					NetPlayer opponent = MM_Server.DataBaseManager.GetPlayerByID(inviteOpponentId);
					List<GlobalMessage> opponentMessages = GetPlayerMessages(opponent.globalMessages);

					//Remove invite from opponentMessages
					try
					{
						// Removes the first message with this ID and keeps it as findedMsg; the
						// empty catch swallows any failure of the scan.
						for (int i = 0; i < opponentMessages.Count; i++)
						{
							if (string.Equals(opponentMessages[i].gmMessageId, msgId))
							{
								findedMsg = opponentMessages[i] as GlobalInviteMessage;
								opponentMessages.RemoveAt(i);
								break;
							}
						}
					}
					catch
					{
					}

					// The creator is known only after the invite is found, so the second lock
					// follows.
					LockID(findedMsg.creatorId, () =>
					{
						//GATHERING DATA
						creator = MM_Server.DataBaseManager.GetPlayerByID(findedMsg.creatorId);

						creatorMessages = GetPlayerMessages(creator.globalMessages);

						//Remove invite from senderMessages
						try
						{
							// The creator's own copy of the invite is removed the same way.
							for (int i = 0; i < creatorMessages.Count; i++)
							{
								if (string.Equals(creatorMessages[i].gmMessageId, msgId))
								{
									creatorMessages.RemoveAt(i);
									break;
								}
							}
						}
						catch
						{
						}

						//Remove chat for this player and db
						try
						{
							// Chat removal failures are swallowed so a missing chat does not stop
							// the fight.
							NetChat localChat = MM_Server.DataBaseManager.GetFromTable<NetChat>(DataBaseManager.dbType.MESSAGES, new string[] { Enumerators.ChatParam.uniqID.ToString() }, new object[] { findedMsg.chatId });
							MM_Server.DataBaseManager.DeleteInTable<NetChat>(DataBaseManager.dbType.MESSAGES, localChat);
						}
						catch
						{
						}

						//if its a colony fight => colony, titleN
						//if its an invite a fight => id, titleId
						int colonyId = 0;
						// Non-title invites take the colony from the creator's bird type: the
						// three starting birds give 0, Boss1 to Boss5 give 0 to 4.
						if (findedMsg.titleType == Enumerators.TitlesColorType.NONE)
						{
							// A bird type with no case leaves colonyId at 0.
							switch (findedMsg.creatorBird.birdType)
							{
								case Enumerators.BirdType.SmallBird:
								case Enumerators.BirdType.MedBird:
								case Enumerators.BirdType.HugeBird:
									colonyId = 0;
									break;
								case Enumerators.BirdType.Boss1:
									colonyId = 0;
									break;
								case Enumerators.BirdType.Boss2:
									colonyId = 1;
									break;
								case Enumerators.BirdType.Boss3:
									colonyId = 2;
									break;
								case Enumerators.BirdType.Boss4:
									colonyId = 3;
									break;
								case Enumerators.BirdType.Boss5:
									colonyId = 4;
									break;
								default:
									break;
							}
						}
						else
						{
							// Title invites use the title's colour index as the colony.
							colonyId = (int)findedMsg.titleType;
						}

						// Title index of the invite; with colonyId it addresses the cash time and
						// title slot updated below.
						int titleId = findedMsg.titleIndex;

						#region ORIGINAL LOGIC

						NetPlayer pCreator = creator;

						NetPlayer pOpponent = opponent;

						List<StatsBirdData> cDataSync = new List<StatsBirdData>();

						List<StatsBirdData> oDataSync = new List<StatsBirdData>();

						// The creator's bird is re-read and its reservation cleared on the copy,
						// so the battle uses current stats.
						Bird playerBird = GetPlayerBirdByType(creator, findedMsg.creatorBird.birdType, (originalBird) =>
						{
							originalBird.isReserved = Enumerators.Reserved.NONE;
						});

						// The opponent's bird is taken as stored; the empty action only satisfies
						// the optional parameter.
						Bird opponentBird = GetPlayerBirdByType(opponent, findedMsg.opponentBird.birdType, (originalBird) =>
						{
						});

						// The BattleProgram constructor receives both birds serialized and the
						// colony.
						BattleProgram battleProgram = new BattleProgram(Parser.Parse<Bird>(playerBird), Parser.Parse<Bird>(opponentBird), colonyId, false);

						// Rewards double the stakes: entry fee 50 and wager 10 pass 100 and 20 as
						// the first two arguments.
						battleProgram.SetRewardData((findedMsg.entryFee * 2), (findedMsg.wager * 2), battleProgram.GetEnergyReward(), null, colonyId, titleId, Enumerators.BattleType.INVITE);

						// With the last argument true, sponsor payouts are also summed into
						// battleReward for the result message.
						AddSponsorCardReward(pCreator, battleProgram, cDataSync, true);

						AddSponsorCardReward(pOpponent, battleProgram, oDataSync, true);

						// For a title invite the opponent's current holder of the slot is re-read,
						// since it may have changed while the invite was pending.
						if (findedMsg.titleType != Enumerators.TitlesColorType.NONE)
						{
							NetTitles oppTitles = MM_Server.DataBaseManager.GetFromTable<NetTitles>(DataBaseManager.dbType.COLONIES, new string[] { Enumerators.TitleHolderParam.uniqID.ToString() }, new object[] { findedMsg.opponentId });

							findedMsg.opponentHolder = Parser.DeParse<PlayerLight>(GetPlayerTitleHolder(oppTitles, colonyId, titleId));
						}

						// The opponent pays when accepting; the creator paid when inviting.
						opponent.fc -= findedMsg.wager;
						opponent.dollars -= findedMsg.entryFee;

						//CHECK RESULT FROM SERVER SIDE
						List<Bird> resultDataBird = CheckResult(battleProgram);

						// A draw treats both birds as losers, clears the reservation and resets
						// both players' cash times for this colony and title.
						if (battleProgram.draw)
						{
							cDataSync.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_BIRD_RESERV, (int)Enumerators.Reserved.NONE));

							// resultDataBird[0] is the player side and [1] the opponent side in a
							// draw, as CheckResult builds it.
							Bird looser = SetLooserStats(creator, resultDataBird[0], battleProgram, cDataSync);

							looser.isReserved = Enumerators.Reserved.NONE;

							//Save bird after stats change
							BirdGlobalUpdate(ref creator, looser, cDataSync);

							//RESET TIME
							MM_Server.NetworkManager.ChangePlayerCashTime(creator.uniqID, colonyId, titleId, string.Empty);

							oDataSync.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_BIRD_RESERV, (int)Enumerators.Reserved.NONE));

							Bird lr = SetLooserStats(opponent, resultDataBird[1], battleProgram, oDataSync);

							BirdGlobalUpdate(ref opponent, lr, oDataSync);

							//RESET TIME
							MM_Server.NetworkManager.ChangePlayerCashTime(opponent.uniqID, colonyId, titleId, string.Empty);
						}
						else
						{
							// Otherwise index 0 is the winner's bird and 1 the loser's.
							Bird w = resultDataBird[0];
							Bird l = resultDataBird[1];

							string holderPlayerJSON = string.Empty;

							// Winner is identified by comparing battleProgram.winer with the owner
							// names; the creator is the player side of this BattleProgram.
							if (battleProgram.winer == battleProgram.birdPlayer.ownerName)
							{
								playerBird = SetWinnerStats(creator, w, battleProgram, cDataSync);

								cDataSync.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_BIRD_RESERV, (int)Enumerators.Reserved.NONE));

								playerBird.isReserved = Enumerators.Reserved.NONE;

								//Save bird after stats change
								BirdGlobalUpdate(ref creator, playerBird, cDataSync);

								opponentBird = SetLooserStats(opponent, l, battleProgram, oDataSync);

								//Save bird after stats change
								BirdGlobalUpdate(ref opponent, opponentBird, oDataSync);

								// The winner's holder is what both players' title slot shows
								// afterwards.
								holderPlayerJSON = Parser.Parse<PlayerLight>(findedMsg.creatorHolder);
							}
							else if (battleProgram.winer == battleProgram.birdOpponent.ownerName)
							{
								playerBird = SetLooserStats(creator, l, battleProgram, cDataSync);

								cDataSync.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_BIRD_RESERV, (int)Enumerators.Reserved.NONE));

								playerBird.isReserved = Enumerators.Reserved.NONE;

								//Save bird after stats change
								BirdGlobalUpdate(ref creator, playerBird, cDataSync);

								opponentBird = SetWinnerStats(opponent, w, battleProgram, oDataSync);

								//Save bird after stats change
								BirdGlobalUpdate(ref opponent, opponentBird, oDataSync);

								// If the opponent wins, the opponent's holder is used.
								holderPlayerJSON = Parser.Parse<PlayerLight>(findedMsg.opponentHolder);
							}


							//Change player time for title, reset if draw and save changes for WIN
							if (findedMsg.titleType != Enumerators.TitlesColorType.NONE)
							{
								//RESET TIME
								if (!battleProgram.draw)
								{
									// The loser's cash time for this slot is reset.
									if (battleProgram.winer == battleProgram.birdPlayer.ownerName)
									{
										MM_Server.NetworkManager.ChangePlayerCashTime(opponent.uniqID, colonyId, titleId, string.Empty);
									}
									else
									{
										MM_Server.NetworkManager.ChangePlayerCashTime(creator.uniqID, colonyId, titleId, string.Empty);
									}
								}


								// Both players' slot receives the same serialized holder, so they
								// agree on who holds it.
								ChangePlayerTitle(creator.uniqID, colonyId, titleId, holderPlayerJSON);

								ChangePlayerTitle(opponent.uniqID, colonyId, titleId, holderPlayerJSON);

								NetMsg.SendMsg(NetMsg.MsgType.SERVER_CHANGE_TITLE, creator, colonyId.ToString(), titleId.ToString(), holderPlayerJSON);

								NetMsg.SendMsg(NetMsg.MsgType.SERVER_CHANGE_TITLE, opponent, colonyId.ToString(), titleId.ToString(), holderPlayerJSON);
							}

						}

						//CREATE RESULT MESSAGE AND SEND COLONY DATA FOR PARTICIPANTS.
						GlobalInviteResult gmResult = new GlobalInviteResult(MM_Server.DataManager.CreateUniqueID<NetChat>(false, DataBaseManager.dbType.MESSAGES, Enumerators.ChatParam.uniqID.ToString()), Enumerators.GlobalMessageType.CHALENGE_RESULT, Enumerators.GlobalMessageStatus.WAITING, ServerTime,
							MM_Server.DataManager.GetMessagesTitles[DataManager.msgTitle.INVITE_A_FIGHT_RESULTS],
							creator.name + " VS " + opponent.name, battleProgram, findedMsg.wager, findedMsg.entryFee, findedMsg.titleType);

						//Send result GM for players.
						creatorMessages.Add(gmResult);

						// The same result object goes into both lists, so both store the same
						// message ID.
						opponentMessages.Add(gmResult);

						// Both lists are serialized now, after the invite removals above.
						creator.globalMessages = Parser.Parse<List<GlobalMessage>>(creatorMessages);
						opponent.globalMessages = Parser.Parse<List<GlobalMessage>>(opponentMessages);

						// Serialized once in wire mode and reused for both pushes.
						string resultGMMessage = Parser.Parse<GlobalInviteResult>(gmResult, Parser.MODE_WIRE);

						// Both players are saved together at the end with this list.
						List<NetPlayer> resultMsgReceivers = new List<NetPlayer>() { creator, opponent };

						foreach (var resultMsgReceiver in resultMsgReceivers)
						{
							//SET PRIZE AND SPONSORSHIP
							if ((!battleProgram.draw) && string.Equals(resultMsgReceiver.name, resultDataBird[0].ownerName))
							{
								// The prize goes to the player whose name matches the winner
								// bird's owner; a draw pays nobody.
								resultMsgReceiver.dollars += battleProgram.battleReward.dollars;

								resultMsgReceiver.fc += battleProgram.battleReward.FCDollars;

								//SAVE SPONSOR CARD DATA
								AddSponsorCard(resultMsgReceiver, battleProgram);
							}

							// Every participant's balances are pushed, winner or not.
							NetMsg.SendMsg(NetMsg.MsgType.SERVER_SEND_DOLLARS, resultMsgReceiver, Parser.Parse<int[]>(new int[] { resultMsgReceiver.dollars, -1, -1 }));

							NetMsg.SendMsg(NetMsg.MsgType.SERVER_SEND_FC, resultMsgReceiver, resultMsgReceiver.fc.ToString());

							//DELETE GM INVITE
							NetMsg.SendMsg(NetMsg.MsgType.SERVER_DELETE_GM_MESSAGES, resultMsgReceiver, Parser.Parse<List<string>>(new List<string>() { findedMsg.gmMessageId }));

							NetMsg.SendMsg(NetMsg.MsgType.SERVER_ADD_MESSAGE_TO_PLAYER, resultMsgReceiver, Enumerators.GlobalMessageType.CHALENGE_RESULT + "|" + resultGMMessage);

						}

						//SAVE PLAYER DATA
						MM_Server.DataBaseManager.UpdateListInTable<NetPlayer>(DataBaseManager.dbType.MAIN, resultMsgReceivers);

						#endregion
					});
				});
			}, System.Threading.ThreadPriority.Normal);
		}

		/// <summary>
		/// Payload: sender ID, chat ID, text, opponent ID. Appends a chat line, marks the linked
		/// invite viewed for the sender and updated for the opponent, saves all, and sends the new
		/// line to both players.
		/// </summary>
		private void On_C_SendChatMsg_S(NetPeer peer, string[] data)
		{
			MM_Server.ThreadManager.RunBack(() =>
			{
				if (data == null)
					return;

				string senderId = data[0];
				string chatId = data[1];
				string msg = data[2];
				string opponentID = data[3];

				// Sender and opponent are locked in LockOrder order.
				var (firstLockId, secondLockId) = LockOrder(senderId, opponentID);

				LockID(firstLockId, () =>
				{
					LockID(secondLockId, () =>
					{
						NetChat chat = MM_Server.DataBaseManager.GetFromTable<NetChat>(DataBaseManager.dbType.MESSAGES, new string[] { Enumerators.ChatParam.uniqID.ToString() }, new object[] { chatId });

						// Chat messages are stored in wire mode, unlike most other serialized
						// fields.
						List<ChatMessage> localChat = Parser.DeParse<List<ChatMessage>>(chat.messages, Parser.MODE_WIRE);

						#region ORIGINAL LOGIC

						ChatMessage chatMessage = new ChatMessage(msg, senderId, ServerTime);

						// Each chat line gets its own ID from the same generator used for message
						// IDs.
						chatMessage.msgId = MM_Server.DataManager.CreateUniqueID<NetChat>(false, DataBaseManager.dbType.MESSAGES, Enumerators.ChatParam.uniqID.ToString());
						localChat.Add(chatMessage);

						chat.messages = Parser.Parse<List<ChatMessage>>(localChat, Parser.MODE_WIRE);

						#endregion

						//SAVE CHAT DATA
						MM_Server.DataBaseManager.UpdateInTable<NetChat>(DataBaseManager.dbType.MESSAGES, chat);

						// Index 0 is the sender and index 1 the opponent, matching the order of
						// the ID list.
						List<NetPlayer> players = MM_Server.DataBaseManager.GetPlayersByIDs(new List<string>() { senderId, opponentID });

						List<GlobalMessage> oldSenderMessages = GetPlayerMessages(players[0].globalMessages);

						// The sender's invite linked to this chat is marked VIEWED.
						foreach (var sendersGM in oldSenderMessages)
						{
							if (sendersGM.gmType == Enumerators.GlobalMessageType.CHALENGE_INVITE)
							{
								GlobalInviteMessage senderInviteGM = sendersGM as GlobalInviteMessage;
								if (senderInviteGM != null)
								{
									if (senderInviteGM.chatId != null)
									{
										if (senderInviteGM.chatId == chatId)
										{
											sendersGM.status = Enumerators.GlobalMessageStatus.VIEWED;
											break;
										}
									}
								}
							}
						}

						// Re-serialized even when no invite matched.
						players[0].globalMessages = Parser.Parse<List<GlobalMessage>>(oldSenderMessages);

						// Bots do not get the UPDATED status or the push.
						if (!players[1].isBot)
						{
							GlobalInviteMessage updatedInviteGM = null;

							List<GlobalMessage> opponentMessages = GetPlayerMessages(players[1].globalMessages);

							//UPDATING GM in OPONENT PLAYER
							foreach (var opponentGmMsg in opponentMessages)
							{
								GlobalInviteMessage oppInvMsg = opponentGmMsg as GlobalInviteMessage;

								if (oppInvMsg != null)
								{
									if (oppInvMsg.chatId != null)
									{
										if (oppInvMsg.chatId == chatId)
										{
											opponentGmMsg.status = Enumerators.GlobalMessageStatus.UPDATED;

											updatedInviteGM = opponentGmMsg as GlobalInviteMessage;

											break;
										}
									}
								}
							}

							// The opponent's invite status changes to UPDATED and the invite is
							// pushed so the client can flag the new chat line.
							players[1].globalMessages = Parser.Parse<List<GlobalMessage>>(opponentMessages);

							if (updatedInviteGM != null)
							{
								//Send msg if on this moment another player, less load for transfer
								string[] chalMessStr = new string[] { updatedInviteGM.gmType + "|" + Parser.Parse<GlobalInviteMessage>(updatedInviteGM, Parser.MODE_WIRE) };

								NetMsg.SendMsg(NetMsg.MsgType.SERVER_ADD_MESSAGE_TO_PLAYER, players[1], chalMessStr);
							}
						}

						MM_Server.DataBaseManager.UpdateListInTable<NetPlayer>(DataBaseManager.dbType.MAIN, players);

						string[] sendData = new string[] { Parser.Parse<ChatMessage>(chatMessage) };

						// The new line goes to both players, bots included.
						foreach (var player in players)
						{
							NetMsg.SendMsg(NetMsg.MsgType.SERVER_NEW_CHAT_MSG, player, sendData);
						}
					});
				});
			}, System.Threading.ThreadPriority.Normal);
		}

		/// <summary>
		/// Payload: player ID, serialized list of message IDs.
		/// </summary>
		private void On_C_DeleteMessages_S(NetPeer peer, string[] data)
		{
			MM_Server.ThreadManager.RunBack(() =>
			{
				if (data == null)
					return;

				string playerId = data[0];

				// Parsed before locking; DeleteMessages also sends this same list back to the
				// player.
				List<string> messagesToDelete = Parser.DeParse<List<string>>(data[1]);

				LockID(playerId, () =>
				{
					NetPlayer player = MM_Server.DataBaseManager.GetPlayerByID(playerId);
					List<GlobalMessage> playerMessages = GetPlayerMessages(player.globalMessages);

					// Invite refunds inside DeleteMessages lock the other participant while this
					// player's lock is held.
					DeleteMessages(player, playerMessages, messagesToDelete);

					// playerMessages was changed in place by DeleteMessages.
					player.globalMessages = Parser.Parse<List<GlobalMessage>>(playerMessages);

					//SAVE PLAYER DATA
					MM_Server.DataBaseManager.UpdateInTable<NetPlayer>(DataBaseManager.dbType.MAIN, player);
				});
			}, System.Threading.ThreadPriority.Normal);
		}

		/// <summary>
		/// Payload: sender ID, serialized list of recipient IDs, serialized GlobalDirectMessage.
		/// The server fills in ID, title, sender and date, then stores and pushes the message to
		/// each non-bot recipient.
		/// </summary>
		private void On_C_DirectMessage_S(NetPeer peer, string[] data)
		{
			MM_Server.ThreadManager.RunBack(() =>
			{
				if (data == null)
					return;

				string senderId = data[0];
				// An empty or null recipient list ends the handler after the sender is loaded and
				// before anything is changed.
				List<string> opponentsIDs = Parser.DeParse<List<string>>(data[1]);
				GlobalDirectMessage directMsg = Parser.DeParse<GlobalDirectMessage>(data[2]);

				NetPlayer sender = MM_Server.DataBaseManager.GetPlayerByID(senderId);

				if (opponentsIDs == null || opponentsIDs.Count == 0)
					return;

				//FILL NEEDED DATA
				directMsg.gmMessageId = MM_Server.DataManager.CreateUniqueID<NetChat>(false, DataBaseManager.dbType.MESSAGES, Enumerators.ChatParam.uniqID.ToString());
				// The same directMsg object goes to every recipient, so all of them store the same
				// message ID.
				directMsg.messageTitle = MM_Server.DataManager.GetMessagesTitles[DataManager.msgTitle.DIRECT_MESSAGE_TITLE];
				directMsg.sender = sender.name;
				directMsg.senderId = senderId;
				directMsg.messageDate = ServerTime;

				// Each recipient is locked and saved separately; one failing recipient aborts the
				// remaining ones.
				for (int i = 0; i < opponentsIDs.Count; i++)
				{
					// The for variable i is shared across iterations, but LockID runs the lambda
					// before returning, so opponentsIDs[i] is read while i is still current.
					LockID(opponentsIDs[i], () =>
					{
						NetPlayer opponent = MM_Server.DataBaseManager.GetPlayerByID(opponentsIDs[i]);

						// Bots are skipped but still locked and loaded.
						if (!opponent.isBot)
						{
							AddGlobalMessage(opponent, directMsg, directMsg.gmType);

							//SAVE PLAYER DATA
							MM_Server.DataBaseManager.UpdateInTable<NetPlayer>(DataBaseManager.dbType.MAIN, opponent);
						}
					});
				}
			}, System.Threading.ThreadPriority.Normal);
		}

		/// <summary>
		/// Payload: player ID, message ID, optional number. Empty or 0 marks the message VIEWED; 1
		/// marks it ACCEPTED; 2 marks it ACCEPTED and also sets isCollectReward, which needs a
		/// tournament wager result message.
		/// </summary>
		private void On_C_GlobalMsgWasRead_S(NetPeer peer, string[] data)
		{
			MM_Server.ThreadManager.RunBack(() =>
			{
				if (data == null)
					return;

				string playerID = data[0];
				string messageID = data[1];
				string param = data[2];
				// 0 stands for "no parameter" until a value is parsed below.
				int paramData = 0;

				// A non-empty non-number throws in int.Parse.
				if (!string.IsNullOrEmpty(param))
				{
					paramData = int.Parse(param);
				}

				LockID(playerID, () =>
				{
					NetPlayer player = MM_Server.DataBaseManager.GetPlayerByID(playerID);
					List<GlobalMessage> playerMessages = GetPlayerMessages(player.globalMessages);

					if (playerMessages.Count > 0)
					{
						// Default to the last message: if no ID matches, nothing changes and the
						// last message is pushed back as it is.
						int indexOfModifyedGM = playerMessages.Count - 1;

						// The search runs newest first, from the end of the list.
						for (int i = playerMessages.Count - 1; i >= 0; i--)
						{
							if (string.Equals(playerMessages[i].gmMessageId, messageID))
							{
								indexOfModifyedGM = i;

								playerMessages[i].status = Enumerators.GlobalMessageStatus.VIEWED;

								// The ACCEPTED cases overwrite the VIEWED set just above.
								if (paramData != 0 && !string.IsNullOrEmpty(param))
								{
									if (paramData == 1)
									{
										playerMessages[i].status = Enumerators.GlobalMessageStatus.ACCEPTED;
									}
									else if (paramData == 2)
									{
										// The cast needs the message to be a
										// TournamentWagerResultMessage.
										playerMessages[i].status = Enumerators.GlobalMessageStatus.ACCEPTED;

										(playerMessages[i] as TournamentWagerResultMessage).isCollectReward = true;
									}
								}
								break;
							}
						}

						player.globalMessages = Parser.Parse<List<GlobalMessage>>(playerMessages);

						//SAVE PLAYER DATA
						MM_Server.DataBaseManager.UpdateInTable<NetPlayer>(DataBaseManager.dbType.MAIN, player);

						// Pushed as "TYPE|payload" so the client replaces its copy.
						NetMsg.SendMsg(NetMsg.MsgType.SERVER_ADD_MESSAGE_TO_PLAYER, player, playerMessages[indexOfModifyedGM].gmType + "|" + Parser.Parse<GlobalMessage>(playerMessages[indexOfModifyedGM], Parser.MODE_WIRE));
					}
				});
			}, System.Threading.ThreadPriority.Normal);
		}

		/// <summary>
		/// Payload: player ID, colony index, tournament index. Sends the tournament ColoniesManager
		/// returns for the request, its round start, the player's opponent when playing, the five
		/// bird types and the server time.
		/// </summary>
		private void On_C_GetTournament_S(NetPeer peer, string[] data)
		{
			MM_Server.ThreadManager.RunBack(() =>
			{
				if (data == null)
					return;

				string playerID = data[0];//server can check it
				int colonyIndex = int.Parse(data[1]);
				// The two indexes are parsed before locking.
				int tournIndex = int.Parse(data[2]);

				LockID(playerID, () =>
				{
					//Need player for check his state and send to many peers
					NetPlayer player = MM_Server.DataBaseManager.GetPlayerByID(playerID);

					// One stored tournament index per colony, indexed by colonyIndex.
					List<int> tournIndexes = Parser.DeParse<List<int>>(player.tournIndexes);

					//Remember which tournaments was given to player
					//Get valid tournament
					Tournament responseTourn = MM_Server.ColoniesManager.GetTournament(colonyIndex, tournIndex, playerID);

					// Round start time for the colony.
					DateTime tournRoundsStart = MM_Server.ColoniesManager.GetTournamentRoundsStart(colonyIndex);

					// GetTournament may return a different tournament than requested; its index is
					// stored so later calls refer to it.
					if (responseTourn.index != tournIndexes[colonyIndex])
					{
						tournIndexes[colonyIndex] = responseTourn.index;
						player.tournIndexes = Parser.Parse<List<int>>(tournIndexes);

						MM_Server.DataBaseManager.UpdateInTable<NetPlayer>(DataBaseManager.dbType.MAIN, player);
					}

					PlayerLight playerOpponent = null;

					// Only a player entered in this colony's tournament gets an opponent;
					// otherwise the opponent slot serializes null.
					if (MM_Server.ColoniesManager.IsPlayerPlayInTournament(colonyIndex, player))
					{
						playerOpponent = MM_Server.ColoniesManager.FindTournamentOpponent(colonyIndex, tournIndex, player);
					}

					//Client can join other tourn
					List<string> opponentsTypes = new List<string>() { player.tourn1BirdType, player.tourn2BirdType, player.tourn3BirdType, player.tourn4BirdType, player.tourn5BirdType };

					// Sent to the player rather than the peer, through NetMsg's player overload.
					NetMsg.SendMsg(NetMsg.MsgType.SERVER_TOURNAMENT_INFO, player, colonyIndex.ToString(), Parser.Parse<Tournament>(responseTourn), Parser.Parse<DateTime>(tournRoundsStart), Parser.Parse<PlayerLight>(playerOpponent), Parser.Parse<List<string>>(opponentsTypes), Parser.Parse<DateTime>(ServerTime));

				});

			}, System.Threading.ThreadPriority.Normal);
		}

		private void On_C_ShareProgramm_S(NetPeer peer, string[] data)
		{
			MM_Server.ThreadManager.RunBack(() =>
			{
				if (data == null)
					return;

				string senderID = data[0];
				string recieverID = data[1];

				// The program is parsed before the locks are taken.
				FightProgramm programm = Parser.DeParse<FightProgramm>(data[2]);

				var (firstLockId, secondLockId) = LockOrder(senderID, recieverID);

				LockID(firstLockId, () =>
				{
					LockID(secondLockId, () =>
					{
						List<NetPlayer> players = MM_Server.DataBaseManager.GetPlayersByIDs(new List<string>() { senderID, recieverID });

						//CHECK IS MAX PLACES
						List<FightProgramm> opF = Parser.DeParse<List<FightProgramm>>(players[1].fightProgramms);
						// A receiver already at Main.maxFightPrograms gets nothing and the sender
						// gets no reply.
						if (opF.Count >= Main.maxFightPrograms)
						{
							return;
						}

						// The shared copy starts with a clean record.
						programm.win = 0;
						programm.lose = 0;
						programm.kos = 0;

						// The message carries the program, the sender's ID and name; the program
						// reaches the receiver's programs only through On_C_OnGetProgramAction_S.
						ShareFightProgramMessage gmSend = new ShareFightProgramMessage(
							MM_Server.DataManager.CreateUniqueID<NetChat>(false, DataBaseManager.dbType.MESSAGES, Enumerators.ChatParam.uniqID.ToString()),
							Enumerators.GlobalMessageType.SHARE_FIGHT_PROGRAM,
							Enumerators.GlobalMessageStatus.WAITING, ServerTime, MM_Server.DataManager.GetMessagesTitles[DataManager.msgTitle.FIGHT_PROGRAMM_RECIEVED], "from " + players[0].name, programm, senderID, players[0].name);

						// Only the receiver is saved; the sender is unchanged.
						AddGlobalMessage(players[1], gmSend, gmSend.gmType);

						//SAVE PLAYER DATA
						MM_Server.DataBaseManager.UpdateInTable<NetPlayer>(DataBaseManager.dbType.MAIN, players[1]);
					});
				});
			}, System.Threading.ThreadPriority.Normal);
		}

		/// <summary>
		/// Payload: player ID, opponent ID. For each colony it builds two lists of ten integers,
		/// one per player: positions 0 to 4 hold the bird type number when that player holds the
		/// slot himself, otherwise -1, and positions 5 to 9 are -1. It also sends the opponent's
		/// unreserved bird types.
		/// </summary>
		private void On_C_GetInviteFilter_S(NetPeer peer, string[] data)
		{
			MM_Server.ThreadManager.RunBack(() =>
			{
				if (data == null)
					return;

				string playerID = data[0];
				string oppID = data[1];

				// No LockID is taken; this handler only reads.
				List<NetPlayer> players = MM_Server.DataBaseManager.GetPlayersByIDs(new List<string>() { playerID, oppID });

				// Both players need a NetTitles row; GetPlayerTitles reads every slot of 5
				// colonies by 10 titles.
				Dictionary<int, List<PlayerLight>> playerOpponents = GetPlayerTitles(players[0].uniqID);

				Dictionary<int, List<PlayerLight>> opponentOpponents = GetPlayerTitles(players[1].uniqID);

				Dictionary<int, List<int>> data1 = new Dictionary<int, List<int>>();

				Dictionary<int, List<int>> data2 = new Dictionary<int, List<int>>();

				// One entry per colony in both dictionaries, keyed by colony index.
				for (int i = 0; i < playerOpponents.Count; i++)
				{
					data1.Add(i, new List<int>());
					data2.Add(i, new List<int>());

					for (int j = 0; j < playerOpponents[i].Count; j++)
					{
						// Titles 5 to 9 are never offered in this filter and are always -1.
						if (j > 4)
						{
							data1[i].Add(-1);
							data2[i].Add(-1);
						}
						else
						{
							// Example: if the player holds colony 1, title 2 with a HugeBird,
							// data1[1][2] is HugeBird's integer value; a slot held by someone else
							// gives -1.
							if (string.Equals(playerOpponents[i][j].uniqID, playerID))
							{
								data1[i].Add((int)playerOpponents[i][j].holdingBirdExemplar.birdType);
							}
							else
							{
								data1[i].Add(-1);
							}

							// Same rule for the opponent's own titles.
							if (string.Equals(opponentOpponents[i][j].uniqID, oppID))
							{
								data2[i].Add((int)opponentOpponents[i][j].holdingBirdExemplar.birdType);
							}
							else
							{
								data2[i].Add(-1);
							}
						}
					}
				}

				List<Enumerators.BirdType> invitedFightBirds = new List<Enumerators.BirdType>();

				// The opponent's birds decide which bird types can be invited.
				List<Bird> birds = Parser.DeParse<List<Bird>>(players[1].birds);
				for (int i = 0; i < birds.Count; i++)
				{
					// Birds reserved for an invite or tournament are left out.
					if (birds[i].isReserved == Enumerators.Reserved.NONE)
					{
						invitedFightBirds.Add(birds[i].birdType);
					}
				}

				// Sent to players[0], the requesting player.
				NetMsg.SendMsg(NetMsg.MsgType.SERVER_SEND_INFO_FOR_INVITE_FILTER, players[0], Parser.Parse<Dictionary<int, List<int>>>(data1), Parser.Parse<Dictionary<int, List<int>>>(data2), Parser.Parse<List<Enumerators.BirdType>>(invitedFightBirds));
			}, System.Threading.ThreadPriority.Normal);
		}

		private void On_C_OnGetProgramAction_S(NetPeer peer, string[] data)
		{
			MM_Server.ThreadManager.RunBack(() =>
			{
				if (data == null)
					return;

				string playerID = data[0];
				string msgID = data[1];
				// "True" takes the program, "False" discards the message; anything else throws in
				// bool.Parse.
				bool isUse = bool.Parse(data[2]);

				LockID(playerID, () =>
				{
					NetPlayer player = MM_Server.DataBaseManager.GetPlayerByID(playerID);

					List<GlobalMessage> playerMessages = GetPlayerMessages(player.globalMessages);

					List<FightProgramm> playerPrograms = Parser.DeParse<List<FightProgramm>>(player.fightProgramms);

					for (int i = 0; i < playerMessages.Count; i++)
					{
						if (string.Equals(playerMessages[i].gmMessageId, msgID))
						{
							if (isUse)
							{
								FightProgramm newProg = (playerMessages[i] as ShareFightProgramMessage).fightProgram;

								// Renames the incoming program until no stored program shares its
								// name.
								int only = 0;
								do
								{
									only = 0;
									for (int j = 0; j < playerPrograms.Count; j++)
									{
										if (string.Equals(playerPrograms[j].fpName, newProg.fpName))
										{
											only++;
											// Adding 1 to a string appends "1": "Attack" becomes
											// "Attack1" and, if that also exists, "Attack11". The
											// do-while repeats full passes until one pass finds no
											// match.
											newProg.fpName += 1;
										}
									}
								}
								while (only != 0);

								// Added after renaming, so the stored names stay distinct from
								// each other.
								playerPrograms.Add(newProg);

								// The loop breaks right after the removal, so the shifted list is
								// not scanned further.
								playerMessages.Remove(playerMessages[i]);

								player.globalMessages = Parser.Parse<List<GlobalMessage>>(playerMessages);

								player.fightProgramms = Parser.Parse<List<FightProgramm>>(playerPrograms);

								//SAVE PLAYER DATA
								MM_Server.DataBaseManager.UpdateInTable<NetPlayer>(DataBaseManager.dbType.MAIN, player);

								NetMsg.SendMsg(NetMsg.MsgType.SERVER_GET_PROGRAM, player, Parser.Parse<FightProgramm>(newProg));
							}
							else
							{
								playerMessages.Remove(playerMessages[i]);

								player.globalMessages = Parser.Parse<List<GlobalMessage>>(playerMessages);

								//SAVE PLAYER DATA
								MM_Server.DataBaseManager.UpdateInTable<NetPlayer>(DataBaseManager.dbType.MAIN, player);
							}

							// The client is told to delete the message in both branches.
							NetMsg.SendMsg(NetMsg.MsgType.SERVER_DELETE_GM_MESSAGES, player, Parser.Parse<List<string>>(new List<string>() { msgID }));

							break;
						}
					}
				});
			}, System.Threading.ThreadPriority.Normal);
		}

		#endregion

		#region SUPER GAME

		/// <summary>
		/// Payload: player ID, then entries "TYPE┼payload". Each entry changes the loaded player,
		/// and a reply entry is collected for it. The player is saved once, the reply echoes the
		/// entries with server values, and a name change then updates title holders.
		/// </summary>
		private void On_C_SyncData_S(NetPeer peer, string[] data)
		{
			MM_Server.ThreadManager.RunBack(() =>
			{
				if (data == null)
					return;

				// Collects the reply entries in payload order; types that do nothing add no reply
				// entry.
				List<SyncData> syncData = new List<SyncData>();
				string playerID = data[0];

				bool isNameWasChanged = false;

				LockID(playerID, () =>
				{
					//ONLY A CONNECTION OF THIS PLAYER SYNCS HIS DATA
					string connectedID = null;
					lock (_startLock)
					{
						_connections.TryGetValue(peer.ConnectId, out connectedID);
					}

					// This check needs _connections to have been filled by a version, login or
					// link message from this connection.
					if (connectedID != playerID)
						return;

					// Loaded only after the connection check, inside the lock.
					NetPlayer player = MM_Server.DataBaseManager.GetPlayerByID(playerID);

					// Index 0 is the player ID; entries start at 1.
					for (int i = 1; i < data.Length; i++)
					{
						// A payload containing ┼ itself is cut at that point, since only piece 1
						// is used.
						string[] sameData = data[i].Split(new char[] { '┼' });

						// An unknown type name makes Enum.Parse throw, abandoning the whole sync
						// without saving.
						Enumerators.DataSyncType dataSyncType = (Enumerators.DataSyncType)System.Enum.Parse(typeof(Enumerators.DataSyncType), sameData[0]);

						string dataSyncObj = sameData[1];

						switch (dataSyncType)
						{
							// The reply is "True▄name" or "False▄name"; isNameWasChanged keeps the
							// last Name entry's result.
							case Enumerators.DataSyncType.Name:
								bool result = ChangePlayerName(player, dataSyncObj);
								isNameWasChanged = result;
								string changedName = result + "▄" + dataSyncObj;
								syncData.Add(new SyncData(dataSyncType, changedName));
								break;

							case Enumerators.DataSyncType.UniqID:
								break;

							case Enumerators.DataSyncType.FC:
								// Adds with a cap at 999999999: 999999990 plus 20 becomes
								// 999999999. The new total is sent back, not the delta.
								if (player.fc + int.Parse(dataSyncObj) > 999999999)
								{
									player.fc = 999999999;
								}
								else
								{
									player.fc += int.Parse(dataSyncObj);
								}

								syncData.Add(new SyncData(dataSyncType, player.fc));
								break;

							case Enumerators.DataSyncType.Dollars:
								// Payload [delta, colony, title]; the reply carries the same array
								// with the delta replaced by the new balance.
								int[] dollarsSyncData = Parser.DeParse<int[]>(dataSyncObj);

								if (player.dollars + dollarsSyncData[0] >999999999)
								{
									player.dollars = 999999999;
								}
								else
								{
									player.dollars += dollarsSyncData[0];
								}

								//CHANGE CASH TIME
								//Simple check for sync dollars from battle;
								if (dollarsSyncData[1] >= 0 && dollarsSyncData[2] >= 0)
								{
									// Colony and title both zero or more mean the dollars came
									// from a title battle, so that slot's cash time is set to now;
									// -1 in either position skips it.
									ChangePlayerCashTime(player.uniqID, dollarsSyncData[1], dollarsSyncData[2], DateTime.Now.ToString());
								}

								//Make server helper data zero
								dollarsSyncData[0] = player.dollars;

								// Reply array is [balance, colony, title].
								dataSyncObj = Parser.Parse<int[]>(dollarsSyncData);

								syncData.Add(new SyncData(dataSyncType, dataSyncObj));
								break;

							case Enumerators.DataSyncType.Bird:
								// SetBirdStat applies all listed changes to the bird of the given
								// type; the same payload is echoed.
								SetBirdStat(player, dataSyncObj);

								syncData.Add(new SyncData(dataSyncType, dataSyncObj));
								break;

							case Enumerators.DataSyncType.List_Birds:
								break;

							case Enumerators.DataSyncType.Sponsor:
								break;

							case Enumerators.DataSyncType.List_Sponsors:
								// Replaces the whole stored sponsor list with the client's text.
								player.sponsors = dataSyncObj;

								syncData.Add(new SyncData(dataSyncType, dataSyncObj));
								break;

							case Enumerators.DataSyncType.FightProgram_Create:
								List<FightProgramm> tempList = Parser.DeParse<List<FightProgramm>>(player.fightProgramms);
								tempList.Add(Parser.DeParse<FightProgramm>(dataSyncObj));
								player.fightProgramms = Parser.Parse<List<FightProgramm>>(tempList);

								syncData.Add(new SyncData(dataSyncType, dataSyncObj));
								break;

							case Enumerators.DataSyncType.FightProgram_Edit:
								List<FightProgramm> tempList2 = Parser.DeParse<List<FightProgramm>>(player.fightProgramms);
								// Payload "index┬program": the program at that index is replaced;
								// an index outside the list changes nothing.
								string[] amountOfData = dataSyncObj.Split(new char[] { '┬' });
								for (int j = 0; j < tempList2.Count; j++)
								{
									// Int32.Parse runs on every pass of the loop and throws on a
									// non-number.
									if (j == Int32.Parse(amountOfData[0]))
									{
										tempList2[j] = Parser.DeParse<FightProgramm>(amountOfData[1]);
										break;
									}
								}
								player.fightProgramms = Parser.Parse<List<FightProgramm>>(tempList2);

								syncData.Add(new SyncData(dataSyncType, dataSyncObj));
								break;

							case Enumerators.DataSyncType.FightProgram_Delete:
								List<FightProgramm> tempList3 = Parser.DeParse<List<FightProgramm>>(player.fightProgramms);
								// Removes the program at that index; an index outside the list
								// changes nothing.
								int dataID = int.Parse(dataSyncObj);
								for (int j = 0; j < tempList3.Count; j++)
								{
									if (j == dataID)
									{
										tempList3.RemoveAt(dataID);
										break;
									}
								}
								player.fightProgramms = Parser.Parse<List<FightProgramm>>(tempList3);

								syncData.Add(new SyncData(dataSyncType, dataSyncObj));
								break;

							case Enumerators.DataSyncType.Skin:
								// Opens the skin at that index; see OpenSkin.
								OpenSkin(player, int.Parse(dataSyncObj));

								syncData.Add(new SyncData(dataSyncType, dataSyncObj));
								break;

							default:
								break;
						}
					}

					// Reply slot 0 repeats the player ID; each further slot is "TYPE┼value".
					string[] sendData = new string[syncData.Count + 1];
					sendData[0] = playerID;

					for (int i = 0; i < syncData.Count; i++)
					{
						// Values come from the server-side result, such as capped balances.
						sendData[i + 1] = syncData[i].dataSyncType + "┼" + syncData[i].dataSyncObj;
					}

					//SAVE PLAYER DATA
					MM_Server.DataBaseManager.UpdateInTable<NetPlayer>(DataBaseManager.dbType.MAIN, player);

					//Clone response
					NetMsg.SendMsg(NetMsg.MsgType.SERVER_SYNC_DATA, player, sendData);

					//UPDATE TITLES AFTER NAME CHANGE
					if (isNameWasChanged)
					{
						// Runs after the save and reply so the title holders pick up the saved
						// name.
						UpdateTitles(player);
					}
				});
			}, System.Threading.ThreadPriority.Normal);
		}

		/// <summary>
		/// Payload: player ID, colony, tournament index, bird type name. Entry is allowed only if
		/// the requested tournament is the colony's current free one; the player then pays
		/// Main.TournamentEnterCost in fc and receives the tournament data.
		/// </summary>
		private void On_C_EnterTournament_S(NetPeer peer, string[] data)
		{
			MM_Server.ThreadManager.RunBack(() =>
			{
				if (data == null)
					return;

				string playerID = data[0];

				LockID(playerID, () =>
				{
					// Parsed under the lock; a bad value throws and nothing is sent.
					int colonyID = int.Parse(data[1]);
					int tournID = int.Parse(data[2]);
					Enumerators.BirdType birdType = (Enumerators.BirdType)Enum.Parse(typeof(Enumerators.BirdType), data[3]);

					//Load player because on next update player can disconect
					NetPlayer player = MM_Server.DataBaseManager.GetPlayerByID(playerID);

					int requestTournIndex = tournID;
					// tournID is replaced by the free index, and the request is compared with it
					// below.
					tournID = MM_Server.ColoniesManager.GetFreeTournamentIndex(colonyID);

					//will add if tournament is the same
					if (requestTournIndex == tournID)
					{
						// EnterTournament takes tournID by ref and may change it; the possibly
						// changed value is what gets stored below.
						Tournament responseTourn = MM_Server.ColoniesManager.EnterTournament(colonyID, ref tournID, player, birdType);

						//can be change in main tread
						if (responseTourn == null)
							return;

						//Pay fc
						player.fc -= Main.TournamentEnterCost;

						//other tournIndex
						List<int> tournIndexes = Parser.DeParse<List<int>>(player.tournIndexes);

						// The colony's stored index follows the tournament actually entered.
						if (tournID != tournIndexes[colonyID])
						{
							tournIndexes[colonyID] = tournID;
							player.tournIndexes = Parser.Parse<List<int>>(tournIndexes);
						}

						// Saved here and again at the end, after the balance push.
						MM_Server.DataBaseManager.UpdateInTable<NetPlayer>(DataBaseManager.dbType.MAIN, player);

						DateTime roundsStart = MM_Server.ColoniesManager.GetTournamentRoundsStart(colonyID);

						//get oponent by rules
						PlayerLight playerOpponent = MM_Server.ColoniesManager.FindTournamentOpponent(colonyID, tournID, player);

						//set bird is reserved
						List<StatsBirdData> dataSync = new List<StatsBirdData>();
						// The bird's reservation is sent to the client as TOURNAMENT; this method
						// itself sends only this sync entry.
						dataSync.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_BIRD_RESERV, (int)Enumerators.Reserved.TOURNAMENT));

						// Sent in the same "Bird┼payload" form On_C_SyncData_S replies use.
						NetMsg.SendMsg(NetMsg.MsgType.SERVER_SYNC_DATA, player, player.uniqID, Enumerators.DataSyncType.Bird + "┼" + Parser.Parse<SyncBirdData>(new SyncBirdData(birdType, dataSync)));

						List<string> opponentsTypes = new List<string>() { player.tourn1BirdType, player.tourn2BirdType, player.tourn3BirdType, player.tourn4BirdType, player.tourn5BirdType };

						NetMsg.SendMsg(NetMsg.MsgType.SERVER_TOURNAMENT_INFO, player, colonyID.ToString(), Parser.Parse<Tournament>(responseTourn), Parser.Parse<DateTime>(roundsStart), Parser.Parse<PlayerLight>(playerOpponent), Parser.Parse<List<string>>(opponentsTypes), Parser.Parse<DateTime>(ServerTime));

						//player pay fc
						NetMsg.SendMsg(NetMsg.MsgType.SERVER_SEND_FC, player, player.fc.ToString());

						//save
						MM_Server.DataBaseManager.UpdateInTable<NetPlayer>(DataBaseManager.dbType.MAIN, player);
					}
					else
					{
						// The reply carries the free tournament index so the client can retry with
						// it.
						NetMsg.SendMsg(NetMsg.MsgType.SERVER_TOURNAMENT_INVALID, player, tournID.ToString());
					}
				});

			}, System.Threading.ThreadPriority.Normal);
		}

		private void On_C_ExitTournament_S(NetPeer peer, string[] data)
		{
			MM_Server.ThreadManager.RunBack(() =>
			{
				if (data == null)
					return;

				string playerID = data[0];

				LockID(playerID, () =>
				{
					int colonyID = int.Parse(data[1]);
					int tournID = int.Parse(data[2]);

					NetPlayer player = MM_Server.DataBaseManager.GetPlayerByID(playerID);

					// ExitTournament receives the loaded player, and the player row is saved
					// afterwards.
					Enumerators.BirdType type = MM_Server.ColoniesManager.ExitTournament(colonyID, tournID, player);

					NetMsg.SendMsg(NetMsg.MsgType.SERVER_EXIT_TOURNAMENT, player, colonyID.ToString());

					// Saved after the exit notice is sent.
					MM_Server.DataBaseManager.UpdateInTable<NetPlayer>(DataBaseManager.dbType.MAIN, player);
				});

			}, System.Threading.ThreadPriority.Normal);
		}

		/// <summary>
		/// Payload: colony, title, serialized BattleProgram, defender holder, attacker holder. The
		/// client sends the finished fight against a stored holder; only the attacker is a stored
		/// player changed here. A title ID of -1 is the colony's base-bird fight, won by taking the
		/// defender's bird.
		/// </summary>
		private void On_C_BotFight_S(NetPeer peer, string[] data)
		{
			MM_Server.ThreadManager.RunBack(() =>
			{
				if (data == null)
					return;

				int colonyID = int.Parse(data[0]);
				int titleID = int.Parse(data[1]);

				// The fight result comes from this client payload; the stored bird is still
				// re-read and updated from it.
				BattleProgram battleProgram = Parser.DeParse<BattleProgram>(data[2]);
				PlayerLight defHolder = Parser.DeParse<PlayerLight>(data[3]);
				PlayerLight attackHolder = Parser.DeParse<PlayerLight>(data[4]);

				// Locks only the attacker; the defender holder is changed only in the reply.
				LockID(attackHolder.uniqID, () =>
				{
					NetPlayer attacker = MM_Server.DataBaseManager.GetPlayerByID(attackHolder.uniqID);

					List<StatsBirdData> aDataSync = new List<StatsBirdData>();

					// Pays out the attacker's sponsor cards before the result is applied.
					AddSponsorCardReward(attacker, battleProgram, aDataSync);

					// Draw gives [player bird, opponent bird]; otherwise [winner, loser].
					List<Bird> resultDataBird = CheckResult(battleProgram);

					if (battleProgram.draw)
					{
						//LOOSER
						Bird bird = SetLooserStats(attacker, resultDataBird[0], battleProgram, aDataSync);

						BirdGlobalUpdate(ref attacker, bird, aDataSync);

						//Holders
						attackHolder.holdingBirdExemplar.UpdateStats(resultDataBird[0], battleProgram);
						defHolder.holdingBirdExemplar.UpdateStats(resultDataBird[1], battleProgram);
					}
					else
					{
						Bird w = resultDataBird[0];
						Bird l = resultDataBird[1];

						Bird bird = null;

						// Attacker wins when the winner name equals the player side's owner name.
						if (battleProgram.winer == battleProgram.birdPlayer.ownerName)
						{
							bird = SetWinnerStats(attacker, w, battleProgram, aDataSync);

							BirdGlobalUpdate(ref attacker, bird, aDataSync);

							// The holder objects are changed only for the reply sent at the end.
							attackHolder.holdingBirdExemplar.UpdateStats(w, battleProgram);
							defHolder.holdingBirdExemplar.UpdateStats(l, battleProgram);

							//GIVE REWARD
							attacker.dollars += battleProgram.battleReward.dollars;
							// Reward values come from the client's BattleProgram.
							attacker.fc += battleProgram.battleReward.FCDollars;

							//BASIC BIRD REWARD
							if (titleID == -1)
							{
								// The defender's bird becomes the attacker's new bird, reset to
								// level 1 with full energy and health and an empty record.
								Bird newBird = defHolder.holdingBirdExemplar;

								//Add base, for change hp and energy.
								newBird.SetLevel(1);

								// Energy and health are set after SetLevel, taking the values
								// SetLevel leaves.
								newBird.currentPower = newBird.power;
								newBird.currentHealth = newBird.maxHealth;

								//reset bird stats.
								newBird.win = 0;
								// Clearing the record together with streak starts the new bird
								// with no history.
								newBird.lose = 0;
								newBird.draw = 0;
								newBird.kos = 0;
								newBird.streak = 0;

								// ChangePlayerBird takes the bird serialized; it replaces the
								// attacker's bird of the same type or appends it, and recalculates
								// topOverall.
								string changedBirdJSON = Parser.Parse<Bird>(newBird);

								// The attacker's title row is read after the bird change, as the
								// next colony's opponents are picked below.
								ChangePlayerBird(attacker, changedBirdJSON);

								NetTitles titles = MM_Server.DataBaseManager.GetFromTable<NetTitles>(DataBaseManager.dbType.COLONIES, new string[] { Enumerators.TitleHolderParam.uniqID.ToString() }, new object[] { attacker.uniqID });

								//FIND NEW OPONENT IN NEXT COLONY ON FIRST POSITION
								int newColonyID = ((int)colonyID + 1);
								// Colonies run from 0 to 4; winning the base fight of the last one
								// has no next colony to open.
								if (newColonyID < 5)
								{
									// All ten slots of the next colony get opponents found with
									// the attacker's topOverall, each pushed to the client.
									for (int i = 0; i < 10; i++)
									{
										string data1 = Parser.Parse<PlayerLight>(MM_Server.DataManager.FindOpponentByOverall(attacker.topOverall, newColonyID, i));

										titles.SetHolder(newColonyID, i, data1);

										NetMsg.SendMsg(NetMsg.MsgType.SERVER_CHANGE_TITLE, attacker, newColonyID.ToString(), i.ToString(), data1);
									}

									MM_Server.DataBaseManager.UpdateInTable<NetTitles>(DataBaseManager.dbType.COLONIES, titles);
								}

								//Send bird name change operation to client
								List<StatsBirdData> dataSync = new List<StatsBirdData>();
								// Sent as a name-change sync carrying the whole bird so the client
								// swaps in the new bird.
								dataSync.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_BIRD_NAME, newBird));

								NetMsg.SendMsg(NetMsg.MsgType.SERVER_SYNC_DATA, attacker, attacker.uniqID, Enumerators.DataSyncType.Bird + "┼" + Parser.Parse<SyncBirdData>(new SyncBirdData(newBird.birdType, dataSync)));

								//UNLOCK NEW SKIN IF FIRST WIN
								UnlockSkin(attacker, colonyID);
							}
							else
							{
								// A normal title win puts the attacker, with the updated bird, in
								// that slot of his own titles.
								PlayerLight ph = new PlayerLight(attacker.name, attacker.uniqID, bird);

								ChangePlayerTitle(attacker.uniqID, colonyID, titleID, ph);
							}

							// Saves the battle's sponsor card reward for the attacker.
							AddSponsorCard(attacker, battleProgram);

							//RESET WAIGERING TIME
							MM_Server.NetworkManager.ChangePlayerCashTime(attacker.uniqID, colonyID, titleID, DateTime.Now.ToString());
						}
						else if (battleProgram.winer == battleProgram.birdOpponent.ownerName)
						{
							// A loss only applies the loser stats; no money changes besides
							// sponsor payouts.
							Bird nb = SetLooserStats(attacker, l, battleProgram, aDataSync);

							BirdGlobalUpdate(ref attacker, nb, aDataSync);

							attackHolder.holdingBirdExemplar.UpdateStats(l, battleProgram);
							defHolder.holdingBirdExemplar.UpdateStats(w, battleProgram);
						}
					}


					//SAVE ALL NEEDED DATA.
					NetMsg.SendMsg(NetMsg.MsgType.SERVER_SEND_DOLLARS, attacker, Parser.Parse<int[]>(new int[] { attacker.dollars, -1, -1 }));

					NetMsg.SendMsg(NetMsg.MsgType.SERVER_SEND_FC, attacker, attacker.fc.ToString());

					//BASE DATA FOR LOAD BATTLE SCENE.
					NetMsg.SendMsg(NetMsg.MsgType.SERVER_SEND_COLONY_FIGHT_DATA, attacker, colonyID.ToString(), titleID.ToString(), Parser.Parse<BattleProgram>(battleProgram), Parser.Parse<PlayerLight>(defHolder), Parser.Parse<PlayerLight>(attackHolder));

					//SAVE PLAYER DATA
					MM_Server.DataBaseManager.UpdateInTable<NetPlayer>(DataBaseManager.dbType.MAIN, attacker);
				});
			}, System.Threading.ThreadPriority.Normal);
		}


		/// <summary>
		/// Payload as in On_C_BotFight_S, but the defender is a stored player: both are locked and
		/// updated. Afterwards both players' slot shows the same holder, the winner gets the
		/// reward, and the defender gets a result message whenever someone won.
		/// </summary>
		private void On_C_TitleFight_S(NetPeer peer, string[] data)
		{
			MM_Server.ThreadManager.RunBack(() =>
			{
				if (data == null)
					return;

				int colonyID = int.Parse(data[0]);
				int titleID = int.Parse(data[1]);

				BattleProgram battleProgram = Parser.DeParse<BattleProgram>(data[2]);
				PlayerLight defHolder = Parser.DeParse<PlayerLight>(data[3]);
				PlayerLight attackHolder = Parser.DeParse<PlayerLight>(data[4]);

				// Attacker and defender are locked in LockOrder order.
				var (firstLockId, secondLockId) = LockOrder(attackHolder.uniqID, defHolder.uniqID);

				LockID(firstLockId, () =>
				{
					LockID(secondLockId, () =>
					{
						NetPlayer attacker = MM_Server.DataBaseManager.GetPlayerByID(attackHolder.uniqID);
						NetPlayer defender = MM_Server.DataBaseManager.GetPlayerByID(defHolder.uniqID);

						List<StatsBirdData> aDataSync = new List<StatsBirdData>();
						List<StatsBirdData> dDataSync = new List<StatsBirdData>();

						// Sponsor cards are paid out for both sides before the result.
						AddSponsorCardReward(attacker, battleProgram, aDataSync);
						AddSponsorCardReward(defender, battleProgram, dDataSync);

						// Draw gives [attacker bird, defender bird]; otherwise [winner, loser].
						List<Bird> resultDataBird = CheckResult(battleProgram);

						// Ends up as the holder that keeps or takes the slot; its serialized form
						// is written to both players below.
						PlayerLight toDeletePlayer = null;

						// A draw keeps the defender as holder.
						if (battleProgram.draw)
						{
							//LOOSER
							Bird bird = SetLooserStats(attacker, resultDataBird[0], battleProgram, aDataSync);

							//Save bird after stats change
							BirdGlobalUpdate(ref attacker, bird, aDataSync);

							// The defender's energy and health are not changed by this fight, only
							// its stats.
							Bird bird2 = SetLooserStats(defender, resultDataBird[1], battleProgram, dDataSync, false, false);

							//Save bird after stats change
							BirdGlobalUpdate(ref defender, bird2, dDataSync);

							defHolder.holdingBirdExemplar.UpdateStats(resultDataBird[1], battleProgram);

							// The defender's holder, with updated stats, stays in the slot.
							toDeletePlayer = defHolder;

							//RESET WAIGERING TIME is not needed
						}
						else
						{
							Bird w = resultDataBird[0];
							Bird l = resultDataBird[1];

							Bird bird = null;

							// Attacker wins: the attacker's holder takes the slot with full health
							// and energy.
							if (battleProgram.winer == battleProgram.birdPlayer.ownerName)
							{
								bird = SetWinnerStats(attacker, w, battleProgram, aDataSync);

								//Save bird after stats change
								BirdGlobalUpdate(ref attacker, bird, aDataSync);

								Bird bird2 = SetLooserStats(defender, l, battleProgram, dDataSync, false, false);

								//Save bird after stats change
								BirdGlobalUpdate(ref defender, bird2, dDataSync);

								attackHolder.holdingBirdExemplar.UpdateStats(w, battleProgram);
								// The holder's bird is shown at full energy and health, taken from
								// the winning bird.
								attackHolder.holdingBirdExemplar.currentPower = w.power;
								attackHolder.holdingBirdExemplar.currentHealth = w.maxHealth;

								defHolder.holdingBirdExemplar.UpdateStats(l, battleProgram);

								// The attacker's cash time starts now and the defender's is reset.
								toDeletePlayer = attackHolder;

								//RESET WAIGERING TIME
								MM_Server.NetworkManager.ChangePlayerCashTime(attacker.uniqID, colonyID, titleID, DateTime.Now.ToString());
								//RESSET DEF, 24ht
								MM_Server.NetworkManager.ChangePlayerCashTime(defender.uniqID, colonyID, titleID, string.Empty);
							}
							else if (battleProgram.winer == battleProgram.birdOpponent.ownerName)
							{
								Bird nb = SetLooserStats(attacker, l, battleProgram, aDataSync);

								//Save bird after stats change
								BirdGlobalUpdate(ref attacker, nb, aDataSync);

								Bird nb2 = SetWinnerStats(defender, w, battleProgram, dDataSync, false, false);

								//Save bird after stats change
								BirdGlobalUpdate(ref defender, nb2, dDataSync);

								attackHolder.holdingBirdExemplar.UpdateStats(l, battleProgram);
								// On a defender win the attacker's holder takes the losing bird's
								// health and energy.
								attackHolder.holdingBirdExemplar.currentHealth = l.currentHealth;
								attackHolder.holdingBirdExemplar.currentPower = l.power;

								defHolder.holdingBirdExemplar.UpdateStats(w, battleProgram);
								defHolder.holdingBirdExemplar.currentHealth = w.maxHealth;
								defHolder.holdingBirdExemplar.currentPower = w.power;

								// The defender keeps the slot, shown at full health and energy.
								toDeletePlayer = defHolder;
							}

							//SAVE LOSE MESSAGE FOR LOOSER
							GlobalInviteResult loseMessage = new GlobalInviteResult(MM_Server.DataManager.CreateUniqueID<NetChat>(false, DataBaseManager.dbType.MESSAGES, Enumerators.ChatParam.uniqID.ToString()), Enumerators.GlobalMessageType.COLONY_TITLE_FIGHT_RESULT, Enumerators.GlobalMessageStatus.WAITING, ServerTime,
							MM_Server.DataManager.GetMessagesTitles[DataManager.msgTitle.COLONY_SPONSORSHIP_TITLE_CHALLENGED], MM_Server.ColoniesManager.GetColonyName(colonyID), battleProgram, battleProgram.battleReward.FCDollars, battleProgram.battleReward.dollars, (Enumerators.TitlesColorType)colonyID);

							// Added to the defender's messages whether he won or lost the slot; it
							// is saved with the final list save.
							AddGlobalMessage(defender, loseMessage, loseMessage.gmType);
						}

						//TITLE CHANGES THIS IS ONLY PLAYER CHANGES
						PlayerLight holderPlayer = toDeletePlayer;

						// Serialized once and written to both players.
						string holderJSON = Parser.Parse<PlayerLight>(holderPlayer);

						//FOR: no mather which player was logged in, time and titles will be changed.
						string b1 = Parser.Parse<BattleProgram>(battleProgram);
						// The fight data is serialized once and reused for both players.
						string b2 = Parser.Parse<PlayerLight>(defHolder);
						string b3 = Parser.Parse<PlayerLight>(attackHolder);

						List<NetPlayer> receivers = new List<NetPlayer>() { attacker, defender };

						// Both players are handled the same way except for the prize.
						foreach (var receiver in receivers)
						{
							//Set rewards for win player
							if ((!battleProgram.draw) && string.Equals(receiver.name, resultDataBird[0].ownerName))
							{
								// The winner is found by matching the receiver's name with the
								// winning bird's owner.
								receiver.dollars += battleProgram.battleReward.dollars;
								receiver.fc += battleProgram.battleReward.FCDollars;

								NetMsg.SendMsg(NetMsg.MsgType.SERVER_SEND_DOLLARS, receiver, Parser.Parse<int[]>(new int[] { receiver.dollars, -1, -1 }));

								NetMsg.SendMsg(NetMsg.MsgType.SERVER_SEND_FC, receiver, receiver.fc.ToString());

								AddSponsorCard(receiver, battleProgram);
							}

							// Both players' copies of the slot get the same holder.
							ChangePlayerTitle(receiver.uniqID, colonyID, titleID, holderJSON);

							// Sent to both players; the winner also got the same values just
							// above.
							NetMsg.SendMsg(NetMsg.MsgType.SERVER_SEND_DOLLARS, receiver, Parser.Parse<int[]>(new int[] { receiver.dollars, -1, -1 }));

							NetMsg.SendMsg(NetMsg.MsgType.SERVER_SEND_FC, receiver, receiver.fc.ToString());

							//CHANGE STATS AND LAST COLONY FOR CLIENTS
							NetMsg.SendMsg(NetMsg.MsgType.SERVER_SEND_COLONY_FIGHT_DATA, receiver, colonyID.ToString(), titleID.ToString(), b1, b2, b3);
						}

						//SAVE PLAYER DATA
						MM_Server.DataBaseManager.UpdateListInTable<NetPlayer>(DataBaseManager.dbType.MAIN, receivers);
					});
				});
			}, System.Threading.ThreadPriority.Normal);
		}

		/// <summary>
		/// Payload: player ID, colony, title, wager. Sets the wager on the holder in the player's
		/// own slot, then copies that holder to every player whose titles list it.
		/// </summary>
		private void On_C_SetWager_S(NetPeer peer, string[] data)
		{
			MM_Server.ThreadManager.RunBack(() =>
			{
				if (data == null)
					return;

				string playerID = data[0];

				LockID(playerID, () =>
				{
					int colonyID = int.Parse(data[1]);
					int titleID = int.Parse(data[2]);
					int wager = int.Parse(data[3]);

					NetPlayer player = MM_Server.DataBaseManager.GetPlayerByID(playerID);

					// Reads the requesting player's titles; the wager is set on whatever holder is
					// in that slot.
					NetTitles titles = MM_Server.DataBaseManager.GetFromTable<NetTitles>(DataBaseManager.dbType.COLONIES, new string[] { Enumerators.TitleHolderParam.uniqID.ToString() }, new object[] { playerID });

					PlayerLight oldHolder = titles.GetHolder(colonyID, titleID);

					// The change is made on a parsed copy and then written back through
					// ChangePlayerTitle.
					oldHolder.wager = wager;

					string currentHolderJSON = Parser.Parse<PlayerLight>(oldHolder);

					// The same serialized holder is reused for all the other players below.
					ChangePlayerTitle(playerID, colonyID, titleID, currentHolderJSON);


					//SEND TO PLAYER
					NetMsg.SendMsg(NetMsg.MsgType.SERVER_SEND_NEW_TITLE_WAGER, player, colonyID.ToString(), titleID.ToString(), wager.ToString());

					//Find players for update title and then change title given to sender.
					List<string> ids = MM_Server.DataBaseManager.GetPlayersIDsWhoHadThoseTitleHolder(playerID, colonyID, titleID);

					// Null means no other player shows this holder; an empty list runs no
					// iterations.
					if (ids == null)
						return;

					// Each other player is locked while the requester's lock is held.
					for (int i = 0; i < ids.Count; i++)
					{
						// The lambda reads ids[i] within LockID, so the shared loop variable still
						// has this iteration's value.
						LockID(ids[i], () =>
						{
							NetPlayer prevHolder = MM_Server.DataBaseManager.GetPlayerByID(ids[i]);

							ChangePlayerTitle(prevHolder.uniqID, colonyID, titleID, currentHolderJSON);

							NetMsg.SendMsg(NetMsg.MsgType.SERVER_CHANGE_TITLE, prevHolder, colonyID.ToString(), titleID.ToString(), currentHolderJSON);
						});
					}
				});
			}, System.Threading.ThreadPriority.Normal);
		}

		private void On_C_Swap_S(NetPeer peer, string[] data)
		{
			MM_Server.ThreadManager.RunBack(() =>
			{
				if (data == null)
					return;

				string playerID = data[0];

				LockID(playerID, () =>
				{
					int colonyID = int.Parse(data[1]);
					int titleID = int.Parse(data[2]);

					// The opponent the client rejects is passed on to FindOpponentByOverall.
					PlayerLight wasChanged = Parser.DeParse<PlayerLight>(data[3]);

					NetPlayer player = MM_Server.DataBaseManager.GetPlayerByID(playerID);

					// The new opponent is chosen from the player's topOverall for the same colony
					// and title.
					PlayerLight currentOponent = MM_Server.DataManager.FindOpponentByOverall(player.topOverall, colonyID, titleID, wasChanged);

					ChangePlayerTitle(playerID, colonyID, titleID, currentOponent);

					NetMsg.SendMsg(NetMsg.MsgType.SERVER_CHANGE_TITLE, player, colonyID.ToString(), titleID.ToString(), Parser.Parse<PlayerLight>(currentOponent));
				});
			}, System.Threading.ThreadPriority.Normal);
		}

		/// <summary>
		/// Payload: player ID, serialized list of friend IDs. Each friend loses the player from
		/// their list and is saved; the player's list loses the friend only when that friend's lock
		/// could be taken.
		/// </summary>
		private void On_C_RemoveFriends_S(NetPeer peer, string[] data)
		{
			MM_Server.ThreadManager.RunBack(() =>
			{
				if (data == null)
					return;

				string playerID = data[0];

				LockID(playerID, () =>
				{
					// An empty or null list ends the handler before any load.
					List<string> friendsToRemoveIDs = Parser.DeParse<List<string>>(data[1]);

					if (friendsToRemoveIDs == null || friendsToRemoveIDs.Count == 0)
						return;

					NetPlayer player = MM_Server.DataBaseManager.GetPlayerByID(playerID);

					// Changed inside the per-friend lambdas and saved once at the end.
					List<string> friendsIDs = Parser.DeParse<List<string>>(player.friendsIDs);

					for (int i = 0; i < friendsToRemoveIDs.Count; i++)
					{
						// Each friend is locked while the player's lock is held.
						LockID(friendsToRemoveIDs[i], () =>
						{
							NetPlayer friend = MM_Server.DataBaseManager.GetPlayerByID(friendsToRemoveIDs[i]);
							List<string> friendFriendsIDs = Parser.DeParse<List<string>>(friend.friendsIDs);
							// List.Remove drops the first matching ID and is a no-op if the player
							// is not listed.
							friendFriendsIDs.Remove(playerID);
							friend.friendsIDs = Parser.Parse<List<string>>(friendFriendsIDs);

							//SAVE PLAYER DATA
							MM_Server.DataBaseManager.UpdateInTable<NetPlayer>(DataBaseManager.dbType.MAIN, friend);

							//DELETE FRIEND BY TARGETID
							friendsIDs.Remove(friendsToRemoveIDs[i]);
						});
					}

					// Saved after all friends are handled.
					player.friendsIDs = Parser.Parse<List<string>>(friendsIDs);

					//SAVE PLAYER DATA
					MM_Server.DataBaseManager.UpdateInTable<NetPlayer>(DataBaseManager.dbType.MAIN, player);
				});
			}, System.Threading.ThreadPriority.Normal);
		}

		//When ad finish, with server time
		private void On_C_SetReplanishADTime_S(NetPeer peer, string[] data)
		{
			// Payload: player ID, index, time string. The client's time text is stored at that
			// index of the replenish ad times.
			MM_Server.ThreadManager.RunBack(() =>
			{
				if (data == null)
					return;

				string playerID = data[0];

				LockID(playerID, () =>
				{
					// The index must lie inside the stored list; otherwise the assignment throws.
					int index = int.Parse(data[1]);
					string currentServerAD = data[2];

					NetPlayer player = MM_Server.DataBaseManager.GetPlayerByID(playerID);

					//Changing ad time
					List<string> adTimes = Parser.DeParse<List<string>>(player.replenishADTime);
					// The text is stored as it arrives.
					adTimes[index] = currentServerAD;
					player.replenishADTime = Parser.Parse<List<string>>(adTimes);

					//SAVE PLAYER DATA
					MM_Server.DataBaseManager.UpdateInTable<NetPlayer>(DataBaseManager.dbType.MAIN, player);
				});
			}, System.Threading.ThreadPriority.Normal);
		}

		/// <summary>
		/// Same as the replenish handler, for the train ad times.
		/// </summary>
		private void On_C_SetTrainADTime_S(NetPeer peer, string[] data)
		{
			MM_Server.ThreadManager.RunBack(() =>
			{
				if (data == null)
					return;

				string playerID = data[0];

				LockID(playerID, () =>
				{
					int index = int.Parse(data[1]);
					string currentServerAD = data[2];

					NetPlayer player = MM_Server.DataBaseManager.GetPlayerByID(playerID);

					//Changing ad time
					List<string> adTimes = Parser.DeParse<List<string>>(player.trainADTime);
					// Stored as sent by the client.
					adTimes[index] = currentServerAD;
					player.trainADTime = Parser.Parse<List<string>>(adTimes);

					//SAVE PLAYER DATA
					MM_Server.DataBaseManager.UpdateInTable<NetPlayer>(DataBaseManager.dbType.MAIN, player);
				});
			}, System.Threading.ThreadPriority.Normal);
		}

		/// <summary>
		/// Payload: player ID, bird type name, ad type name. A watched ad shortens a training by
		/// one hour, refills energy, or grants 5 fc or 100 dollars; the bird is then written back
		/// and synced, and the player saved.
		/// </summary>
		private void On_C_ADSReport_S(NetPeer peer, string[] data)
		{
			MM_Server.ThreadManager.RunBack(() =>
			{
				if (data == null)
					return;

				string playerID = data[0];

				LockID(playerID, () =>
				{
					NetPlayer player = MM_Server.DataBaseManager.GetPlayerByID(playerID);

					// Both enum names are parsed under the lock; a bad name throws and nothing is
					// saved.
					Enumerators.BirdType birdType = (Enumerators.BirdType)Enum.Parse(typeof(Enumerators.BirdType), data[1]);

					Enumerators.AdsCaller caller = (Enumerators.AdsCaller)Enum.Parse(typeof(Enumerators.AdsCaller), data[2]);

					// A copy; the changes reach player.birds through BirdGlobalUpdate below.
					Bird currentBird = GetPlayerBirdByType(player, birdType);

					List<StatsBirdData> dataSync = new List<StatsBirdData>();

					// Training cases subtract TimeSpan.TicksPerHour, one hour in 100-nanosecond
					// ticks, from the remaining time, and send the same negative delta to the
					// client.
					switch (caller)
					{
						case Enumerators.AdsCaller.ACCURACY:
							// The client gets the delta while the server changes its copy the same
							// way.
							dataSync.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_SKILL_UPDATING_ACURACY, -TimeSpan.TicksPerHour));
							//Server part
							currentBird.skillUpdatingAccuracy.ticks -= TimeSpan.TicksPerHour;
							break;
						case Enumerators.AdsCaller.ENDURANCE:
							dataSync.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_SKILL_UPDATING_ENDURANCE, -TimeSpan.TicksPerHour));
							//Server part
							currentBird.skillUpdatingEndur.ticks -= TimeSpan.TicksPerHour;
							break;
						case Enumerators.AdsCaller.POWER:
							dataSync.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_SKILL_UPDATING_POWER, -TimeSpan.TicksPerHour));
							//Server part
							currentBird.skillUpdatingPower.ticks -= TimeSpan.TicksPerHour;
							break;
						case Enumerators.AdsCaller.SPEED:
							dataSync.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_SKILL_UPDATING_SPEED, -TimeSpan.TicksPerHour));
							//Server part
							currentBird.skillUpdatingSpeed.ticks -= TimeSpan.TicksPerHour;
							break;
						case Enumerators.AdsCaller.REPLENISH:
							// Energy rises by Main.powerUnitReplenishADReward and is capped at
							// power.
							dataSync.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_ENERGY, (long)Main.powerUnitReplenishADReward));

							//Server part
							currentBird.currentPower += Main.powerUnitReplenishADReward;

							// The cap keeps the server's value in line with the client's
							// CHANGE_ENERGY handling, which clamps the same way in SetBirdStat.
							if (currentBird.currentPower > currentBird.power)
							{
								currentBird.currentPower = currentBird.power;
							}
							break;

						case Enumerators.AdsCaller.GET_FC_ADS:
							// freeFCADTime records when the fc ad was last used, as ticks of
							// server time.
							player.fc += 5;
							player.freeFCADTime = ServerTime.Ticks.ToString();
							NetMsg.SendMsg(NetMsg.MsgType.SERVER_SEND_FC, player, player.fc.ToString());
							break;

						case Enumerators.AdsCaller.GET_DOLLARS_ADS:
							// 100 dollars per ad; the balance is pushed as [dollars, -1, -1].
							player.dollars += 100;
							NetMsg.SendMsg(NetMsg.MsgType.SERVER_SEND_DOLLARS, player, Parser.Parse<int[]>(new int[] { player.dollars, -1, -1 }));
							break;

						default:
							break;
					}

					//Client part
					BirdGlobalUpdate(ref player, currentBird, dataSync);

					//Need save
					MM_Server.DataBaseManager.UpdateInTable<NetPlayer>(DataBaseManager.dbType.MAIN, player);
				});
			}, System.Threading.ThreadPriority.Normal);
		}

		//When ad finish, with server time
		private void On_C_SetDollarsADTime_S(NetPeer peer, string[] data)
		{
			// Same as the replenish handler, for the dollars ad times.
			MM_Server.ThreadManager.RunBack(() =>
			{
				if (data == null)
					return;

				string playerID = data[0];

				LockID(playerID, () =>
				{
					int index = int.Parse(data[1]);
					string currentServerAD = data[2];

					NetPlayer player = MM_Server.DataBaseManager.GetPlayerByID(playerID);

					//Changing ad time
					List<string> adTimes = Parser.DeParse<List<string>>(player.dollarsADTime);
					// Stored as sent by the client.
					adTimes[index] = currentServerAD;
					player.dollarsADTime = Parser.Parse<List<string>>(adTimes);

					//SAVE PLAYER DATA
					MM_Server.DataBaseManager.UpdateInTable<NetPlayer>(DataBaseManager.dbType.MAIN, player);
				});
			}, System.Threading.ThreadPriority.Normal);
		}

		/// <summary>
		/// Records only the time of the latest purchase; no currency is granted here.
		/// </summary>
		private void On_C_PurchaseComplete_S(NetPeer peer, string[] data)
		{
			MM_Server.ThreadManager.RunBack(() =>
			{
				if (data == null)
					return;

				string playerID = data[0];

				LockID(playerID, () =>
				{
					NetPlayer player = MM_Server.DataBaseManager.GetPlayerByID(playerID);

					// Stored as ticks of local server time.
					player.lastPurchasedTime = ServerTime.Ticks.ToString();

					MM_Server.DebugManager.Log("Set last purchased Time, Ticks" + player.lastPurchasedTime);

					//Need save
					MM_Server.DataBaseManager.UpdateInTable<NetPlayer>(DataBaseManager.dbType.MAIN, player);
				});
			}, System.Threading.ThreadPriority.Normal);
		}

		#endregion

		#region WORK WITH CLIENT DATA

		/// <summary>
		/// Change player name! Also change name in birds and check if name don't busy.
		/// </summary>
		/// <param name="player"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		private bool ChangePlayerName(NetPlayer player, string name)
		{
			// Returns false and changes nothing if any player has the name; otherwise sets it on
			// the player and as owner name on every bird. The caller saves the player.
			MM_Server.DebugManager.Log("Try change name for client.");

			// The check happens before the change, so the player's own current name also counts as
			// taken.
			if (MM_Server.DataBaseManager.IsTableContain<NetPlayer>(DataBaseManager.dbType.MAIN, Enumerators.PlayerParam.name.ToString(), name))
			{
				MM_Server.DebugManager.Log("Name busy.");
				return false;
			}
			else
			{
				MM_Server.DebugManager.Log("Name avaliable.");
				player.name = name;

				// Birds carry the owner's name, and battle code compares it with the winner name,
				// so every bird must follow the new name.
				List<Bird> birds = Parser.DeParse<List<Bird>>(player.birds);

				foreach (var bird in birds)
				{
					bird.ownerName = player.name;
				}
				// Re-serialized so the stored birds carry the new owner name.
				player.birds = Parser.Parse<List<Bird>>(birds);
			}

			return true;
		}

		/// <summary>
		/// Search where player changed title, update name, power, overall live bar of this bird.
		/// </summary>
		/// <param name="player"></param>
		private void UpdateTitles(NetPlayer player)
		{
			// For each of the 50 slots the player holds himself, writes the new name into the
			// holder and its bird, saves the row, tells the player, and copies the holder to every
			// player whose titles show it.
			NetTitles titles = MM_Server.DataBaseManager.GetFromTable<NetTitles>(DataBaseManager.dbType.COLONIES, new string[] { Enumerators.TitleHolderParam.uniqID.ToString() }, new object[] { player.uniqID });

			// 5 colonies by 10 titles, the same grid as elsewhere.
			for (int colID = 0; colID < 5; colID++)
			{
				for (int titleID = 0; titleID < 10; titleID++)
				{
					PlayerLight titleHolder = titles.GetHolder(colID, titleID);

					// Only slots held by the player himself are changed.
					if (string.Equals(player.uniqID, titleHolder.uniqID))
					{
						//Update name, and bird name.
						titleHolder.playerName = player.name;
						titleHolder.holdingBirdExemplar.ownerName = player.name;

						titles.SetHolder(colID, titleID, titleHolder);

						// Saved after each matching slot, so earlier slots stay saved if a later
						// one fails.
						MM_Server.DataBaseManager.UpdateInTable<NetTitles>(DataBaseManager.dbType.COLONIES, titles);

						string holderJSON = Parser.Parse<PlayerLight>(titleHolder);

						NetMsg.SendMsg(NetMsg.MsgType.SERVER_CHANGE_TITLE, player, colID.ToString(), titleID.ToString(), holderJSON);

						//Updating titles for listOfPlayers.
						List<string> toUpdateIDs = MM_Server.DataBaseManager.GetPlayersIDsWhoHadThoseTitleHolder(player.uniqID, colID, titleID);

						// Null means nobody else shows this holder.
						if (toUpdateIDs != null)
						{
							List<NetPlayer> players = MM_Server.DataBaseManager.GetPlayersByIDs(toUpdateIDs);
							for (int i = 0; i < players.Count; i++)
							{
								// Each other player is locked while the caller's lock on this
								// player is held; players[i] is read within LockID, before i moves
								// on.
								LockID(players[i].uniqID, () =>
								{
									NetTitles toUpdateTitle = MM_Server.DataBaseManager.GetFromTable<NetTitles>(DataBaseManager.dbType.COLONIES, new string[] { Enumerators.TitleHolderParam.uniqID.ToString() }, new object[] { players[i].uniqID });

									toUpdateTitle.SetHolder(colID, titleID, titleHolder);

									//SAVE ANOTHER PLAYER
									MM_Server.DataBaseManager.UpdateInTable<NetTitles>(DataBaseManager.dbType.COLONIES, toUpdateTitle);

									NetMsg.SendMsg(NetMsg.MsgType.SERVER_CHANGE_TITLE, players[i], colID.ToString(), titleID.ToString(), holderJSON);
								});
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Set bird stat from data <see cref="SyncBirdData"/>
		/// </summary>
		/// <param name="player"></param>
		/// <param name="dataSync"></param>
		private void SetBirdStat(NetPlayer player, string dataSync)
		{
			// Applies every change in the sync payload to the first bird of its type and stores
			// the birds back. A type with no bird leaves the birds as they were.
			SyncBirdData bDataSync = Parser.DeParse<SyncBirdData>(dataSync);

			Enumerators.BirdType birdType = bDataSync.dataSyncBirdType;

			List<StatsBirdData> birdDataSync = bDataSync.dataSyncBirdObj;

			// Changes are made on parsed objects and reach the player only through the serialize
			// at the end.
			List<Bird> birds = Parser.DeParse<List<Bird>>(player.birds);

			//Loop data sync data => 1 - bird, 1 - progr
			foreach (StatsBirdData item in birdDataSync)
			{
				//Loop birds list
				for (int i = 0; i < birds.Count; i++)
				{
					// Each change is applied to the first bird of the matching type.
					if (birdType == birds[i].birdType) //find right type
					{
						Bird bird = birds[i];

						// Most cases add a delta; the training, health and rating cases set values
						// outright.
						switch (item.dataSyncBirdStatType)
						{
							case Enumerators.DataSyncBirdStatType.CHANGE_BIRDSTAT_WIN:
								int birdLong = (int)item.dataSyncBirdStatLong;
								bird.win += birdLong;
								break;

							case Enumerators.DataSyncBirdStatType.CHANGE_PROGRAMSTAT_WIN:
								int birdIntWP = (int)item.dataSyncBirdStatLong;
								bird.program.win += birdIntWP;
								break;

							case Enumerators.DataSyncBirdStatType.CHANGE_BIRDSTAT_LOSE:
								int birdIntLose = (int)item.dataSyncBirdStatLong;
								bird.lose += birdIntLose;
								break;

							case Enumerators.DataSyncBirdStatType.CHANGE_PROGRAMSTAT_LOSE:
								int birdIntLP = (int)item.dataSyncBirdStatLong;
								bird.program.lose += birdIntLP;
								break;

							case Enumerators.DataSyncBirdStatType.CHANGE_BIRDSTAT_DRAW:
								int birdIntDraw = (int)item.dataSyncBirdStatLong;
								bird.draw += birdIntDraw;
								break;

							case Enumerators.DataSyncBirdStatType.CHANGE_BIRDSTAT_KOS:
								int birdIntKos = (int)item.dataSyncBirdStatLong;
								bird.kos += birdIntKos;
								break;

							case Enumerators.DataSyncBirdStatType.CHANGE_PROGRAMSTAT_KOS:
								int birdIntK = (int)item.dataSyncBirdStatLong;
								bird.program.kos += birdIntK;
								break;

							case Enumerators.DataSyncBirdStatType.CHANGE_BIRDSTAT_STREAK:
								int birdStreak = (int)item.dataSyncBirdStatLong;
								// A loss turns a winning streak into -1 and extends a losing one:
								// 3 becomes -1 and -2 becomes -3.
								if (birdStreak < 0)
								{
									if (bird.streak > 0)
									{
										bird.streak = -1;
									}
									else
									{
										bird.streak--;
									}
								}
								else
								{
									// A win extends a non-negative streak and turns a losing one
									// into 1: 0 becomes 1 and -2 becomes 1.
									if (bird.streak >= 0)
									{
										bird.streak++;
									}
									else
									{
										bird.streak = 1;
									}
								}
								break;

							//
							//USE FOR CHANGE BIRD CUSTOMIZE DATA
							//
							case Enumerators.DataSyncBirdStatType.CHANGE_CUSTOMIZE_PRIMARY:
								bird.mainColor = item.dataSyncBirdStatColor32;
								break;

							case Enumerators.DataSyncBirdStatType.CHANGE_CUSTOMIZE_SECONDARY:
								bird.secondaryColor = item.dataSyncBirdStatColor32;
								break;

							case Enumerators.DataSyncBirdStatType.CHANGE_CUSTOMIZE_SKINTYPE:
								bird.skinType = (int)item.dataSyncBirdStatLong;
								break;

							case Enumerators.DataSyncBirdStatType.CHANGE_SPONSOR_CARDS_ADD:
								bird.sponosrs.Add(item.dataSyncBirdStatSponsor);
								break;

							case Enumerators.DataSyncBirdStatType.CHANGE_SPONSOR_CARDS_REMOVE:
								// The value is the card's position, removed from the bird's
								// sponsor list.
								bird.sponosrs.RemoveAt((int)item.dataSyncBirdStatLong);
								break;
							case Enumerators.DataSyncBirdStatType.CHANGE_FIGHTPROGRAM:
								bird.program = item.dataSyncBirdStatFightProgram;
								break;

							case Enumerators.DataSyncBirdStatType.CHANGE_BIRD_NAME:
								bird.birdName = item.dataSyncBirdStatString;
								break;

							case Enumerators.DataSyncBirdStatType.CHANGE_BIRD_RESERV:
								// The integer value is cast back to Reserved.
								bird.isReserved = (Enumerators.Reserved)(int)item.dataSyncBirdStatLong;
								break;

							case Enumerators.DataSyncBirdStatType.CHANGE_CURRENT_HEALTH:
								int birdHealth = (int)item.dataSyncBirdStatLong;
								bird.currentHealth += birdHealth;
								// Health is kept between 0 and maxHealth after the delta.
								if (bird.currentHealth > bird.maxHealth)
								{
									bird.currentHealth = bird.maxHealth;
								}
								if (bird.currentHealth < 0)
								{
									bird.currentHealth = 0;
								}
								break;

							case Enumerators.DataSyncBirdStatType.CHANGE_ENERGY:
								// Energy is kept between 0 and power after the delta.
								int birdPower = (int)item.dataSyncBirdStatLong;
								bird.currentPower += birdPower;
								if (bird.currentPower > bird.power)
								{
									bird.currentPower = bird.power;
								}
								if (bird.currentPower < 0)
								{
									bird.currentPower = 0;
								}
								break;

							//
							//BIRD TRAINING
							//
							case Enumerators.DataSyncBirdStatType.UP_STAT_ACCURACY:
								// Training lists are [stat value, to-train value, progress], and
								// all three are set at once.
								List<int> accList = item.dataSyncBirdStatIntList;
								bird.accuracy = accList[0];
								bird.accuracyToTrain = accList[1];
								bird.accuracyProgress = accList[2];
								break;

							case Enumerators.DataSyncBirdStatType.UP_STAT_ENDURANCE:
								List<int> endList = item.dataSyncBirdStatIntList;
								bird.endur = endList[0];
								bird.endurToTrain = endList[1];
								bird.endurProgress = endList[2];
								break;

							case Enumerators.DataSyncBirdStatType.UP_STAT_SPEED:
								List<int> speedList = item.dataSyncBirdStatIntList;
								bird.speed = speedList[0];
								bird.speedToTrain = speedList[1];
								bird.speedProgress = speedList[2];
								break;

							case Enumerators.DataSyncBirdStatType.UP_STAT_POWER:
								List<int> powerList = item.dataSyncBirdStatIntList;
								bird.power = powerList[0];
								bird.powerToTrain = powerList[1];
								bird.powerProgress = powerList[2];
								break;

							case Enumerators.DataSyncBirdStatType.CHANGE_FULL_VALUE_OF_HEALTH:
								List<int> healthParam = item.dataSyncBirdStatIntList;
								bird.currentHealth = healthParam[0];
								bird.maxHealth = healthParam[1];
								break;

							case Enumerators.DataSyncBirdStatType.CHANGE_OVERALL:
								int rat = (int)item.dataSyncBirdStatLong;
								bird.overallRating = rat;
								break;

							// Payload [ticks, points]; the training is marked as running.
							case Enumerators.DataSyncBirdStatType.START_TRAINING_SPEED:
								long[] startSpeed = item.dataSyncBirdStatLongMass;
								bird.skillUpdatingSpeed.ticks = startSpeed[0];
								bird.skillUpdatingSpeed.addingOwnedScorePoints = (int)startSpeed[1];
								bird.skillUpdatingSpeed.isTrainingInProgress = true;
								break;

							case Enumerators.DataSyncBirdStatType.START_TRAINING_POWER:
								long[] startPower = item.dataSyncBirdStatLongMass;
								bird.skillUpdatingPower.ticks = startPower[0];
								bird.skillUpdatingPower.addingOwnedScorePoints = (int)startPower[1];
								bird.skillUpdatingPower.isTrainingInProgress = true;
								break;

							case Enumerators.DataSyncBirdStatType.START_TRAINING_ACCURACY:
								long[] startAccuracy = item.dataSyncBirdStatLongMass;
								bird.skillUpdatingAccuracy.ticks = startAccuracy[0];
								bird.skillUpdatingAccuracy.addingOwnedScorePoints = (int)startAccuracy[1];
								bird.skillUpdatingAccuracy.isTrainingInProgress = true;
								break;

							case Enumerators.DataSyncBirdStatType.START_TRAINING_ENDURANCE:
								long[] startEndur = item.dataSyncBirdStatLongMass;
								bird.skillUpdatingEndur.ticks = startEndur[0];
								bird.skillUpdatingEndur.addingOwnedScorePoints = (int)startEndur[1];
								bird.skillUpdatingEndur.isTrainingInProgress = true;
								break;

							// Finishing clears the running flag and the pending points, but leaves
							// the stat unchanged; the stat itself comes from an UP_STAT entry.
							case Enumerators.DataSyncBirdStatType.FINISH_TRAINING_SPEED:
								bird.skillUpdatingSpeed.isTrainingInProgress = false;
								bird.skillUpdatingSpeed.addingOwnedScorePoints = 0;
								break;

							case Enumerators.DataSyncBirdStatType.FINISH_TRAINING_POWER:
								bird.skillUpdatingPower.isTrainingInProgress = false;
								bird.skillUpdatingPower.addingOwnedScorePoints = 0;
								break;

							case Enumerators.DataSyncBirdStatType.FINISH_TRAINING_ACCURACY:
								bird.skillUpdatingAccuracy.isTrainingInProgress = false;
								bird.skillUpdatingAccuracy.addingOwnedScorePoints = 0;
								break;

							case Enumerators.DataSyncBirdStatType.FINISH_TRAINING_ENDURANCE:
								bird.skillUpdatingEndur.isTrainingInProgress = false;
								bird.skillUpdatingEndur.addingOwnedScorePoints = 0;
								break;

							case Enumerators.DataSyncBirdStatType.START_REFILL_POWER:
								PowerControllerNew newPowCon = item.dataSyncBirdStatPowerControllerNew;
								bird.powerControllerNew = newPowCon;
								break;

							//LEVEL UP
							case Enumerators.DataSyncBirdStatType.CHANGE_LEVELUP:
								// The level is raised by the delta.
								int levelUpParam = (int)item.dataSyncBirdStatLong;
								bird.birdLevel += levelUpParam;
								break;

							default:
								break;
						}
						// Stops after the first bird of the type, so a second bird of that type
						// never gets the change.
						break;
					}
				}
			}

			// Written back once after all changes.
			player.birds = Parser.Parse<List<Bird>>(birds);
		}

		/// <summary>
		/// Change player bird after title fight.
		/// </summary>
		/// <param name="birdJson"></param>
		private void ChangePlayerBird(NetPlayer player, string birdJson)
		{
			// Replaces the bird of the new bird's type, or appends it with the player's name as
			// owner, then sets topOverall to the largest value collected in overallRatings. The
			// caller saves the player.
			Bird newBird = Parser.DeParse<Bird>(birdJson);

			List<Bird> birds = Parser.DeParse<List<Bird>>(player.birds);

			bool founded = false;

			List<int> overallRatings = new List<int>();

			// Ratings are collected as the loop goes, reading each bird's rating before any
			// replacement.
			for (int i = 0; i < birds.Count; i++)
			{
				var type = birds[i].birdType;
				var overall = birds[i].overallRating;

				overallRatings.Add(overall);

				if (newBird.birdType == type)
				{
					birds[i] = newBird;
					founded = true;
					break;
				}
			}

			// Appended birds get the player's name; a replacing bird keeps the owner name it
			// arrived with.
			if (!founded)
			{
				Bird tmpBirdd = newBird;
				tmpBirdd.ownerName = player.name;
				overallRatings.Add(tmpBirdd.overallRating);
				birds.Add(tmpBirdd);
			}

			// topOverall feeds the opponent searches by overall.
			player.topOverall = overallRatings.Max(x => x);

			player.birds = Parser.Parse<List<Bird>>(birds);
		}

		/// <summary>
		/// Open Skin for player.
		/// </summary>
		/// <param name="skinIndex"></param>
		private void OpenSkin(NetPlayer player, int skinIndex)
		{
			// Marks the skin at skinIndex as OPENED; an index outside the list changes nothing.
			// The caller saves the player.
			List<Skin> skins = Parser.DeParse<List<Skin>>(player.skins);

			for (int i = 0; i < skins.Count; i++)
			{
				// Only the matching index is changed; other skins keep their state.
				if (i == skinIndex)
				{
					skins[i].skinType = Enumerators.SkinType.OPENED;
				}
			}

			player.skins = Parser.Parse<List<Skin>>(skins);
		}

		#endregion

		#region COMMONS

		/// <summary>
		/// Check result in battleProgram.
		/// </summary>
		/// <param name="battleProgram"></param>
		/// <returns></returns>
		public List<Bird> CheckResult(BattleProgram battleProgram)
		{
			// Returns [winner, loser] when winer names a side, [player bird, opponent bird] for a
			// draw, and null otherwise. The player side is tested first, so if both owners share a
			// name the player side counts as the winner.
			Bird w = null;

			Bird l = null;

			Bird d = null;

			// The winner is matched by owner name; the draw flag is only consulted when neither
			// name matches.
			if (battleProgram.winer == battleProgram.birdPlayer.ownerName)
			{
				w = battleProgram.birdPlayer;
				l = battleProgram.birdOpponent;

				return new List<Bird>() { w, l };
			}
			else if (battleProgram.winer == battleProgram.birdOpponent.ownerName)
			{
				w = battleProgram.birdOpponent;
				l = battleProgram.birdPlayer;

				return new List<Bird>() { w, l };
			}
			else if (battleProgram.draw)
			{
				// For a draw, index 0 is the player bird and index 1 the opponent bird.
				l = battleProgram.birdPlayer;
				d = battleProgram.birdOpponent;

				return new List<Bird>() { l, d };
			}

			// Callers index the result straight away, so they need a battle with a winner or a
			// draw.
			return null;
		}

		/// <summary>
		/// If player and birds contains and program in that bird was by the key gloabl.
		/// </summary>
		/// <param name="player"></param>
		/// <param name="updatedBird"></param>
		/// <param name="stats"></param>
		/// <param name="onFindAction"></param>
		public void BirdGlobalUpdate(ref NetPlayer player, Bird updatedBird, List<StatsBirdData> stats, Action onFindAction = null)
		{
			// Stores updatedBird in place of the bird of the same type and serializes the birds.
			// For a real player it also sends the bird sync, stores the bird's program over a
			// stored program of the same name, and passes that program's win, loss and KO changes
			// to other birds using the same program.
			List<Bird> birds = Parser.DeParse<List<Bird>>(player.birds);

			//When loosed generally
			//Find bird by type
			for (int i = 0; i < birds.Count; i++)
			{
				// Only the first bird of the type is replaced; with none, the list stays
				// unchanged.
				if (updatedBird.birdType == birds[i].birdType)
				{
					// onFindAction runs just before the replacement.
					if (onFindAction != null)
					{
						onFindAction();
					}

					birds[i] = updatedBird;
					break;
				}
			}

			// Bots get no syncs and no program changes; only their birds are stored.
			if (!player.isBot)
			{
				NetMsg.SendMsg(NetMsg.MsgType.SERVER_SYNC_DATA, player, player.uniqID,
					Enumerators.DataSyncType.Bird + "┼" + Parser.Parse<SyncBirdData>(new SyncBirdData(updatedBird.birdType, stats)));

				//Check if there are homonimously programs, by there names.
				FightProgramm programToSearch = null;

				List<FightProgramm> fightPrograms = Parser.DeParse<List<FightProgramm>>(player.fightProgramms);

				// Program stats on the bird are copied to the stored program with the same name.
				for (int i = 0; i < fightPrograms.Count; i++)
				{
					// The first match wins and the client is told with a FightProgram_Updated
					// entry.
					if (string.Equals(fightPrograms[i].fpName, updatedBird.program.fpName))
					{
						programToSearch = updatedBird.program;
						fightPrograms[i] = updatedBird.program;

						NetMsg.SendMsg(NetMsg.MsgType.SERVER_SYNC_DATA, player, player.uniqID,
						   Enumerators.DataSyncType.FightProgram_Updated + "┼" + Parser.Parse<FightProgramm>(programToSearch));

						break;
					}
				}

				#region SEND BIRD PROGRAM SYNC TO ANOTHER BIRD

				// Other birds sharing the program only matter when a stored program matched.
				if (programToSearch != null)
				{
					player.fightProgramms = Parser.Parse<List<FightProgramm>>(fightPrograms);

					List<StatsBirdData> additionalStats = new List<StatsBirdData>();

					// Only the program win, loss and KO changes are passed on to the other birds.
					foreach (var item in stats)
					{
						if (item.dataSyncBirdStatType.Equals(Enumerators.DataSyncBirdStatType.CHANGE_PROGRAMSTAT_KOS) ||
							item.dataSyncBirdStatType.Equals(Enumerators.DataSyncBirdStatType.CHANGE_PROGRAMSTAT_WIN) ||
							item.dataSyncBirdStatType.Equals(Enumerators.DataSyncBirdStatType.CHANGE_PROGRAMSTAT_LOSE))
						{
							additionalStats.Add(new StatsBirdData(item.dataSyncBirdStatType, item.dataSyncBirdStatFightProgram));
						}
					}

					//Loop for birds.
					for (int i = 0; i < birds.Count; i++)
					{
						//Check if its not a main bird, but second or another.
						//Which have program like in real bird.
						string opponentFightProgramName = birds[i].program.fpName;
						// Other birds running a program of the same name get one increment per
						// matching entry, and the client receives the same entries for that bird.
						if (string.Equals(opponentFightProgramName, programToSearch.fpName) &&
							string.Equals(birds[i].program.fpName, programToSearch.fpName) &&
							updatedBird.birdType != birds[i].birdType)
						{
							//Change only some param
							Bird tmp = birds[i];
							// tmp is the list element itself, so the increments are in birds when
							// it is serialized below.
							foreach (var item in additionalStats)
							{
								if (item.dataSyncBirdStatType == Enumerators.DataSyncBirdStatType.CHANGE_PROGRAMSTAT_KOS)
								{
									tmp.program.kos++;
								}

								if (item.dataSyncBirdStatType == Enumerators.DataSyncBirdStatType.CHANGE_PROGRAMSTAT_WIN)
								{
									tmp.program.win++;
								}

								if (item.dataSyncBirdStatType == Enumerators.DataSyncBirdStatType.CHANGE_PROGRAMSTAT_LOSE)
								{
									tmp.program.lose++;
								}
							}

							//Sync data
							NetMsg.SendMsg(NetMsg.MsgType.SERVER_SYNC_DATA, player, player.uniqID,
							  Enumerators.DataSyncType.Bird + "┼" + Parser.Parse<SyncBirdData>(new SyncBirdData(tmp.birdType, additionalStats)));
						}
					}
				}

				#endregion
			}

			// Runs for bots and real players alike.
			player.birds = Parser.Parse<List<Bird>>(birds);
		}

		/// <summary>
		/// Save sponsor card for player.
		/// </summary>
		/// <param name="player"></param>
		/// <param name="battleProgram"></param>
		public void AddSponsorCard(NetPlayer player, BattleProgram battleProgram)
		{
			// Adds the battle's sponsor card reward to the player's sponsor list and always syncs
			// the list, even when the battle had no card.
			List<Sponsor> ps = Parser.DeParse<List<Sponsor>>(player.sponsors);

			// A null stored list starts empty.
			if (ps == null)
			{
				ps = new List<Sponsor>();
			}

			// No reward card: the list is re-serialized and sent unchanged.
			if (battleProgram.battleReward.sponsor != null)
			{
				if (ps.Count == 0)
				{
					ps.Add(battleProgram.battleReward.sponsor);
				}
				else
				{
					bool founded = false;
					// A card type already owned has its count raised; otherwise the reward card is
					// appended.
					for (int i = 0; i < ps.Count; i++)
					{
						// The loop does not break, so every entry of that type gets the count
						// added.
						if (ps[i].type == battleProgram.battleReward.sponsor.type)
						{
							ps[i].count += battleProgram.battleReward.sponsor.count;
							founded = true;
						}
					}

					if (!founded)
					{
						ps.Add(battleProgram.battleReward.sponsor);
					}
				}
			}


			// The client receives the whole list, not only the change.
			player.sponsors = Parser.Parse<List<Sponsor>>(ps);

			//SYNC
			NetMsg.SendMsg(NetMsg.MsgType.SERVER_SYNC_DATA, player, player.uniqID,
				   Enumerators.DataSyncType.List_Sponsors + "┼" + player.sponsors);
		}

		/// <summary>
		/// Save sponsor card for winner loser after battle.
		/// </summary>
		/// <param name="player"></param>
		/// <param name="battleProgram"></param>
		/// <param name="stats"></param>
		/// <param name="addBPsponsorReward"></param>
		public void AddSponsorCardReward(NetPlayer player, BattleProgram battleProgram, List<StatsBirdData> stats, bool addBPsponsorReward = false)
		{
			// Pays out and removes the player's sponsor cards on the side of the battle he owns:
			// win values on a win, lose values otherwise, a draw counting as a loss. Each removal
			// is added to stats so the client removes the same cards.
			if (battleProgram.birdPlayer.ownerName == player.name)
			{
				// An owner with no cards still returns below, so the opponent branch never runs
				// for the player side.
				if (battleProgram.birdPlayer.sponosrs.Count > 0)
				{
					// Removing from the last card to the first keeps lower indexes valid: three
					// cards give removal entries 2, 1, 0, which the client can apply in that
					// order.
					for (int i = battleProgram.birdPlayer.sponosrs.Count - 1; i >= 0; i--)
					{
						//GET MONEY FORM players sponsor
						if (battleProgram.winer == battleProgram.birdPlayer.ownerName && !battleProgram.draw)
						{
							//FOR FIGHT PROGRAM
							if (addBPsponsorReward)
							{
								// With addBPsponsorReward true, the payout is also summed into the
								// battle's reward for the result message.
								battleProgram.battleReward.winnerSponsorReward += battleProgram.birdPlayer.sponosrs[i].winValue;
							}

							player.dollars += battleProgram.birdPlayer.sponosrs[i].winValue;
							// The entry carries the card's index at the moment of removal.
							stats.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_SPONSOR_CARDS_REMOVE, i));

							battleProgram.birdPlayer.sponosrs.RemoveAt(i);
						}
						//IF LOOSE
						else
						{
							//FOR FIGHT PROGRAM
							if (addBPsponsorReward)
							{
								battleProgram.battleReward.loserSponsorReward += battleProgram.birdPlayer.sponosrs[i].loseValue;
							}

							player.dollars += battleProgram.birdPlayer.sponosrs[i].loseValue;
							stats.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_SPONSOR_CARDS_REMOVE, i));

							battleProgram.birdPlayer.sponosrs.RemoveAt(i);
						}
					}
				}
				// Returns before the opponent side is checked.
				return;
			}
			//SECONT


			if (battleProgram.birdOpponent.ownerName == player.name && battleProgram.birdOpponent.sponosrs.Count > 0)
			{
				// Same payout rules for the opponent side, also going from the last card to the
				// first.
				for (int i = battleProgram.birdOpponent.sponosrs.Count - 1; i >= 0; i--)
				{
					//IF WIN
					if (battleProgram.winer == battleProgram.birdOpponent.ownerName && !battleProgram.draw)
					{
						//FOR FIGHT PROGRAM
						if (addBPsponsorReward)
						{
							battleProgram.battleReward.winnerSponsorReward += battleProgram.birdOpponent.sponosrs[i].winValue;
						}

						player.dollars += battleProgram.birdOpponent.sponosrs[i].winValue;
						stats.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_SPONSOR_CARDS_REMOVE, i));

						battleProgram.birdOpponent.sponosrs.RemoveAt(i);
					}
					//IF LOOSE
					else
					{
						//FOR FIGHT PROGRAM
						if (addBPsponsorReward)
						{
							battleProgram.battleReward.loserSponsorReward += battleProgram.birdOpponent.sponosrs[i].loseValue;
						}

						player.dollars += battleProgram.birdOpponent.sponosrs[i].loseValue;
						stats.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_SPONSOR_CARDS_REMOVE, i));

						battleProgram.birdOpponent.sponosrs.RemoveAt(i);
					}
				}
			}
		}

		/// <summary>
		/// <para>This method set winner player <see cref="Bird"/> from incoming data. </para>
		/// <para>Need for set correct health and power.</para>
		/// <para>Return changed <see cref="Bird"/></para>
		/// </summary>
		/// <param name="player"></param>
		/// <param name="winnerBird"></param>
		/// <param name="battleProgram"></param>
		/// <param name="stats"></param>
		/// <param name="setWinnerPower"></param>
		/// <param name="setWinnerHealth"></param>
		public Bird SetWinnerStats(NetPlayer player, Bird winnerBird, BattleProgram battleProgram, List<StatsBirdData> stats, bool setWinnerPower = true, bool setWinnerHealth = true)
		{
			// Updates a copy of the player's bird of the winner's type from the battle bird: stats
			// through UpdateStats, energy set to the battle's remaining energy plus the reward
			// energy, health lowered by the battle's damage. Each change is also added to stats.
			// The caller stores the copy with BirdGlobalUpdate.
			Bird b = GetPlayerBirdByType(player, winnerBird.birdType, (originalBird) =>
			{
				// UpdateStats is given stats, so it can add its own entries before the energy and
				// health ones.
				originalBird.UpdateStats(winnerBird, battleProgram, stats);

				// The title-fight defender passes false for both flags, so his energy and health
				// stay as stored.
				if (setWinnerPower)
				{
					//Need compensate current energy for client logic
					stats.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_ENERGY, -(originalBird.currentPower - winnerBird.currentPower)));
					// Moves energy to the battle's remaining value with a delta: stored 80 and
					// battle 50 send -30 and leave 50.
					originalBird.currentPower -= (originalBird.currentPower - winnerBird.currentPower);

					BattleProgram bp = battleProgram;

					try
					{
						// Then the reward energy is added and energy is kept between 0 and power.
						stats.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_ENERGY, bp.battleReward.energy));
						originalBird.currentPower += battleProgram.battleReward.energy;

						if (originalBird.currentPower > originalBird.power)
						{
							originalBird.currentPower = originalBird.power;
						}

						// The clamp keeps energy at 0 or more after the delta and the reward.
						if (originalBird.currentPower < 0)
						{
							originalBird.currentPower = 0;
						}
					}
					catch (Exception e)
					{
						MM_Server.DebugManager.LogError(e.ToString());
						throw;
					}
				}

				if (setWinnerHealth)
				{
					// Damage is maxHealth minus currentHealth of the battle bird: 100 and 70
					// subtract 30 from the stored health.
					stats.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_CURRENT_HEALTH, -(winnerBird.maxHealth - winnerBird.currentHealth)));
					// Health is then kept between 0 and maxHealth.
					originalBird.currentHealth -= (winnerBird.maxHealth - winnerBird.currentHealth);

					if (originalBird.currentHealth > originalBird.maxHealth)
					{
						originalBird.currentHealth = originalBird.maxHealth;
					}

					if (originalBird.currentHealth < 0)
					{
						originalBird.currentHealth = 0;
					}
				}
			});

			return b;
		}

		/// <summary>
		/// This method set looser player Bird from incoming data. Need for set correct health and power.
		/// Return changed bird.
		/// </summary>
		/// <param name="player"></param>
		/// <param name="looserBird"></param>
		/// <param name="battleProgramm"></param>
		/// <param name="stats"></param>
		/// <param name="setLooserPower"></param>
		/// <param name="setLooserHealth"></param>
		public Bird SetLooserStats(NetPlayer player, Bird looserBird, BattleProgram battleProgramm, List<StatsBirdData> stats, bool setLooserPower = true, bool setLooserHealth = true)
		{
			// Same as SetWinnerStats but without the reward energy: energy goes to the battle's
			// remaining value and health loses the battle's damage.
			Bird b = GetPlayerBirdByType(player, looserBird.birdType, (originalBird) =>
			{
				originalBird.UpdateStats(looserBird, battleProgramm, stats);

				if (setLooserPower)
				{
					//Need compensate current energy for client logic
					stats.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_ENERGY, -(originalBird.currentPower - looserBird.currentPower)));
					// Stored 60 and battle 20 send -40 and leave 20, then energy is kept between 0
					// and power.
					originalBird.currentPower -= (originalBird.currentPower - looserBird.currentPower);

					if (originalBird.currentPower > originalBird.power)
					{
						originalBird.currentPower = originalBird.power;
					}

					if (originalBird.currentPower < 0)
					{
						originalBird.currentPower = 0;
					}
				}

				if (setLooserHealth)
				{
					// Damage is the battle bird's maxHealth minus currentHealth, as for the
					// winner.
					stats.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_CURRENT_HEALTH, -(looserBird.maxHealth - looserBird.currentHealth)));
					originalBird.currentHealth -= (looserBird.maxHealth - looserBird.currentHealth);

					if (originalBird.currentHealth > originalBird.maxHealth)
					{
						originalBird.currentHealth = originalBird.maxHealth;
					}

					if (originalBird.currentHealth < 0)
					{
						originalBird.currentHealth = 0;
					}
				}
			});

			return b;
		}

		/// <summary>
		/// Winning the base-bird fight of colony 3 opens one default skin, chosen by its name, and
		/// sends the skin's index to the client.
		/// </summary>
		private void UnlockSkin(NetPlayer player, int colonyID)
		{
			//if skin not unlocked
			if (colonyID == 3)
			{
				// The skin is looked up by name among the default skins, and its index there is
				// used in the player's skin list.
				for (int i = 0; i < Main.defaultSkins.Count; i++)
				{
					if (Main.defaultSkins[i].name.Equals("CAMO 2"))
					{
						int index = i;
						// OpenSkin works on the player's list at the same index, which
						// GetAllPlayerData keeps aligned with the defaults by padding.
						OpenSkin(player, index);

						NetMsg.SendMsg(NetMsg.MsgType.SERVER_SYNC_DATA, player, player.uniqID,
							Enumerators.DataSyncType.Skin + "┼" + index);

						break;
					}
				}
			}
		}

		#endregion

		#region TIMERS

		/// <summary>
		/// Timer to Start server.
		/// </summary>
		/// <param name="param"></param>
		private void TimerCheckIfServerOffAndRun(object[] param)
		{
			// With the server stopped, StopServer logs and returns because it is not running, and
			// StartServer then replaces the stopped instance with a new one.
			if (!_server.IsRunning)
			{
				// Expects _server to be non-null, as set by Init.
				StopServer();
				StartServer();
			}
		}

		private void TimerToCleanPlayerCode(object[] param)
		{
			// Clears the player's link code after the delay set in On_C_GenerateLinkCode_S;
			// param[0] is the player's uniqID.
			MM_Server.ThreadManager.RunBack(() =>
			{
				// Read before the lock is taken; the object read here is the one saved.
				NetPlayer player = MM_Server.DataBaseManager.GetPlayerByID((string)param[0]);

				if (player != null)
				{
					LockID(player.uniqID, () =>
					{
						// Cleared whatever code the player has at this time.
						player.linkCode = string.Empty;

						//SAVE PLAYER DATA
						MM_Server.DataBaseManager.UpdateInTable<NetPlayer>(DataBaseManager.dbType.MAIN, player);
					});
				}
			}, System.Threading.ThreadPriority.Normal);
		}

		#endregion

		#endregion

		#region EVENTS

		/// <summary>
		/// Raised at the end of StartServer, after the handlers are attached.
		/// </summary>
		public event ServerEvent Event_ServerStart;

		/// <summary>
		/// Raised by StopServer after the socket is stopped and before _server is cleared.
		/// </summary>
		public event ServerEvent Event_ServerStop;

		/// <summary>
		/// Raised from the RunBack callbacks of connect and disconnect, not on the polling thread.
		/// </summary>
		public event ServerEvent Event_ChangeConnectionsCount;


		#endregion
	}
}
