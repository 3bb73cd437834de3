// Stand-in for the Unity engine's scene loading API (UnityEngine.SceneManagement), written for this project.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public bool isLoaded => name != null && name == SceneManager.activeName;
    }

    // No scene files ship: loading destroys the old scene's objects (but those kept with DontDestroyOnLoad),
    // switches the active scene's name at the next frame and raises sceneLoaded
    // (after Awake, before Start, as the engine does); the first scene, unnamed, is loaded at the first frame.
    public static class SceneManager
    {
        internal static string activeName = "";
        static string pending = "";
        static AsyncOperation pendingOp;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName);

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (pendingOp != null) pendingOp.isDone = true;
            pending = sceneName;
            return pendingOp = new AsyncOperation();
        }

        public static Scene GetSceneByName(string name) => new Scene { name = name };

        internal static void FinishPendingLoad()
        {
            if (pending == null) return;
            if (pending.Length > 0) EngineLoop.UnloadScene();
            activeName = pending;
            var op = pendingOp;
            pending = null; pendingOp = null;
            if (op != null) op.isDone = true;
            try { sceneLoaded?.Invoke(new Scene { name = activeName }, LoadSceneMode.Single); }
            catch (System.Exception e) { Debug.LogException(e); }
        }

        internal static void Reset()
        {
            activeName = ""; pending = ""; pendingOp = null; sceneLoaded = null;
        }
    }
}
