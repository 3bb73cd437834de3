/*
 * Stores server game data in three SQLite files (main, colonies and messages), each paired with
 * its own lock object chosen through the dbType enum. Every read or write goes through Run, which
 * opens a new connection to the chosen file, takes that file's lock, runs a lambda against the
 * connection, and logs and swallows any exception the lambda throws. Readers keep their result in
 * a local that the lambda overwrites, so when a query fails they return whatever that local held
 * before the call. Init creates the tables and seeds the support counter row that
 * GetSupportMessagesCounter reads.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SQLite;

namespace CockFighter.Server
{ 
    public class DataBaseManager : IDataBaseManager, IService
    {
        /// <summary>
        /// Selects both the file path in GetDB and the lock object in Lock, so a value added here
        /// needs a case in both switches.
        /// </summary>
        public enum dbType
        {
            MAIN = 0,
            COLONIES,
            MESSAGES
        }

        /// <summary>
        /// Full file paths, set once in the constructor; each database is a separate file with its
        /// own lock, so work on different files does not block each other.
        /// </summary>
        private string _mainDB;
        private string _coloniesDB;
        private string _messagesDB;

        private object _lockMain = new object();
        private object _lockColonies = new object();
        private object _lockMessages = new object();

        public DataBaseManager ()
        {
            // All three files live directly under Application.dataPath, which Init creates before
            // making any table.
            _mainDB = Application.dataPath+"/mainDB.bytes";
            _coloniesDB  = Application.dataPath+"/coloniesDB.bytes";
            _messagesDB  = Application.dataPath+"/messagesDB.bytes";
        }

        /// <summary>
        /// Maps the enum to its file path; a value with no case gets string.Empty.
        /// </summary>
        private string GetDB(dbType dbType)
        {
            string db = string.Empty;

            switch (dbType)
            {
                case dbType.MAIN:
                    db = _mainDB;
                    break;
                case dbType.COLONIES:
                    db = _coloniesDB;
                    break;
                case dbType.MESSAGES:
                    db = _messagesDB;
                    break;
            }

            return db;
        }

        /// <summary>
        /// Hands out the same object that Run locks on for that database, so code locking on it is
        /// serialized with every Run call on the same file.
        /// </summary>
        public object Lock(dbType dbType)
        {
            object rLock = null;

            switch (dbType)
            {
                case dbType.MAIN:
                    rLock = _lockMain;
                    break;
                case dbType.COLONIES:
                    rLock = _lockColonies;
                    break;
                case dbType.MESSAGES:
                    rLock = _lockMessages;
                    break;
            }

            return rLock;
        }

        // IService

        public void Init()
        {
            // First start: no DB ships, so make the tables (kept if present) and the support-counter row.
            System.IO.Directory.CreateDirectory(Application.dataPath);
            CreateTable<NetPlayer>(dbType.MAIN);
            CreateTable<SupportMessagesCounter>(dbType.MAIN);
            CreateTable<NetTitles>(dbType.COLONIES);
            CreateTable<NetCash>(dbType.COLONIES);
            CreateTable<NetColony>(dbType.COLONIES);
            CreateTable<NetChat>(dbType.MESSAGES);
            // Seeds the single row with counter = 1 and value = 0 only when the table is empty, so
            // restarts keep the running count.
            if (GetTableCount<SupportMessagesCounter>(dbType.MAIN) == 0)
                InsertInTable(dbType.MAIN, new SupportMessagesCounter { counter = 1, value = 0 });
        }

        /// <summary>
        /// Part of IService with nothing to do per tick; all database work happens on demand.
        /// </summary>
        public void Update()
        {
        }

        public void FixedUpdate()
        {
        }


        // Tables

        private void Run(dbType dbType, Action<SQLiteConnection> action)
        {
            // A new connection is opened for every call and disposed by the using block, so no
            // connection is shared between calls or threads.
            using (var db = new SQLiteConnection(GetDB(dbType), false))
            {
                MM_Server.DebugManager.Log("Try lock DB");

                // The connection is opened before the lock is taken, but the lambda and the close
                // both run while the lock is held, so only one action per database file runs at a
                // time in this instance.
                lock (Lock(dbType))
                {
                    try
                    {
                        action(db);
                    }
                    catch (Exception err)
                    {
                        // The exception is logged and not rethrown, so callers cannot tell a
                        // failed action from an empty result except by the default values they set
                        // beforehand.
                        MM_Server.DebugManager.Log("ERROR: " + err);
                    }
                    finally
                    {
                    }
                    
                    db.Close ();
                    MM_Server.DebugManager.Log("Release DB");
                }
            }
        }

        public void CreateTable<T>(dbType dbType) where T : new()
        {
            Run(dbType, (db) => { db.CreateTable<T>(); });
        }

        public int GetTableCount<T>(dbType dbType) where T : new()
        {
            int count = -1;
            // If counting fails, the exception is swallowed and the method returns -1, which
            // callers can tell apart from a real count of zero.
            Run(dbType, (db) => { count = db.Table<T>().Count(); });
            return count;
        }

        public void CleanPlayersConnectionsData()
        {
            // The players are read in a separate Run call, so the MAIN lock is released between
            // reading and writing.
            var players = GetHumanPlayersFromTable();

            Run(dbType.MAIN, (db) =>
                {
                    if(players.Count > 0)
                    {
                        foreach(var player in players)
                        {
                            // Resets connection state for each human player: APCid becomes -1 and
                            // the connection list becomes null, then every changed row is written
                            // back in one UpdateAll.
                            player.APCid = -1;
                            player.listConnections = null;
                        }

                        db.UpdateAll(players);
                    }
                }
            );
        }

        public bool IsTableContain<T>(dbType dbType, string column, object value) where T : new()
        {
            List<T> temp = new List<T>();

            // The table name is the last dot-separated segment of the full type name, for example
            // "A.B.NetColony" gives NetColony.
            string[] parts = typeof(T).ToString().Split('.'); // for deal with namespace
            // The column name is placed inside brackets in the SQL text, while the value is bound
            // as a parameter; value must be non-null because ToString is called on it.
            string request = "SELECT * FROM "+ parts[parts.Length-1] + " WHERE ([" + column + "]=?)";
            object[] args = new object[] { value.ToString() };

            Run(dbType, (db) => { temp = db.Query<T>(request, args); });

            return (temp.Count > 0) ? true : false;
        }

        public List<T> GetAllFromTable<T>(dbType dbType) where T : new()
        {
            List<T> data = new List<T>();

            Run(dbType, (db) => { data = db.Table<T>().ToList(); });

            return data;
        }

        public T GetFromTable<T>(dbType dbType, string[] columsNames, object[] conditionValues = null) where T : new()
        {
            T data = default(T);

            string[] parts = typeof(T).ToString().Split('.'); // for deal with namespace
            // Here the table name is the second dot-separated segment of the full type name; each
            // column adds a "([col] = ?)" clause joined by AND, so two columns give "([a] = ?) AND
            // ([b] = ?)".
            string request = "SELECT * FROM " + parts[1] + " WHERE ";
            List<object> args = new List<object>();

            for(int i = 0; i < columsNames.Length; i ++)
            {
                request += "([" + columsNames[i] + "] = ?)";
                // conditionValues must have at least as many entries as columsNames, and every
                // value is bound as its string form.
                args.Add(conditionValues[i].ToString());

                if (i < columsNames.Length - 1)
                {
                    request += " AND ";
                }
            }

            List<T> temp = new List<T>();

            Run(dbType, (db) => { temp = db.Query<T>(request, args.ToArray()); });

            if (temp.Count > 0)
            {
                // Only the first matching row is returned; with no match the result is default(T),
                // which is null for a class.
                data = temp[0];
            }

            return data;
        }

        public List<T> GetListFromTable<T>(dbType dbType, string[] columsNames, object[] conditionValues = null) where T : new()
        {
            List<T> data = new List<T>();

            string[] parts = typeof(T).ToString().Split('.'); // for deal with namespace
            string request = string.Empty;
            List<object> args = new List<object>();

            // With null conditionValues the names in columsNames become the select list over every
            // row, for example {"uniqID","name"} gives "SELECT uniqID,name FROM X"; properties not
            // selected keep their defaults in the returned objects.
            if (conditionValues == null)
            {            
                request = "SELECT ";
                
                for(int i = 0; i < columsNames.Length; i ++)
                {
                    if(i < columsNames.Length - 1)
                    {
                        request += columsNames[i] + ",";
                    }
                    else
                    {
                        request += columsNames[i];
                    }
                }

                request += " FROM " + parts[1];
            }
            else
            {
                // With conditionValues, the columns become AND-joined equality filters exactly as
                // in GetFromTable, and every column is returned.
                request = "SELECT * FROM " + parts[1] + " WHERE ";

                for(int i = 0; i < columsNames.Length; i ++)
                {
                    request += "([" + columsNames[i] + "] = ?)";
                    args.Add(conditionValues[i].ToString());

                    if (i < columsNames.Length - 1)
                    {
                        request += " AND ";
                    }
                }
            }

            Run(dbType, (db) => { data = db.Query<T>(request, args.ToArray()); });
         
            return data;
        }


        public List<NetPlayer> GetPlayersByIDs(List<string> ids)
        {
            // An empty id list returns a new empty list without touching the database.
            if(ids.Count <= 0) return new List<NetPlayer>();

            string request = string.Empty;
            List<object> args = new List<object>();

            string[] parts = typeof(NetPlayer).ToString().Split('.'); // for deal with namespace
            request = "SELECT * FROM " + parts[1] + " WHERE ";
            
            for(int i = 0; i < ids.Count; i ++)
            {
                request += "([uniqID] = ?)";
                // Each id becomes one OR-joined "([uniqID] = ?)" clause, and a null id is bound as
                // an empty string.
                args.Add(ids[i] ?? string.Empty);

                if (i < ids.Count - 1)
                {
                    request += " OR ";
                }
            }

            List<NetPlayer> data = new List<NetPlayer>();
            
            Run(dbType.MAIN, (db) => { data = db.Query<NetPlayer>(request, args.ToArray()); });

            List<NetPlayer> dataOrderedByID = new List<NetPlayer>();
            
            // Rebuilds the result in the order of ids: for ids {b, a, b} and rows {a, b} the
            // output is {b, a, b}, and ids with no row are skipped.
            for(int i = 0; i < ids.Count; i ++)
            {
                for(int j = 0; j < data.Count; j++)
                {
                    if(string.Equals(ids[i], data[j].uniqID))
                    {
                        dataOrderedByID.Add(data[j]);
                        break;
                    }
                }
            }

            return dataOrderedByID;
        }

        public NetPlayer GetPlayerByID(string id)
        {
            List<NetPlayer> data = new List<NetPlayer>();

            string[] parts = typeof(NetPlayer).ToString().Split('.'); // for deal with namespace
            string request = "SELECT * FROM " + parts[1] + " WHERE ([uniqID] = ?)";
            object[] args = new object[] { id ?? string.Empty };

            Run(dbType.MAIN, (db) => { data = db.Query<NetPlayer>(request, args); });

            if(data.Count == 0)
            {
                // Returns null rather than an empty object when no player has this uniqID.
                return null;
            }

            return data[0];
        }

        public List<NetPlayer> GetPlayersByNameOrId(string nameOrID)
        {
            List<NetPlayer> data = new List<NetPlayer>();
            
            string request = string.Empty;

            // Matches name or uniqID case-insensitively with the same argument bound twice, so one
            // string can find players either way.
            request = "SELECT * FROM NetPlayer WHERE name = ? COLLATE NOCASE OR uniqID = ? COLLATE NOCASE";
            object[] args = new object[] { nameOrID ?? string.Empty, nameOrID ?? string.Empty };
            
            Run(dbType.MAIN, (db) => { data = db.Query<NetPlayer>(request, args); });
         
            return data;
        }

        public NetTitles GetTitlesHolders(string id)
        {
            List<NetTitles> data = new List<NetTitles>();

            string[] parts = typeof(NetTitles).ToString().Split('.'); // for deal with namespace
            string request = "SELECT * FROM " + parts[1] + " WHERE uniqID = ?";
            object[] args = new object[] { id ?? string.Empty };

            Run(dbType.COLONIES, (db) => { data = db.Query<NetTitles>(request, args); });

            // Returns null when the player has no titles row.
            if(data.Count == 0) return null;

            return data[0];
        }

        public List<string> GetPlayersIDsWhoHadThoseTitleHolder(string holderID, int colonyID, int titleID)
        {
            List<NetTitles> data = new List<NetTitles>();
            
            //https://stackoverflow.com/questions/14896093/sqlite-query-to-match-a-string-in-comma-separated-list

            string request = "SELECT uniqID FROM NetTitles WHERE instr(c" + (colonyID + 1) + "t" + (titleID + 1) + ", ?) AND uniqID != ?";
            // instr is non-zero when holderID occurs anywhere in that column's text; the second
            // argument excludes the holder's own row.
            object[] args = new object[] { holderID ?? string.Empty, holderID ?? string.Empty };
         
            Run(dbType.COLONIES, (db) => { data = db.Query<NetTitles>(request, args); });
            
            // Returns null rather than an empty list when nothing matches; only uniqID is
            // selected, so only that field is set on each row.
            if(data.Count == 0) return null;
            
            List<string> ids = new List<string>();

            for(int j = 0; j < data.Count; j ++)
            {
                ids.Add(data[j].uniqID);
            }

            return ids;
        }

        public List<NetPlayer> GetHumanPlayersFromTable()
        {
            List<NetPlayer> temp = new List<NetPlayer>();
            
            Run(dbType.MAIN, (db) => { temp = db.Query<NetPlayer>("SELECT * FROM NetPlayer WHERE isBot = 0"); });
            
            return temp;
        }

        public List<PlayerLight> GetPotentialOpponents(int colonyIndex, int titleIndex)
        {
            List<NetTitles> data = new List<NetTitles>();
            
            // The column is built from 1-based indices, e.g. colonyIndex 0 and titleIndex 2 read
            // c1t3; rows whose column contains their own uniqID are picked in random order, at
            // most 1000.
            Run(dbType.COLONIES, (db) => { data = db.Query<NetTitles>("SELECT c" + (colonyIndex+1).ToString() + "t" + (titleIndex+1).ToString() +" FROM NetTitles WHERE instr(c" + (colonyIndex+1).ToString() + "t" + (titleIndex+1).ToString() + ", uniqID) ORDER BY random() LIMIT 1000"); });
            
            if(data.Count == 0) return null;
            
            List<PlayerLight> players = new List<PlayerLight>();
            
            for(int j = 0; j < data.Count; j ++)
            {
                // Only the title column is selected, and each row is turned into a PlayerLight
                // through GetHolder with the same indices; no rows gives null.
                players.Add(data[j].GetHolder(colonyIndex, titleIndex));
            }
            
            return players;
        }

        public NetCash GetCashTimes(string id)
        {
            List<NetCash> data = new List<NetCash>();
            
            string[] parts = typeof(NetCash).ToString().Split('.'); // for deal with namespace
            string request = "SELECT * FROM " + parts[1] + " WHERE uniqID = ?";
            object[] args = new object[] { id ?? string.Empty };
            
            Run(dbType.COLONIES, (db) => { data = db.Query<NetCash>(request, args); });
            
            if(data.Count == 0) return null;
            
            return data[0];
        }

        public int GetSupportMessagesCounter()
        {
            List<SupportMessagesCounter> counter = new List<SupportMessagesCounter>();
            
            Run(dbType.MAIN, (db) =>
                {
                    // Reading, incrementing and writing happen inside one Run call under the MAIN
                    // lock, so concurrent callers through this instance each get a different
                    // value; after Init seeds value 0, the first call returns 1.
                    counter = db.Query<SupportMessagesCounter>("SELECT * FROM SupportMessagesCounter WHERE counter = 1 LIMIT 1");
                    counter[0].value ++;
                    
                    db.UpdateAll(counter);
                }
            );
            
            
            return counter[0].value;
        }


        public void InsertInTable<T>(dbType dbType, T data)
        {
            // Each write wrapper opens its own connection and takes the lock for one library call,
            // so several calls in a row are not one transaction.
            Run(dbType, (db) => { db.Insert(data); });
        }

        public void InsertListInTable<T>(dbType dbType, List<T> data)
        {
            Run(dbType, (db) => { db.InsertAll(data); });
        }

        public void UpdateInTable<T>(dbType dbType, T data)
        {
            // Update and Delete find the row through the primary key of T, so data must carry the
            // key of an existing row.
            Run(dbType, (db) => { db.Update(data); });
        }

        public void UpdateListInTable<T>(dbType dbType, List<T> data)
        {
            Run(dbType, (db) => { db.UpdateAll(data); });
        }

        public void DeleteInTable<T>(dbType dbType, T data)
        {
            Run(dbType, (db) => { db.Delete(data); });
        }

        public void DeleteAllInTable<T>(dbType dbType) where T : new()
        {
            // Removes every row of T's table but keeps the table itself.
            Run(dbType, (db) => { db.DeleteAll<T>(); });
        }
    }
        
}
