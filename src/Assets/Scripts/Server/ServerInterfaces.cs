/*
 * Declares the service contracts that server code reaches through MM_Server: background and
 * main-thread work, a UI stub, database table access, ID and opponent data, and the network server
 * with its player, bird and title updates. ColoniesManager shows the usual chain: it fetches rows
 * through IDataBaseManager, makes IDs and bots through IDataManager, looks up birds through
 * INetworkManager, and runs colony rounds through IThreadManager. The static using of
 * DataBaseManager lets dbType be written bare in the signatures.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using LiteNetLib;
using static CockFighter.Server.DataBaseManager;

namespace CockFighter.Server
{
    /// <summary>
    /// Takes no arguments, so handlers of the start, stop and connection-count events must read any
    /// state they need, such as GetConnectionsCount, themselves.
    /// </summary>
    public delegate void ServerEvent();

    public interface IThreadManager : IService
    {
        /// <summary>
        /// ColoniesManager.Update passes a colony round here so it runs off the update loop. The
        /// action then takes the CalcStart lock itself, so work queued here has to do its own
        /// locking.
        /// </summary>
        void RunBack(Action action, ThreadPriority priority = ThreadPriority.Normal);
        void RunMain(Action action);
    }

    public interface IUIManager : IService
    {
    }

    public interface IDataBaseManager : IService
    {
        object Lock(dbType dbType);
        void CleanPlayersConnectionsData();
        bool IsTableContain<T>(dbType dbType, string column, object value) where T : new();
        /// <summary>
        /// The new() constraint lets an implementation build one T per row. ColoniesManager loads
        /// every NetColony row this way and then matches them by name.
        /// </summary>
        List<T> GetAllFromTable<T>(dbType dbType) where T : new();
        T GetFromTable<T>(dbType dbType, string[] columsNames, object[] conditionValues = null) where T : new();
        /// <summary>
        /// Column names and condition values are parallel arrays. For example, {"isBot"} with {1}
        /// is how ColoniesManager fetches the bot players.
        /// </summary>
        List<T> GetListFromTable<T>(dbType dbType, string[] columsNames, object[] conditionValues = null) where T : new();
        NetCash GetCashTimes(string id);
        NetPlayer GetPlayerByID(string id);
        List<NetPlayer> GetPlayersByIDs(List<string> ids);
        List<NetPlayer> GetPlayersByNameOrId(string nameOrID);
        List<string> GetPlayersIDsWhoHadThoseTitleHolder(string holderID, int colonyID, int titleID);
        List<PlayerLight> GetPotentialOpponents(int colonyIndex, int titleIndex);
        int GetSupportMessagesCounter();
        NetTitles GetTitlesHolders(string id);
        void InsertInTable<T>(dbType dbType, T data);
        void InsertListInTable<T>(dbType dbType, List<T> data);
        void UpdateInTable<T>(dbType dbType, T data);
        void UpdateListInTable<T>(dbType dbType, List<T> data);
        void DeleteInTable<T>(dbType dbType, T data);
    }

    public interface IDataManager : IService
    {
        List<FightProgramm> GetDefaultsProgramms { get; }
        Dictionary<DataManager.msgTitle, string> GetMessagesTitles { get; }
        /// <summary>
        /// Called on a freshly constructed bot before it is inserted into the MAIN table.
        /// </summary>
        void BotRandomizer(NetPlayer bot);
        /// <summary>
        /// ColoniesManager calls this with lowercase on, the MAIN table, the "uniqID" field and
        /// length 7, and inserts each bot before asking for the next ID.
        /// </summary>
        string CreateUniqueID<T>(bool isLowerCase, DataBaseManager.dbType dbType, string idField, int lenght = 0) where T : new();
        string CreateUniqueID(bool isLowerCase, List<string> ids = null, int lenght = 0);
        PlayerLight FindOpponentByOverall(int overall, int colonyID, int titleID, PlayerLight oldOpponent = null);
        Dictionary<int, List<PlayerLight>> FindOpponentsByOverall(NetPlayer player);
    }

    public interface INetworkManager : IService
    {
        Dictionary<string, object> IDLock { get; }
        NetManager GetServer { get; }
        int GetConnectionsCount { get; }
        event ServerEvent Event_ServerStart;
        event ServerEvent Event_ServerStop;
        event ServerEvent Event_ChangeConnectionsCount;
        void StopServer();
        bool LockID(string ID, Action action);
        void AddGlobalMessage(NetPlayer player, GlobalMessage newMessage, Enumerators.GlobalMessageType msgType);
        void AddSponsorCard(NetPlayer player, BattleProgram battleProgram);
        void AddSponsorCardReward(NetPlayer player, BattleProgram battleProgram, List<StatsBirdData> stats, bool addBPsponsorReward = false);
        List<Bird> CheckResult(BattleProgram battleProgram);
        Bird SetWinnerStats(NetPlayer player, Bird winnerBird, BattleProgram battleProgram, List<StatsBirdData> stats, bool setWinnerPower = true, bool setWinnerHealth = true);
        Bird SetLooserStats(NetPlayer player, Bird looserBird, BattleProgram battleProgramm, List<StatsBirdData> stats, bool setLooserPower = true, bool setLooserHealth = true);
        void BirdGlobalUpdate(ref NetPlayer player, Bird updatedBird, List<StatsBirdData> stats, Action onFindAction = null);
        void ChangePlayerCashTime(string playerID, int colonyID, int titleID, string newTime);
        void ChangePlayerTitle(string playerID, int colonyID, int tytleID, PlayerLight titleHolder);
        void ChangePlayerTitle(string playerID, int colonyID, int tytleID, string titleHolderJSON);
        /// <summary>
        /// EnterTournament treats a null result as the player having no such bird, and also rejects
        /// a bird whose isReserved is not NONE.
        /// </summary>
        Bird GetPlayerBirdByType(NetPlayer player, Enumerators.BirdType birdType, Action<Bird> onFindAction = null);
    }
}
