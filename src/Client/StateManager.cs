/*
 * Holds the current application state and scene and turns state changes into scene loads.
 * ChangeApplicationState stores the new state, shows the loading popup and disposes the UI. When
 * Load is set, CheckScene then picks where to go. Most states first load the Loading scene
 * directly and keep the real destination in _needAsyncSceneLoad, which ChangeLoadScene later loads
 * asynchronously. When CheckScene starts no load, AppStateChangeEvent is raised with the new state
 * instead. GetSceneName supplies scene names, and SceneLoader reports asynchronous progress.
 */
using UnityEngine;

namespace CockFighter.Client
{
    class StateManager : IStateManager, IService
    {
        public event ChangeAppState AppStateChangeEvent;
        public event SceneChanged SceneChangeEvent;

        public Enumerators.Scene Scene
        {
            get { return _scene; }
            set { _scene = value; }
        }

        /// <summary>
        /// Destination kept by CheckScene while the intermediate Loading scene is shown; read-only
        /// outside this class.
        /// </summary>
        public Enumerators.Scene NeedAsyncSceneLoad
        {
            get { return _needAsyncSceneLoad; }
        }

        public Enumerators.ApplicationState AppState
        {
            get { return _state; }
            set { _state = value; }
        }

        /// <summary>
        /// While false, CheckScene does nothing and every state change only raises
        /// AppStateChangeEvent.
        /// </summary>
        public bool Load { get; set; }

        /// <summary>
        /// Picks among numbered Loading scenes in GetSceneName: 0 gives Loading, 2 gives Loading2.
        /// </summary>
        public int LoadingNum { get; set; }

        public float LoadingCount { get; set; }

        /// <summary>
        /// Set to true only when CheckScene sends the tutorial-to-globe change through the Loading
        /// scene. It is cleared at the start of each CheckScene pass made outside the Loading
        /// scene.
        /// </summary>
        public bool LoadingStart { get; set; }

        private Enumerators.Scene _scene;
        private Enumerators.Scene _needAsyncSceneLoad;

        private Enumerators.ApplicationState _state;

        public void Init()
        {
            LoadingNum = 0;
            // The state starts at NONE, while Scene and NeedAsyncSceneLoad keep their defaults
            // until a load sets them; Load is not reset here.
            _state = Enumerators.ApplicationState.NONE;
        }

        public void Update()
        {

        }

        public void FixedUpdate()
        {

        }

        public void ChangeApplicationState(Enumerators.ApplicationState state)
        {          
            // The state is stored first, so CheckScene and any listeners see the new value.
            _state = state;
            MM_Client.DebugManager.Log(_state.ToString());
            // The loading popup is shown and the current UI disposed whether or not a scene load
            // follows.
            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_LOADING);
            MM_Client.UIManager.DisposeUI();           

            // When a scene load has started the event is skipped here, and listeners then depend
            // on ChangeLoadState to raise it.
            if (CheckScene()) return;

            if (AppStateChangeEvent != null)
            {
                AppStateChangeEvent(_state);
            }
        }

        /// <summary>
        /// Raises the event for the already stored state without touching scenes.
        /// </summary>
        public void ChangeLoadState()
        {
            if (AppStateChangeEvent != null)
            {
                AppStateChangeEvent(_state);
            }
        }

        /// <summary>
        /// Reports STATE_LOADING to listeners while leaving _state unchanged.
        /// </summary>
        public void ChangeAppLoadScene()
        {
            if (AppStateChangeEvent != null)
            {
                AppStateChangeEvent(Enumerators.ApplicationState.STATE_LOADING);
            }
        }

        /// <summary>
        /// Second step of a Loading-scene transition: loads the remembered destination
        /// asynchronously, then raises SceneChangeEvent.
        /// </summary>
        public void ChangeLoadScene()
        {
            AsyncLoadScene(_needAsyncSceneLoad);

            if (SceneChangeEvent != null)
            {
                SceneChangeEvent();
            }
        }

        public void AsyncLoadScene(Enumerators.Scene sceneName)
        {
            // _scene is set to the target as soon as the load is requested.
            _scene = sceneName;
            SceneLoader.AsyncLoadScene(GetSceneName(sceneName));
        }

        public float GetAsyncProgress()
        {
            return SceneLoader.Progress();
        }

