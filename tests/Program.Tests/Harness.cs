using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using CockFighter;
using LiteNetLib;
using LiteNetLib.Utils;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// The program as a person starts it: `host server` or `host client` as a process, fed typed lines.
public sealed class HostProcess : IDisposable
{
    readonly Process _process;
    readonly List<string> _lines = new List<string>();
    public readonly string DataDir;
    public readonly int Port;

    public HostProcess(string mode, int port, string dataDir = null, IDictionary<string, string> environment = null)
    {
        Port = port;
        // Without a directory every process gets a fresh temp one. Passing an earlier DataDir
        // makes a restarted host load that data.
        DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));
        var info = new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "host.dll")}\" {mode} --port {port} --data \"{DataDir}\"")
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false
        };
        // TZ set here changes only the started host's clock, not the test process's clock.
        if (environment != null) foreach (var pair in environment) info.Environment[pair.Key] = pair.Value;
        _process = Process.Start(info);
        // The handlers run on thread-pool threads, so every access to _lines is locked.
        _process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (_lines) _lines.Add(e.Data); };
        _process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (_lines) _lines.Add(e.Data); };
        // Lines are delivered only from BeginOutputReadLine on. The handlers are already attached
        // by then, so no output is lost.
        _process.BeginOutputReadLine();
        _process.BeginErrorReadLine();
    }

    // A server started on a free port, once it has made or loaded its colonies.
    public static HostProcess Server(string dataDir = null, IDictionary<string, string> environment = null)
    {
        var server = new HostProcess("server", FreePort(), dataDir, environment);
        // The server prints this line once its colonies are made or loaded. Only then can clients
        // connect. Its output is thrown when the line does not appear.
        if (!server.WaitFor("round fights will start", 60)) throw new Exception(server.Output);
        return server;
    }

    // The environment that sets a host's clock to that hour of the day (its time zone), or to that
    // clock `later` hours on (up to 3), the same day.
    public static Dictionary<string, string> ClockAt(int hour, int later = 0)
    {
        // The offset is wrapped into -12..11. For example, hour 10 at 22 UTC gives ((10 − 22) % 24
        // + 24) % 24 = 12, which becomes -12.
        int offset = ((hour - DateTime.UtcNow.Hour) % 24 + 24) % 24;
        if (offset > 11) offset -= 24;
        offset += later;
        // In the tz database the Etc/GMT sign is reversed: Etc/GMT-3 is three hours ahead of UTC.
        // A positive offset therefore uses "-".
        return new Dictionary<string, string> { ["TZ"] = offset == 0 ? "Etc/GMT" : offset > 0 ? "Etc/GMT-" + offset : "Etc/GMT+" + (-offset) };
    }

    public static int FreePort()
    {
        using (var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
        {
            // Port 0 lets the system pick a free UDP port on loopback. UDP is used because the
            // hosts speak LiteNetLib, which is UDP.
            socket.Bind(new IPEndPoint(IPAddress.Loopback, 0));
            return ((IPEndPoint)socket.LocalEndPoint).Port;
        }
    }

    public string Output { get { lock (_lines) return string.Join("\n", _lines); } }

    public void Send(string line) { _process.StandardInput.WriteLine(line); _process.StandardInput.Flush(); }

    public bool WaitFor(string text, int seconds = 30)
    {
        var until = DateTime.Now.AddSeconds(seconds);
        // This searches all output since the start, so text printed before the call also counts.
        while (DateTime.Now < until) { if (Output.Contains(text)) return true; Thread.Sleep(100); }
        return false;
    }

    // What the screen shows now: the host's `screen` answer.
    public string Screen()
    {
        int from;
        // The count is taken before "screen" is sent, so an older dump already in the output is
        // never returned.
        lock (_lines) from = _lines.Count;
        Send("screen");
        // This waits up to about 10 s (100 × 100 ms). On no answer it returns an empty string, so
        // a Contains check fails instead of throwing.
        for (int i = 0; i < 100; i++)
        {
            lock (_lines)
            {
                var tail = _lines.Skip(from).ToList();
                int start = tail.IndexOf("== screen =="), end = tail.IndexOf("== end ==");
                if (start >= 0 && end > start) return string.Join("\n", tail.Skip(start + 1).Take(end - start - 1));
            }
            Thread.Sleep(100);
        }
        return "";
    }

    public bool WaitForScreen(string text, int seconds = 30)
    {
        var until = DateTime.Now.AddSeconds(seconds);
        while (DateTime.Now < until) { if (Screen().Contains(text)) return true; Thread.Sleep(300); }
        return false;
    }

    // Clicks the control at that path once it is on screen and switched on, as a person waits to.
    public void Click(string path, int seconds = 30)
    {
        var until = DateTime.Now.AddSeconds(seconds);
        // Each line is cut at the first " [" or ": " to get the bare path. A control whose path
        // only starts with `path` therefore does not match. " [off]" marks a control that is
        // switched off.
        while (!Screen().Split('\n').Any(l => l.Split(new[] { " [", ": " }, 2, StringSplitOptions.None)[0] == path && !l.Contains(" [off]")))
        {
            if (DateTime.Now > until) throw new Exception("no " + path + " to click\n" + Output);
            Thread.Sleep(300);
        }
        Send("click " + path);
    }

    // Enters colony 1 from the globe as a person does: once the globe turns by itself (its enter buttons
    // hide), swipes right, towards colony 1, until the info popup names it and its enter button shows,
    // clicks that and waits for the colony view.
    public void EnterColonyOne()
    {
        const string enter = "CanvasGlobe/GlobeViewPage/Mars_model/Panel_Center1/Button_EnterThisColony";
        var until = DateTime.Now.AddSeconds(30);
        // The pause lets the globe start turning. Checking at once could see enter buttons that
        // are about to hide.
        Thread.Sleep(1500);
        while (Screen().Contains(enter))
        {
            if (DateTime.Now > until) throw new Exception("the globe does not turn\n" + Output);
            Thread.Sleep(300);
        }
        // This makes at most five swipes, each followed by up to 2 s of waiting for WESTMORE's
        // enter button and info.
        for (int i = 0; i < 5 && !(WaitForScreen(enter, 2) && Screen().Contains("Panel_ColonyInfo/Text_NameColony: WESTMORE")); i++)
            Send("swipe right");
        Click(enter, 5);
        if (!WaitForScreen("Canvas/ColonyViewPage/Panel_Center/Text_ColonyName: WESTMORE", 20)) throw new Exception("not in colony 1\n" + Output);
    }

    public void Quit(int seconds = 20)
    {
        if (_process.HasExited) return;
        Send("quit");
        // A host that does not quit in time is killed, so a test never leaves a process running.
        if (!_process.WaitForExit(seconds * 1000)) _process.Kill();
    }

    public void Dispose()
    {
        // Quit's failures are swallowed, so the Process object is always disposed.
        try { Quit(); } catch (Exception) { }
        _process.Dispose();
    }
}

