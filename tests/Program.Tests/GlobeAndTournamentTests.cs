using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using CockFighter;
using SQLite;
using Xunit;
using static CockFighter.NetMsg.MsgType;

// The globe's colonies and their tournaments, as a player goes through them in the host (issue 6, jobs 1 and 2).
public class GlobeAndTournamentTests
{
    const string Colony1 = "Canvas/ColonyViewPage/";
    const string Tournament = "Canvas/ColonyChampionshipTournamentPopUp/Panel_Right/";

    // A time zone in which the clock now reads `hour` o'clock (the server's and the phone's).
    static Dictionary<string, string> ClockAt(int hour)
    {
        int offset = ((hour - DateTime.UtcNow.Hour) % 24 + 24) % 24;
        if (offset > 14) offset -= 24;
        return new Dictionary<string, string> { ["TZ"] = offset == 0 ? "Etc/GMT" : offset > 0 ? "Etc/GMT-" + offset : "Etc/GMT+" + (-offset) };
    }

    static HostProcess Server(Dictionary<string, string> clock, string dataDir = null)
    {
        var server = new HostProcess("server", HostProcess.FreePort(), dataDir, clock);
        Assert.True(server.WaitFor("round fights will start", 60), server.Output);
        return server;
    }

    static BattleProgram Won(Bird attacker, Bird defender)
    {
        return new BattleProgram { birdPlayer = attacker, birdOpponent = defender, winer = attacker.ownerName, battleReward = new BattleReward(), battleStats = new BattleStats(), operations = new List<Operation>() };
    }

    // A player made on the server who has won colony 1's first title (or its boss) from the bot holding it.
    static string[] PlayerWho(RawClient phone, string name, bool beatBoss)
    {
        var data = phone.Request(S_SetNameResult_C, Request_SetName, name, "", "", "");
        Bird bird = Parser.DeParse<List<Bird>>(data[7])[1];
        var me = new PlayerLight(data[0], data[1], bird);
        var bot = Parser.DeParse<Dictionary<int, List<PlayerLight>>>(data[16])[0][0];
        if (beatBoss) bot = new PlayerLight("BOSS", "", new Bird(CockFighter.Enumerators.BirdType.Boss1, Main.birdsBasicStats[CockFighter.Enumerators.BirdType.Boss1], Main.birdsSponsorsPlaces[CockFighter.Enumerators.BirdType.Boss1], Main.birdsNames[CockFighter.Enumerators.BirdType.Boss1], true) { ownerName = "BOSS" });
        Assert.NotNull(phone.Request(S_TitleCheck_C, Request_BotFight, "0", beatBoss ? "-1" : "0", Parser.Parse(Won(bird, bot.holdingBirdExemplar)), Parser.Parse(bot), Parser.Parse(me)));
        return data;
    }

    // The player brought onto a new phone by link code (the tutorial's "returning player"), at the globe.
    static HostProcess PhoneAtGlobe(int port, string code, Dictionary<string, string> clock)
    {
        var client = new HostProcess("client", port, null, clock);
        Assert.True(client.WaitForScreen("Canvas/TutorialPopUp/Button_ReturningPlayer", 60), client.Output);
        client.Send("click Canvas/TutorialPopUp/Button_ReturningPlayer");
        client.Send("click Canvas/RetrieveDataPopUp/Panel_Cloud/Button_LinkCode");
        client.Send("type Canvas/CodePopUp/Panel_New/InputField_Code " + code);
        client.Send("click Canvas/CodePopUp/Panel_New/Button_Done");
        Assert.True(client.WaitForScreen("CanvasGlobe/GlobeViewPage", 60) && client.WaitFor("STATE_MENU_GLOBE", 30), client.Output);
        return client;
    }

    static string LinkCode(RawClient phone, string uid) { return phone.Request(S_CodeWasGenerated_C, Request_GenerateLinkCode, uid)[0]; }

    static NetPlayer Stored(string dataDir, string uid, Func<NetPlayer, bool> ok)
    {
        var until = DateTime.Now.AddSeconds(15);
        while (true)
        {
            NetPlayer p;
            using (var db = new SQLiteConnection(new SQLiteConnectionString(Path.Combine(dataDir, "mainDB.bytes"), SQLiteOpenFlags.ReadOnly, false)))
                p = db.Query<NetPlayer>("SELECT * FROM NetPlayer WHERE uniqID = ?", uid).FirstOrDefault();
            if ((p != null && ok(p)) || DateTime.Now > until) return p;
            Thread.Sleep(100);
        }
    }

