using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using CockFighter;
using CockFighter.Enumerators;
using SQLite;
using Xunit;
using static CockFighter.NetMsg.MsgType;

public class FightTests
{
    // The winner's calculation as the game runs it (BattleProgram from both birds' fight programs, as the
    // server sees it): both programs become one timeline, and the bird left with more health wins and counts it.
    [Fact]
    public void WinnerIsTheBirdLeftWithMoreHealthAndTheFightCounts()
    {
        // The battle is computed as the server computes it. The previous IsServer value is
        // restored in finally, so other tests in the process see it unchanged.
        var isServer = typeof(Main).GetProperty("IsServer");
        object was = isServer.GetValue(null);
        isServer.SetValue(null, true);
        try { Fight(); } finally { isServer.SetValue(null, was); }
    }

    static void Fight()
    {
        // Every stat of the strong bird is several times the weak bird's, so the outcome does not
        // depend on the random hit protection.
        var strong = new Bird(BirdType.HugeBird, new[] { 9, 90, 400, 90, 95 }, new int[0], "Rex", false, "Ann");
        var weak = new Bird(BirdType.SmallBird, new[] { 1, 10, 40, 10, 20 }, new int[0], "Pip", false, "Bot");
        // The moves are counted before parsing, as the upper bound on the merged timeline.
        int moves = strong.program.moves.Count + weak.program.moves.Count;

        // Both birds go through Parser.Parse in full mode, matching the serialized form the server
        // receives.
        var fight = new BattleProgram(Parser.Parse<Bird>(strong, Parser.MODE_FULL), Parser.Parse<Bird>(weak, Parser.MODE_FULL), 2);

        Assert.Contains(fight.operations, o => o.bird == "Ann");
        Assert.Contains(fight.operations, o => o.bird == "Bot");
        // Merging can drop moves but never add them, so the timeline holds at most both programs'
        // moves.
        Assert.True(fight.operations.Count <= moves);
        // The merged operations must already be in timeActivate order. Sorting them must not
        // change the sequence.
        Assert.Equal(fight.operations.OrderBy(o => o.timeActivate).Select(o => o.timeActivate), fight.operations.Select(o => o.timeActivate));
        Assert.False(fight.draw);
        Assert.Equal("Ann", fight.winer);
        Assert.True(fight.birdPlayer.currentHealth > fight.birdOpponent.currentHealth);
        // The fight's time is set at a knock-out's hit (the hits' protection is random: a fight may end with none).
        Assert.Equal(fight.birdOpponent.currentHealth <= 0, fight.battleTime > 0);
        // Only the winner gets the win and the streak; the loser gets exactly one loss.
        Assert.Equal((1, 0), (fight.birdPlayer.win, fight.birdPlayer.lose));
        Assert.Equal((0, 1), (fight.birdOpponent.win, fight.birdOpponent.lose));
        Assert.Equal(1, fight.birdPlayer.streak);
    }

    const string Colony = "Canvas/ColonyViewPage/";
    const string Vs = "Canvas/VsScreenPopUp/Panel_Center/";

