using System.Linq;
using CockFighter;
using CockFighter.Enumerators;
using Xunit;

public class FightTests
{
    // The winner's calculation as the game runs it (BattleProgram from both birds' fight programs, as the
    // server sees it): both programs become one timeline, and the bird left with more health wins and counts it.
    [Fact]
    public void WinnerIsTheBirdLeftWithMoreHealthAndTheFightCounts()
    {
        var isServer = typeof(Main).GetProperty("IsServer");
        object was = isServer.GetValue(null);
        isServer.SetValue(null, true);
        try { Fight(); } finally { isServer.SetValue(null, was); }
    }

    static void Fight()
    {
        var strong = new Bird(BirdType.HugeBird, new[] { 9, 90, 400, 90, 95 }, new int[0], "Rex", false, "Ann");
        var weak = new Bird(BirdType.SmallBird, new[] { 1, 10, 40, 10, 20 }, new int[0], "Pip", false, "Bot");
        int moves = strong.program.moves.Count + weak.program.moves.Count;

        var fight = new BattleProgram(Parser.Parse<Bird>(strong, -1), Parser.Parse<Bird>(weak, -1), 2);

        Assert.Contains(fight.operations, o => o.bird == "Ann");
        Assert.Contains(fight.operations, o => o.bird == "Bot");
        Assert.True(fight.operations.Count <= moves);
        Assert.Equal(fight.operations.OrderBy(o => o.timeActivate).Select(o => o.timeActivate), fight.operations.Select(o => o.timeActivate));
        Assert.False(fight.draw);
        Assert.Equal("Ann", fight.winer);
        Assert.True(fight.birdPlayer.currentHealth > fight.birdOpponent.currentHealth);
        Assert.Equal(0, fight.birdOpponent.currentHealth);
        Assert.True(fight.battleTime > 0);
        Assert.Equal((1, 0), (fight.birdPlayer.win, fight.birdPlayer.lose));
        Assert.Equal((0, 1), (fight.birdOpponent.win, fight.birdOpponent.lose));
        Assert.Equal(1, fight.birdPlayer.streak);
    }
}
