// Stand-in for the Unity engine's platform services (Application, Debug, PlayerPrefs, Resources, Input, Screen, WWW), written for this project.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }
    public enum KeyCode { None = 0, Escape = 27 }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public static class Application
    {
        static string persistent = Path.GetFullPath("data"), data;

        // A folder the host may set; it is made on first use.
        public static string persistentDataPath { get => Made(persistent); set => persistent = Path.GetFullPath(value); }
        public static string dataPath { get => Made(data ?? persistent); set => data = Path.GetFullPath(value); }
        static string Made(string dir) { Directory.CreateDirectory(dir); return dir; }

        public static string identifier { get; set; } = "com.gamestudio.cockfighter";
        public static RuntimePlatform platform =>
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? RuntimePlatform.WindowsPlayer :
            RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
        public static int targetFrameRate { get; set; } = -1;
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
        public static void Quit() => EngineLoop.QuitRequested = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);
        public static void LogException(Exception exception) => Console.Error.WriteLine(exception);
    }

    // Kept as JSON in a file under Application.persistentDataPath (the game stores floats only).
    public static class PlayerPrefs
    {
        static Dictionary<string, float> values;
        static string loadedFrom;
        static readonly object gate = new object();
        static string File => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        static Dictionary<string, float> Values()
        {
            if (values == null || loadedFrom != File)
            {
                loadedFrom = File;
                values = System.IO.File.Exists(File)
                    ? JsonSerializer.Deserialize<Dictionary<string, float>>(System.IO.File.ReadAllText(File)) ?? new Dictionary<string, float>()
                    : new Dictionary<string, float>();
            }
            return values;
        }

        public static bool HasKey(string key) { lock (gate) return Values().ContainsKey(key); }
        public static float GetFloat(string key) { lock (gate) return Values().TryGetValue(key, out var v) ? v : 0f; }
        public static void SetFloat(string key, float value)
        {
            lock (gate)
            {
                Values()[key] = value;
                System.IO.File.WriteAllText(File, JsonSerializer.Serialize(values));
            }
        }
    }

    // No assets ship: a load hands back a blank placeholder.
    public static class Resources
    {
        // Untyped, it is a prefab: a blank GameObject outside the scene.
        public static Object Load(string path) => Load(path, typeof(GameObject));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        static Object Load(string path, Type type)
        {
            var name = Path.GetFileName(path);
            if (type == typeof(GameObject) || type == typeof(Object)) return new GameObject(name, false) { isAsset = true };
            if (typeof(Component).IsAssignableFrom(type)) return new GameObject(name, false) { isAsset = true }.GetComponent(type);
            var o = (Object)Activator.CreateInstance(type, true);
            o.name = name;
            return o;
        }
        // The folder has nothing in it.
        public static Object[] LoadAll(string path, Type systemTypeInstance) => Array.Empty<Object>();
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
    }

    public static class SystemInfo
    {
        public static string deviceModel => Environment.MachineName;
        public static string operatingSystem => RuntimeInformation.OSDescription;
    }

    public struct Touch
    {
        public Vector2 position { get; }
        public Vector2 deltaPosition { get; }
        public TouchPhase phase { get; }
    }

    // No pointer or keyboard is attached: the mouse rests at the origin and no touch is down.
    public static class Input
    {
        // The pointer: where a swipe has it on its frames (down at the screen's centre, then moved
        // sideways), elsewhere at zero.
        public static Vector3 mousePosition => Time.frameCount < swipeFrame || Time.frameCount > swipeFrame + 2 ? Vector3.zero
            : new Vector3(Screen.width / 2 + (Time.frameCount > swipeFrame ? swipeDx : 0), Screen.height / 2);
        public static Touch[] touches => Array.Empty<Touch>();
        public static int touchCount => 0;
        public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");
        // What the player pressed, as the host gives it: a tap puts the mouse button down on the next
        // frame, holds it there and lets it up on the frame after; a swipe puts it down on the next frame,
        // holds it while the pointer moves `dx` px sideways on the frame after and lets it up there on the
        // third; a key is down for the next frame.
        static int tapFrame = -2, keyFrame = -2, swipeFrame = -4;
        static float swipeDx;
        static KeyCode pressedKey;
        public static void Tap() { tapFrame = Time.frameCount + 1; }
        public static void Swipe(float dx) { swipeDx = dx; swipeFrame = Time.frameCount + 1; }
        public static void PressKey(KeyCode key) { pressedKey = key; keyFrame = Time.frameCount + 1; }
        public static bool GetMouseButton(int button) => button == 0 && (Time.frameCount == tapFrame || Time.frameCount == swipeFrame || Time.frameCount == swipeFrame + 1);
        public static bool GetMouseButtonDown(int button) => button == 0 && (Time.frameCount == tapFrame || Time.frameCount == swipeFrame);
        public static bool GetMouseButtonUp(int button) => button == 0 && (Time.frameCount == tapFrame + 1 || Time.frameCount == swipeFrame + 2);
        public static bool GetKeyDown(KeyCode key) => key == pressedKey && Time.frameCount == keyFrame;
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
        readonly Task task;
        public string error { get; private set; }
        public bool isDone => task.IsCompleted;
        public override bool keepWaiting => !isDone;

        public WWW(string url)
        {
            task = Task.Run(async () =>
            {
                try
                {
                    using var response = await http.GetAsync(url);
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
                catch (Exception e) { error = e.Message; }
            });
        }

        public void Dispose() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress => isDone ? 1f : 0f;
    }

    public enum EventType { MouseDown, MouseUp, MouseMove, MouseDrag, KeyDown, KeyUp, ScrollWheel, Repaint, Layout }

    public static class GUI
    {
        // There is no immediate-mode GUI to press.
        public static bool Button(Rect position, string text) => false;
    }
}