    static string NewName(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 6); }

    static void EnterColony1(HostProcess client)
    {
        client.Send("click CanvasGlobe/GlobeViewPage/Mars_model/Panel_Center1/Button_EnterThisColony");
        Assert.True(client.WaitForScreen(Colony1 + "Panel_Center/Text_ColonyName: WESTMORE", 20), client.Output + "\n" + client.Screen());
    }

    [Fact]
    public void ColonyShowsItsTitlesAndHoldersAndTheHeldTitlesIncomeIsCollected()
    {
        string dataDir, uid, code, secondHolder;
        Dictionary<string, string> won = ClockAt(10), back = ClockAt(13);
        // the title is won at 10 o'clock; the player comes back at 13 o'clock, three hours' income (25 an hour) in its bank
        using (var server = Server(won))
        using (var phone = new RawClient(server.Port))
        {
            dataDir = server.DataDir;
            var data = PlayerWho(phone, NewName("glb"), false);
            uid = data[1];
            secondHolder = Parser.DeParse<Dictionary<int, List<PlayerLight>>>(data[16])[0][1].playerName;
            code = LinkCode(phone, uid);
        }
        using (var server = Server(back, dataDir))
        using (var client = PhoneAtGlobe(server.Port, code, back))
        {
            EnterColony1(client);
            string screen = client.Screen();
            Assert.Contains(Colony1 + "Button_SponsorshipTitle2/Panel_EnemyColony/Image_TextOutLine/Text_Name: " + secondHolder, screen);
            Assert.Contains("Canvas/InformationAboutColonyChosenPopUp/Panel_ColonyInfo/Panel_SponsorshipText/Text_IncomeValue: 600", screen);
            Assert.Contains(Colony1 + "Button_SponsorshipTitle1/Panel_MyColony/Image_DollarBack [button]", screen);

            client.Send("click " + Colony1 + "Button_SponsorshipTitle1/Panel_MyColony/Image_DollarBack");
            var stored = Stored(dataDir, uid, p => p.dollars > 10000);
            Assert.InRange(stored.dollars, 10074, 10080);
            Assert.True(client.WaitForScreen("Panel_MenuButtonsDollarIcon/Text_DollarValue: " + stored.dollars.ToString("N0"), 20), client.Screen());
            Assert.DoesNotContain("Button_SponsorshipTitle1/Panel_MyColony/Image_DollarBack", client.Screen());
        }
    }

    [Fact]
    public void TournamentIsEnteredWithABirdForItsFeeItsMatchupShownAndLeft()
    {
        // colony 1's boss is beaten, so its tournament is open; at 1 o'clock its first round (05:00) is still to come
        var clock = ClockAt(1);
        using (var server = Server(clock))
        {
            string uid, code;
            using (var phone = new RawClient(server.Port))
            {
                uid = PlayerWho(phone, NewName("trn"), true)[1];
                code = LinkCode(phone, uid);
            }
            using (var client = PhoneAtGlobe(server.Port, code, clock))
            {
                EnterColony1(client);
                client.Send("click " + Colony1 + "Panel_Center/Panel_GrandPrize/Panel_Entry/Button_EnterTournament");
                Assert.True(client.WaitForScreen(Tournament + "Button_Enter [button]", 30), client.Output + "\n" + client.Screen());

                client.Send("click " + Tournament + "Button_Enter");
                Assert.True(client.WaitForScreen(Tournament + "Button_ViewMatchupStats [button]", 20), client.Output + "\n" + client.Screen());
                var entered = Stored(server.DataDir, uid, p => p.fc == 95 && p.tourn1BirdType != "");
                Assert.Equal(95, entered.fc);
                Assert.NotEqual("", entered.tourn1BirdType);
                string screen = client.Screen();
                Assert.Contains("Panel_MenuButtonsFcIcon/Text_FcValue: 95", screen);
                string opponent = screen.Split('\n').First(l => l.StartsWith(Tournament + "Text_NameOpponent: ")).Substring((Tournament + "Text_NameOpponent: ").Length);

                client.Send("click " + Tournament + "Button_ViewMatchupStats");
                Assert.True(client.WaitForScreen("Canvas/MatchupStatsPopUp/Text_NameOpponent: " + opponent, 20), client.Screen());
                Assert.Contains("Canvas/MatchupStatsPopUp/Panel_Stats/Panel_Parameters/Panel_Parameter1/Text_NameParametr: SPEED", client.Screen());
                client.Send("click Canvas/MatchupStatsPopUp/Button_Close");

                client.Send("click " + Tournament + "Button_ExitTournament");
                Assert.True(client.WaitForScreen("Canvas/ExitTournamentPopUp/Button_Exit [button]", 20), client.Screen());
                client.Send("click Canvas/ExitTournamentPopUp/Button_Exit");
                Assert.True(client.WaitForScreen(Tournament + "Button_Enter [button]", 20), client.Output + "\n" + client.Screen());
                Assert.Equal("", Stored(server.DataDir, uid, p => p.tourn1BirdType == "").tourn1BirdType);
            }
        }
    }
}
