/*
 * Drives the globe, colony and tournament screens of a client host process against a server host,
 * after preparing each player over a raw connection. PlayerWho names a player and reports a won
 * bot fight for colony 1's first title or its boss, and LinkCode gets the code that PhoneAtGlobe
 * uses to open that player on a new client. A test restarts the server on the same data directory
 * and passes the same clock dictionary to server and client. The wager test edits the stored
 * tournament between server runs (PlayedToTheFinal), then plays the final and writes the bidder's
 * result message straight into the player database (FinalPlayedForBidder) before the next run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using CockFighter;
using SQLite;
using Xunit;
using static CockFighter.NetMsg.MsgType;

// The globe's colonies and their tournaments, as a player goes through them in the host.
public class GlobeAndTournamentTests
{
    const string Colony1 = "Canvas/ColonyViewPage/";
    /// <summary>
    /// In type positions such as List&lt;Tournament&gt;, the name still means the Tournament type,
    /// because C# type-name lookup passes over constants.
    /// </summary>
    const string Tournament = "Canvas/ColonyChampionshipTournamentPopUp/Panel_Right/";


    // A player made on the server who has won colony 1's first title (or its boss) from the bot holding it.
    static string[] PlayerWho(RawClient phone, string name, bool beatBoss)
    {
        // The reply is used by index: 0 is the name, 1 the uid, 7 the bird list and 16 the bot
        // holders keyed by colony. Index [1] of the bird list is the bird that fights.
        var data = phone.Request(S_SetNameResult_C, Request_SetName, name, "", "", "");
        Bird bird = Parser.DeParse<List<Bird>>(data[7])[1];
        var me = new PlayerLight(data[0], data[1], bird);
        // The bot holding colony 0's first title, which is the title this player takes.
        var bot = Parser.DeParse<Dictionary<int, List<PlayerLight>>>(data[16])[0][0];
        if (beatBoss) bot = new PlayerLight("BOSS", "", new Bird(CockFighter.Enumerators.BirdType.Boss1, Main.birdsBasicStats[CockFighter.Enumerators.BirdType.Boss1], Main.birdsSponsorsPlaces[CockFighter.Enumerators.BirdType.Boss1], Main.birdsNames[CockFighter.Enumerators.BirdType.Boss1], true) { ownerName = "BOSS" });
        // Title index "-1" stands for the boss and "0" for the first title. A null reply fails the
        // test here, before any client starts.
        Assert.NotNull(phone.Request(S_TitleCheck_C, Request_BotFight, "0", beatBoss ? "-1" : "0", Parser.Parse(Players.Won(bird, bot.holdingBirdExemplar)), Parser.Parse(bot), Parser.Parse(me)));
        return data;
    }

    // The player brought onto a new phone by link code (the tutorial's "returning player"), at the globe.
    static HostProcess PhoneAtGlobe(int port, string code, Dictionary<string, string> clock)
    {
        // The same clock is given to the client, so its times match the server's.
        return Players.LinkedDevice(port, code, clock);
    }

    /// <summary>
    /// The generated link code is the first element of the reply.
    /// </summary>
    static string LinkCode(RawClient phone, string uid) { return phone.Request(S_CodeWasGenerated_C, Request_GenerateLinkCode, uid)[0]; }

    static List<string> StoredBidders(string dataDir, Func<List<string>, bool> ok)
    {
        // Reads the first tournament's bidders for the WESTMORE colony. A null list becomes an
        // empty one, so the condition can call Count on it. Each entry has the form
        // uid╫comma-separated amounts.
        return ServerData.Stored(dataDir, "coloniesDB.bytes", db => Parser.DeParse<List<Tournament>>(db.Query<NetColony>("SELECT * FROM NetColony WHERE name = ?", "WESTMORE")[0].tournaments)[0].bidders ?? new List<string>(), ok);
    }


    // Colony 1's tournament brought to its final (round 8: the holder against the challenger), written as the server
    // stores it (NetColony.tournaments), each earlier round won by its even seat. Rounds run 3 h apart from 05:00 on the
    // server's own clock (NetColony.SetRoundStartTime), which a restart with a shifted clock reaches only for round 1.
    static Tournament PlayedToTheFinal(string dataDir)
    {
        using (var players = new SQLiteConnection(Path.Combine(dataDir, "mainDB.bytes")))
        using (var db = new SQLiteConnection(Path.Combine(dataDir, "coloniesDB.bytes")))
        {
            var colony = db.Query<NetColony>("SELECT * FROM NetColony WHERE name = ?", "WESTMORE")[0];
            var tournaments = Parser.DeParse<List<Tournament>>(colony.tournaments);
            var t = tournaments[0];
            // Each seat i of round r is a copy of seat 2i of round r-1, and the odd seat it beat
            // is marked as lost. Seat 0 is always copied from seat 0, so round 7's seat 0 is round
            // 0's seat 0.
            for (int r = 1; r < 8; r++)
                for (int i = 0; i < t.standings[r].Length; i++)
                {
                    t.standings[r - 1][2 * i + 1].isWin = 0;
                    // The Parse/DeParse round trip makes a separate object. If the same reference
                    // were shared, then in the r=2 pass, marking round 1 seat 1 as lost would also
                    // mark round 0 seat 2, which that seat was copied from.
                    t.standings[r][i] = Parser.DeParse<TournStandingPlayer>(Parser.Parse(t.standings[r - 1][2 * i]));
                }
            var finalist = players.Query<NetPlayer>("SELECT * FROM NetPlayer WHERE uniqID = ?", t.standings[7][0].playerID)[0];
            // The challenger's bird is the one whose numeric birdType, as text, equals the
            // player's stored tourn1BirdType.
            var bird = Parser.DeParse<List<Bird>>(finalist.birds).First(b => ((int)b.birdType).ToString() == finalist.tourn1BirdType);
            t.challenger = new PlayerLight(finalist.name, finalist.uniqID, bird);
            t.round = 8;
            colony.tournaments = Parser.Parse(tournaments);
            // The edited tournament list is written back as the colony's tournaments field. The
            // calling test does this while no server is running on this directory.
            db.Update(colony);
            return t;
        }
    }

    // The final played as the server plays it (NetColony.CalculateFight, round 8: the challenger's stored bird
    // against the holder's, again while drawn) and the bidder's result stored as NetColony.AddCashToBidders does.
    static TournamentWagerResultMessage FinalPlayedForBidder(string dataDir, Tournament final, string uid)
    {
        // Takes the amounts after ╫ in this player's bidder entry. For example,
        // "uid╫10,0,0,10,0,0,…" gives 10, 0, 0, 10, …
        var bid = StoredBidders(dataDir, b => true).First(b => b.StartsWith(uid)).Split('╫')[1].Split(',').Select(int.Parse).ToArray();
        using (var db = new SQLiteConnection(Path.Combine(dataDir, "mainDB.bytes")))
        {
            BattleProgram program;
            int attempts = 0;
            var isServer = typeof(Main).GetProperty("IsServer");
            object was = isServer.GetValue(null);
            // IsServer is set through reflection and restored in finally, so the earlier value
            // comes back even if BattleProgram throws.
            isServer.SetValue(null, true);
            try
            {
                // The fight is played again until it is not a draw. The fourth argument turns true
                // from the hundredth attempt on.
                do program = new BattleProgram(Parser.Parse(final.challenger.holdingBirdExemplar), Parser.Parse(final.holder.holdingBirdExemplar), 0, ++attempts >= 100);
                while (program.draw);
            }
            finally { isServer.SetValue(null, was); }
            var bidder = db.Query<NetPlayer>("SELECT * FROM NetPlayer WHERE uniqID = ?", uid)[0];
            var messages = Parser.DeParse<List<GlobalMessage>>(bidder.globalMessages);
            // The result message gets a new id, WAITING status, the current time, the played
            // program and the bid. Appending it to the bidder's saved messages is what the client
            // later opens as Panel_Message0.
            var result = new TournamentWagerResultMessage(Guid.NewGuid().ToString("N"), CockFighter.Enumerators.GlobalMessageType.TOURNAMENT_WAGER_RESULT, CockFighter.Enumerators.GlobalMessageStatus.WAITING, DateTime.Now, "CHAMPIONSHIP TITLE FIGHT", "Wager Results!", program, bid);
            messages.Add(result);
            bidder.globalMessages = Parser.Parse(messages);
            db.Update(bidder);
            return result;
        }
    }

    [Fact]
    public void ColonyShowsItsTitlesAndHoldersAndTheHeldTitlesIncomeIsCollected()
    {
        string dataDir, uid, code, secondHolder;
        // ClockAt(10) is used while the title is won, and ClockAt(10, 3) for the return visit.
        Dictionary<string, string> won = HostProcess.ClockAt(10), back = HostProcess.ClockAt(10, 3);
        // the title is won at 10 o'clock; the player comes back at 13 o'clock, three hours' income (25 an hour) in its bank
        using (var server = HostProcess.Server(null, won))
        using (var phone = new RawClient(server.Port))
        {
            dataDir = server.DataDir;
            var data = PlayerWho(phone, Players.NewName("glb"), false);
            uid = data[1];
            // The second title of colony 1 stays with its bot, so its holder's name can be checked
            // on the colony view.
            secondHolder = Parser.DeParse<Dictionary<int, List<PlayerLight>>>(data[16])[0][1].playerName;
            code = LinkCode(phone, uid);
        }
        // The restart reuses the first server's data directory, so the player and their held title
        // carry over.
        using (var server = HostProcess.Server(dataDir, back))
        using (var client = PhoneAtGlobe(server.Port, code, back))
        {
            client.EnterColonyOne();
            string screen = client.Screen();
            Assert.Contains(Colony1 + "Button_SponsorshipTitle2/Panel_EnemyColony/Image_TextOutLine/Text_Name: " + secondHolder, screen);
            Assert.Contains("Canvas/InformationAboutColonyChosenPopUp/Panel_ColonyInfo/Panel_SponsorshipText/Text_IncomeValue: 600", screen);
            // Only a title the player holds shows the Panel_MyColony dollar button, which is where
            // income is collected.
            Assert.Contains(Colony1 + "Button_SponsorshipTitle1/Panel_MyColony/Image_DollarBack [button]", screen);

            client.Send("click " + Colony1 + "Button_SponsorshipTitle1/Panel_MyColony/Image_DollarBack");
            var stored = ServerData.Player(dataDir, uid, p => p.dollars > 10000);
            // Three hours at 25 from 10000 gives 10075. The window of 10074 to 10080 allows for a
            // little clock drift around collection.
            Assert.InRange(stored.dollars, 10074, 10080);
            // The menu shows the amount with thousands separators (the N0 format), as in 10,075.
            Assert.True(client.WaitForScreen("Panel_MenuButtonsDollarIcon/Text_DollarValue: " + stored.dollars.ToString("N0"), 20), client.Screen());
            // After collection, the title has no income left to take, so its dollar button is
            // gone.
            Assert.DoesNotContain("Button_SponsorshipTitle1/Panel_MyColony/Image_DollarBack", client.Screen());
        }
    }

    [Fact]
    public void TournamentIsEnteredWithABirdForItsFeeItsMatchupShownAndLeft()
    {
        // colony 1's boss is beaten, so its tournament is open; at 1 o'clock its first round (05:00) is still to come
        var clock = HostProcess.ClockAt(1);
        using (var server = HostProcess.Server(null, clock))
        {
            string uid, code;
            using (var phone = new RawClient(server.Port))
            {
                // Beating the boss is what opens colony 1's tournament.
                uid = PlayerWho(phone, Players.NewName("trn"), true)[1];
                code = LinkCode(phone, uid);
            }
            using (var client = PhoneAtGlobe(server.Port, code, clock))
            {
                client.EnterColonyOne();
                client.Click(Colony1 + "Panel_Center/Panel_GrandPrize/Panel_Entry/Button_EnterTournament");
                Assert.True(client.WaitForScreen(Tournament + "Button_Enter [button]", 30), client.Output + "\n" + client.Screen());

                client.Send("click " + Tournament + "Button_Enter");
                Assert.True(client.WaitForScreen(Tournament + "Button_ViewMatchupStats [button]", 20), client.Output + "\n" + client.Screen());
                var entered = ServerData.Player(server.DataDir, uid, p => p.fc == 95 && p.tourn1BirdType != "");
                Assert.Equal(95, entered.fc);
                Assert.NotEqual("", entered.tourn1BirdType);
                string screen = client.Screen();
                Assert.Contains("Panel_MenuButtonsFcIcon/Text_FcValue: 95", screen);
                // The opponent's name is the text after the Text_NameOpponent prefix, and the
                // stats popup is checked against it.
                string opponent = screen.Split('\n').First(l => l.StartsWith(Tournament + "Text_NameOpponent: ")).Substring((Tournament + "Text_NameOpponent: ").Length);

                client.Send("click " + Tournament + "Button_ViewMatchupStats");
                Assert.True(client.WaitForScreen("Canvas/MatchupStatsPopUp/Text_NameOpponent: " + opponent, 20), client.Screen());
                Assert.Contains("Canvas/MatchupStatsPopUp/Panel_Stats/Panel_Parameters/Panel_Parameter1/Text_NameParametr: SPEED", client.Screen());
                client.Send("click Canvas/MatchupStatsPopUp/Button_Close");

                client.Send("click " + Tournament + "Button_ExitTournament");
                Assert.True(client.WaitForScreen("Canvas/ExitTournamentPopUp/Button_Exit [button]", 20), client.Screen());
                client.Send("click Canvas/ExitTournamentPopUp/Button_Exit");
                Assert.True(client.WaitForScreen(Tournament + "Button_Enter [button]", 20), client.Output + "\n" + client.Screen());
                // Leaving the tournament clears the stored tournament bird type.
                Assert.Equal("", ServerData.Player(server.DataDir, uid, p => p.tourn1BirdType == "").tourn1BirdType);
            }
        }
    }

    [Fact]
    public void TournamentStandingsAreSeenAWagerOnItsFinalIsPlacedAndItsResultCollected()
    {
        const string Standings = "Canvas/StandingsPopUp/Image_CenterBack/ScrollRect_Players/Image_Back/";
        const string Wager = "Canvas/WagerPage/Panel_Center/";
        const string Result = "Canvas/WagerMessagePage/Panel_Center/";
        var clock = HostProcess.ClockAt(1);
        string dataDir, uid, code, phoneDir;
        using (var server = HostProcess.Server(null, clock))
        using (var phone = new RawClient(server.Port))
        {
            dataDir = server.DataDir;
            uid = PlayerWho(phone, Players.NewName("wgr"), true)[1];
            code = LinkCode(phone, uid);
        }
        // The stored tournament is edited between the two server runs, on the database files
        // themselves.
        var final = PlayedToTheFinal(dataDir);
        using (var server = HostProcess.Server(dataDir, clock))
        using (var client = PhoneAtGlobe(server.Port, code, clock))
        {
            client.EnterColonyOne();
            Assert.True(client.WaitForScreen(Colony1 + "Panel_Center/Panel_GrandPrize/Panel_Wager/Button_Wager [button]", 20), client.Screen());
            Assert.Contains(Colony1 + "Panel_Center/Panel_GrandPrize/Button_Standings [button]", client.Screen());

            client.Send("click " + Colony1 + "Panel_Center/Panel_GrandPrize/Button_Standings");
            // The standings show round 4's first seat in cell 1, round 6's in cell 13, and the
            // challenger and holder in cells 15 and 16.
            Assert.True(client.WaitForScreen(Standings + "Panel_CellPlayer1/Text_NamePlayer: " + final.standings[4][0].playerName, 20), client.Output + "\n" + client.Screen());
            string screen = client.Screen();
            Assert.Contains(Standings + "Panel_CellPlayer13/Text_NamePlayer: " + final.standings[6][0].playerName, screen);
            Assert.Contains(Standings + "Panel_CellPlayer15/Text_NamePlayer: " + final.challenger.playerName, screen);
            Assert.Contains(Standings + "Panel_CellPlayer16/Text_NamePlayer: " + final.holder.playerName, screen);
            client.Send("click " + Standings + "Button_ViewMatchupStats8");
            Assert.True(client.WaitForScreen("Canvas/MatchupStatsPopUp/Text_NameOpponent: " + final.holder.playerName, 20), client.Screen());
            Assert.Contains("Canvas/MatchupStatsPopUp/Text_NameYou: " + final.challenger.playerName, client.Screen());
            client.Send("click Canvas/MatchupStatsPopUp/Button_Close");
            client.Send("click Canvas/StandingsPopUp/Button_Close");

            // the final's two birds (the higher rated on the right); 10 FC on each one's win
            client.Send("click " + Colony1 + "Panel_Center/Panel_GrandPrize/Panel_Wager/Button_Wager");
            Assert.True(client.WaitForScreen(Wager + "Text_NameYou: ", 20), client.Output + "\n" + client.Screen());
            // The names are sorted, so the check holds whichever side each bird is drawn on.
            var names = client.Screen().Split('\n').Where(l => l.StartsWith(Wager + "Text_Name")).Select(l => l.Substring(l.IndexOf(": ") + 2)).OrderBy(n => n);
            Assert.Equal(new[] { final.challenger.playerName, final.holder.playerName }.OrderBy(n => n), names);
            const string LeftWins = Wager + "Image_BottonBack/Panel_Info/Panel_Win/Panel_UnderlogPlayer/Panel_InfoDescription/Panel_RiskPlayer/";
            const string RightWins = Wager + "Image_BottonBack/Panel_Info/Panel_Win/Panel_UnderlogOpponent/Panel_InfoDescription/Panel_RiskPlayer/";
            // Each side's risk is set the same way: open its risk field, type 10 and press Set
            // Risk, then wait for the score to show 10.
            client.Send("click " + LeftWins + "Button_RiskBack");
            client.Send("type Canvas/WagerPage/Panel_SetRisk/InputField_Name 10");
            client.Send("click Canvas/WagerPage/Panel_SetRisk/Button_SetRisk");
            Assert.True(client.WaitForScreen(LeftWins + "Text_RiskScore: 10", 20), client.Output + "\n" + client.Screen());
            client.Send("click " + RightWins + "Button_RiskBack");
            client.Send("type Canvas/WagerPage/Panel_SetRisk/InputField_Name 10");
            client.Click("Canvas/WagerPage/Panel_SetRisk/Button_SetRisk");
            Assert.True(client.WaitForScreen(RightWins + "Text_RiskScore: 10", 20), client.Output + "\n" + client.Screen());
            client.Send("click " + Wager + "Button_Done");
            Assert.True(client.WaitForScreen("Canvas/WagerConfirmPopUp/Text_TotalRiskedScore: 20", 20), client.Output + "\n" + client.Screen());
            client.Send("click Canvas/WagerConfirmPopUp/Button_LockInWager");

            Assert.True(client.WaitForScreen("Panel_MenuButtonsFcIcon/Text_FcValue: 80", 20), client.Output + "\n" + client.Screen());
            Assert.Equal(80, ServerData.Player(dataDir, uid, p => p.fc == 80).fc);
            // The stored bid has the left win amount at position 0 and the right win amount at
            // position 3.
            Assert.Contains(StoredBidders(dataDir, b => b.Count > 0), b => b.StartsWith(uid + "╫10,0,0,10,0,0,"));
            phoneDir = client.DataDir;
        }

        // the final is played; the phone opens its result message, skips to the result and collects the winner's wager
        // and its winnings (the left bird is the lower rated)
        var result = FinalPlayedForBidder(dataDir, final, uid);
        var (program, bid) = (result.battleProgramm, result.wagerArr);
        // The left bird is the lower rated one. When the ratings are equal, birdPlayer counts as
        // left. leftWon compares the winner with that bird's owner.
        bool leftWon = program.winer == (program.birdPlayer.overallRating > program.birdOpponent.overallRating ? program.birdOpponent : program.birdPlayer).ownerName;
        // Worked example: if the left bird won and the stored bid starts 10,0,0,10,0,0, the prize
        // is 10 plus bid[6].
        int prize = leftWon ? bid[0] + bid[6] : bid[3] + bid[9];
        using (var server = HostProcess.Server(dataDir, clock))
        using (var client = new HostProcess("client", server.Port, phoneDir, clock))
        {
            client.Click("Canvas/MenuPopUp/Panel_Menu/Panel_Transform/VerticalGroup_MenusButton/Panel_MenuButtonsMessageIcon/Button_MessageIcon", 60);
            client.Click("Canvas/MessagingPopUp/Panel_Right/ScrollRect_Messages/Panel_Messages/Panel_Message0");
            client.Click(Result + "WatchFightPanel/Button_SkipToResult");
            Assert.True(client.WaitForScreen(Result + "ResultPanel/WagerWonPanel/Text_WagerWonFbScore: " + prize, 20), client.Output + "\n" + client.Screen());
            string screen = client.Screen();
            // WinLose0 is the left bird's label and WinLose3 the right bird's.
            Assert.Contains(Result + "WinLosePack/Text_WinLose" + (leftWon ? "0: WON!" : "3: WON!"), screen);
            Assert.Contains(Result + "WinLosePack/Text_WinLose" + (leftWon ? "3: LOST" : "0: LOST"), screen);
            Assert.Contains(Result + "ResultPanel/Button_DoneOrCollect/Text_DoneOrCollect: COLLECT", screen);
            client.Send("click " + Result + "ResultPanel/Button_DoneOrCollect");
            Assert.True(client.WaitForScreen("Panel_MenuButtonsFcIcon/Text_FcValue: " + (80 + prize), 20), client.Output + "\n" + client.Screen());
            // Single fails the test unless exactly one wager result message is stored.
            Func<NetPlayer, bool> collected = p => Parser.DeParse<List<GlobalMessage>>(p.globalMessages).OfType<TournamentWagerResultMessage>().Single().isCollectReward;
            var stored = ServerData.Player(dataDir, uid, p => p.fc == 80 + prize && collected(p));
            Assert.Equal(80 + prize, stored.fc);
            Assert.True(collected(stored));
        }
    }
}