        public string GetSceneName(Enumerators.Scene scene)
        {
            // A scene with no case here maps to an empty string.
            string sceneName = string.Empty;

            switch (scene)
            {
                case Enumerators.Scene.SCENE_START_LOADING:
                    sceneName = "StartLoading";
                    break;
                case Enumerators.Scene.SCENE_TUTORIAL:
                    sceneName = "Tutorial";
                    break;
                case Enumerators.Scene.SCENE_LOADING:
                    sceneName = LoadingNum == 0 ? "Loading" : "Loading" + LoadingNum;
                    break;
                case Enumerators.Scene.SCENE_MENU_GLOBE:
                    sceneName = "MenuGlobe";
                    break;
                case Enumerators.Scene.SCENE_MENU_WORKSHOP:
                    sceneName = "MenuWorkShop";
                    break;
                case Enumerators.Scene.SCENE_MENU_PROGRAM:
                    sceneName = "MenuProgram";
                    break;
                case Enumerators.Scene.SCENE_MENU_CUSTOMIZE:
                    sceneName = "MenuCustomize";
                    break;
                case Enumerators.Scene.SCENE_MENU_MESSAGE:
                    sceneName = "MenuMessage";
                    break;
                case Enumerators.Scene.SCENE_MENU_TOURNAMENT:
                    sceneName = "MenuTournament";
                    break;
                case Enumerators.Scene.SCENE_GAME:
                    // Game levels are numbered from 1: colonyId 0 loads Level1, and colonyId 2
                    // loads Level3.
                    sceneName = "Level" + (MM_Client.GameManager.BattleProgram.colonyId + 1);
                    break;
                default:
                    break;
            }
            return sceneName;
        }

