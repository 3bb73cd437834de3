/*
 * Wraps Unity scene loading in static state that every caller shares. LoadScene loads
 * synchronously and, for the Loading scene, first picks a numbered variant from the bird counts.
 * AsyncLoadScene starts a coroutine on Main.Instance, and Progress reports on the operation that
 * coroutine creates. Both methods record the scene name and set _loadingStarted, which the
 * instance Update clears once that scene reports loaded.
 */
using System.Collections;
using System.Linq;
using MM_Client = CockFighter.Client.MM_Client;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace CockFighter
{
    public class SceneLoader
    {
        private static bool _loadingStarted;

        private static string _nameScene;
        private static float _progress;
        private static AsyncOperation _scene;

        public static void LoadScene(string sceneName)
        {
            if (sceneName == "Loading")
            {
                if (Main.Instance.bm != null && MM_Client.PlayerManager.GetPlayerData.playerBirds.Count + 1 > Main.Instance.bm.BirdModels.Count && Main.Instance.bm.BirdModels.Count < 8)
                {
                    var count = MM_Client.PlayerManager.GetPlayerData.playerBirds.Count + 1 - (Main.Instance.bm.BirdModels.Count + 1);
                    // The two steps reduce to BirdModels.Count minus 3. For example, 6 player
                    // birds and 5 models pass the checks (7 > 5, 5 < 8), count is 7 - 6 = 1,
                    // LoadingNum is 7 - 4 - 1 = 2, and the scene becomes Loading2.
                    MM_Client.StateManager.LoadingNum = MM_Client.PlayerManager.GetPlayerData.playerBirds.Count + 1 - 4 - count;
                    sceneName += MM_Client.StateManager.LoadingNum;
                }
                else
                {
                    MM_Client.StateManager.LoadingNum = 0;
                }
            }

            _nameScene = sceneName;
            _loadingStarted = true;
            SceneManager.LoadScene(_nameScene);
        }

        public static void AsyncLoadScene(string sceneName)
        {
            _nameScene = sceneName;
            _loadingStarted = true;
            Main.Instance.StartCoroutine(LoadGameScene());
        }

        private static IEnumerator LoadGameScene()
        {
            _scene = SceneManager.LoadSceneAsync(_nameScene);
            yield return null;
        }

        public static float Progress()
        {
            if (_scene != null) return _scene.progress;
            return 0.0f;
        }

        public void Update()
        {
            if (_loadingStarted)
            {
                if (SceneManager.GetSceneByName(_nameScene).isLoaded) _loadingStarted = false;
            }
        }
    }
}
