/*
 * Defines the data types behind game messages and bank services. Seven GlobalMessage subclasses
 * each add their own fields to the shared message header, and several plain holders describe fight
 * invites, results, stats and wagers. NetCash and NetChat are row types keyed by a SQLite primary
 * key. Message constructors pass the six header values to the base constructor and assign their
 * own fields; five of them then call SendMessage when isToSend is true. Wager works out lock
 * states from which of its bet fields are nonzero, and NetCash maps a colony index and a title
 * index onto fifty string properties.
 */
using System;

namespace CockFighter
{
    #region GlobalInviteMessage
    /// <summary>
    /// A challenge between a creator and an opponent, carrying the bird type, title type and index,
    /// the wager and entry fee, a chat id, both players' ids and both birds.
    /// </summary>
    public class GlobalInviteMessage : GlobalMessage
    {
        public Enumerators.BirdType birdType;
        public Enumerators.TitlesColorType titleType;
        public int wager, entryFee;
        public int titleIndex;
        public string chatId;
        public string creatorId;
        public string opponentId;
        public Bird creatorBird;
        public Bird opponentBird;
        /// <summary>
        /// Neither constructor assigns creatorHolder or opponentHolder, so they stay null until a
        /// caller sets them.
        /// </summary>
        public PlayerLight creatorHolder;
        public PlayerLight opponentHolder;

        /// <summary>
        /// Leaves every field at its default: null references and zero numbers and enums. Nothing
        /// is sent.
        /// </summary>
        public GlobalInviteMessage() : base() {}

        /// <summary>
        /// All own fields are assigned before the optional SendMessage call, so an override running
        /// at that point sees a fully populated message. The argument named opponentBoard is stored
        /// in opponentBird.
        /// </summary>
        public GlobalInviteMessage(string messageId, Enumerators.GlobalMessageType type, Enumerators.GlobalMessageStatus status,
                                   DateTime messageDate, string messageTitle, string messageData, Enumerators.BirdType birdType,
                                   Enumerators.TitlesColorType titleType, int titleIndex, int wager, int entryFee, string chatId,
                                   Bird creatorBird, Bird opponentBoard, string creatorId, string opponentId,
                                   bool isToSend = false) :
            base(messageId, type, status, messageDate, messageTitle, messageData)
        {
            this.birdType = birdType;
            this.titleType = titleType;
            this.wager = wager;
            this.entryFee = entryFee;
            this.chatId = chatId;
            this.creatorBird = creatorBird;
            this.opponentBird = opponentBoard;
            this.creatorId = creatorId;
            this.opponentId = opponentId;
            this.titleIndex = titleIndex;

            // isToSend defaults to false, so a plain construction only builds the object.
            if(isToSend)
                SendMessage();
        }

        /// <summary>
        /// Swaps the two bird references, replaces the wager and then sends an update. For example,
        /// with creatorBird A and opponentBird B, one call leaves creatorBird B and opponentBird A,
        /// and a second call restores the first order. creatorId, opponentId, the holders and
        /// entryFee are left as they were.
        /// </summary>
        public void UpdateMessage(int wager) {
            // The old opponent bird is held here so it is not lost when opponentBird is
            // overwritten on the next line.
            Bird curenBird = opponentBird;
            opponentBird = creatorBird;
            creatorBird = curenBird;

            this.wager = wager;

            // Called only after both the swap and the new wager are in place, so the update
            // carries the final state.
            SendUpdateMessage();
        }

        public override void SendMessage() {
            
        }

        public void SendUpdateMessage() {
            
        }
    }
    #endregion

    #region GlobalInviteResult

    /// <summary>
    /// Carries the outcome of an invite: the battle program together with the wager, entry fee and
    /// title type that were at stake.
    /// </summary>
    public class GlobalInviteResult : GlobalMessage
    {
        public BattleProgram battleProgram;
        public int wager, entryFee;
        public Enumerators.TitlesColorType titleType;

        public GlobalInviteResult() : base() {}

