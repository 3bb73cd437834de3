// The start: does Unity's part for Program and no more (shared/DESIGN.md, "The start").
// `server` or `client` makes the scene's Main object, runs the frame loop about 60 times a second
// and reads the player's input and screen as typed lines until `quit`.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Threading;
using CockFighter;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Host
{
    // What the scenes hold in their Main object (serialized fields): the port and the client version.
    public const int ScenePort = 7777;
    public const string SceneClientVersion = "1.0.0";

    public static int Main(string[] args)
    {
        // The mode must be the first argument; the options may follow it in any order.
        if (args.Length == 0 || (args[0] != "server" && args[0] != "client"))
        {
            Console.WriteLine("usage: host server|client [--data DIR] [--port N]");
            return 2;
        }
        // Without --data, each mode keeps its files in its own folder, data/server or data/client,
        // and both engine paths point at that folder.
        string data = Option(args, "--data") ?? "data/" + args[0];
        Application.persistentDataPath = data;
        Application.dataPath = data;
        // --port must be a whole number: int.Parse throws on anything else, and it does so before
        // the frame loop starts.
        MakeScene(args[0] == "server", int.Parse(Option(args, "--port") ?? ScenePort.ToString()));

        var input = new BlockingCollection<string>();
        // Console reads block, so they run on their own thread and reach the frame loop through
        // the queue. It is a background thread, so it never keeps the process alive. At the end of
        // input it queues quit, so piped input ends the run.
        new Thread(() => { string line; while ((line = Console.ReadLine()) != null) input.Add(line); input.Add("quit"); }) { IsBackground = true }.Start();
        while (!EngineLoop.QuitRequested)
        {
            // One frame runs before the queued lines are handled, so each command sees the state
            // that frame left.
            EngineLoop.Frame();
            string line;
            // Every line queued since the last frame is handled before the next frame runs.
            while (input.TryTake(out line))
            {
                // goOn stays true when Command throws, so a failing command is logged and the loop
                // carries on.
                bool goOn = true;
                try { goOn = Command(line); }
                catch (Exception e) { Debug.LogException(e); } // as the engine does for an input handler's exception
                // quit stops at once, and any lines queued after it are dropped.
                if (!goOn) { EngineLoop.Quit(); return 0; }
            }
            // 16 ms of sleep plus the frame's own time gives a little under 60 frames a second.
            Thread.Sleep(16);
        }
        // Reached only when the engine itself asked to quit.
        EngineLoop.Quit();
        return 0;
    }

    static string Option(string[] args, string name)
    {
        int i = Array.IndexOf(args, name);
        // An option given last, with no value after it, counts as absent, so its default is used.
        return i >= 0 && i + 1 < args.Length ? args[i + 1] : null;
    }

    // The scene's Main object, with its serialized fields as the scene sets them. The client's scene
    // also holds the bird models (tagged "Main") with the materials each wears as the player's or the
    // opponent's, and the bird icons' layers: blank placeholders here, one for each bird.
    public static Main MakeScene(bool server, int port)
    {
        var go = new GameObject("Main");
        if (!server)
        {
            var birds = new GameObject("Birds");
            birds.tag = "Main";
            birds.transform.SetParent(new GameObject("3DModels").transform);
            // The models hang under Main/3DModels/Birds, one BirdN object for each of the 8 birds.
            birds.transform.parent.SetParent(go.transform);
            var models = birds.AddComponent<BirdsModels>();
            // Bird i's materials sit at index i - 1.
            models.BirdMaterials = new BirdsModels.BirdMaterial[8];
            var moves = MoveClips();
            for (int i = 1; i <= 8; i++)
            {
                var bird = new GameObject("Bird" + i);
                bird.transform.SetParent(birds.transform);
                models.BirdModels.Add(bird);
                models.BirdMaterials[i - 1] = new BirdsModels.BirdMaterial { player = new[] { Resources.Load<Material>("Bird" + i + "Player") }, opponent = new[] { Resources.Load<Material>("Bird" + i + "Opponent") } };
                // The model's animator object carries its ParticlesTransform: a painted renderer and the skin textures.
                var particles = new GameObject("Animator").AddComponent<ParticlesTransform>();
                particles.transform.SetParent(new GameObject("Body").transform);
                particles.transform.parent.SetParent(bird.transform);
                particles.mainMaterial = new Renderer[] { particles.gameObject.AddComponent<Renderer>() };
                particles.mainMaterial[0].sharedMaterial = Resources.Load<Material>("Bird" + i);
                // One camouflage texture per default skin, from Camouflage0 up to one less than
                // the skin count.
                particles.camouflagesForBird = Enumerable.Range(0, CockFighter.Main.defaultSkins.Count).Select(n => Resources.Load<Texture>("Camouflage" + n)).ToArray();
                // In the fight the model plays its move clips and carries its effects (see BirdModel).
                BirdModel(particles, moves);
            }
            var icons = new GameObject("BirdsIcons").AddComponent<BirdsSprites>();
            icons.transform.SetParent(go.transform);
            icons.Border = Blanks<Sprite>("Border", 8);
            icons.Main = Blanks<Sprite>("Main", 8);
            icons.Camoflages = Blanks<Sprite>("Camoflage", CockFighter.Main.defaultSkins.Count);
            icons.Details = Blanks<Sprite>("Details", 8);
            icons.Lights = Blanks<Sprite>("Lights", 8);
            // What a scene holds is made when it loads, before the game's own handlers build the UI: the
            // first scene's (named "") now, as Main wakes before its load is raised.
            SceneHolds("");
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) =>
            {
                // The first scene's holds were made above; skipping "" keeps them from being made
                // twice.
                if (scene.name != "") SceneHolds(scene.name);
            };
        }
        // Main is added only after everything above exists. In Unity, AddComponent on an active
        // object runs Awake at once, so whatever Main looks for on waking must already be there.
        var main = go.AddComponent<Main>();
        main.scene = server ? CockFighter.Enumerators.Scene.SCENE_SERVER : CockFighter.Enumerators.Scene.SCENE_START_LOADING;
        // The client scenes use a server; the server scene does not.
        main.isUseServer = !server;
        main.clientVersion = SceneClientVersion;
        // port is a non-public field, so it is set through reflection. If the field is renamed,
        // GetField returns null and SetValue throws.
        typeof(Main).GetField("port", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(main, port);
        return main;
    }

    // Every scene holds its sound bank; the tutorial and globe scenes the colony view's fight button with its
    // two looks (5 titles held or not); the program and level scenes a sprite for each move and target.
    static void SceneHolds(string scene)
    {
        SoundBank();
        // Two sprites, Button_Fight0 and Button_Fight1, one for each look of the button.
        if (scene == "Tutorial" || scene == "MenuGlobe") GameObject.Find("Canvas/ColonyViewPage/Panel_Center/Button_Fight").AddComponent<SpriteMass>().spites = Blanks<Sprite>("Button_Fight", 2);
        if (scene == "MenuProgram") MoveSprites("ProgramAFightNewPopUp/Sprites");
        // Every scene whose name starts with Level counts as a level scene.
        if (scene.StartsWith("Level")) { MoveSprites("FightPage"); Countdown(); }
        if (scene == "MenuMessage") MessageRows();
    }

    static T[] Blanks<T>(string name, int count) where T : UnityEngine.Object
    {
        return Enumerable.Range(0, count).Select(i => Resources.Load<T>(name + i)).ToArray();
    }

    // A blank clip for each music and effect code, named after it, but the effects' None (the music's
    // None is a tune too: the tutorial, the colony view and the victory page loop it).
    static void SoundBank()
    {
        var bank = GameObject.Find("Canvas/SoundHolder").AddComponent<SoundHolderComponent>();
        // Enum.GetNames lists the names in order of value, so each clip's index follows its code's
        // place in the enum.
        bank.levelMusic = Enum.GetNames(typeof(CockFighter.Enumerators.MusicCode)).Select(n => Resources.Load<AudioClip>(n)).ToArray();
        // With None dropped, every effect listed after None sits one index lower than its place
        // among the names.
        bank.levelSFx = Enum.GetNames(typeof(CockFighter.Enumerators.SFXCode)).Where(n => n != "None").Select(n => Resources.Load<AudioClip>(n)).ToArray();
    }

    static void MoveSprites(string holder)
    {
        var sprites = GameObject.Find("Canvas/" + holder).AddComponent<SpriteGetter>();
        sprites.SpriteWeapon = Blanks<Sprite>("Weapon", 8);
        // 8 move sprites (Weapon0 to Weapon7) and 3 target sprites (Target0 to Target2).
        sprites.SpriteTarget = Blanks<Sprite>("Target", 3);
    }

    // A level scene holds the fight page's countdown panel, with its clip: it ends in the StartGame event
    // that starts the fight.
    static void Countdown()
    {
        var countdown = new AnimationClip { name = "Countdown", length = 3f };
        // The event sits at the clip's very end, so StartGame is raised when the 3 seconds are up.
        countdown.AddEvent(new AnimationEvent { time = 3f, functionName = "StartGame" });
        var panel = GameObject.Find("Canvas/FightPage/Panel_Main/Panel_Countdown");
        panel.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { name = "Countdown", entry = countdown };
        panel.AddComponent<AnimEvent>();
    }

    // The messages scene holds its lists' rows: the message list's rows, one for each kind of message
    // (invite, result, direct, friend request, shared program, system), whose icons the messages popup
    // takes as its icons; a friend row; a bird row for each bird and a title row for each title colour
    // where the invite, chat and result popups pick or show them; the wager message page's WON!/LOST label for
    // each of its six wagers.
    static void MessageRows()
    {
        var messages = Rows("MessagingPopUp/Panel_Right/ScrollRect_Messages/Panel_Messages", "Panel_Message", 6);
        // Row i takes MessageIcon i as its icon. A missing row or icon image makes Find return
        // null, and the lookup then throws.
        for (int i = 0; i < messages.Length; i++)
            messages[i].Find("Image_BlueBackSmallmage/Image_MessageIcon").GetComponent<Image>().sprite = Resources.Load<Sprite>("MessageIcon" + i);
        Rows("MessagingPopUp/Panel_Right/Panel_FriendsAll/ScrollRect_Friends/Panel_Friends", "Panel_Friend", 1);
        Rows("SelectBirdPopUp/ScrollRect_BirdIcons/HorizontalLayoutGrout_BirdIcons", "Panel_Bird", 8);
        Rows("InviteAFightSetupPopUp/Botton_BirdType/Selected", "Image_Bird", 8);
        Rows("SelectTitlePopUp/ScrollRect_ColonyWestworeIcons/HorizontalLayoutGrout_GreenColonyWestworeIcons", "Panel_Title", 5);
        Rows("InviteAFightSetupPopUp/Botton_Title/Selected", "Image_Title", 5);
        Rows("InviteAFightChatSystemPopUp/Panel_Right/Colony_Image_Pack", "Image_Title", 5);
        Rows("SponsorshipAndResultsFightPopUp/Panel_Right/TitleIconsPack", "Image_Title", 5);
        Rows("WagerMessagePage/Panel_Center/WinLosePack", "Text_WinLose", 6);
    }

    static Transform[] Rows(string holder, string name, int count)
    {
        var at = GameObject.Find("Canvas/" + holder).transform;
        // A single row keeps its bare name; with more than one, the rows are name0, name1 and so
        // on. A row that is not there comes back as null.
        return Enumerable.Range(0, count).Select(i => at.Find(count > 1 ? name + i : name)).ToArray();
    }

    // The bird model's clips: setting "AttackType" to a move plays that move's clip, which ends in the
    // FinishMove event. A clip lasts as long as the move does (Move.DurationMove).
    static RuntimeAnimatorController MoveClips()
    {
        var controller = new RuntimeAnimatorController { name = "Bird" };
        foreach (CockFighter.Enumerators.MoveType type in Enum.GetValues(typeof(CockFighter.Enumerators.MoveType)))
        {
            // Negative move types get no clip and no state.
            if ((int)type < 0) continue;
            float length = Move.GetMoveType(type.ToString()).DurationMove;
            var clip = new AnimationClip { name = type.ToString(), length = length };
            // FinishMove fires at the clip's last moment: a move lasting 1.5 gives a 1.5-second
            // clip with the event at 1.5.
            clip.AddEvent(new AnimationEvent { time = length, functionName = "FinishMove" });
            // This state is picked when AttackType equals the move's value.
            controller.states.Add(("AttackType", (int)type, clip));
        }
        return controller;
    }

    // The animated object of a placeholder bird model (root/Body/Animator, as the prefab is shaped: the
    // fight moves and turns the root): its Animator with the move clips, AnimEvent, and each effect of its
    // ParticlesTransform holding blank objects where the prefab holds guns, shells, impacts, texts and aim
    // points: as many shells as the move has hits (MachineGun 15 a side and 30 impacts, Missiles 6,
    // Cannon 2, Special 1), 4 aim points a kind, 10 hit texts.
    static void BirdModel(ParticlesTransform particles, RuntimeAnimatorController moves)
    {
        particles.gameObject.AddComponent<Animator>().runtimeAnimatorController = moves;
        particles.gameObject.AddComponent<AnimEvent>();
        // Starting from an empty path makes the top-level keys plain field names.
        Fill(particles, particles.transform, "");
    }

    /// <summary>
    /// Keys are dotted field paths from ParticlesTransform. For example, machineGun.parentImpacts
    /// is the parentImpacts field of the machineGun effect, and it gets 30 children.
    /// </summary>
    static readonly System.Collections.Generic.Dictionary<string, int> Counts = new System.Collections.Generic.Dictionary<string, int>
    {
        ["machineGun.parentShotsR"] = 15, ["machineGun.parentShotsL"] = 15, ["machineGun.parentImpacts"] = 30,
        ["missile.shell"] = 6, ["cannon.cannonFireOneShot"] = 2, ["cannon.explosion"] = 2, ["Special.shell"] = 1,
        ["textHit.parentText"] = 10,
    };

    static void Fill(object target, Transform at, string path)
    {
        foreach (var f in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            string key = path + f.Name;
            // An array missing from the table gets 4 items inside an effect whose field name
            // starts with point, and 6 anywhere else. The top-level path is "", so top-level
            // arrays always get 6.
            int count = Counts.TryGetValue(key, out var n) ? n : path.StartsWith("point") ? 4 : 6;
            Type t = f.FieldType;
            // Fields that are already set are kept: mainMaterial and camouflagesForBird are set
            // before Fill runs, so they are not replaced.
            if (f.GetValue(target) != null || f.Name == "ShotsR" || f.Name == "ShotsL") continue; // the machine gun takes its shots from their parents
            // A GameObject field gets an inactive child; a Transform field gets an active holder.
            if (t == typeof(GameObject)) f.SetValue(target, Child(at, f.Name, false).gameObject);
            else if (t == typeof(Transform))
            {
                var holder = Child(at, f.Name, true);
                // A counted holder also gets that many inactive children: parentShotsR gets
                // parentShotsR0 to parentShotsR14.
                if (Counts.TryGetValue(key, out var kids)) for (int i = 0; i < kids; i++) Child(holder, f.Name + i, false);
                f.SetValue(target, holder);
            }
            else if (t == typeof(GameObject[]) || t == typeof(Transform[]) || t == typeof(System.Collections.Generic.List<GameObject>))
            {
                var holder = Child(at, f.Name, true);
                // Transform[] items are made active; GameObject items are made inactive.
                var items = Enumerable.Range(0, count).Select(i => Child(holder, f.Name + i, t == typeof(Transform[]))).ToList();
                f.SetValue(target, t == typeof(Transform[]) ? (object)items.ToArray()
                    : t == typeof(GameObject[]) ? items.Select(x => x.gameObject).ToArray() : (object)items.Select(x => x.gameObject).ToList());
            }
            else if (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly == typeof(ParticlesTransform).Assembly)
            {
                var effect = Activator.CreateInstance(t);
                Fill(effect, Child(at, f.Name, true), key + ".");
                f.SetValue(target, effect);
            }
        }
    }

    static Transform Child(Transform parent, string name, bool active)
    {
        var go = new GameObject(name);
        // With false the child keeps its local position, so each new child sits at its parent's
        // origin.
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go.transform;
    }

    // The player's input and screen: tap (anywhere on the screen), back (the phone's back key), swipe
    // left|right (a finger drawn sideways), click, type, toggle, screen, quit. As in the engine, what is
    // not on screen gets nothing.
    public static bool Command(string line)
    {
        // The line splits into at most three parts, so typed text keeps its spaces: "type A/B
        // hello world" gives the text "hello world". An empty line gives an empty verb and ends in
        // "no object".
        string[] parts = line.Trim().Split(new[] { ' ' }, 3);
        string verb = parts[0];
        if (verb == "quit") return false;
        if (verb == "screen") { Console.Write("== screen ==\n" + Screen() + "== end ==\n"); return true; }
        if (verb == "tap") { Input.Tap(); return true; }
        if (verb == "back") { Input.PressKey(KeyCode.Escape); return true; }
        // A swipe with any other direction falls through and is taken as a path lookup.
        if (verb == "swipe" && parts.Length > 1 && (parts[1] == "left" || parts[1] == "right")) { Input.Swipe(parts[1] == "left" ? -300 : 300); return true; }
        GameObject target = parts.Length > 1 ? Existing(parts[1]) : null;
        // A verb not known here still needs an existing path before it gets the command list.
        if (target == null) { Console.WriteLine("no object " + (parts.Length > 1 ? parts[1] : "")); return true; }
        // An object under an inactive parent counts as off screen, even if it is active itself.
        if (!target.activeInHierarchy) { Console.WriteLine("not on screen: " + parts[1]); return true; }
        // A switched-off control does not act; other pointer handlers on its object still get the click.
        var control = Component<Selectable>(target);
        // An object with no Selectable counts as switched on.
        bool on = control == null || control.interactable;
        if (!on) Console.WriteLine("switched off: " + parts[1]);
        switch (verb)
        {
            case "click":
                var button = Component<Button>(target);
                // onClick is skipped for a switched-off button, but the pointer handlers below
                // still run.
                if (button != null && on) button.onClick.Invoke();
                var pointer = new PointerEventData(null);
                // This takes only the target's own components, inactive ones included, not its
                // children's.
                foreach (var c in target.GetComponentsInChildren<Component>(true).Where(c => c.gameObject == target))
                {
                    // Each handler gets down, then up, then click, as a single press would give
                    // it.
                    if (c is IPointerDownHandler) ((IPointerDownHandler)c).OnPointerDown(pointer);
                    if (c is IPointerUpHandler) ((IPointerUpHandler)c).OnPointerUp(pointer);
                    if (c is IPointerClickHandler) ((IPointerClickHandler)c).OnPointerClick(pointer);
                }
                break;
            case "type":
                var field = Component<InputField>(target);
                string text = parts.Length > 2 ? parts[2] : "";
                // The text is set first, so onEndEdit handlers that read the field see the same
                // text they are passed.
                if (field != null && on) { field.text = text; field.onEndEdit.Invoke(text); }
                break;
            case "toggle":
                var toggle = Component<Toggle>(target);
                if (toggle != null && on) toggle.isOn = !toggle.isOn;
                break;
            default:
                Console.WriteLine("commands: tap, back, swipe left|right, click <path>, type <path> <text>, toggle <path>, screen, quit");
                break;
        }
        return true;
    }

    static T Component<T>(GameObject go) where T : Component
    {
        // Only the object's own component counts, the first one if it has several; components on
        // children are ignored.
        return go.GetComponentsInChildren<T>(true).FirstOrDefault(c => c.gameObject == go);
    }

    // An object that is there (active or not), by its path from a root; nothing is made.
    public static GameObject Existing(string path)
    {
        string[] names = path.Split('/');
        // The first root with that name wins, and names must match exactly.
        var root = EngineLoop.Roots().FirstOrDefault(g => g.name == names[0]);
        Transform at = root == null ? null : root.transform;
        for (int i = 1; at != null && i < names.Length; i++)
            at = at.Cast<Transform>().FirstOrDefault(t => t.name == names[i]);
        return at == null ? null : at.gameObject;
    }

    // The active objects under Canvas and CanvasGlobe, with their texts.
    public static string Screen()
    {
        var sb = new System.Text.StringBuilder();
        foreach (var name in new[] { "Canvas", "CanvasGlobe" })
        {
            var root = Existing(name);
            // An inactive root is left out, along with everything it holds.
            if (root != null && root.activeInHierarchy) Walk(root.transform, name, sb);
        }
        return sb.ToString();
    }

    static void Walk(Transform t, string path, System.Text.StringBuilder sb)
    {
        var text = Component<Text>(t.gameObject);
        var field = Component<InputField>(t.gameObject);
        // An object that is both a button and an input field shows as a button.
        string kind = Component<Button>(t.gameObject) != null ? " [button]" : field != null ? " [input]" : Component<Toggle>(t.gameObject) != null ? " [toggle]" : "";
        string shown = field != null ? field.text : text != null ? text.text : null;
        var control = Component<Selectable>(t.gameObject);
        if (control != null && !control.interactable) kind += " [off]";
        sb.AppendLine(path + kind + (string.IsNullOrEmpty(shown) ? "" : ": " + shown.Replace('\n', ' ')));
        foreach (Transform child in t)
            if (child.gameObject.activeSelf) Walk(child, path + "/" + child.name, sb);
    }
}
