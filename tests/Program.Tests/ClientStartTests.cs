using System;
using System.IO;
using System.Linq;
using CockFighter;
using CockFighter.Client;
using Xunit;

// The client as a person starts it (`host client` against `host server`): the first run's tutorial
// names the player, the next start logs in from the save file, and quitting saves.
public class ClientStartTests : IDisposable
{
    const string NameField = "Canvas/TutorialPopUp/Panel_EnterName/InputField_Name";
    const string OkayButton = "Canvas/TutorialPopUp/Panel_EnterName/Button_Okay";

    readonly HostProcess _server = HostProcess.Server();

    public void Dispose() { _server.Dispose(); }

    HostProcess Client(string dataDir = null) { return new HostProcess("client", _server.Port, dataDir); }


    // A first run: the tutorial asks the name (and fills in the signed-in account's own).
    static void WaitForNameQuestion(HostProcess client)
    {
        Assert.True(client.WaitForScreen("So what's your name?", 60), client.Output + "\n" + client.Screen());
        Assert.Contains(NameField + " [input]", client.Screen());
    }

    // Types a free name and presses OKAY: the tutorial goes on over the globe.
    static void NameItself(HostProcess client, string name)
    {
        client.Send("type " + NameField + " " + name);
        Assert.True(client.WaitFor("Is name avaliable: True", 20), client.Output);
        client.Send("click " + OkayButton);
        Assert.True(client.WaitForScreen("There are 5 colonies", 30), client.Output + "\n" + client.Screen());
        string screen = client.Screen();
        Assert.DoesNotContain(NameField, screen);
        Assert.Contains("CanvasGlobe/GlobeViewPage", screen);
    }

    public static PlayerData SaveFile(HostProcess client)
    {
        string text = string.Concat(File.ReadAllLines(Path.Combine(client.DataDir, "SuperCockfighterSound.txt")));
        return Parser.DeParse<PlayerData>(text.Decrypt(NetMsg.PRIVATE_FOR_DATA), -1);
    }

    [Fact]
    public void Registration_RefusesATakenNameAndAcceptsAFreeOne()
    {
        string taken = Players.NewName("Alpha"), free = Players.NewName("Bravo");
        using (var first = Client())
        {
            WaitForNameQuestion(first);
            NameItself(first, taken);
        }
        using (var second = Client())
        {
            WaitForNameQuestion(second);
            second.Send("type " + NameField + " " + taken);
            Assert.True(second.WaitForScreen("THIS NAME IS TAKEN", 20), second.Output + "\n" + second.Screen());
            second.Send("click Canvas/ErrorPopUp/Image_Background");
            NameItself(second, free);
        }
    }

    [Fact]
    public void Start_NextStartLogsInFromTheSaveFile()
    {
        string name = Players.NewName("Charlie");
        string data;
        using (var first = Client())
        {
            data = first.DataDir;
            WaitForNameQuestion(first);
            NameItself(first, name);
        }
        using (var again = Client(data))
        {
            Assert.True(again.WaitFor("Client successfully login on server!", 60), again.Output);
            Assert.True(again.WaitForScreen("There are 5 colonies", 30), again.Output + "\n" + again.Screen());
            Assert.DoesNotContain(NameField, again.Screen());
            Assert.Equal(name, SaveFile(again).playerName);
        }
    }

    [Fact]
    public void Quit_SavesThePlayer()
    {
        string name = Players.NewName("Delta");
        using (var client = Client())
        {
            WaitForNameQuestion(client);
            NameItself(client, name);
            string save = Path.Combine(client.DataDir, "SuperCockfighterSound.txt");
            File.Delete(save);
            client.Quit();
            Assert.Contains("Client Quit", client.Output);
            var saved = SaveFile(client);
            Assert.Equal(name, saved.playerName);
            Assert.False(string.IsNullOrEmpty(saved.uniqID));
        }
    }
}