        public GlobalInviteResult(string messageId, Enumerators.GlobalMessageType type, Enumerators.GlobalMessageStatus status,
                                   DateTime messageDate, string messageTitle, string messageData, 
                                   BattleProgram battleProgram,
                                   int wager, int entryFee, 
                                   Enumerators.TitlesColorType titleType,
                                   bool isToSend = false) :
            base(messageId, type, status, messageDate, messageTitle, messageData)
        {
            this.battleProgram = battleProgram;
            this.wager = wager;
            this.entryFee = entryFee;
            this.titleType = titleType;

            // As with the invite, the fields are set before this optional send.
            if(isToSend)
                SendMessage();
        }

        public override void SendMessage() {
            
        }
    }

    #endregion

    #region InviteFriendRequest

    /// <summary>
    /// A friend invitation that holds only the sender's id and the opponent's id on top of the
    /// shared header.
    /// </summary>
    public class InviteFriendRequest : GlobalMessage
    {
        public string senderId;
        public string opponentId;

        public InviteFriendRequest() : base() {}

        public InviteFriendRequest(string messageId, Enumerators.GlobalMessageType type, Enumerators.GlobalMessageStatus status, 
                                   DateTime messageDate, string messageTitle, string messageData, 
                                   string senderId, string opponentId, 
                                   bool isToSend = false) :
            base(messageId, type, status, messageDate, messageTitle, messageData)
        {
            this.senderId = senderId;
            this.opponentId = opponentId;

            if(isToSend)
                SendMessage();
        }

        public override void SendMessage() {
           
        }
    }

    #endregion

    #region ShareFightProgrammMessage

    /// <summary>
    /// Shares a FightProgramm with another player, along with the sender's id and display name.
    /// </summary>
    public class ShareFightProgramMessage : GlobalMessage
    {
        public string senderId;
        public string senderName;
        public FightProgramm fightProgram;

        public ShareFightProgramMessage() : base() {}

        public ShareFightProgramMessage(string messageId, Enumerators.GlobalMessageType type, Enumerators.GlobalMessageStatus status, 
                                   DateTime messageDate, string messageTitle, string messageData, 
                                        FightProgramm fightProgram,
                                        string senderId, string senderName, 
                                        bool isToSend = false) :
            base(messageId, type, status, messageDate, messageTitle, messageData)
        {
            this.fightProgram = fightProgram;
            this.senderId = senderId;
            this.senderName = senderName;

            if(isToSend)
                SendMessage();
        }

        public override void SendMessage () {
            
        }
    }

    #endregion

    #region SystemNotificationMessage

    /// <summary>
    /// A notification whose payload sits in data, separate from the base messageData. It has no
    /// isToSend parameter, so building one never triggers a send.
    /// </summary>
    public class SystemNotificationMessage : GlobalMessage
    {
        public string data;

        public SystemNotificationMessage() : base() {}

        public SystemNotificationMessage(string messageId, Enumerators.GlobalMessageType type, Enumerators.GlobalMessageStatus status, 
                                    DateTime messageDate, string messageTitle, string messageData, 
                                    string data) :
            base(messageId, type, status, messageDate, messageTitle, messageData)
        {
            this.data = data;
        }
    }

    #endregion

    #region TournamentWagerResultMessage

    /// <summary>
    /// Reports tournament wager results for a battle program. Like the system notification, its
    /// constructor never sends.
    /// </summary>
    public class TournamentWagerResultMessage : GlobalMessage
    {
        public BattleProgram battleProgramm;
        public int[] wagerArr;
        public bool isCollectReward;

        public TournamentWagerResultMessage() : base() {

        }

        public TournamentWagerResultMessage(string messageId, Enumerators.GlobalMessageType type, Enumerators.GlobalMessageStatus status,
                                            DateTime messageDate, string messageTitle, string messageData,
                                            BattleProgram battleProgramm, int[] wagerArr, bool isCollectReward=false) :
            base(messageId, type, status, messageDate, messageTitle, messageData) {
            this.isCollectReward = isCollectReward;
            this.battleProgramm = battleProgramm;
            // The array reference itself is stored, not a copy, so later changes the caller makes
            // to the array are visible through this message.
            this.wagerArr = wagerArr;
        }
    }

    #endregion

    #region TurnamentRoundResult