        /// <summary>
        /// Returns true when it has started a scene load, in which case the caller skips
        /// AppStateChangeEvent. _scene is read as the scene being left.
        /// </summary>
        public bool CheckScene()
        {
            if (!MM_Client.StateManager.Load) return false;

            // Outside the Loading scene most states route through the Loading scene first; from
            // inside the Loading scene only the globe and game states are handled.
            if (_scene != Enumerators.Scene.SCENE_LOADING)
            {
                LoadingStart = false;
                switch (_state)
                {
                    case Enumerators.ApplicationState.STATE_TUTORIAL:
                        _scene = Enumerators.Scene.SCENE_TUTORIAL;
                        AsyncLoadScene(Enumerators.Scene.SCENE_TUTORIAL);
                        return true;
                    case Enumerators.ApplicationState.STATE_MENU_GLOBE:
                        // Leaving the tutorial: if the tutorial is unfinished, the tutorial scene
                        // is loaded again instead of the globe.
                        if (_scene == Enumerators.Scene.SCENE_TUTORIAL)
                        {
                            if (!MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
                            {
                                _scene = Enumerators.Scene.SCENE_TUTORIAL;
                                AsyncLoadScene(Enumerators.Scene.SCENE_TUTORIAL);
                                return true;
                            }
                            _scene = Enumerators.Scene.SCENE_MENU_GLOBE;
                            BirdsModels model = null;
                            // Takes the first Main-tagged object whose BirdsModels list holds more
                            // than one entry, otherwise the last object checked.
                            GameObject[] gameObjects = GameObject.FindGameObjectsWithTag("Main");
                            if (gameObjects != null && gameObjects.Length > 0)
                            {
                                foreach (GameObject g in gameObjects)
                                {
                                    model = g.GetComponent<BirdsModels>();
                                    if (model.BirdModels.Count > 1) break;
                                }
                            }
                            // The globe loads directly when the models cover the player's birds
                            // plus one more. For example, 3 birds and 4 models loads directly,
                            // while 4 birds and 4 models goes through the Loading scene.
                            if (MM_Client.PlayerManager.GetPlayerData.playerBirds.Count + 1 <= model.BirdModels.Count)
                            {
                                AsyncLoadScene(Enumerators.Scene.SCENE_MENU_GLOBE);
                            }
                            else
                            {
                                LoadingStart = true;
                                _scene = Enumerators.Scene.SCENE_LOADING;
                                _needAsyncSceneLoad = Enumerators.Scene.SCENE_MENU_GLOBE;
                                // The Loading scene is loaded directly; ChangeLoadScene later
                                // loads the scene stored in _needAsyncSceneLoad.
                                SceneLoader.LoadScene("Loading");
                            }
                            return true;
                        }
                        else
                        {
                            _scene = Enumerators.Scene.SCENE_LOADING;
                            _needAsyncSceneLoad = Enumerators.Scene.SCENE_MENU_GLOBE;
                            SceneLoader.LoadScene("Loading");
                            return true;
                        }
                    case Enumerators.ApplicationState.STATE_MENU_VICTORY:
                        _scene = Enumerators.Scene.SCENE_LOADING;
                        _needAsyncSceneLoad = Enumerators.Scene.SCENE_MENU_GLOBE;
                        SceneLoader.LoadScene("Loading");
                        return true;
                    case Enumerators.ApplicationState.STATE_GAME:
                        _scene = Enumerators.Scene.SCENE_LOADING;
                        _needAsyncSceneLoad = Enumerators.Scene.SCENE_GAME;
                        SceneLoader.LoadScene("Loading");
                        return true;
                    case Enumerators.ApplicationState.STATE_MENU_WORKSHOP:
                        _scene = Enumerators.Scene.SCENE_LOADING;
                        _needAsyncSceneLoad = Enumerators.Scene.SCENE_MENU_WORKSHOP;
                        SceneLoader.LoadScene("Loading");
                        return true;
                    // The bird-stats state leads to the program menu scene, not the workshop
                    // scene.
                    case Enumerators.ApplicationState.STATE_MENU_WORKSHOP_BIRDSTATS:
                        _scene = Enumerators.Scene.SCENE_LOADING;
                        _needAsyncSceneLoad = Enumerators.Scene.SCENE_MENU_PROGRAM;
                        SceneLoader.LoadScene("Loading");
                        return true;
                    case Enumerators.ApplicationState.STATE_MENU_PROGRAM:
                        _scene = Enumerators.Scene.SCENE_LOADING;
                        _needAsyncSceneLoad = Enumerators.Scene.SCENE_MENU_PROGRAM;
                        SceneLoader.LoadScene("Loading");
                        return true;
                    case Enumerators.ApplicationState.STATE_MENU_MESSAGE:
                        _scene = Enumerators.Scene.SCENE_LOADING;
                        _needAsyncSceneLoad = Enumerators.Scene.SCENE_MENU_MESSAGE;
                        SceneLoader.LoadScene("Loading");
                        return true;
                    case Enumerators.ApplicationState.STATE_MENU_TOURNAMENT:
                        _scene = Enumerators.Scene.SCENE_LOADING;
                        _needAsyncSceneLoad = Enumerators.Scene.SCENE_MENU_TOURNAMENT;
                        SceneLoader.LoadScene("Loading");
                        return true;
                    case Enumerators.ApplicationState.STATE_MENU_CUSTOMIZE:
                        _scene = Enumerators.Scene.SCENE_LOADING;
                        _needAsyncSceneLoad = Enumerators.Scene.SCENE_MENU_CUSTOMIZE;
                        SceneLoader.LoadScene("Loading");
                        return true;
                    // The repair, training-upgrade and sponsors states all end in the workshop
                    // scene.
                    case Enumerators.ApplicationState.STATE_MENU_WORKSHOP_REPAIR:
                        _scene = Enumerators.Scene.SCENE_LOADING;
                        _needAsyncSceneLoad = Enumerators.Scene.SCENE_MENU_WORKSHOP;
                        SceneLoader.LoadScene("Loading");
                        return true;
                    case Enumerators.ApplicationState.STATE_MENU_COLONY_VIEW_PAGE:
                        _scene = Enumerators.Scene.SCENE_LOADING;
                        _needAsyncSceneLoad = Enumerators.Scene.SCENE_MENU_GLOBE;
                        SceneLoader.LoadScene("Loading");
                        return true; 
                    case Enumerators.ApplicationState.STATE_MENU_WAGER_MESSAGE_RESULT:
                        _scene = Enumerators.Scene.SCENE_LOADING;
                        _needAsyncSceneLoad = Enumerators.Scene.SCENE_MENU_MESSAGE;
                        SceneLoader.LoadScene("Loading");
                        return true; 
                    case Enumerators.ApplicationState.STATE_MENU_TRAINING_UPGRADE:
                        _scene = Enumerators.Scene.SCENE_LOADING;
                        _needAsyncSceneLoad = Enumerators.Scene.SCENE_MENU_WORKSHOP;
                        SceneLoader.LoadScene("Loading");
                        return true;
                    case Enumerators.ApplicationState.STATE_MENU_SPONSORS:
                        _scene = Enumerators.Scene.SCENE_LOADING;
                        _needAsyncSceneLoad = Enumerators.Scene.SCENE_MENU_WORKSHOP;
                        SceneLoader.LoadScene("Loading");
                        return true;
                }
            }
            else
            {
                // From the Loading scene, the game state also goes to the globe scene rather than
                // a level.
                switch (_state)
                {
                    case Enumerators.ApplicationState.STATE_MENU_GLOBE:
                        _scene = Enumerators.Scene.SCENE_MENU_GLOBE;
                        AsyncLoadScene(Enumerators.Scene.SCENE_MENU_GLOBE);
                        return true;
                    case Enumerators.ApplicationState.STATE_GAME:
                        _scene = Enumerators.Scene.SCENE_MENU_GLOBE;
                        AsyncLoadScene(Enumerators.Scene.SCENE_MENU_GLOBE);
                        return true;
                }
            }

            // Any other state leaves scenes alone, so the caller raises AppStateChangeEvent.
            return false;
        }
    }
}
