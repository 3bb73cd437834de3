using CockFighter;
using CockFighter.Client;
using Xunit;

public class SharedTypesTests
{
    [Fact]
    public void SaveFileModeKeepsWhatTheWireLeavesOut()
    {
        // The round trip is done twice on the same data: once in the full (save-file) mode and
        // once in the default wire mode.
        var data = new PlayerData { playerName = "Ann", FC = 77 };
        // Full mode keeps FC through Parse and DeParse, so 77 comes back.
        Assert.Equal(77, Parser.DeParse<PlayerData>(Parser.Parse<PlayerData>(data, Parser.MODE_FULL), Parser.MODE_FULL).FC);
        // The default mode does not carry FC, so the parsed copy does not keep 77.
        Assert.NotEqual(77, Parser.DeParse<PlayerData>(Parser.Parse<PlayerData>(data)).FC);
    }

    [Fact]
    public void TimerManagerFiresRepeatsAndStopsTimersOnTheFrameLoop()
    {
        var timers = new TimerManager();
        int once = 0, loop = 0, counted = 0;
        // The handler is kept in a variable because StopTimer finds the timer by this same
        // delegate.
        OnTimerHandler loopHandler = p => loop++;
        timers.AddTimer(p => once++, null, 0.05f);
        timers.AddTimer(loopHandler, null, 0.05f, true);
        timers.AddTimer(p => counted++, null, 0.05f, false, false, 0, 2);
        // 40 frames with 10 ms sleeps last at least 400 ms, several times the 0.05 s interval.
        for (int i = 0; i < 40; i++) { UnityEngine.EngineLoop.Frame(); timers.Update(); System.Threading.Thread.Sleep(10); }
        Assert.Equal(1, once);
        Assert.Equal(3, counted);
        // Sleep timing varies, so only a lower bound is asserted for the repeating timer.
        Assert.True(loop >= 3);
        timers.StopTimer(loopHandler);
        int stoppedAt = loop;
        for (int i = 0; i < 10; i++) { UnityEngine.EngineLoop.Frame(); timers.Update(); System.Threading.Thread.Sleep(10); }
        Assert.Equal(stoppedAt, loop);
    }
}
