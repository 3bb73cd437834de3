/*
 * Client-side service locator, created lazily as a single shared instance. Its constructor
 * registers one instance of each client manager under its interface, and the static Get<S>
 * resolves a service through Instance, so any call to Get creates the locator and every service on
 * first use.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace CockFighter.Client
{     
    public class GameClient : ServiceLocatorBase
    {
        private static GameClient _instance = null;
        private static object _sync = new object();

        /// <summary>
        /// Each manager's constructor runs here in the listed order; nothing in this constructor
        /// calls their Init methods.
        /// </summary>
        internal GameClient()
        {
            AddService<ITimerManager>(new TimerManager());
            AddService<IDebugManager>(new DebugManager());
            AddService<IDataManager>(new DataManager());
            AddService<IPlayerManager>(new PlayerManager());
            AddService<IADManager>(new ADManager());
            AddService<INetworkManager>(new NetworkManager());
            AddService<ISoundManager>(new SoundManager());
            AddService<IUIManager>(new UIManager());
            AddService<IStateManager>(new StateManager());
            AddService<IGameManager>(new GameManager());

            AddService<IFacebookManager>(new FacebookManager());
            AddService<IKochavaManager>(new KochavaManager());
            AddService<ICooldownManager>(new CooldownManager());
            AddService<IUnityInAppPurchasesManager>(new UnityInAppPurchasesManager());
            AddService<ISocialManager>(new SocialManager());
        }

        #region properties
        public static GameClient Instance
        {
            get
            {
                // The lock makes sure concurrent first calls to Instance create only one
                // GameClient and one set of services.
                lock (_sync)
                {
                    if (_instance == null)
                    {
                        _instance = new GameClient();
                    }
                }
                return _instance;
            }
        }

        public static S Get<S>()
        {
            return Instance.GetService<S>();
        }
        #endregion

        /// <summary>
        /// Player data is saved before the network client is stopped, and the log entry is written
        /// last.
        /// </summary>
        public override void Quit()
        {
            Get<IDataManager>().SavePlayerData();
            Get<INetworkManager>().StopClient();
            Get<IDebugManager>().Log("Client Quit");
        }
    }
}
