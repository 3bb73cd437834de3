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
    /// <summary>
    /// The enter-name panel's paths. The screen dump lists the field with an " [input]" suffix, and
    /// it leaves the screen once the name is accepted.
    /// </summary>
    const string NameField = "Canvas/TutorialPopUp/Panel_EnterName/InputField_Name";
    const string OkayButton = "Canvas/TutorialPopUp/Panel_EnterName/Button_Okay";

    readonly HostProcess _server = HostProcess.Server();

    public void Dispose() { _server.Dispose(); }

    /// <summary>
    /// Given an earlier client's DataDir, the new client starts on that directory's save file. The
    /// last start in the registration test relies on this to log in without the tutorial.
    /// </summary>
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
        client.Click(OkayButton);
        Assert.True(client.WaitForScreen("There are 5 colonies", 30), client.Output + "\n" + client.Screen());
        string screen = client.Screen();
        Assert.DoesNotContain(NameField, screen);
        Assert.Contains("CanvasGlobe/GlobeViewPage", screen);
    }

    public static PlayerData SaveFile(HostProcess client)
    {
        // The lines are joined with nothing between them, so line breaks in the file are not part
        // of the encrypted text.
        string text = string.Concat(File.ReadAllLines(Path.Combine(client.DataDir, "SuperCockfighterSound.txt")));
        // The text is decrypted with the data key and then parsed in full mode, the same way the
        // client stores it.
        return Parser.DeParse<PlayerData>(text.Decrypt(NetMsg.PRIVATE_FOR_DATA), Parser.MODE_FULL);
    }

    // The tutorial after the name, where its arrow leads: into the colony, title 9's holder, FIGHT, the
    // fight program to load, FIGHT again, the tutorial fight (a tap after each of its slowed-down texts),
    // the workshop, ten speed units and their training, the instant finish, the chassis upgrade and the
    // title's cash; a tap after the last text ends it on the menu globe.
    static void PlayTutorial(HostProcess client)
    {
        const string menuHome = WorkshopAndSettingsTests.Menu + "Panel_MenuButtonsHomeIcon/Button_HomeIcon";
        const string skills = "Canvas/TrainingPopUp/Panel_Right/Panel_Skills/Image_SkillsBack/VerticalLayoutGroup_Skills/";
        client.Click("CanvasGlobe/GlobeViewPage/Mars_model/Panel_Center1/Button_EnterThisColony");
        Assert.True(client.WaitForScreen("Sponsorship Title."), client.Screen());
        client.Click("Canvas/ColonyViewPage/Button_SponsorshipTitle9");
        client.Click("Canvas/VsScreenPopUp/Panel_Center/Button_Fight");
        client.Click(menuHome);
        client.Click("Canvas/FightProgramPopUp/Panel_Right/Panel_OpenProgram/Button_Load");
        client.Click("Canvas/VsScreenPopUp/Panel_Center/Button_Fight");
        foreach (var text in new[] { "You don't control your bird.", "till you find what works!" })
        {
            Assert.True(client.WaitForScreen(text, 60), client.Screen());
            client.Send("tap");
        }
        // A longer wait here, because the home button appears only after the tutorial fight has
        // played out.
        client.Click(menuHome, 120);
        client.Click(WorkshopAndSettingsTests.Workshop + "Panel_ButtonTrain/Button_Train");
        Assert.True(client.WaitForScreen("train my SPEED skill"), client.Screen());
        // Ten presses add the ten speed units the tutorial asks for before training can start.
        for (int i = 0; i < 10; i++) client.Click(skills + "Panel_SkillsTop/Button_Plus");
        client.Click("Canvas/TrainingPopUp/Panel_Right/Button_StartTraining");
        client.Click(skills + "Panel_SkillSpeed/Panel_TrainingInProgress/Button_FcBack");
        client.Click("Canvas/TrainingPopUp/Panel_Right/Panel_Upgrade/Button_Upgrade");
        client.Click("Canvas/ChassisUpgradedPopUp/Button_Okay");
        client.Click("Canvas/ColonyViewPage/Button_SponsorshipTitle9/Panel_MyColony/Image_DollarBack");
        Assert.True(client.WaitForScreen("Good luck.", 60), client.Screen());
        client.Send("tap");
        Assert.True(client.WaitForScreen("Canvas/InformationAboutColonyChosenPopUp/Button_Settings", 30), client.Screen());
    }

    // A taken name is refused and a free one accepted; the player goes through the tutorial to the globe,
    // the save file marks it done, and the next start logs in from the save file straight to the globe.
    [Fact]
    public void Registration_RefusesATakenNameAndAcceptsAFreeOne()
    {
        string taken = Players.NewName("Alpha"), free = Players.NewName("Bravo");
        // The first client registers `taken` and closes. The name stays registered on the server,
        // so the second client gets refused.
        using (var first = Client())
        {
            WaitForNameQuestion(first);
            NameItself(first, taken);
        }
        string data;
        using (var second = Client())
        {
            data = second.DataDir;
            WaitForNameQuestion(second);
            // Typing alone brings the refusal. Clicking the error popup's background clears it
            // before the free name is tried.
            second.Send("type " + NameField + " " + taken);
            Assert.True(second.WaitForScreen("THIS NAME IS TAKEN", 20), second.Output + "\n" + second.Screen());
            second.Send("click Canvas/ErrorPopUp/Image_Background");
            NameItself(second, free);
            PlayTutorial(second);
            // The save file is read only after Quit, because quitting is what writes the finished
            // tutorial flag.
            second.Quit();
            Assert.True(SaveFile(second).isTutorComplete);
        }
        // The new client reuses the second client's data directory, so it must log in from the
        // save file instead of asking for a name.
        using (var again = Client(data))
        {
            Assert.True(again.WaitFor("Client successfully login on server!", 60), again.Output);
            Assert.True(again.WaitForScreen("Canvas/InformationAboutColonyChosenPopUp/Button_Settings", 60), again.Output + "\n" + again.Screen());
            Assert.DoesNotContain("Canvas/TutorialPopUp", again.Screen());
            Assert.Equal(free, SaveFile(again).playerName);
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
            // The save is deleted first, so the assertions below prove that Quit itself wrote the
            // file rather than an earlier write.
            File.Delete(save);
            client.Quit();
            Assert.Contains("Client Quit", client.Output);
            var saved = SaveFile(client);
            Assert.Equal(name, saved.playerName);
            Assert.False(string.IsNullOrEmpty(saved.uniqID));
        }
    }
}
