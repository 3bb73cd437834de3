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
        if (args.Length == 0 || (args[0] != "server" && args[0] != "client"))
        {
            Console.WriteLine("usage: host server|client [--data DIR] [--port N]");
            return 2;
        }
        string data = Option(args, "--data") ?? "data/" + args[0];
        Application.persistentDataPath = data;
        Application.dataPath = data;
        MakeScene(args[0] == "server", int.Parse(Option(args, "--port") ?? ScenePort.ToString()));

        var input = new BlockingCollection<string>();
        new Thread(() => { string line; while ((line = Console.ReadLine()) != null) input.Add(line); input.Add("quit"); }) { IsBackground = true }.Start();
        while (!EngineLoop.QuitRequested)
        {
            EngineLoop.Frame();
            string line;
            while (input.TryTake(out line))
                if (!Command(line)) { EngineLoop.Quit(); return 0; }
            Thread.Sleep(16);
        }
        EngineLoop.Quit();
        return 0;
    }

    static string Option(string[] args, string name)
    {
        int i = Array.IndexOf(args, name);
        return i >= 0 && i + 1 < args.Length ? args[i + 1] : null;
    }

    // The scene's Main object, with its serialized fields as the scene sets them. The client's scene
    // also holds the bird models (tagged "Main"): blank placeholders here, one for each bird.
    public static Main MakeScene(bool server, int port)
    {
        var go = new GameObject("Main");
        if (!server)
        {
            var birds = new GameObject("Birds");
            birds.tag = "Main";
            birds.transform.SetParent(new GameObject("3DModels").transform);
            birds.transform.parent.SetParent(go.transform);
            var models = birds.AddComponent<BirdsModels>();
            for (int i = 1; i <= 8; i++)
            {
                var bird = new GameObject("Bird" + i);
                bird.transform.SetParent(birds.transform);
                models.BirdModels.Add(bird);
            }
        }
        var main = go.AddComponent<Main>();
        main.scene = server ? CockFighter.Enumerators.Scene.SCENE_SERVER : CockFighter.Enumerators.Scene.SCENE_START_LOADING;
        main.isUseServer = !server;
        main.clientVersion = SceneClientVersion;
        typeof(Main).GetField("port", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(main, port);
        return main;
    }

    // The player's input and screen: click, type, toggle, screen, quit.
    public static bool Command(string line)
    {
        string[] parts = line.Trim().Split(new[] { ' ' }, 3);
        string verb = parts[0];
        if (verb == "quit") return false;
        if (verb == "screen") { Console.Write("== screen ==\n" + Screen() + "== end ==\n"); return true; }
        GameObject target = parts.Length > 1 ? Existing(parts[1]) : null;
        if (target == null) { Console.WriteLine("no object " + (parts.Length > 1 ? parts[1] : "")); return true; }
        switch (verb)
        {
            case "click":
                var button = Component<Button>(target);
                if (button != null) button.onClick.Invoke();
                var pointer = new PointerEventData(null);
                foreach (var c in target.GetComponentsInChildren<Component>(true).Where(c => c.gameObject == target))
                {
                    if (c is IPointerDownHandler) ((IPointerDownHandler)c).OnPointerDown(pointer);
                    if (c is IPointerUpHandler) ((IPointerUpHandler)c).OnPointerUp(pointer);
                    if (c is IPointerClickHandler) ((IPointerClickHandler)c).OnPointerClick(pointer);
                }
                break;
            case "type":
                var field = Component<InputField>(target);
                string text = parts.Length > 2 ? parts[2] : "";
                if (field != null) { field.text = text; field.onEndEdit.Invoke(text); }
                break;
            case "toggle":
                var toggle = Component<Toggle>(target);
                if (toggle != null) toggle.isOn = !toggle.isOn;
                break;
            default:
                Console.WriteLine("commands: click <path>, type <path> <text>, toggle <path>, screen, quit");
                break;
        }
        return true;
    }

    static T Component<T>(GameObject go) where T : Component
    {
        return go.GetComponentsInChildren<T>(true).FirstOrDefault(c => c.gameObject == go);
    }

    // An object that is there (active or not), by its path from a root; nothing is made.
    public static GameObject Existing(string path)
    {
        string[] names = path.Split('/');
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
            if (root != null && root.activeInHierarchy) Walk(root.transform, name, sb);
        }
        return sb.ToString();
    }

    static void Walk(Transform t, string path, System.Text.StringBuilder sb)
    {
        var text = Component<Text>(t.gameObject);
        var field = Component<InputField>(t.gameObject);
        string kind = Component<Button>(t.gameObject) != null ? " [button]" : field != null ? " [input]" : Component<Toggle>(t.gameObject) != null ? " [toggle]" : "";
        string shown = field != null ? field.text : text != null ? text.text : null;
        sb.AppendLine(path + kind + (string.IsNullOrEmpty(shown) ? "" : ": " + shown.Replace('\n', ' ')));
        foreach (Transform child in t)
            if (child.gameObject.activeSelf) Walk(child, path + "/" + child.name, sb);
    }
}
