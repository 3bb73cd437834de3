using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using CockFighter;
using CockFighter.Client;
using SQLite;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// Sign-in, ads and the store through their stand-ins, as a player does them against `host server`.
public class OutsideServicesTests : IDisposable
{
    const string Menu = "Canvas/MenuPopUp/Panel_Menu/Panel_Transform/VerticalGroup_MenusButton/";
    const string Colony = "Canvas/InformationAboutColonyChosenPopUp/";

    readonly HostProcess _server = HostProcess.Server();

    public void Dispose() { _server.Dispose(); }


    // A player who has played before, brought onto a device of its own (the data folder) by link code.
    string FinishedPlayer(string name)
    {
        string uid;
        using (var client = Players.ClientAtGlobe(_server.Port, name, out uid)) return client.DataDir;
    }

    // The player's device started again: it logs in and shows the globe with its menu.
    HostProcess AtGlobe(string data)
    {
        var client = new HostProcess("client", _server.Port, data);
        Assert.True(client.WaitForScreen(Colony + "Button_Settings", 60), client.Output + "\n" + client.Screen());
        return client;
    }

    // What the server holds for the player, read from its SQLite file, waiting until `ok`.
    NetPlayer Stored(string name, Func<NetPlayer, bool> ok, int seconds = 20)
    {
        return ServerData.Stored(_server.DataDir, "mainDB.bytes", db => db.Query<NetPlayer>("SELECT * FROM NetPlayer WHERE name = ?", name).FirstOrDefault(), p => p != null && ok(p), seconds);
    }

    [Fact]
    public void SignIn_LinkedAccountsBringThePlayerBackOnAnotherDevice()
    {
        string name = Players.NewName("Link");
        using (var phone = AtGlobe(FinishedPlayer(name)))
        {
            phone.Click(Colony + "Button_Settings");
            phone.Click("Canvas/SettingsPopUp/Buton_FConnected");
            Assert.True(phone.WaitForScreen("Canvas/SettingsPopUp/Buton_FConnected/Text_Connected", 20), phone.Output);
            phone.Click("Canvas/SettingsPopUp/Buton_LinkDevice");
            phone.Click("Canvas/RetrieveDataPopUp/Panel_Cloud/Button_GC_GPGacc");
            Assert.True(phone.WaitForScreen("Button_GC_GPGacc/Text_Description: ALREADY LINKED", 20), phone.Output);
            Assert.True(phone.WaitFor("AndroidIntegrationSuccess", 20), phone.Output);
        }
        var linked = Stored(name, p => !string.IsNullOrEmpty(p.FBAcc) && !string.IsNullOrEmpty(p.androidID));
        Assert.Equal(Facebook.Unity.FB.UserId, linked.FBAcc);
        Assert.Equal(Social.localUser.id, linked.androidID);
        Assert.Equal(105, linked.fc); // 5 FC for the first Facebook link

        foreach (var button in new[] { "Button_Facebook", "Button_GC_GPGacc" })
            using (var tablet = new HostProcess("client", _server.Port))
            {
                Assert.True(tablet.WaitForScreen("So what's your name?", 60), tablet.Output);
                tablet.Click("Canvas/TutorialPopUp/Button_ReturningPlayer");
                tablet.Click("Canvas/RetrieveDataPopUp/Panel_Cloud/" + button);
                Assert.True(tablet.WaitFor("Client successfully login on server!", 30), tablet.Output);
                Assert.True(tablet.WaitForScreen(Colony + "Button_Settings", 30), tablet.Output);
                tablet.Click(Colony + "Button_Settings");
                Assert.True(tablet.WaitForScreen("Canvas/SettingsPopUp/Text_PlayerName: " + name, 20), tablet.Output + "\n" + tablet.Screen());
                Assert.Contains(Menu + "Panel_MenuButtonsFcIcon/Text_FcValue: 105", tablet.Screen());
            }
    }

