using CockFighter;
using CockFighter.Client;
using CockFighter.Enumerators;
using Xunit;

public class SharedTypesTests
{
    [Fact]
    public void PackageSurvivesEncryptionRoundTrip()
    {
        var pack = new NetMsg.Package { data = (short)NetMsg.MsgType.C_GetVersion_S + "▲uid▼x" };
        pack.Encript();
        Assert.DoesNotContain("uid", pack.data);
        pack.Decript();
        Assert.Equal("1▲uid▼x", pack.data);
    }

    [Fact]
    public void BirdSurvivesParseThenDeParse()
    {
        var bird = new Bird(BirdType.MedBird, new[] { 3, 40, 50, 60, 70 }, new int[0], "Rex");
        var text = Parser.Parse<Bird>(bird, -1);
        var back = Parser.DeParse<Bird>(text, -1);
        Assert.Equal(BirdType.MedBird, back.birdType);
        Assert.Equal(50, back.power);
        Assert.Equal(text, Parser.Parse<Bird>(back, -1));
    }

    [Fact]
    public void SaveFileModeKeepsWhatTheWireLeavesOut()
    {
        var data = new PlayerData { playerName = "Ann", FC = 77 };
        Assert.Equal(77, Parser.DeParse<PlayerData>(Parser.Parse<PlayerData>(data, -1), -1).FC);
        Assert.NotEqual(77, Parser.DeParse<PlayerData>(Parser.Parse<PlayerData>(data)).FC);
    }

    [Fact]
    public void TimerManagerFiresRepeatsAndStopsTimersOnTheFrameLoop()
    {
        var timers = new TimerManager();
        int once = 0, loop = 0, counted = 0;
        OnTimerHandler loopHandler = p => loop++;
        timers.AddTimer(p => once++, null, 0.05f);
        timers.AddTimer(loopHandler, null, 0.05f, true);
        timers.AddTimer(p => counted++, null, 0.05f, false, false, 0, 2);
        for (int i = 0; i < 40; i++) { UnityEngine.EngineLoop.Frame(); timers.Update(); System.Threading.Thread.Sleep(10); }
        Assert.Equal(1, once);
        Assert.Equal(3, counted);
        Assert.True(loop >= 3);
        timers.StopTimer(loopHandler);
        int stoppedAt = loop;
        for (int i = 0; i < 10; i++) { UnityEngine.EngineLoop.Frame(); timers.Update(); System.Threading.Thread.Sleep(10); }
        Assert.Equal(stoppedAt, loop);
    }

    [Fact]
    public void SentNamesAreTheNumbersTheReceiversRead()
    {
        Assert.Equal(NetMsg.MsgType.C_LogInUid_S, NetMsg.MsgType.Request_LogIn);
        Assert.Equal(NetMsg.MsgType.S_SendVersion_C, NetMsg.MsgType.SERVER_SET_CLIENT_VERSION);
        Assert.Equal(NetMsg.MsgType.S_NeedUpdateTournament_C, NetMsg.MsgType.COLONIE_FIGHT_END);
    }
}