// One server for all the tests of a class (its IClassFixture).
public class SharedServer : IDisposable
{
    /// <summary>
    /// The server starts when the fixture is built, before the first test of the class runs.
    /// </summary>
    public readonly HostProcess Host = HostProcess.Server();
    public void Dispose() { Host.Dispose(); }
}

// A client speaking the game's own NetMsg over LiteNetLib, as the phone does.
public sealed class RawClient : IDisposable
{
    readonly NetManager _client;
    NetPeer _server;
    readonly List<(NetMsg.MsgType type, string[] data)> _received = new List<(NetMsg.MsgType, string[])>();

    public RawClient(int port)
    {
        var listener = new EventBasedNetListener();
        // LiteNetLib raises these events only inside PollEvents, which Poll calls on the test's
        // own thread. _received therefore needs no lock.
        listener.PeerConnectedEvent += peer => _server = peer;
        listener.NetworkReceiveEvent += (peer, reader) =>
        {
            var msg = NetMsg.ReadMsg(reader);
            _received.Add(((NetMsg.MsgType)Enum.Parse(typeof(NetMsg.MsgType), (string)msg[0]), (string[])msg[1]));
        };
        // The key must match the one the server accepts, or the connection is refused.
        _client = new NetManager(listener, "Cockfighter");
        _client.Start();
        _client.Connect("127.0.0.1", port);
        // After 20 s without a connection _server stays null, and Connected reports that.
        Poll(() => _server != null, 20);
    }

    public bool Connected => _server != null;

    public void Send(NetMsg.MsgType type, params string[] data) { NetMsg.SendMsg(type, _server, data); }

    // The next message of that type (waiting for it), taken from what has arrived.
    public string[] Receive(NetMsg.MsgType type, int seconds = 15)
    {
        string[] found = null;
        Poll(() =>
        {
            // Only the first message of that type is taken. Later messages of that type, and
            // messages of other types, stay queued for later calls.
            int i = _received.FindIndex(m => m.type == type);
            if (i < 0) return false;
            found = _received[i].data; _received.RemoveAt(i); return true;
        }, seconds);
        // The result is null when nothing of that type arrived in time.
        return found;
    }

    public string[] Request(NetMsg.MsgType answer, NetMsg.MsgType type, params string[] data)
    {
        // An answer that arrives before Receive starts is kept in _received, so sending first
        // cannot lose it.
        Send(type, data);
        return Receive(answer);
    }

