/*
 * Defines one player record that sqlite-net stores as a table row keyed by uniqID, and that NetMsg
 * reads to route messages. List-like data such as connection ids, tournament indexes and ad times
 * is kept as strings produced by Parser, so each fits one column and must be passed through
 * Parser.DeParse to use. The constructors are: an empty one for materializing rows, a copy
 * constructor, a name-only one, and a full one that fills starting defaults, registers the id in
 * IDLock on the server, and clears most account fields for bots.
 */
using System.Collections.Generic;
using LiteNetLib;
using SQLite;

namespace CockFighter
{
    public class NetPlayer
    {
       /// <summary>
       /// The primary key; the full constructor also adds this id to IDLock on the server.
       /// </summary>
       [PrimaryKey]
       public string uniqID { get; set; }
       public string name { get;set; }
       public string androidID { get;set; }
       public string iosID { get;set; }
       public string FBAcc { get;set; }
       /// <summary>
       /// The NetMsg SendMsg overloads that take a NetPlayer return immediately when this is true.
       /// </summary>
       public bool isBot { get;set; }
       public int fc { get;set; }
       public int dollars { get;set; }
       public string birds { get;set; }
       public int topOverall { get;set; }
       public string fightProgramms { get;set; }
       public string skins { get;set; }
       public string sponsors { get;set; }
       public string globalMessages { get;set; }
       public string friendsIDs { get;set; }
       public string tourn1BirdType { get;set; }
       public string tourn2BirdType { get;set; }
       public string tourn3BirdType { get;set; }
       public string tourn4BirdType { get;set; }
       public string tourn5BirdType { get;set; }
       public string tournIndexes { get;set; }
       public string replenishADTime { get;set; }
       public string trainADTime { get;set; }
       public string dollarsADTime { get;set; }
       public string freeFCADTime { get;set; }
       public string lastPurchasedTime { get;set; }
       public string linkCode { get;set; }
       /// <summary>
       /// Holds serialized ConnectIds, which NetMsg decodes as List&lt;long&gt; and matches against
       /// live peers. A null or empty value means no message reaches this player.
       /// </summary>
       public string listConnections { get; set; }
       public long APCid { get;set; }

       /// <summary>
       /// Leaves every property at its default (null strings, zero numbers, false) so SQLite or
       /// Parser can fill them.
       /// </summary>
       public NetPlayer()
       {

       }

       /// <summary>
       /// Copies every property one by one. The string fields end up referring to the same
       /// immutable strings, so later changes to either object's properties do not affect the
       /// other.
       /// </summary>
       public NetPlayer(NetPlayer player)
       {
          this.uniqID = player.uniqID;
          this.name = player.name;
          this.androidID = player.androidID;
          this.iosID = player.iosID;
          this.FBAcc = player.FBAcc;
          this.isBot = player.isBot;
          this.fc = player.fc;
          this.dollars = player.dollars;
          this.birds = player.birds;
          this.topOverall = player.topOverall;
          this.fightProgramms = player.fightProgramms;
          this.skins = player.skins;
          this.sponsors = player.sponsors;
          this.globalMessages = player.globalMessages;
          this.friendsIDs = player.friendsIDs;
          this.tourn1BirdType = player.tourn1BirdType;
          this.tourn2BirdType = player.tourn2BirdType;
          this.tourn3BirdType = player.tourn3BirdType;
          this.tourn4BirdType = player.tourn4BirdType;
          this.tourn5BirdType = player.tourn5BirdType;
          this.tournIndexes = player.tournIndexes;
          this.replenishADTime = player.replenishADTime;
          this.trainADTime = player.trainADTime;
          this.dollarsADTime = player.dollarsADTime;
          this.freeFCADTime = player.freeFCADTime;
          this.lastPurchasedTime = player.lastPurchasedTime;
          this.linkCode = player.linkCode;
          this.listConnections = player.listConnections;
          this.APCid = player.APCid;
       }

       public NetPlayer(string name)
        {
            this.name = name;
        }

       /// <summary>
       /// Builds a new account with starting values. The uniqID is added to IDLock on the server
       /// before any field is set, and this happens for bots too.
       /// </summary>
       public NetPlayer(string uniqID, string name, string androidID, string iosID, bool isBot, NetPeer peer = null)
       {
            if (Main.IsServer)
            {
                Server.MM_Server.NetworkManager.IDLock.Add(uniqID, new object());
            }
            this.uniqID = uniqID;
            this.name = name;
            this.androidID = androidID;
            this.iosID = iosID;
            this.FBAcc = string.Empty;
            this.isBot = isBot;
            this.fc = 0;
            this.dollars = 0;
            this.birds = string.Empty;
            this.topOverall = 0;
            this.fightProgramms = string.Empty;
            this.skins = string.Empty;
            this.sponsors = string.Empty;
            this.globalMessages = string.Empty;
            this.friendsIDs = string.Empty;
            this.tourn1BirdType = string.Empty;
            this.tourn2BirdType = string.Empty;
            this.tourn3BirdType = string.Empty;
            this.tourn4BirdType = string.Empty;
            this.tourn5BirdType = string.Empty;
            // Five -1 entries, one per tournament slot, matching the five tournNBirdType fields.
            this.tournIndexes = Parser.Parse(new List<int> { -1, -1, -1, -1, -1 });
            // One list of ten "0" strings is serialized twice below, giving replenishADTime and
            // dollarsADTime the same starting text.
            List<string> timesl10 = new List<string>();
            timesl10.Add("0");
            timesl10.Add("0");
            timesl10.Add("0");
            timesl10.Add("0");
            timesl10.Add("0");
            timesl10.Add("0");
            timesl10.Add("0");
            timesl10.Add("0");
            timesl10.Add("0");
            timesl10.Add("0");
            this.replenishADTime = Parser.Parse(timesl10);
            List<string> timesl3 = new List<string>();
            timesl3.Add("0");
            timesl3.Add("0");
            timesl3.Add("0");
            this.trainADTime = Parser.Parse(timesl3);
            this.dollarsADTime = Parser.Parse(timesl10);
            // A default DateTime has 0 ticks, so this stores "0".
            this.freeFCADTime = new System.DateTime().Ticks.ToString();
            this.lastPurchasedTime = new System.DateTime().Ticks.ToString();
            this.linkCode = string.Empty;
            // Without a peer, listConnections stays null and the player cannot be reached until a
            // connection is recorded.
            if (peer != null)
            {
                this.listConnections = Parser.Parse(new List<long> { peer.ConnectId });
            }
            this.APCid = -1;
            // For bots, most account fields are set back to null. listConnections holds a
            // List<string> with the bot's own uniqID instead of ConnectIds, and NetMsg returns for
            // bots before it would decode that as List<long>.
            if (isBot)
            {
                this.androidID = null;
                this.iosID = null;
                this.FBAcc = null;
                this.tourn1BirdType = null;
                this.tourn2BirdType = null;
                this.tourn3BirdType = null;
                this.tourn4BirdType = null;
                this.tourn5BirdType = null;
                this.tournIndexes = null;
                this.trainADTime = null;
                this.replenishADTime = null;
                this.dollarsADTime = null;
                this.freeFCADTime = null;
                this.lastPurchasedTime = null;
                this.linkCode = null;
                List<string> listIDs = new List<string> { this.uniqID };
                this.listConnections = Parser.Parse(listIDs);
            }
        }
    }
}
