using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using CockFighter;
using SQLite;
using Enumerators = CockFighter.Enumerators;
using Xunit;
using static CockFighter.NetMsg.MsgType;

// The workshop (current bird, training, chassis, repair, power units), customising a bird, sponsor
// cards and the settings, as a returning player does them on the client through the host's typed input.
public class WorkshopAndSettingsTests : IDisposable
{
    public const string Menu = "Canvas/MenuPopUp/Panel_Menu/Panel_Transform/VerticalGroup_MenusButton/";
    public const string Workshop = "Canvas/WorkshopPopUp/Panel_Right/VerticalLayoutGroup_Buttons/";

    /// <summary>
    /// xUnit makes a new instance for each test and disposes it afterwards, so every test gets its
    /// own server.
    /// </summary>
    readonly HostProcess _server = HostProcess.Server();

    public void Dispose() { _server.Dispose(); }

    // A returning player brought onto a new client by link code (as Players.ClientAtGlobe), after
    // `setup` has changed what the server holds of them through their old phone's data syncs.
    public static HostProcess PlayerAtGlobe(int port, string name, out string uid, params string[] syncs)
    {
        return Players.ClientAtGlobe(port, name, out uid, (phone, data) =>
        {
            // With no syncs nothing is sent. Otherwise the request's arguments are data[1]
            // followed by the syncs, and a null reply fails the setup.
            if (syncs.Length > 0) Assert.NotNull(phone.Request(SERVER_SYNC_DATA, Request_DataWasSync, new[] { data[1] }.Concat(syncs).ToArray()));
        });
    }

    // What the server holds, read from its SQLite file read-only, waiting until it satisfies `ok`.
    T Stored<T>(Func<SQLiteConnection, T> read, Func<T, bool> ok, int seconds = 15)
    {
        // The server's database file is "mainDB.bytes" in its data directory.
        return ServerData.Stored(_server.DataDir, "mainDB.bytes", read, ok, seconds);
    }

    NetPlayer StoredPlayer(string uid, Func<NetPlayer, bool> ok)
    {
        return ServerData.Player(_server.DataDir, uid, ok);
    }

    /// <summary>
    /// First throws if the player holds no bird of that type.
    /// </summary>
    static Bird StoredBird(NetPlayer player, Enumerators.BirdType type) { return Parser.DeParse<List<Bird>>(player.birds).First(b => b.birdType == type); }

    // Clicks (or types) and waits until the screen shows `expect`.
    static void Do(HostProcess client, string line, string expect, int seconds = 30)
    {
        client.Send(line);
        // On timeout the message carries the line sent and the whole screen, to show where the
        // flow stopped.
        Assert.True(client.WaitForScreen(expect, seconds), line + " -> no " + expect + "\n" + client.Screen());
    }

    // Waits until a line of the screen matches the pattern.
    static void WaitForMatch(HostProcess client, string pattern, int seconds = 30)
    {
        // Polls every 300 ms until the deadline, then fails with the pattern and the screen.
        var until = DateTime.Now.AddSeconds(seconds);
        while (!System.Text.RegularExpressions.Regex.IsMatch(client.Screen(), pattern))
        {
            Assert.True(DateTime.Now < until, "no " + pattern + "\n" + client.Screen());
            Thread.Sleep(300);
        }
    }

    const string skills = "Canvas/TrainingPopUp/Panel_Right/Panel_Skills/Image_SkillsBack/VerticalLayoutGroup_Skills/";

    // The skill toggles tapped before each skill's units: speed is selected first; switching it off and
    // power on picks power, then endurance, then accuracy.
    static readonly string[] SkillToggles = { null, "Panel_SkillSpeed Panel_SkillPower", "Panel_SkillEnduranse", "Panel_SkillEnduranse Panel_SkillAccuracy" };

    // Each training is finished at once: by a rewarded video or with FC.
    static void FinishTrainings(HostProcess client)
    {
        foreach (var skill in new[] { "Panel_SkillSpeed", "Panel_SkillPower", "Panel_SkillEnduranse", "Panel_SkillAccuracy" })
        {
            // The finish button is tapped blind for every skill. After 2 s, a rewarded video's
            // collect popup is dismissed if it is shown.
            client.Send("click " + skills + skill + "/Panel_TrainingInProgress/Button_FcBack");
            Thread.Sleep(2000);
            if (client.Screen().Contains("Canvas/ReplanishRewardPopUp/Button_Collect")) client.Send("click Canvas/ReplanishRewardPopUp/Button_Collect");
        }
    }