    // A colony title: from the colony's view the player challenges its holder (entry fee on the VS screen),
    // the fight plays to its end, the victory or loss screen shows and the server counts it; then its replay plays.
    [Fact]
    public void ATitleFightPlaysToItsEndCountsOnTheServerAndItsReplayPlays()
    {
        using (var server = HostProcess.Server())
        using (var client = Players.ClientAtGlobe(server.Port, Players.NewName("tf"), out string uid))
        {
            client.EnterColonyOne();
            client.Send("click " + Colony + "Button_SponsorshipTitle1");
            Assert.True(client.WaitForScreen("Canvas/ColonySponsorshipFightPopUp/Panel_Right/Button_Fight"), client.Output);
            client.Send("click Canvas/ColonySponsorshipFightPopUp/Panel_Right/Button_Fight");
            Assert.True(client.WaitForScreen(Vs + "Text_Title: SPONSORSHIP TITLE FIGHT!"), client.Output);
            string vs = client.Screen();
            // The fee and prize are read off the VS screen before the fight, because the server's
            // dollars are checked against them afterwards.
            int fee = Number(vs, Vs + "Button_Fight/Text_DollarScoreEntryFee"), prize = Number(vs, Vs + "Text_DollarScore");

            bool won = Fight(client);

            // The new player is expected to start with 10000 dollars. The entry fee is always
            // taken, and the prize is added only on a win.
            var player = ServerData.Player(server.DataDir, uid, p => p.dollars == 10000 - fee + (won ? prize : 0));
            Assert.Equal(10000 - fee + (won ? prize : 0), player.dollars);
            var bird = Parser.DeParse<List<Bird>>(player.birds).First(b => b.birdType == BirdType.SmallBird);
            Assert.Equal(won ? (1, 0) : (0, 1), (bird.win, bird.lose));
            Assert.InRange(bird.currentPower, bird.power - bird.program.totalEnergyCost, bird.power - 1); // the program's cost taken once
            var holder = Parser.DeParse<PlayerLight>(ServerData.Stored(server.DataDir, "coloniesDB.bytes", db => db.Query<NetTitles>("SELECT * FROM NetTitles WHERE uniqID = ?", uid)[0].c1t1, t => true));
            // The title passes to the player only on a win; on a loss the earlier holder keeps it.
            Assert.Equal(won, holder.uniqID == uid);

            // the replay of the last fight plays again and comes back to the result page; nothing more is counted
            if (!won) client.Send("click Canvas/LossPopUp/Button_Done");
            Assert.True(client.WaitForScreen("Canvas/VictoryScreenPage/Button_ReplayFight", 30), client.Output);
            client.Send("click Canvas/VictoryScreenPage/Button_ReplayFight");
            Assert.True(client.WaitForScreen("Canvas/FightPage/Panel_Main/Panel_Countdown", 30), client.Output);
            Assert.True(client.WaitForScreen("Canvas/VictoryScreenPage/Button_ReplayFight", 120), client.Output);
            // The replay must not be counted again: the stored dollars stay as they were after the
            // fight.
            Assert.Equal(player.dollars, ServerData.Player(server.DataDir, uid, p => true).dollars);
        }
    }

    // The colony's boss: with 5 of its titles held (won from their bots on the player's old phone), and a
    // trained bird, the player fights the boss from the colony's view, beats it and gets the boss's bird.
    [Fact]
    public void TheBossFoughtWithFiveTitlesHeldIsBeatenAndGivesItsBird()
    {
        using (var server = HostProcess.Server())
        using (var client = PlayerAtGlobe(server.Port, Players.NewName("bf"), out string uid, 5,
            new StatsBirdData(DataSyncBirdStatType.UP_STAT_POWER, new List<int> { 400, 410, 0 }),
            new StatsBirdData(DataSyncBirdStatType.CHANGE_FULL_VALUE_OF_HEALTH, new List<int> { 400, 400 }),
            new StatsBirdData(DataSyncBirdStatType.UP_STAT_SPEED, new List<int> { 90, 100, 0 }),
            new StatsBirdData(DataSyncBirdStatType.UP_STAT_ENDURANCE, new List<int> { 90, 100, 0 }),
            new StatsBirdData(DataSyncBirdStatType.UP_STAT_ACCURACY, new List<int> { 95, 105, 0 })))
        {
            client.EnterColonyOne();
            // The crown count on the colony's fight button must read 5, the titles held, before
            // the boss fight is offered.
            Assert.Contains(Colony + "Panel_Center/Button_Fight/Text_ScoreCrown: <color=#18FFFFFF>5</color>", client.Screen());
            client.Send("click " + Colony + "Panel_Center/Button_Fight");
            Assert.True(client.WaitForScreen(Vs + "Text_Title: CHAMPIONSHIP TITLE FIGHT!"), client.Output);
            var before = ServerData.Player(server.DataDir, uid, p => true);
            string vs = client.Screen();
            int fee = Number(vs, Vs + "Button_Fight/Text_DollarScoreEntryFee"), prize = Number(vs, Vs + "Text_DollarScore");

            Assert.True(Fight(client));

            var player = ServerData.Player(server.DataDir, uid, p => p.birds.Contains("\"birdType\":3") && p.dollars == before.dollars - fee + prize);
            var birds = Parser.DeParse<List<Bird>>(player.birds);
            Assert.Contains(birds, b => b.birdType == BirdType.Boss1 && b.ownerName == player.name);
            Assert.Equal(before.dollars - fee + prize, player.dollars);
            // The boss win adds exactly one to the small bird's wins compared with the record
            // taken before the fight.
            Assert.Equal(Parser.DeParse<List<Bird>>(before.birds).First(b => b.birdType == BirdType.SmallBird).win + 1, birds.First(b => b.birdType == BirdType.SmallBird).win);
            Assert.NotNull(ServerData.Stored(server.DataDir, "coloniesDB.bytes", db => db.Query<NetTitles>("SELECT * FROM NetTitles WHERE uniqID = ?", uid)[0].c2t1, t => t != null));
            Assert.True(client.WaitForScreen("Canvas/NewBirdPopUp", 30), client.Output);
        }
    }