    /// <summary>
    /// A round result in a tournament: the invite it belongs to, the battle program, the prize, the
    /// colony, the current round number and when the next round starts.
    /// </summary>
    public class TurnamentRoundResult : GlobalMessage
    {
        public int globalInviteId;
        public int prize;
        public int colonyId;
        public int currentRound;
        public BattleProgram battleProgram;
        /// <summary>
        /// Defaults to DateTime.MinValue when the parameterless constructor is used.
        /// </summary>
        public DateTime timeToNextRound;

        public TurnamentRoundResult() : base() {

        }

        public TurnamentRoundResult(string messageId, Enumerators.GlobalMessageType type, Enumerators.GlobalMessageStatus status,
                                    DateTime messageDate, string messageTitle, string messageData,
                                    int globalInviteId, BattleProgram battleProgram,
                                    int prize, int colonyId,int currentRound,
                                    DateTime timeToNextRound, 
                                    bool isToSend = false) :
            base(messageId, type, status, messageDate, messageTitle, messageData) {
            this.globalInviteId = globalInviteId;
            this.battleProgram = battleProgram;
            this.prize = prize;
            this.colonyId = colonyId;
            this.currentRound = currentRound;
            this.timeToNextRound = timeToNextRound;
            
            if(isToSend)
                SendMessage();
        }

        public override void SendMessage() {
            
        }
    }

    #endregion

    #region Bank services

    #region InviteAFight
    /// <summary>
    /// A plain holder describing a fight invitation. The constructor sets nothing, so the
    /// references start null and entryFee starts at zero.
    /// </summary>
    public class InviteAFight
    {
        public int entryFee;
        public string attackerName;
        public string defenderName;
        public Bird attakerBird;
        public Bird defenderBird;



        public Title titleToRisk;
        public Wager wager;

        public InviteAFight() { }
    }
    #endregion

    #region FightResults
    /// <summary>
    /// Bundles the birds, the wager, the replay and the stats of a finished fight. No field is
    /// filled in here.
    /// </summary>
    public class FightResults
    {
        public Bird attakerBird;
        public Bird defenderBird;

        public Wager wager;

        public Replay replay;

        public FightStats fightStats;

        public FightResults() { }
    }
    #endregion

    #region FightStats
    /// <summary>
    /// Per-fight counters. No code in this type relates the values to each other, so accuracy is
    /// stored as given and not computed from the hit counts.
    /// </summary>
    public class FightStats
    {
        public int accuracy;
        public int KOs;
        public int headTargeting;
        public int headHitsLanded;
        public int bodyTargeting;
        public int bodyHits;

        public int totalHits;
        public int streak;

        public FightStats() { }
    }

    #endregion

    #region Wager
    /// <summary>
    /// Twelve bet amounts: a regular and a big bet for each of win, KO and fight length, for both
    /// the attacker and the defender. All three lock checks below read only the six regular fields;
    /// the big bets never affect them.
    /// </summary>
    public class Wager
    {
        public int betByWinAttackerBird;
        public int betByKOAttackerBird;
        public int betByFightLengthAttackerBird;

        public int betByWinDefenderBird;
        public int betByKODefenderBird;
        public int betByFightLengthDefenderBird;

        public int betBigByWinAttackerBird;
        public int betBigByKOAttackerBird;
        public int betBigByFightLengthAttackerBird;

        public int betBigByWinDefenderBird;
        public int betBigByKODefenderBird;
        public int betBigByFightLengthDefenderBird;

        public Wager() { }