    void Poll(Func<bool> done, int seconds)
    {
        var until = DateTime.Now.AddSeconds(seconds);
        while (DateTime.Now < until) { _client.PollEvents(); if (done()) return; Thread.Sleep(20); }
    }

    public void Dispose() { _client.Stop(); }
}

// A player who has played before: made on the server (`before` may play on that old phone first), then
// brought onto a new device (a client process with its own data) by the link code from the tutorial's
// "returning player" button, standing at the menu globe with its menus bound.
public static class Players
{
    /// <summary>
    /// The added characters are letters of a hexadecimal GUID, so names contain only the prefix and
    /// a–f.
    /// </summary>
    public static string NewName(string prefix) { return prefix + new string(Guid.NewGuid().ToString("N").Where(char.IsLetter).Take(5).ToArray()); }

    // The result a phone reports for a fight its bird won.
    public static BattleProgram Won(Bird attacker, Bird defender, int dollars = 0, int fc = 0)
    {
        return new BattleProgram { birdPlayer = attacker, birdOpponent = defender, winer = attacker.ownerName, battleReward = new BattleReward { dollars = dollars, FCDollars = fc }, battleStats = new BattleStats(), operations = new List<Operation>() };
    }

    // A phone's data-sync entry for a bird's changed stats (SyncBirdData's fields).
    public class BirdSyncData { public CockFighter.Enumerators.BirdType dataSyncBirdType; public List<StatsBirdData> dataSyncBirdObj; }

    public static string BirdSync(CockFighter.Enumerators.BirdType bird, params StatsBirdData[] stats)
    {
        // The entry is the sync type, then "┼", then the serialized entry.
        return CockFighter.Enumerators.DataSyncType.Bird + "┼" + Parser.Parse(new BirdSyncData { dataSyncBirdType = bird, dataSyncBirdObj = stats.ToList() });
    }

    public static HostProcess ClientAtGlobe(int port, string name, out string uid, Action<RawClient, string[]> before = null)
    {
        using (var phone = new RawClient(port))
        {
            var data = phone.Request(NetMsg.MsgType.S_SetNameResult_C, NetMsg.MsgType.Request_SetName, name, "", "", "");
            uid = data[1];
            if (before != null) before(phone, data);
            // The phone is disposed after the link code is made. The player then goes on from the
            // client process alone.
            return LinkedDevice(port, phone.Request(NetMsg.MsgType.S_CodeWasGenerated_C, NetMsg.MsgType.Request_GenerateLinkCode, uid)[0]);
        }
    }

    public static HostProcess LinkedDevice(int port, string code, IDictionary<string, string> environment = null)
    {
        var client = new HostProcess("client", port, null, environment);
        // Up to 60 s is allowed for the new client to start and show the tutorial.
        if (!client.WaitForScreen("Canvas/TutorialPopUp/Button_ReturningPlayer", 60)) throw new Exception(client.Output);
        client.Send("click Canvas/TutorialPopUp/Button_ReturningPlayer");
        client.Send("click Canvas/RetrieveDataPopUp/Panel_Cloud/Button_LinkCode");
        client.Send("type Canvas/CodePopUp/Panel_New/InputField_Code " + code);
        client.Send("click Canvas/CodePopUp/Panel_New/Button_Done");
        // The settings button of the colony info popup shows the linked player has reached the
        // globe.
        if (!client.WaitForScreen("Canvas/InformationAboutColonyChosenPopUp/Button_Settings", 60)) throw new Exception(client.Output);
        return client;
    }
}

// What a server holds, read from its SQLite files read-only, waiting until it satisfies `ok`: the last
// read when the wait runs out.
public static class ServerData
{
    public static T Stored<T>(string dataDir, string file, Func<SQLite.SQLiteConnection, T> read, Func<T, bool> ok, int seconds = 15)
    {
        var until = DateTime.Now.AddSeconds(seconds);
        while (true)
        {
            T value;
            // The file is opened read-only for each attempt, so every read sees what the server
            // has written by then.
            using (var db = new SQLite.SQLiteConnection(new SQLite.SQLiteConnectionString(Path.Combine(dataDir, file), SQLite.SQLiteOpenFlags.ReadOnly, false)))
                value = read(db);
            // On timeout the last value is returned unchecked. The callers assert on it.
            if (ok(value) || DateTime.Now > until) return value;
            Thread.Sleep(100);
        }
    }

    public static NetPlayer Player(string dataDir, string uid, Func<NetPlayer, bool> ok, int seconds = 15)
    {
        // A player not yet stored counts as not satisfying `ok`.
        return Stored(dataDir, "mainDB.bytes", db => db.Query<NetPlayer>("SELECT * FROM NetPlayer WHERE uniqID = ?", uid).FirstOrDefault(), p => p != null && ok(p), seconds);
    }
}
