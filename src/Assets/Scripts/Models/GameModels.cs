/*
 * Plain serializable records the client keeps about players, colonies, titles, tournaments and
 * chats, plus one server database row. Only Colony holds logic. Its numbered constructor names the
 * colony from Main.colonyNames and builds TITLES_COUNT titles, each priced from the
 * Main.titlesIncome table. ResetIncome reapplies that table to titles that already exist. Both
 * read the table through GetTitleIncome, which turns any out-of-range index into zero income
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CockFighter
{
    /// <summary>A player as others see him: a title holder, an opponent, a tournament holder.</summary>
    [Serializable]
    public class PlayerLight
    {
        public string playerName;
        public string uniqID;
        public Bird holdingBirdExemplar;
        public int wager;

        public PlayerLight() { }

        /// <summary>
        /// wager is optional and stays 0 when the caller leaves it out.
        /// </summary>
        public PlayerLight(string playerName, string uniqID, Bird holdingBirdExemplar, int wager = 0)
        {
            this.playerName = playerName;
            this.uniqID = uniqID;
            this.holdingBirdExemplar = holdingBirdExemplar;
            this.wager = wager;
        }
    }

    /// <summary>One colony's championship: 8 rounds of standings (128, 64, ... 1 players).</summary>
    [Serializable]
    public class Tournament
    {
        public string uniqID;
        public int index;
        public PlayerLight holder;
        public DateTime holderHoldingTime;
        public int holderCounter;
        public PlayerLight challenger;
        public TournStandingPlayer[][] standings;
        // "<uniqID>╫<12 comma-separated bids>"
        public List<string> bidders;
        // 1-based: standings[round - 1] is the current round.
        public int round = 1;
        public bool isContainHumans;

        /// <summary>
        /// bidders starts as an empty list so a new tournament can take bids without a null check,
        /// and round already starts at 1, pointing at standings[0].
        /// </summary>
        public Tournament()
        {
            bidders = new List<string>();
        }
    }

    /// <summary>A bird standing in a tournament round.</summary>
    [Serializable]
    public class TournStandingPlayer
    {
        public string playerID;
        public string playerName;
        public Enumerators.BirdType standBirdType;
        public int birdWins;
        public int birdLoose;
        public int draw;
        // -1 left the tournament, 0 lost, 1 won / still in.
        public int isWin;
        public int lvl;
        public int speed;
        public int power;
        public int endurance;
        public int accuracy;
        public int kos;
        public int headTargeting;
        public int bodyTargeting;
        public Color32 primatyColor;
        public Color32 secondaryColor;
        public int skin;
        public string birdname;
        public int currentHP;

        public TournStandingPlayer() { }

        /// <summary>
        /// Copies each argument into the field of the same name. The parameters follow the field
        /// order, so callers must pass the stats, colors and skin positionally in exactly that
        /// order.
        /// </summary>
        public TournStandingPlayer(string playerID, string playerName, Enumerators.BirdType standBirdType, int birdWins,
            int birdLoose, int draw, int isWin, int lvl, int speed, int power, int endurance, int accuracy, int kos,
            int headTargeting, int bodyTargeting, Color32 primatyColor, Color32 secondaryColor, int skin,
            string birdname, int currentHP)
        {
            this.playerID = playerID;
            this.playerName = playerName;
            this.standBirdType = standBirdType;
            this.birdWins = birdWins;
            this.birdLoose = birdLoose;
            this.draw = draw;
            this.isWin = isWin;
            this.lvl = lvl;
            this.speed = speed;
            this.power = power;
            this.endurance = endurance;
            this.accuracy = accuracy;
            this.kos = kos;
            this.headTargeting = headTargeting;
            this.bodyTargeting = bodyTargeting;
            this.primatyColor = primatyColor;
            this.secondaryColor = secondaryColor;
            this.skin = skin;
            this.birdname = birdname;
            this.currentHP = currentHP;
        }
    }

    /// <summary>One of a colony's titles: its holder and the income it pays into its bank.</summary>
    [Serializable]
    public class Title
    {
        public PlayerLight titleHolder;
        public int colonyId;
        // Dollars per hour.
        public float income;
        // Collected income, capped at a day's income.
        public float cashBank;
        public bool isWagerAccepted;
        public DateTime lastCalculatedTime;

        public Title() { }

        /// <summary>
        /// This constructor sets only colonyId and income, so a fresh title has a null titleHolder,
        /// an empty cashBank of 0 and isWagerAccepted false.
        /// </summary>
        public Title(int colonyId, float income)
        {
            this.colonyId = colonyId;
            this.income = income;
        }
    }

    /// <summary>A colony as the client keeps it (the server's engine is NetColony).</summary>
    [Serializable]
    public class Colony
    {
        /// <summary>
        /// Colony(int) always creates this many titles, whereas ResetIncome walks whatever length
        /// titles already has.
        /// </summary>
        public const int TITLES_COUNT = 10;

        public string name;
        public Bird boss;
        public bool isBossDefeated;
        public List<NetPlayer> botList;
        public List<Bird> birdsList;
        public Title[] titles;
        public Tournament tournament;
        public int tournametCashID;
        public DateTime nextRoundStartTime;
        public Wager tournamentWager;
        public PlayerLight tournamentOpponent;
        public Bird reservedTournamentBird;

        /// <summary>
        /// This empty constructor gives an empty titles array and leaves tournamentWager null,
        /// unlike Colony(int). ResetIncome on such a colony changes nothing because it loops over
        /// zero titles.
        /// </summary>
        public Colony()
        {
            botList = new List<NetPlayer>();
            birdsList = new List<Bird>();
            titles = new Title[0];
        }

        public Colony(int index)
        {
            // The index doubles as the colony's TitlesColorType. The name comes from
            // Main.colonyNames, or else from the enum value's own ToString, which for a number
            // outside the enum is just that number.
            Enumerators.TitlesColorType color = (Enumerators.TitlesColorType)index;
            name = Main.colonyNames.ContainsKey(color) ? Main.colonyNames[color] : color.ToString();
            botList = new List<NetPlayer>();
            birdsList = new List<Bird>();
            tournamentWager = new Wager();

            // For example, index 2 gives titles[0] to titles[9], each with colonyId 2 and income
            // Main.titlesIncome[2, i], or 0 for any i past the table's second dimension.
            titles = new Title[TITLES_COUNT];
            for (int i = 0; i < titles.Length; i++)
            {
                titles[i] = new Title(index, GetTitleIncome(index, i));
            }
        }

        /// <summary>Puts every title's income back to the table's value for this colony.</summary>
        public void ResetIncome(int colonyIndex)
        {
            // A null titles array is left null rather than rebuilt.
            if (titles == null)
            {
                return;
            }
            for (int i = 0; i < titles.Length; i++)
            {
                // A missing title is filled with an empty one, so its holder stays null. Existing
                // titles keep their holder, bank, wager flag and time; only colonyId and income
                // are rewritten.
                if (titles[i] == null)
                {
                    titles[i] = new Title();
                }
                titles[i].colonyId = colonyIndex;
                titles[i].income = GetTitleIncome(colonyIndex, i);
            }
        }

        static float GetTitleIncome(int colonyIndex, int titleIndex)
        {
            // Both dimensions of the table are checked, so a negative or too large index yields 0,
            // for example colonyIndex -1, or titleIndex equal to GetLength(1).
            if (colonyIndex < 0 || colonyIndex >= Main.titlesIncome.GetLength(0)
                || titleIndex < 0 || titleIndex >= Main.titlesIncome.GetLength(1))
            {
                return 0;
            }
            return Main.titlesIncome[colonyIndex, titleIndex];
        }
    }

    [Serializable]
    public class Skin
    {
        public string name;
        public Enumerators.SkinType skinType;

        public Skin() { }
    }

    /// <summary>A chat between two players (the wire/DB form is NetChat, whose messages are a parsed List&lt;ChatMessage&gt;).</summary>
    [Serializable]
    public class Chat
    {
        public string chatUniqId;
        public List<ChatMessage> chatMessage;

        public Chat()
        {
            // Messages start as an empty list so a new chat can be appended to at once.
            chatMessage = new List<ChatMessage>();
        }
    }

    [Serializable]
    public class ChatMessage
    {
        public string msgId;
        public string msg;
        public string senderId;
        public DateTime messageTime;

        public ChatMessage() { }

        /// <summary>
        /// msgId is not set here and stays null until something assigns it.
        /// </summary>
        public ChatMessage(string msg, string senderId, DateTime messageTime)
        {
            this.msg = msg;
            this.senderId = senderId;
            this.messageTime = messageTime;
        }
    }

    /// <summary>A fight's replay record (the fight itself replays from its BattleProgram).</summary>
    [Serializable]
    public class Replay
    {
        public Replay() { }
    }

    /// <summary>Server DB row (sqlite-net): the running number of support e-mails, kept in the row with counter = 1.</summary>
    public class SupportMessagesCounter
    {
        /// <summary>
        /// sqlite-net's PrimaryKey makes counter the key column; value is the column that changes
        /// as the count grows.
        /// </summary>
        [SQLite.PrimaryKey]
        public int counter { get; set; }

        public int value { get; set; }
    }
}