    /// <summary>
    /// If the path is not on the screen, the group's value is empty and int.Parse throws a
    /// FormatException, which fails the test.
    /// </summary>
    static int Number(string screen, string path) { return int.Parse(Regex.Match(screen, Regex.Escape(path) + ": (\\d+)").Groups[1].Value); }

    // Presses Fight on the VS screen and waits for the fight to play out on the fight page: true when the
    // victory screen shows, false for the loss. The player's moves fill the energy bar one after another.
    static bool Fight(HostProcess client)
    {
        client.Send("click " + Vs + "Button_Fight");
        Assert.True(client.WaitForScreen("Canvas/FightPage/Panel_Main/Panel_Countdown", 60), client.Output);
        var energy = new HashSet<string>();
        string screen = "";
        // Polls every 200 ms for up to 120 s and stops as soon as either the victory or the loss
        // popup shows.
        for (var until = DateTime.Now.AddSeconds(120); DateTime.Now < until && !screen.Contains("Canvas/VictoryScreenPopUp") && !screen.Contains("Canvas/LossPopUp"); Thread.Sleep(200))
        {
            screen = client.Screen();
            // Only the distinct energy-score lines are kept. More than two distinct values shows
            // the bar changed during the fight, rather than only at its start and end.
            energy.UnionWith(screen.Split('\n').Where(l => l.StartsWith("Canvas/FightPage/Panel_Main/Panel_Energy/Text_EnergyScore")));
        }
        Assert.True(energy.Count > 2, client.Output);
        Assert.True(screen.Contains("Canvas/VictoryScreenPopUp") || screen.Contains("Canvas/LossPopUp"), client.Output);
        // Checked after the loop, so a timeout with neither popup has already failed the assertion
        // above.
        return screen.Contains("Canvas/VictoryScreenPopUp");
    }

    // A returning player brought onto a new client by link code (as Players.ClientAtGlobe), whose old phone
    // first beat the bots holding colony 1's first `titles` titles and synced its small bird's trained stats.
    static HostProcess PlayerAtGlobe(int port, string name, out string uid, int titles, params StatsBirdData[] trained)
    {
        return Players.ClientAtGlobe(port, name, out uid, (phone, data) =>
        {
            string id = data[1];
            var bird = Parser.DeParse<List<Bird>>(data[7]).First(b => b.birdType == BirdType.SmallBird);
            var me = new PlayerLight(data[0], id, bird);
            // Key 0 holds colony 1's title holders. Title t is the t-th entry of that list.
            var bots = Parser.DeParse<Dictionary<int, List<PlayerLight>>>(data[16])[0];
            for (int t = 0; t < titles; t++)
            {
                var won = Players.Won(bird, bots[t].holdingBirdExemplar);
                // Each bot fight is reported for colony "0" and title index t. A null reply fails
                // the setup before the new client is linked.
                Assert.NotNull(phone.Request(S_TitleCheck_C, Request_BotFight, "0", t.ToString(), Parser.Parse(won), Parser.Parse(bots[t]), Parser.Parse(me)));
            }
            // The trained stats are synced after the titles are won, so the boss test starts with
            // both the titles and the trained bird.
            string sync = Players.BirdSync(BirdType.SmallBird, trained);
            Assert.NotNull(phone.Request(SERVER_SYNC_DATA, Request_DataWasSync, id, sync));
        });
    }

}