        /// <summary>
        /// Returns true as soon as any one of the six regular bets is nonzero, and false only when
        /// all six are zero. For example, with only betByKODefenderBird = 5 it returns true. With
        /// every regular bet at zero and betBigByWinAttackerBird = 100 it returns false. Negative
        /// amounts count as nonzero.
        /// </summary>
        public bool GetLocked() {
            if(betByWinAttackerBird == 0 &&
                betByKOAttackerBird == 0 &&
                betByFightLengthAttackerBird == 0 &&
                betByWinDefenderBird == 0 &&
                betByKODefenderBird == 0 &&
                betByFightLengthDefenderBird == 0) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true only when all six regular bets are nonzero. For example, five bets set and
        /// betByFightLengthDefenderBird = 0 gives false. A fully locked wager is also locked under
        /// GetLocked, but the reverse does not hold.
        /// </summary>
        public bool GetTotalLocked() {
            if(betByWinAttackerBird == 0 ||
                betByKOAttackerBird == 0 ||
                betByFightLengthAttackerBird == 0 ||
                betByWinDefenderBird == 0 ||
                betByKODefenderBird == 0 ||
                betByFightLengthDefenderBird == 0) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Tells whether one regular bet is set. The index order pairs attacker and defender for
        /// each bet kind: 0 and 1 are win, 2 and 3 are KO, 4 and 5 are fight length, with even
        /// indexes for the attacker and odd for the defender. For example, index 3 with
        /// betByKODefenderBird = 10 returns true.
        /// </summary>
        public bool GetLockedValue(int index) {
            bool result;
            switch(index) {
                case 0:
                    result = ( betByWinAttackerBird == 0 ) ? false : true;
                    break;
                case 1:
                    result = ( betByWinDefenderBird == 0 ) ? false : true;
                    break;
                case 2:
                    result = ( betByKOAttackerBird == 0 ) ? false : true;
                    break;
                case 3:
                    result = ( betByKODefenderBird == 0 ) ? false : true;
                    break;
                case 4:
                    result = ( betByFightLengthAttackerBird == 0 ) ? false : true;
                    break;
                case 5:
                    result = ( betByFightLengthDefenderBird == 0 ) ? false : true;
                    break;
                // Any index outside 0 to 5, including negative values, returns false instead of
                // throwing.
                default:
                    result = false;
                    break;
            }
            return result;
        }
    }
    #endregion

    #region NetCash
    /// <summary>
    /// A row keyed by uniqID that stores one string for each of five colonies times ten titles. The
    /// property cXtY holds colony index X-1 and title index Y-1. For example, colony 2 and title 9
    /// map to c3t10.
    /// </summary>
    public class NetCash {
        /// <summary>
        /// Leaves uniqID and all fifty colony properties null.
        /// </summary>
        public NetCash() { }
        /// <summary>
        /// Stores the id, then the nested loops visit colony 0 to 4 and title 0 to 9, so SetTime
        /// sets each of the fifty properties to string.Empty instead of leaving them null. The loop
        /// bounds match the index ranges that SetTime accepts.
        /// </summary>
        public NetCash( string uniqID) {
            this.uniqID = uniqID;
            for(int i = 0; i < 5; i++) {
                for(int j = 0; j < 10; j++) {
                    SetTime(i,j,string.Empty);
                }
            }
        }

        /// <summary>
        /// uniqID is the primary key column, so its value must be unique per row.
        /// </summary>
        [SQLite.PrimaryKey]
        public string uniqID { get; set; }
        #region Colony1
            /// <summary>
            /// Colony index 0. The four regions below follow the same pattern for colony indexes 1
            /// to 4.
            /// </summary>
            public string c1t1 { get; set; }
            public string c1t2 { get; set; }
            public string c1t3 { get; set; }
            public string c1t4 { get; set; }
            public string c1t5 { get; set; }
            public string c1t6 { get; set; }
            public string c1t7 { get; set; }
            public string c1t8 { get; set; }
            public string c1t9 { get; set; }
            public string c1t10 { get; set; }
        #endregion
        #region Colony2
            public string c2t1 { get; set; }
            public string c2t2 { get; set; }
            public string c2t3 { get; set; }
            public string c2t4 { get; set; }
            public string c2t5 { get; set; }
            public string c2t6 { get; set; }
            public string c2t7 { get; set; }
            public string c2t8 { get; set; }
            public string c2t9 { get; set; }
            public string c2t10 { get; set; }
        #endregion
        #region Colony3
            public string c3t1 { get; set; }
            public string c3t2 { get; set; }
            public string c3t3 { get; set; }
            public string c3t4 { get; set; }
            public string c3t5 { get; set; }
            public string c3t6 { get; set; }
            public string c3t7 { get; set; }
            public string c3t8 { get; set; }
            public string c3t9 { get; set; }
            public string c3t10 { get; set; }
        #endregion
        #region Colony4
            public string c4t1 { get; set; }
            public string c4t2 { get; set; }
            public string c4t3 { get; set; }
            public string c4t4 { get; set; }
            public string c4t5 { get; set; }
            public string c4t6 { get; set; }
            public string c4t7 { get; set; }
            public string c4t8 { get; set; }
            public string c4t9 { get; set; }
            public string c4t10 { get; set; }
        #endregion
        #region Colony5
            public string c5t1 { get; set; }
            public string c5t2 { get; set; }
            public string c5t3 { get; set; }
            public string c5t4 { get; set; }
            public string c5t5 { get; set; }
            public string c5t6 { get; set; }
            public string c5t7 { get; set; }
            public string c5t8 { get; set; }
            public string c5t9 { get; set; }
            public string c5t10 { get; set; }
        #endregion

        /// <summary>
        /// Writes newTime into the property chosen by the two indexes. The outer switch picks the
        /// colony from 0 to 4, and the inner switch picks the title from 0 to 9. For example,
        /// SetTime(0, 4, value) sets c1t5. If either index is out of range, the matching default
        /// case runs and nothing changes, with no error. The string is stored as given, and null is
        /// accepted.
        /// </summary>
        public void SetTime(int colonyID, int tytleID,string newTime) {
            switch(colonyID) {
                case 0: {
                switch(tytleID) {
                    case 0:  c1t1 = newTime; break;
                    case 1:  c1t2 = newTime; break;
                    case 2:  c1t3 = newTime; break;
                    case 3:  c1t4 = newTime; break;
                    case 4:  c1t5 = newTime; break;
                    case 5:  c1t6 = newTime; break;
                    case 6:  c1t7 = newTime; break;
                    case 7:  c1t8 = newTime; break;
                    case 8:  c1t9 = newTime; break;
                    case 9: c1t10 = newTime; break;
                    default:  break;
                }
                    break;
                }
                case 1: {
                switch(tytleID) {
                    case 0:  c2t1 = newTime; break;
                    case 1:  c2t2 = newTime; break;
                    case 2:  c2t3 = newTime; break;
                    case 3:  c2t4 = newTime; break;
                    case 4:  c2t5 = newTime; break;
                    case 5:  c2t6 = newTime; break;
                    case 6:  c2t7 = newTime; break;
                    case 7:  c2t8 = newTime; break;
                    case 8:  c2t9 = newTime; break;
                    case 9: c2t10 = newTime; break;
                    default:  break;
                }
                    break;
                }
                case 2: {
                switch(tytleID) {
                    case 0:  c3t1 = newTime; break;
                    case 1:  c3t2 = newTime; break;
                    case 2:  c3t3 = newTime; break;
                    case 3:  c3t4 = newTime; break;
                    case 4:  c3t5 = newTime; break;
                    case 5:  c3t6 = newTime; break;
                    case 6:  c3t7 = newTime; break;
                    case 7:  c3t8 = newTime; break;
                    case 8:  c3t9 = newTime; break;
                    case 9: c3t10 = newTime; break;
                    default:  break;
                }
                    break;
                }
                case 3: {
                switch(tytleID) {
                    case 0:  c4t1 = newTime; break;
                    case 1:  c4t2 = newTime; break;
                    case 2:  c4t3 = newTime; break;
                    case 3:  c4t4 = newTime; break;
                    case 4:  c4t5 = newTime; break;
                    case 5:  c4t6 = newTime; break;
                    case 6:  c4t7 = newTime; break;
                    case 7:  c4t8 = newTime; break;
                    case 8:  c4t9 = newTime; break;
                    case 9: c4t10 = newTime; break;
                    default:  break;
                }
                    break;
                }
                case 4: {
                switch(tytleID) {
                    case 0:  c5t1 = newTime; break;
                    case 1:  c5t2 = newTime; break;
                    case 2:  c5t3 = newTime; break;
                    case 3:  c5t4 = newTime; break;
                    case 4:  c5t5 = newTime; break;
                    case 5:  c5t6 = newTime; break;
                    case 6:  c5t7 = newTime; break;
                    case 7:  c5t8 = newTime; break;
                    case 8:  c5t9 = newTime; break;
                    case 9: c5t10 = newTime; break;
                    default:  break;
                }
                    break; }
                default:  break;
            }
        }

        /// <summary>
        /// Reads the property chosen by the two indexes, using the same mapping as SetTime. For
        /// example, GetTime(3, 0) returns c4t1. A valid index pair returns the stored value, which
        /// can be null on an object built with the parameterless constructor.
        /// </summary>
        public string GetTime(int colonyID, int tytleID) {
            // This is the value returned when either index is out of range, so an empty result can
            // mean either "out of range" or "cleared by the constructor".
            string time = string.Empty;
            switch(colonyID) {
                case 0: {
                switch(tytleID) {
                    case 0:  time = c1t1;  break;
                    case 1:  time = c1t2;  break;
                    case 2:  time = c1t3;  break;
                    case 3:  time = c1t4;  break;
                    case 4:  time = c1t5;  break;
                    case 5:  time = c1t6;  break;
                    case 6:  time = c1t7;  break;
                    case 7:  time = c1t8;  break;
                    case 8:  time = c1t9;  break;
                    case 9: time = c1t10; break;
                    default:               break;
                }
                break;
                }
                case 1: {
                switch(tytleID) {
                    case 0:  time = c2t1; break;
                    case 1:  time = c2t2; break;
                    case 2:  time = c2t3; break;
                    case 3:  time = c2t4; break;
                    case 4:  time = c2t5; break;
                    case 5:  time = c2t6; break;
                    case 6:  time = c2t7; break;
                    case 7:  time = c2t8; break;
                    case 8:  time = c2t9; break;
                    case 9: time = c2t10; break;
                    default:               break;
                }
                    break;
                }
                case 2: {
                switch(tytleID) {
                    case 0:  time = c3t1; break;
                    case 1:  time = c3t2; break;
                    case 2:  time = c3t3; break;
                    case 3:  time = c3t4; break;
                    case 4:  time = c3t5; break;
                    case 5:  time = c3t6; break;
                    case 6:  time = c3t7; break;
                    case 7:  time = c3t8; break;
                    case 8:  time = c3t9; break;
                    case 9: time = c3t10; break;
                    default:               break;
                }
                    break;
                }
                case 3: {
                switch(tytleID) {
                    case 0:  time = c4t1; break;
                    case 1:  time = c4t2; break;
                    case 2:  time = c4t3; break;
                    case 3:  time = c4t4; break;
                    case 4:  time = c4t5; break;
                    case 5:  time = c4t6; break;
                    case 6:  time = c4t7; break;
                    case 7:  time = c4t8; break;
                    case 8:  time = c4t9; break;
                    case 9: time = c4t10; break;
                    default:               break;
                }
                    break;
                }
                case 4: {
                switch(tytleID) {
                    case 0:  time = c5t1; break;
                    case 1:  time = c5t2; break;
                    case 2:  time = c5t3; break;
                    case 3:  time = c5t4; break;
                    case 4:  time = c5t5; break;
                    case 5:  time = c5t6; break;
                    case 6:  time = c5t7; break;
                    case 7:  time = c5t8; break;
                    case 8:  time = c5t9; break;
                    case 9: time = c5t10; break;
                    default:               break;
                }
                    break;
                }
                default:  break;
            }
            return time;
        }
    }
    #endregion
    #region NetChat
    /// <summary>
    /// A chat row keyed by uniqID, with the whole chat content kept in the single messages string.
    /// </summary>
    public class NetChat {
        public NetChat() { }

        /// <summary>
        /// Asks Server.MM_Server.DataManager.CreateUniqueID for a new id, passing the MESSAGES
        /// database type and the "uniqID" column name, and starts with an empty message string
        /// rather than null.
        /// </summary>
        public NetChat(bool createID) {
            this.uniqID = Server.MM_Server.DataManager.CreateUniqueID<NetChat>
                (
                    false, CockFighter.Server.DataBaseManager.dbType.MESSAGES,
                    "uniqID", 0
                );
            this.messages = string.Empty;
        }

        /// <summary>
        /// uniqID is the primary key column for chat rows.
        /// </summary>
        [SQLite.PrimaryKey]
        public string uniqID { get; set; }

        public string messages { get; set; }

        /// <summary>
        /// Builds a multi-line debug text: a "Chat:" header, an indented line for uniqID, an
        /// indented line for messages and a closing underline. String concatenation turns a null
        /// field into an empty string, so a default-constructed chat prints without throwing.
        /// </summary>
        public override string ToString() {
            return "Chat:\n" + 
                " uniqID: " + this.uniqID + "\n" +
                " messages: " + this.messages + "\n______________";
        }
    }
    #endregion

    #endregion
}
