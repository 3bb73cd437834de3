/*
 * Runs end-to-end tests of friends, direct messages, invite-a-fight challenges and fight programs,
 * with two client processes against one shared server, typing commands and reading their screens.
 * Two makes both players through Players.ClientAtGlobe and opens each one's messages popup, and
 * Befriend then links them through the inbox. Each test clicks through screen paths and checks two
 * things: the text the screen shows, and the server's SQLite rows read through StoredPlayer and
 * StoredTitle. Those readers poll until a condition holds and then assert it. Because the server
 * outlives each test, every test works with freshly named players rather than an empty database.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using CockFighter;
using SQLite;
using Xunit;
using static CockFighter.NetMsg.MsgType;

// Messages and friends, invite-a-fight and fight programs, as two players do them: each on a client
// process (Players.ClientAtGlobe) against one server, typing into the screens.
public class MessagesAndProgramsTests : IClassFixture<SharedServer>
{
    /// <summary>
    /// Prefixes of screen paths. Row is the message row at index 0 only, so every inbox check reads
    /// whatever sits in the first row.
    /// </summary>
    const string Menu = "Canvas/MenuPopUp/Panel_Menu/Panel_Transform/VerticalGroup_MenusButton/";
    const string Right = "Canvas/MessagingPopUp/Panel_Right/";
    const string Friend = Right + "Panel_FriendsAll/ScrollRect_Friends/Panel_Friends/Panel_Friend";
    const string Row = Right + "ScrollRect_Messages/Panel_Messages/Panel_Message0";
    const string Info = "Canvas/InformationPopUp/Panel_Cloud/";
    const string Chat = "Canvas/InviteAFightChatSystemPopUp/";
    const string Programs = "Canvas/FightProgramPopUp/Panel_Right/";
    const string Editor = "Canvas/ProgramAFightNewPopUp/";
    const string Weapons = "Canvas/FightProgramSelectWeaponPopUp/Panel_Center/";

    /// <summary>
    /// One server process for every test in this class, so each test's players and messages stay in
    /// its data files. The assembly attribute in the harness keeps the tests from running at the
    /// same time.
    /// </summary>
    readonly SharedServer _server;
    public MessagesAndProgramsTests(SharedServer server) { _server = server; }


    // Two players at the menu globe on their own clients, each then in the messages popup.
    (HostProcess a, string aUid, string aName, HostProcess b, string bUid, string bName) Two(Action<string> beforeMessages = null)
    {
        // NewName adds five random letters after the prefix, so the name search in Befriend finds
        // only this test's player, even when earlier tests' players share the server.
        string aName = Players.NewName("Al"), bName = Players.NewName("Bo"), aUid, bUid;
        var a = Players.ClientAtGlobe(_server.Host.Port, aName, out aUid);
        var b = Players.ClientAtGlobe(_server.Host.Port, bName, out bUid);
        // Runs once for a and then once for b, after both are linked and stored but before either
        // opens the messages popup. HoldFirstTitle relies on this to find the stored player row.
        if (beforeMessages != null) { beforeMessages(aUid); beforeMessages(bUid); }
        foreach (var c in new[] { a, b })
        {
            // A plain Send with no wait for the control. The See that follows waits until the
            // messages popup has opened.
            c.Send("click " + Menu + "Panel_MenuButtonsMessageIcon/Button_MessageIcon");
            See(c, Right + "Button_NewMsg");
        }
        return (a, aUid, aName, b, bUid, bName);
    }

    static void See(HostProcess client, string text, int seconds = 30)
    {
        // Screen is called again only after the wait fails, so the failure message shows the
        // process output and the screen as they are at that moment.
        Assert.True(client.WaitForScreen(text, seconds), text + "\n" + client.Output + "\n" + client.Screen());
    }

    // a finds b by name and sends a friend request; b opens it from the inbox and accepts.
    void Befriend(HostProcess a, string aName, string aUid, HostProcess b, string bName, string bUid)
    {
        a.Send("click " + Right + "Button_NewMsg");
        See(a, Right + "Panel_FriendsAll/InputField_Name");
        a.Send("type " + Right + "Panel_FriendsAll/InputField_Name " + bName);
        // The search log line must appear before Search_Ok is clicked, or the confirm popup may
        // not name b yet.
        Assert.True(a.WaitFor("Got finded players.", 20), a.Output);
        a.Send("click " + Right + "Panel_FriendsAll/Button_Search_Ok");
        See(a, "Send " + bName + " a friend request?");
        a.Send("click Canvas/MessagingPopUp/PanelFriendRequest/Panel_Cloud/Buttons/Button_Send");
        See(a, "REQUEST WAS SENT TO PLAYER " + bName);
        a.Send("click " + Info + "Button_Ok");

        See(b, Row + "/Image_BlueBackInfo/Text_Description: from " + aName);
        Assert.Contains(Row + "/Image_BlueBackInfo/Text_Title: FRIEND REQUEST", b.Screen());
        b.Send("click " + Row);
        See(b, Info + "Text_Label: You got a friend request from " + aName);
        b.Send("click " + Info + "Buttons/Button_Accept");
        // This log line marks that the accept was handled. Only after it do the stored friend
        // lists get checked on both sides; the first StoredPlayer call asserts by itself and its
        // result is unused.
        Assert.True(b.WaitFor("Need to clean msgs", 20), b.Output);
        StoredPlayer(aUid, p => p.friendsIDs.Contains(bUid));
        Assert.Contains(aUid, StoredPlayer(bUid, p => p.friendsIDs.Contains(aUid)).friendsIDs);
    }

    [Fact]
    public void FriendRequestDirectMessageReadAndDelete()
    {
        var (a, aUid, aName, b, bUid, bName) = Two();
        using (a) using (b)
        {
            Befriend(a, aName, aUid, b, bName, bUid);
            // Once accepted, the friend request no longer shows as a clickable row 0.
            Assert.DoesNotContain(Row + " [button]", b.Screen());

            // b writes to the new friend: picks a from the friends list and sends a direct message
            b.Send("click " + Right + "Button_NewMsg");
            See(b, Friend + "/FriendMessagePanel/Image_FriendBackInfo/Text_Name: " + aName);
            b.Send("click " + Friend);
            See(b, "Canvas/MessagingPopUp/Panel_Send_Message/Button_Message");
            b.Send("type Canvas/MessagingPopUp/Panel_Send_Message/InputField hello " + aName);
            b.Send("click Canvas/MessagingPopUp/Panel_Send_Message/Button_Message");
            See(b, Info + "Text_Label: Message was sent");

            // a reads it from the inbox
            a.Send("click " + Right + "Button_ClosePopup");
            See(a, Row + "/Image_BlueBackInfo/Text_Title: YOU GOT MESSAGE FROM");
            Assert.Contains(bName, a.Screen());
            a.Send("click " + Row);
            See(a, "Canvas/MessagingPopUp/Panel_Message/Text_Message: hello " + aName);
            Assert.Contains("Canvas/MessagingPopUp/Panel_Message/Text_From: From: " + bName, a.Screen());
            // Checks the stored copy as well as the screen: the message text must be in a's
            // globalMessages column on the server.
            Assert.Contains("hello " + aName, StoredPlayer(aUid, p => p.globalMessages.Contains("hello")).globalMessages);

            // and deletes it: select the row, the trash, confirm
            a.Send("click Canvas/MessagingPopUp/Panel_Message/Button_Close");
            // Selects row 0 first, so the trash acts on exactly one message and the popup title
            // reads 1.
            a.Send("toggle " + Row + "/Toggle_Selection");
            a.Send("click " + Right + "Toggle_Trash");
            See(a, "Canvas/DeleteMessagePopUp/Text_Title: DELETE 1 MESSAGES.");
            a.Send("click Canvas/DeleteMessagePopUp/Button_Delete");
            Assert.True(a.WaitFor("Need to clean msgs", 20), a.Output);
            Assert.DoesNotContain(Row + " [button]", a.Screen());
            // An empty inbox is stored as the serialized empty list "[]", not as an empty string
            // or null.
            Assert.Equal("[]", StoredPlayer(aUid, p => p.globalMessages == "[]").globalMessages);
        }
    }

    [Fact]
    public void InviteAFriendToAFightWithChatAndCounterOffer()
    {
        // both hold the first title of the first colony (WESTMORE) in their own world: it can be risked
        var (a, aUid, aName, b, bUid, bName) = Two(HoldFirstTitle);
        using (a) using (b)
        {
            Befriend(a, aName, aUid, b, bName, bUid);
            const string Setup = "Canvas/InviteAFightSetupPopUp/";
            a.Send("click " + Right + "Button_ClosePopup");
            a.Send("click " + Right + "Button_InviteAFight");
            See(a, Friend + "/InvitePanelStyle/Image_FriendBackInfo/Text_Name: " + bName);
            a.Send("click " + Friend);
            See(a, Setup + "Text_Name: " + bName);
            // The invite filter must have arrived before the bird, title and wager buttons are
            // used.
            Assert.True(a.WaitFor("Get Invite Filter", 20), a.Output);

            // bird, title, wager and entry fee
            a.Send("click " + Setup + "Botton_BirdType");
            See(a, "Canvas/SelectBirdPopUp/ScrollRect_BirdIcons/HorizontalLayoutGrout_BirdIcons/Panel_Bird0");
            a.Send("click Canvas/SelectBirdPopUp/Button_Select");
            See(a, Setup + "Botton_BirdType/Selected/Image_Bird0");
            a.Send("click " + Setup + "Botton_Title");
            See(a, "Canvas/SelectTitlePopUp/ScrollRect_ColonyWestworeIcons/HorizontalLayoutGrout_GreenColonyWestworeIcons/Panel_Title0/Text_Score: 1 Owned");
            // Click, unlike the plain Send used for the bird's select, waits until Button_Select
            // is shown and not marked [off].
            a.Click("Canvas/SelectTitlePopUp/Button_Select");
            See(a, Setup + "Botton_Title/Selected/Image_Title0");
            a.Send("click " + Setup + "Botton_Wager");
            // The wager of 10 is what b later sees as Text_FbScore: 10. The entry fee of 100 is
            // checked only on a's setup screen.
            a.Send("type " + Setup + "Panel_SetRisk/InputField_Name 10");
            a.Send("click " + Setup + "Panel_SetRisk/Button_SetRisk");
            a.Send("click " + Setup + "Botton_EntryFee");
            a.Send("type " + Setup + "Panel_SetRisk/InputField_Name 100");
            a.Send("click " + Setup + "Panel_SetRisk/Button_SetRisk");
            See(a, Setup + "Botton_EntryFee/Text_EntryFee: 100");
            a.Send("click " + Setup + "Button_SendFightChallenge");
            See(a, "INVITE-A-FIGHT SENT TO");
            Assert.Contains("TITLE RISKED: <color=#00ffffff> WESTMORE", a.Screen());
            a.Send("click " + Info + "Button_Ok");

            // b opens the challenge and chats
            See(b, Row + "/Image_BlueBackInfo/Text_Title: INVITE-A-FIGHT CHALLENGE");
            b.Send("click " + Row);
            See(b, Chat + "Panel_Right/Text_FbScore: 10");
            Assert.True(b.WaitFor("Got refreshed invite a fight.", 20), b.Output);
            b.Send("toggle " + Chat + "Panel_Right/Toggle_Message");
            b.Send("type " + Chat + "Panel_Send_Message/InputField good luck");
            b.Send("click " + Chat + "Panel_Send_Message/Button_Message");
            See(b, "Panel_MessageBackLeft/VerticalLayoutGroup_Messages/Toggle_Message/Text_Message: good luck");

            // a sees the chat in the same challenge
            a.Send("click " + Row);
            See(a, "Panel_MessageBackRight/VerticalLayoutGroup_Messages/Toggle_Message(Clone)/Text_Message: good luck");
            Assert.Contains(Chat + "Panel_Right/Button_Cancel", a.Screen());

            // b answers with a counter-offer of 20 FC: now a is the one to accept
            b.Send("click " + Chat + "Panel_Right/Button_CounterWager");
            See(b, Chat + "Panel_SetWager/Button_SetRisk");
            b.Send("type " + Chat + "Panel_SetWager/InputField_Name 20");
            b.Send("click " + Chat + "Panel_SetWager/Button_SetRisk");
            // After b's counter-offer of 20, a's chat shows the new wager and the fight button,
            // because the offer now waits on a.
            See(a, Chat + "Panel_Right/Text_FbScore: 20");
            See(a, Chat + "Panel_Right/Button_Fight");
            a.Send("click " + Chat + "Panel_Right/Button_Fight");

            // both see the result
            foreach (var (c, me, other) in new[] { (a, aName, bName), (b, bName, aName) })
            {
                See(c, Row + "/Image_BlueBackInfo/Text_Title: INVITE-A-FIGHT RESULTS");
                c.Send("click " + Row);
                See(c, "Canvas/SponsorshipAndResultsFightPopUp/Panel_Right/Text_Title: INVITE-A-FIGHT RESULTS");
                string screen = c.Screen();
                Assert.Contains("Panel_Right/Text_NameYou: " + me, screen);
                Assert.Contains("Panel_Right/Text_NameOpponent: " + other, screen);
                Assert.Contains("InviteAFightPrize/Text_FcScore: 20", screen);
            }
            // both paid the 20 FC wager, the winner took 40 (none on a draw); both keep the result
            var players = new[] { aUid, bUid }.Select(uid => StoredPlayer(uid, p => p.globalMessages.Contains("INVITE-A-FIGHT RESULTS"))).ToList();
            // The accepted sums imply the two players hold 200 FC together before the fight. Each
            // pays 20, leaving 160; a winner's 40 brings the total back to 200, and a draw leaves
            // it at 160.
            Assert.Contains(players.Sum(p => p.fc), new[] { 160, 200 });
        }
    }

    [Fact]
    public void FightProgramCreateEditLoadDeleteAndShare()
    {
        var (a, aUid, aName, b, bUid, bName) = Two();
        using (a) using (b)
        {
            Befriend(a, aName, aUid, b, bName, bUid);
            a.Send("click " + Menu + "Panel_MenuButtonsHomeIcon/Button_HomeIcon");
            See(a, "Canvas/WorkshopPopUp/Panel_Right");
            a.Send("click Canvas/WorkshopPopUp/Panel_Right/VerticalLayoutGroup_Buttons/Panel_ButtonFightProgram/Button_FightProgram");
            See(a, Programs + "Button_New");

            // a new program, move by move: cannon at the head, missiles at the body
            a.Send("click " + Programs + "Button_New");
            See(a, Editor + "Panel_Right/Button_Save");
            AddMove(a, "Toggle_Cannon", "Button_Head");
            AddMove(a, "Toggle_Missiles", "Button_Body");
            See(a, Editor + "Panel_Right/Panel_ProgramName/Panel_Program/Panel_Program/Text_MovesScore: 2");
            a.Send("click " + Editor + "Panel_Right/Button_Save");
            Thread.Sleep(1000); // the button's click animation, after which the name field is cleared for a new program
            // a free name, then a reserved one: the save button goes off until a free name is typed again
            a.Send("type " + Editor + "Panel_SetName/InputField_Name Blitz");
            // BOSS is a name the editor refuses, so the save button must show [off] until a free
            // name is typed again.
            a.Send("type " + Editor + "Panel_SetName/InputField_Name BOSS");
            See(a, Editor + "Panel_SetName/Button_Save [button] [off]");
            a.Send("type " + Editor + "Panel_SetName/InputField_Name Blitz");
            // Click waits for the save button to switch back on after Blitz is retyped.
            a.Click(Editor + "Panel_SetName/Button_Save");
            const string Open = Programs + "Panel_OpenProgram/Panel_ProgramName/Panel_Program/Panel_Program/";
            See(a, Open + "Text_ProgramName: Blitz");
            Assert.Contains(Open + "Text_MovesScore: 2", a.Screen());
            // Waits until the server has stored the program under its name; the returned player is
            // not needed.
            StoredPlayer(aUid, p => p.fightProgramms.Contains("Blitz"));

            // edit: one more move, melee at the body, saved under its name
            a.Send("click " + Programs + "Panel_OpenProgram/Button_Edit");
            See(a, Editor + "Panel_Right/Panel_ProgramName/Panel_Program/Panel_Program/Text_MovesScore: 2");
            AddMove(a, "Toggle_Melee", "Button_Body");
            a.Send("click " + Editor + "Panel_Right/Button_Save");
            // When editing, the name field is prefilled with Blitz, so saving keeps the same name
            // and the server logs an edit.
            See(a, Editor + "Panel_SetName/InputField_Name [input]: Blitz");
            a.Send("click " + Editor + "Panel_SetName/Button_Save");
            See(a, Open + "Text_MovesScore: 3");
            Assert.True(a.WaitFor("Fight Program Edited", 20), a.Output);

            // load it into the current bird
            a.Send("click " + Programs + "Panel_OpenProgram/Button_Load");
            See(a, "Canvas/ChooseBirdSmallScrollPopUp/Panel_Birds/Panel_Bird1/Panel_Program/Text_ProgramName: Blitz");
            // Birds are stored as one serialized list. The bird carrying Blitz must hold all 3
            // moves, which shows the load used the edited program and not the first save with 2
            // moves.
            var birds = Parser.DeParse<List<Bird>>(StoredPlayer(aUid, p => p.birds.Contains("Blitz")).birds);
            Assert.Equal(3, birds.First(x => x.program != null && x.program.fpName == "Blitz").program.moves.Count);

            // delete the demo program: select it in the library, delete, confirm
            const string Library = Programs + "Image_MaskProgramsName/ScrollRect_ProgramsName/GridLayoutGrour_ProgramsName/Toggle_ProgramName(Clone)";
            // Toggling this library entry opens DEMO PROGRAM, so Delete acts on that program and
            // not on Blitz.
            a.Send("toggle " + Library);
            See(a, Open + "Text_ProgramName: DEMO PROGRAM");
            a.Send("click " + Programs + "Panel_OpenProgram/Button_Delete");
            See(a, "Canvas/DeleteProgrammPopUp/Button_Delete");
            a.Send("click Canvas/DeleteProgrammPopUp/Button_Delete");
            StoredPlayer(aUid, p => !p.fightProgramms.Contains("DEMO PROGRAM"));
            // The deletion counts as shown only when the PROG. label reads 0 and no longer reads
            // 1.
            Assert.True(a.WaitForScreen("PROG. <b> 0 </b>") && !a.Screen().Contains("PROG. <b> 1 </b>"), a.Screen());

            // share Blitz with b: Share, pick the program (the host's toggle flips the selected one off and on),
            // then the friend
            a.Send("click " + Programs + "Panel_OpenProgram/Button_Share");
            See(a, "SELECT THE FIGHT PROGRAM YOU WANT TO SEND.");
            a.Send("toggle " + Library);
            a.Send("toggle " + Library);
            See(a, Programs + "Panel_FriendsAll/ScrollRect_Friends/Panel_Friends/Panel_Friend(Clone)/Image_FriendBackInfo/Text_Name: " + bName);
            a.Send("click " + Programs + "Panel_FriendsAll/ScrollRect_Friends/Panel_Friends/Panel_Friend(Clone)");
            See(a, "FIGHT PROGRAM SUCCESSFULLY SENT!");

            // b accepts it from the inbox
            See(b, Row + "/Image_BlueBackInfo/Text_Description");
            b.Send("click " + Row);
            See(b, Info + "Text_Label: You got a Fight Program from " + aName);
            b.Send("click " + Info + "Buttons/Button_Accept");
            // b receives the edited Blitz: 3 moves, not the 2 of its first save.
            var got = Parser.DeParse<List<FightProgramm>>(StoredPlayer(bUid, p => p.fightProgramms.Contains("Blitz")).fightProgramms);
            Assert.Equal(3, got.Single(x => x.fpName == "Blitz").moves.Count);
        }
    }

    // In the program editor: the empty move's Select, a weapon, then a target.
    static void AddMove(HostProcess a, string weapon, string target)
    {
        // Starts a move from the empty move slot's Select button. The weapon toggle and the target
        // button then finish that move.
        a.Send("click " + Editor + "Panel_Right/Image_Moves/ScrollRect_Moves/VerticalLayoutGroup_Moves/Panel_Move(Clone)/Image_BackOn/Button_Select");
        See(a, Weapons + "Button_Select");
        a.Send("toggle " + Weapons + "ScrolRect_Attack/VerticalLayoutGroup_Weapons/" + weapon);
        a.Send("click " + Weapons + "Button_Select");
        See(a, "Canvas/FightProgramSelectTargetPopUp/" + target);
        a.Send("click Canvas/FightProgramSelectTargetPopUp/" + target);
        // Waits until the target popup has closed and the editor's save button is back, so the
        // next AddMove or Save does not click while the popup is still open.
        Assert.True(a.WaitForScreen(Editor + "Panel_Right/Button_Save") && !a.Screen().Contains("Canvas/FightProgramSelectTargetPopUp"), a.Screen());
    }

    // Server data set up as the phone would: the player beats the bot holding colony 0's title 0.
    void HoldFirstTitle(string uid)
    {
        // The condition accepts any row, so this call only waits until the player exists on the
        // server.
        var player = StoredPlayer(uid, p => true);
        var bird = Parser.DeParse<List<Bird>>(player.birds)[0];
        // Before the fight, the player's own title cell holds the bot's serialized PlayerLight,
        // which carries the bird that defends the title.
        var bot = Parser.DeParse<PlayerLight>(StoredTitle(uid, t => true));
        // Reports the player's first bird as the winner, with no dollars or FC rewarded.
        var fight = Players.Won(bird, bot.holdingBirdExemplar);
        using (var phone = new RawClient(_server.Host.Port))
        {
            // Sent without waiting for an answer message. The next line instead polls the stored
            // title until it names this player, and the phone stays connected until then, because
            // Dispose stops its NetManager.
            phone.Send(Request_BotFight, "0", "0", Parser.Parse(fight), Parser.Parse(bot), Parser.Parse(new PlayerLight(player.name, uid, bird)));
            StoredTitle(uid, t => t.Contains(uid));
        }
    }

    // What the server holds, read from its SQLite files read-only, waiting until it satisfies `ok`.
    T Stored<T>(string file, Func<SQLiteConnection, T> read, Func<T, bool> ok, int seconds = 15)
    {
        // ServerData returns the last read when time runs out. Asserting ok here turns that
        // timeout into a test failure that prints the value read.
        var value = ServerData.Stored(_server.Host.DataDir, file, read, ok, seconds);
        Assert.True(ok(value), "server data: " + value);
        return value;
    }

    NetPlayer StoredPlayer(string uid, Func<NetPlayer, bool> ok)
    {
        // Null while the row does not exist yet, so ok is only ever called on a stored player.
        return Stored("mainDB.bytes", db => db.Query<NetPlayer>("SELECT * FROM NetPlayer WHERE uniqID = ?", uid).FirstOrDefault(), p => p != null && ok(p));
    }

    string StoredTitle(string uid, Func<string, bool> ok)
    {
        // Reads only the c1t1 column of this uid's NetTitles row, or null while no row exists.
        return Stored("coloniesDB.bytes", db => db.Query<NetTitles>("SELECT * FROM NetTitles WHERE uniqID = ?", uid).Select(t => t.c1t1).FirstOrDefault(), t => t != null && ok(t));
    }
}