    static void ToWorkshop(HostProcess client)
    {
        // 60 s is allowed because the home icon can take longer than the usual 30 s to bring up
        // the workshop.
        Do(client, "click " + Menu + "Panel_MenuButtonsHomeIcon/Button_HomeIcon", Workshop + "Panel_ButtonTrain/Button_Train", 60);
    }

    // Choose the current bird; wait for a power unit to come back, refill its power units and repair
    // it; train all four skills, finish the trainings and upgrade the chassis; then fight below full power.
    [Fact]
    public void Workshop_ChooseBirdRepairRefillTrainAndUpgradeChassis()
    {
        var medBird = Enumerators.BirdType.MedBird;
        // The old phone's syncs take 10 health and 20 power units from the bird and start a
        // 20-minute refill.
        var damage = Players.BirdSync(medBird,
            new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_CURRENT_HEALTH, -10L),
            new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_ENERGY, -20L),
            new StatsBirdData(Enumerators.DataSyncBirdStatType.START_REFILL_POWER, new PowerControllerNew(medBird) { startTrainingTime = DateTime.Now, finishRefillTime = DateTime.Now.AddMinutes(20), isRefillInProgress = true }));
        using (var client = PlayerAtGlobe(_server.Port, Players.NewName("Work"), out string uid, damage))
        {
            // Colony 1, entered from the globe, is where the menu's colony button leads for the fight below.
            client.EnterColonyOne();
            ToWorkshop(client);
            // The bird scroll's right arrow makes the next bird (Zephyr, 48 power units) the current one.
            client.Send("click Canvas/ChooseBirdSmallScrollPopUp/Button_Right");
            // A minute into its refill one unit comes back, on the phone and on the server.
            WaitForMatch(client, "Panel_MenuButtonsEnergy/Text_CrownValue: 29/48", 90);
            // Waits until the server holds the same 29.
            Assert.Equal(29, StoredBird(StoredPlayer(uid, p => StoredBird(p, medBird).currentPower == 29), medBird).currentPower);

            client.Send("click " + Menu + "Panel_MenuButtonsEnergy/Button_PlusEnergy");
            WaitForMatch(client, "PowerUnitAutoReplenishPopUp/Text_CurrentPower: 29/48");
            client.Send("click Canvas/PowerUnitAutoReplenishPopUp/Button_InstantRefill");
            // The instant refill is paid in FC: after it the bird is full at 48, and FC is below
            // 100.
            var refilled = StoredPlayer(uid, p => StoredBird(p, medBird).currentPower == 48);
            Assert.Equal(48, StoredBird(refilled, medBird).currentPower);
            Assert.True(refilled.fc < 100);

            // The repair spends power units: the bird is left below full power.
            Do(client, "click " + Workshop + "Panel_ButtonRepair/Button_Repair", "Canvas/RepairPopUp/Panel_Right/Text_RepairScore: 10");
            Do(client, "click Canvas/RepairPopUp/Panel_Right/Button_Repair", "Canvas/RepairPopUp/Panel_Right/Text_RepairScore: 0");
            Assert.Contains(">48</color>/48", client.Screen());
            // Health is back to 48 once the 10 points are repaired.
            Assert.Equal(48, StoredBird(StoredPlayer(uid, p => StoredBird(p, medBird).currentHealth == 48), medBird).currentHealth);

            Do(client, "click Canvas/RepairPopUp/Panel_Right/Button_HomeIcon", Workshop + "Panel_ButtonTrain/Button_Train");
            Do(client, "click " + Workshop + "Panel_ButtonTrain/Button_Train", "Canvas/TrainingPopUp/Panel_Right/Button_StartTraining");
            // Ten units of each skill.
            foreach (var toggle in SkillToggles)
            {
                if (toggle != null) foreach (var t in toggle.Split(' ')) client.Send("toggle " + skills + t + "/Panel_NameSkill/Toggle_Skill");
                // Click is used here so that the ten taps land one after another.
                for (int i = 0; i < 10; i++) client.Click(skills + "Panel_SkillsTop/Button_Plus");
            }
            // The accuracy price appears only after all four skills hold their units.
            Assert.True(client.WaitForScreen("Panel_SkillAccuracy/Panel_PanelBayOn/Text_Price: 1K"), client.Screen());
            Do(client, "click Canvas/TrainingPopUp/Panel_Right/Button_StartTraining", "Panel_SkillAccuracy/Panel_TrainingInProgress/Button_FcBack");
            // Starting the trainings leaves the player 6000 dollars on the server.
            Assert.Equal(6000, StoredPlayer(uid, p => p.dollars == 6000).dollars);
            // The trainings must end before the chassis upgrade is offered.
            FinishTrainings(client);
            Assert.True(client.WaitForScreen("Canvas/TrainingPopUp/Panel_Right/Panel_Upgrade/Text_Level: TO LEVEL 2!"), client.Screen());
            // Speed and accuracy are the first and last skills set, so both are waited on before
            // all four are checked.
            var trained = StoredBird(StoredPlayer(uid, p => StoredBird(p, medBird).speedProgress == 10 && StoredBird(p, medBird).accuracyProgress == 10), medBird);
            Assert.Equal(new[] { 10, 10, 10, 10 }, new[] { trained.speedProgress, trained.powerProgress, trained.endurProgress, trained.accuracyProgress });

            Do(client, "click Canvas/TrainingPopUp/Panel_Right/Panel_Upgrade/Button_Upgrade", "Canvas/ChassisUpgradedPopUp/Panel_Upgrade/Text_Level: Chassis Level 2");
            var upgraded = StoredBird(StoredPlayer(uid, p => StoredBird(p, medBird).birdLevel == 2), medBird);
            Assert.Equal(2, upgraded.birdLevel);
            // The upgrade turns the trained speed into the bird's speed.
            Assert.Equal(trained.speedToTrain, upgraded.speed);
            // Only the current bird is upgraded: the small bird stays at level 1.
            Assert.Equal(1, StoredBird(StoredPlayer(uid, p => true), Enumerators.BirdType.SmallBird).birdLevel);

            // A fight below full power (colony 1's first title) takes the program's cost once, plus a win's energy reward.
            client.Send("click Canvas/ChassisUpgradedPopUp/Button_Okay");
            Do(client, "click Canvas/MenuPopUp/Button_ColonyView", "Canvas/ColonyViewPage/Button_SponsorshipTitle1");
            Do(client, "click Canvas/ColonyViewPage/Button_SponsorshipTitle1", "Canvas/ColonySponsorshipFightPopUp/Panel_Right/Button_Fight");
            Do(client, "click Canvas/ColonySponsorshipFightPopUp/Panel_Right/Button_Fight", "Canvas/VsScreenPopUp/Panel_Center/Button_Fight");
            var before = StoredBird(StoredPlayer(uid, p => true), medBird);
            // The fight starts below full power but with enough units for the program's cost.
            Assert.InRange(before.currentPower, before.program.totalEnergyCost, before.power - 1);
            client.Send("click Canvas/VsScreenPopUp/Panel_Center/Button_Fight");
            // Waits up to 120 s for exactly one result (win, loss or draw) to reach the server.
            var fought = StoredBird(ServerData.Player(_server.DataDir, uid, p => StoredBird(p, medBird).win + StoredBird(p, medBird).lose + StoredBird(p, medBird).draw == 1, 120), medBird);
            // After a loss, its popup must be dismissed before the results page shows.
            if (fought.lose == 1) client.Click("Canvas/LossPopUp/Button_Done", 150);
            Assert.True(client.WaitForScreen("Canvas/VictoryScreenPage/Button_ReplayFight", 150), client.Screen());
            // Without a match, the reward counts as 0.
            var reward = System.Text.RegularExpressions.Regex.Match(client.Screen(), "VictoryScreenPage/TopReward/Energy/Text_EnergyScore: (\\d+)"); // shown for a win's reward
            // The reward counts only for a win, and the result is capped at full power. Example:
            // power 48, 40 units, cost 10, reward 5 gives min(48, 35) = 35.
            int expected = Math.Min(before.power, before.currentPower - before.program.totalEnergyCost + (fought.win == 1 && reward.Success ? int.Parse(reward.Groups[1].Value) : 0));
            Assert.InRange(fought.currentPower, expected, expected + 1); // a unit may come back as the fight starts
            // The screen shows the server's stored units over full power, within 30 s.
            Assert.True(SpinWait.SpinUntil(() => client.Screen().Contains("Text_CrownValue: " + StoredBird(StoredPlayer(uid, p => true), medBird).currentPower + "/" + before.power), 30000), client.Screen());
        }
    }

    // A new player's small bird starts one step up in power, endurance and accuracy (those bars full): a tap on
    // each skill's + trains only its speed (the others' + is switched off) and lowers none of them. A later
    // training ends on the small bird though another bird has become the current one.
    [Fact]
    public void Training_TheSmallBirdKeepsItsStartingStatsAndItsOwnTrainings()
    {
        var small = Enumerators.BirdType.SmallBird;
        using (var client = PlayerAtGlobe(_server.Port, Players.NewName("Small"), out string uid))
        {
            ToWorkshop(client);
            Do(client, "click " + Workshop + "Panel_ButtonTrain/Button_Train", "Canvas/TrainingPopUp/Panel_Right/Button_StartTraining");
            foreach (var toggle in SkillToggles)
            {
                if (toggle != null) foreach (var t in toggle.Split(' ')) client.Send("toggle " + skills + t + "/Panel_NameSkill/Toggle_Skill");
                // One tap per skill: only speed's plus is enabled, so a single speed unit is
                // queued.
                client.Send("click " + skills + "Panel_SkillsTop/Button_Plus");
            }
            Do(client, "click Canvas/TrainingPopUp/Panel_Right/Button_StartTraining", "Panel_SkillSpeed/Panel_TrainingInProgress/Button_FcBack");
            FinishTrainings(client);
            // Waits for the training to have ended, not only for the progress, so no further
            // change is pending.
            var trained = StoredBird(StoredPlayer(uid, p => StoredBird(p, small).speedProgress == 1 && !StoredBird(p, small).IsTrainingInProgress()), small);
            // None of the three other stats moved from where the new bird started.
            Assert.Equal(new[] { 44, 55, 47 }, new[] { trained.power, trained.endur, trained.accuracy });

            // A training that ends (a minute on) while another bird is the current one raises the bird that trained.
            client.Click(skills + "Panel_SkillsTop/Button_Plus");
            Do(client, "click Canvas/TrainingPopUp/Panel_Right/Button_StartTraining", "Panel_SkillSpeed/Panel_TrainingInProgress/Button_FcBack");
            // The medium bird is read before it becomes current, to compare against after the
            // training ends.
            var medBird = StoredBird(StoredPlayer(uid, p => true), Enumerators.BirdType.MedBird);
            client.Click("Canvas/ChooseBirdSmallScrollPopUp/Button_Right");
            // Up to 120 s, enough for the minute-long training to end while the medium bird is
            // current.
            var later = ServerData.Player(_server.DataDir, uid, p => StoredBird(p, small).speedProgress == 2, 120);
            Assert.Equal(2, StoredBird(later, small).speedProgress);
            var med = StoredBird(later, Enumerators.BirdType.MedBird);
            // The medium bird's speed and progress are unchanged: the training rose only on the
            // small bird.
            Assert.Equal(new[] { medBird.speed, medBird.speedProgress }, new[] { med.speed, med.speedProgress });
        }
    }

    // Customise the current bird: paint its colours, buy a skin with FC and wear it, open the
    // fight music, rename it (the customize popup keeps its victory taunt button switched off).
    [Fact]
    public void Customize_ColoursSkinTauntMusicAndRename()
    {
        const string paint = "Canvas/PaintSkinsPopUp/Panel_Right/";
        const string buttons = "Canvas/CustomizeYourBirdPopUp/Panel_Right/VerticalLayoutGroup_Buttons/";
        const string firstSkin = paint + "Panel_Skins/ScrollRect_Skins/GridLayoutGrour_Skins/Panel_Skin_Prefab(Clone)/";
        var bird = Enumerators.BirdType.SmallBird;
        // The old phone gives 400 FC, as the sync type and value joined by "┼".
        using (var client = PlayerAtGlobe(_server.Port, Players.NewName("Paint"), out string uid, Enumerators.DataSyncType.FC + "┼400"))
        {
            ToWorkshop(client);
            Do(client, "click " + Workshop + "Panel_ButtonCostomize/Button_Costomize", buttons + "Panel_Button1/Button_PaintSkins", 60);

            Do(client, "click " + buttons + "Panel_Button1/Button_PaintSkins", firstSkin + "Text_NameSkin: CAMO 1");
            Do(client, "click " + paint + "Button_Paint", paint + "Panel_PrimaryPaint/ScrollRect_PrimaryPaint/GridLayoutGrour_Paint/Button_PrimaryPaint3");
            client.Send("click " + paint + "Panel_PrimaryPaint/ScrollRect_PrimaryPaint/GridLayoutGrour_Paint/Button_PrimaryPaint3");
            Do(client, "click " + paint + "Button_PaintBig", paint + "Panel_SecondaryPaint/ScrollRect_SecondaryPaint/GridLayoutGrour_Paint/Button_SecondaryPaint4");
            client.Send("click " + paint + "Panel_SecondaryPaint/ScrollRect_SecondaryPaint/GridLayoutGrour_Paint/Button_SecondaryPaint4");
            // The indexes start at 0: Button_PrimaryPaint3 is primaryColors[2], and
            // Button_SecondaryPaint4 is secondaryColors[3].
            var painted = StoredBird(StoredPlayer(uid, p => StoredBird(p, bird).secondaryColor.Equals(Main.secondaryColors[3])), bird);
            Assert.Equal(Main.primaryColors[2], painted.mainColor);
            Assert.Equal(Main.secondaryColors[3], painted.secondaryColor);

            // The first skin, CAMO 1, costs 200 FC: bought, it can be worn.
            Do(client, "click " + paint + "Button_Skins", firstSkin + "Panel_Fc/Button_FcUnlock/Text_FcScore: 200");
            Do(client, "click " + firstSkin + "Panel_Fc/Button_FcUnlock", firstSkin + "Panel_Select/Button_Select");
            // 400 − 200 for the skin leaves 300 FC.
            Assert.Contains("Panel_MenuButtonsFcIcon/Text_FcValue: 300", client.Screen());
            client.Send("click " + firstSkin + "Panel_Select/Button_Select");
            // The bird's skinType 0 means it wears the first skin, CAMO 1.
            var skinned = StoredPlayer(uid, p => p.fc == 300 && StoredBird(p, bird).skinType == 0);
            Assert.Equal(Enumerators.SkinType.OPENED, Parser.DeParse<List<Skin>>(skinned.skins)[0].skinType);
            Assert.Equal(0, StoredBird(skinned, bird).skinType);

            Do(client, "click " + paint + "Button_HomeIcon", buttons + "Panel_Button3/Button_FightMusic");
            Do(client, "click " + buttons + "Panel_Button3/Button_FightMusic", "Canvas/FightMusicPopUp/Panel_Right/Button_Select");
            Do(client, "click Canvas/FightMusicPopUp/Panel_Right/Button_HomeIcon", buttons + "Panel_Button4/Button_RenameBird");

            string newName = Players.NewName("Bird");
            // The placeholder shows the bird's current name.
            Do(client, "click " + buttons + "Panel_Button4/Button_RenameBird", "Canvas/ChangeBirdNamePopUp/InputField_NewBirdName/Placeholder: AV-15");
            Do(client, "type Canvas/ChangeBirdNamePopUp/InputField_NewBirdName " + newName, "Canvas/ChangeBirdNamePopUp/InputField_NewBirdName/Text_NewName: ENTER NEW BIRD NAME");
            client.Send("click Canvas/ChangeBirdNamePopUp/Button_Done");
            Assert.True(client.WaitForScreen("Text_BirdName: " + newName), client.Screen());
            // An accepted name closes the popup.
            Assert.DoesNotContain("Canvas/ChangeBirdNamePopUp", client.Screen());
            Assert.Equal(newName, StoredBird(StoredPlayer(uid, p => StoredBird(p, bird).birdName == newName), bird).birdName);
        }
    }

    // Equip a sponsor card on the current bird and remove it again.
    [Fact]
    public void SponsorCards_EquipAndRemove()
    {
        const string cards = "Canvas/SponsorCardsPopUp/";
        var owned = new List<Sponsor> { new Sponsor(Enumerators.SponsorType.Common, 2), new Sponsor(Enumerators.SponsorType.Rare, 1) };
        var bird = Enumerators.BirdType.SmallBird;
        using (var client = PlayerAtGlobe(_server.Port, Players.NewName("Card"), out string uid, Enumerators.DataSyncType.List_Sponsors + "┼" + Parser.Parse(owned)))
        {
            ToWorkshop(client);
            // Panel_SponsorCard2 is the owned Rare card, worth 1K.
            Do(client, "click " + Workshop + "Panel_ButtonSponsors/Button_Sponsors", "GridLayoutGrour_SponsorCards/Panel_SponsorCard2/Text_WScore: 1K");
            client.Send("click " + cards + "Panel_Right/Panel_SponsorCards/ScrollRect_SponsorCards/GridLayoutGrour_SponsorCards/Panel_SponsorCard2/Button_CrystalOn");
            Do(client, "click " + cards + "Panel_Sponsors/Panel_Sponsor1/Image_EquipSponor", cards + "Panel_TotalIncome/Text_WScore: 1K");
            Assert.Contains(cards + "Panel_Sponsors/Panel_Sponsor1/Image_CrystalOn", client.Screen());
            // Once equipped, the card leaves the owned grid.
            Assert.DoesNotContain("Panel_SponsorCard2/Text_WScore", client.Screen());
            var equipped = StoredPlayer(uid, p => StoredBird(p, bird).sponosrs.Count == 1);
            Assert.Equal(Enumerators.SponsorType.Rare, StoredBird(equipped, bird).sponosrs.Single().type);
            // The equipped card moves off the player's list, leaving only the Common card.
            Assert.Equal(new[] { Enumerators.SponsorType.Common }, Parser.DeParse<List<Sponsor>>(equipped.sponsors).Select(c => c.type));

            Do(client, "click " + cards + "Panel_Sponsors/Panel_Sponsor1/Image_CrystalOn", "Canvas/RemoveSponsorCardPopUp/Button_Confirm");
            Do(client, "click Canvas/RemoveSponsorCardPopUp/Button_Confirm", cards + "Panel_TotalIncome/Text_WScore: 0");
            Assert.Contains("Panel_SponsorCard2/Text_WScore: 1K", client.Screen());
            var removed = StoredPlayer(uid, p => StoredBird(p, bird).sponosrs.Count == 0);
            // The removed card goes back after the Common one.
            Assert.Equal(new[] { Enumerators.SponsorType.Common, Enumerators.SponsorType.Rare }, Parser.DeParse<List<Sponsor>>(removed.sponsors).Select(c => c.type));
        }
    }

    // The settings: music and sound off, a new player name (a taken one is refused), a message
    // to support (the server counts it; its mail cannot leave this machine), and a second device
    // linked by the code this one shows.
    [Fact]
    public void Settings_VolumeNameSupportAndLinkDevice()
    {
        const string settings = "Canvas/SettingsPopUp/";
        string taken = Players.NewName("Taken"), newName = Players.NewName("Named");
        // Another player takes this name first, so the change to it must be refused.
        using (var other = new RawClient(_server.Port)) other.Request(S_SetNameResult_C, Request_SetName, taken, "", "", "");
        // The counter is read as it stands, before any message.
        int supportBefore = Stored(db => db.ExecuteScalar<int>("SELECT value FROM SupportMessagesCounter WHERE counter = 1"), v => true);
        using (var client = PlayerAtGlobe(_server.Port, Players.NewName("Set"), out string uid))
        {
            Do(client, "click Canvas/InformationAboutColonyChosenPopUp/Button_Settings", settings + "Text_PlayerTag: Player Tag:  " + uid);
            Do(client, "click " + settings + "Buton_Music", settings + "Buton_Music/Text_NameButton: Off");
            Do(client, "click " + settings + "Buton_Sfx", settings + "Buton_Sfx/Text_NameButton: Off");
            // Both volumes are written to the client's playerprefs.json as 0.
            Assert.Contains("\"musicVolume\":0", File.ReadAllText(Path.Combine(client.DataDir, "playerprefs.json")));
            Assert.Contains("\"sfxVolume\":0", File.ReadAllText(Path.Combine(client.DataDir, "playerprefs.json")));

            Do(client, "click " + settings + "Buton_ChangeName", "Canvas/ChangeNamePopUp/InputField_NewName [input]");
            Do(client, "type Canvas/ChangeNamePopUp/InputField_NewName " + taken, "THIS NAME IS TAKEN");
            // Tapping the error's background dismisses it, so the field can be typed into again.
            client.Send("click Canvas/ErrorPopUp/Image_Background");
            client.Send("type Canvas/ChangeNamePopUp/InputField_NewName " + newName);
            // Done is pressed only after the server has answered that the name is free.
            Assert.True(client.WaitFor("Is name avaliable: True", 20), client.Output);
            Do(client, "click Canvas/ChangeNamePopUp/Button_Done", settings + "Text_PlayerName: " + newName);
            Assert.DoesNotContain("Canvas/ChangeNamePopUp", client.Screen());
            Assert.Equal(newName, StoredPlayer(uid, p => p.name == newName).name);

            Do(client, "click " + settings + "Button_PLayerSupport", "Canvas/ContactUsPopUp/Panel_PlayerName/Text_PlayerName: " + newName);
            client.Send("type Canvas/ContactUsPopUp/InputField_Email player@example.com");
            client.Send("type Canvas/ContactUsPopUp/InputField_EnterMessageHere My bird will not fly");
            client.Click("Canvas/ContactUsPopUp/Button_SendMessage");
            // Exactly one more support message is counted.
            Assert.Equal(supportBefore + 1, Stored(db => db.ExecuteScalar<int>("SELECT value FROM SupportMessagesCounter WHERE counter = 1"), v => v == supportBefore + 1));
            Assert.True(_server.WaitFor("Send support email."), _server.Output);

            // The settings popup is still open under the contact form: its link button, then "old device".
            Do(client, "click " + settings + "Buton_LinkDevice", "Canvas/RetrieveDataPopUp/Panel_Cloud/Button_LinkCode");
            Do(client, "click Canvas/RetrieveDataPopUp/Panel_Cloud/Button_LinkCode", "Canvas/NewOldDevicePopUp/Button_OldDevice");
            Do(client, "click Canvas/NewOldDevicePopUp/Button_OldDevice", "Canvas/CodePopUp/Panel_Old/Image_TextBack/Text_Code: ");
            // The code is the text after ": " on the code line of the screen.
            string code = client.Screen().Split('\n').First(l => l.StartsWith("Canvas/CodePopUp/Panel_Old/Image_TextBack/Text_Code: ")).Split(": ")[1].Trim();
            // The server holds the same link code that the screen shows.
            Assert.Equal(code, StoredPlayer(uid, p => p.linkCode == code).linkCode);

            // A device linked by that code shows this player's new name and tag.
            using (var second = Players.LinkedDevice(_server.Port, code))
            {
                Do(second, "click Canvas/InformationAboutColonyChosenPopUp/Button_Settings", settings + "Text_PlayerName: " + newName);
                Assert.Contains(settings + "Text_PlayerTag: Player Tag:  " + uid, second.Screen());
            }
        }
    }

    // The settings' language button opens the choice of languages; the chosen one is named on
    // the button and stays in the save file across a quit and a restart.
    [Fact]
    public void Settings_LanguageKeptAfterRestart()
    {
        const string settings = "Canvas/SettingsPopUp/";
        using (var client = PlayerAtGlobe(_server.Port, Players.NewName("Lang"), out _))
        {
            Do(client, "click Canvas/InformationAboutColonyChosenPopUp/Button_Settings", settings + "Buton_Language");
            Do(client, "click " + settings + "Buton_Language", "Canvas/LanguagePopUp/Button_de");
            Do(client, "click Canvas/LanguagePopUp/Button_de", settings + "Buton_Language/Text_NameButton: deutsch");
            Assert.DoesNotContain("Canvas/LanguagePopUp", client.Screen());
            // The first client quits before a second one starts on the same data directory.
            client.Quit();
            using (var again = new HostProcess("client", _server.Port, client.DataDir))
            {
                Assert.True(again.WaitForScreen("Canvas/InformationAboutColonyChosenPopUp/Button_Settings", 60), again.Output);
                again.Quit();
                // The save file is read after the restarted client has quit.
                Assert.Equal("de", ClientStartTests.SaveFile(again).language);
            }
        }
    }
}