    // From the tutorial: a sign-in that no player has is refused and the popup still closes; the Google
    // account a player linked then brings that player, whose colony titles are the server's (title 9 too).
    [Fact]
    public void SignIn_FromTheTutorialRefusedClosesThenLinkedShowsTheServersTitles()
    {
        string uid;
        using (var phone = new RawClient(_server.Port))
        {
            uid = phone.Request(NetMsg.MsgType.S_SetNameResult_C, NetMsg.MsgType.Request_SetName, Players.NewName("Sign"), "", "", "")[1];
            Assert.NotNull(phone.Request(NetMsg.MsgType.S_PlatformIntegrated_C, NetMsg.MsgType.Request_PlatformIntegration, uid, Social.localUser.id, "ANDROID"));
        }
        var holder = Parser.DeParse<PlayerLight>(ServerData.Stored(_server.DataDir, "coloniesDB.bytes", db => db.Query<NetTitles>("SELECT * FROM NetTitles WHERE uniqID = ?", uid)[0].c1t9, t => true));
        using (var tablet = new HostProcess("client", _server.Port))
        {
            Assert.True(tablet.WaitForScreen("So what's your name?", 60), tablet.Output);
            tablet.Click("Canvas/TutorialPopUp/Button_ReturningPlayer");
            tablet.Click("Canvas/RetrieveDataPopUp/Panel_Cloud/Button_Facebook");
            Assert.True(tablet.WaitFor("Client failed login on server!", 30), tablet.Output);
            tablet.Send("click Canvas/RetrieveDataPopUp/Panel_Cloud/Button_Close");
            Assert.True(SpinWait.SpinUntil(() => !tablet.Screen().Contains("Canvas/RetrieveDataPopUp"), 10000), tablet.Screen());
            tablet.Click("Canvas/TutorialPopUp/Button_ReturningPlayer");
            tablet.Click("Canvas/RetrieveDataPopUp/Panel_Cloud/Button_GC_GPGacc");
            Assert.True(tablet.WaitForScreen(Colony + "Button_Settings", 30), tablet.Output);
            tablet.EnterColonyOne();
            Assert.True(tablet.WaitForScreen("Button_SponsorshipTitle9/Panel_EnemyColony/Image_TextOutLine/Text_Name: " + holder.playerName, 30), tablet.Output + "\n" + tablet.Screen());
        }
    }

    [Fact]
    public void Ads_AWatchedAdStartsItsCooldownAndTheServerGrantsTheReward()
    {
        string name = Players.NewName("Ads");
        using (var phone = AtGlobe(FinishedPlayer(name)))
        {
            var before = Stored(name, p => true);
            // free FC: its 24 h cooldown shows on the button
            phone.Click(Colony + "Button_FreeFC");
            Assert.True(phone.WaitForScreen(Colony + "Button_FreeFC/Text_TimeExpires: <size=39><b><color=#F70408FF>23", 20), phone.Output);
            // dollars: the first of the day's 10 dollar ads; its watch time (cooldown start) is stored
            phone.Click(Menu + "Panel_MenuButtonsDollarIcon/Button_DollarIcon");
            phone.Click("Canvas/WatchQuickVideoForRewardPopUp/Button_WatchVideo");
            var after = Stored(name, p => p.fc == before.fc + 5 && p.dollars == before.dollars + 100);
            Assert.Equal(before.fc + 5, after.fc);
            Assert.Equal(before.dollars + 100, after.dollars);
            Assert.NotEqual("0", after.freeFCADTime);
            Assert.NotEqual(Parser.DeParse<List<string>>(before.dollarsADTime)[0], Parser.DeParse<List<string>>(after.dollarsADTime)[0]);
        }
    }

    static bool Pump(Func<bool> done, double seconds)
    {
        var until = DateTime.Now.AddSeconds(seconds);
        while (DateTime.Now < until) { EngineLoop.Frame(); if (done()) return true; Thread.Sleep(16); }
        return false;
    }

    // The client in this process (the billing stand-in pays only when this test's own code calls it).
    [Fact]
    public void Store_ListsItsPacksFailsUnpaidAndAddsTheFcOfAPaidPack()
    {
        string name = Players.NewName("Store");
        string data = FinishedPlayer(name);
        var before = Stored(name, p => true);
        EngineLoop.Reset();
        Application.persistentDataPath = data;
        Host.MakeScene(false, _server.Port);
        try
        {
            Assert.True(Pump(() => Host.Screen().Contains(Colony + "Button_Settings"), 60), Host.Screen());
            Host.Command("click " + Menu + "Panel_MenuButtonsFcIcon/Button_FcIcon");
            Pump(() => false, 0.5);
            string store = Host.Screen();
            for (int i = 0; i < 6; i++)
                Assert.Contains("Canvas/FcStorePopUp/ContentContainer/Coin" + i + "/Text_Value: " + Utilites.GetComaFormat(Main.purchasesRewardsFC[i]), store);

            Host.Command("click Canvas/FcStorePopUp/ContentContainer/Coin0/Button_Buy");
            Pump(() => false, 3);
            Assert.Equal(before.fc, MM_Client.PlayerManager.GetPlayerData.FC);
            Assert.Equal(before.fc, Stored(name, p => true).fc);
            Assert.Equal(before.lastPurchasedTime, Stored(name, p => true).lastPurchasedTime);

            BillingTestHook.CompletePurchase(Application.identifier + ".fcpack1");
            int paid = before.fc + Main.purchasesRewardsFC[0];
            Assert.True(Pump(() => MM_Client.PlayerManager.GetPlayerData.FC == paid, 10));
            Pump(() => false, 3);
            var after = Stored(name, p => p.lastPurchasedTime != before.lastPurchasedTime && p.fc == paid);
            Assert.Equal(paid, after.fc);
            Assert.NotEqual(before.lastPurchasedTime, after.lastPurchasedTime);
        }
        finally
        {
            EngineLoop.Quit();
            EngineLoop.Reset();
        }
    }
}
