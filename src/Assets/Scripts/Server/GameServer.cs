/*
 * Lazily builds one shared service locator for the server side and registers its services in a
 * fixed order, which InitServices, Update and FixedUpdate follow. Get<S> fetches a service by its
 * interface type from that instance. The constructor only registers the services and calls no
 * Init.
 */
namespace CockFighter.Server
{
    public class GameServer : ServiceLocatorBase
    {
        private static GameServer _instance = null;
        private static object _sync = new object();

        internal GameServer()
        {
            // Each service must implement IService, since AddService casts it when adding it to
            // the ordered list.
            AddService<IDebugManager>(new Client.DebugManager());
            AddService<IThreadManager>(new ThreadManager());
            AddService<ITimerManager>(new Client.TimerManager());
            AddService<IDataBaseManager>(new DataBaseManager());
            AddService<IDataManager>(new DataManager());
            AddService<IUIManager>(new UIManager());
            AddService<INetworkManager>(new NetworkManager());
            AddService<IColoniesManager>(new ColoniesManager());
        }

        public static GameServer Instance
        {
            get
            {
                lock (_sync)
                {
                    if (_instance == null)
                    {
                        _instance = new GameServer();
                    }
                }
                return _instance;
            }
        }

        public static S Get<S>()
        {
            return Instance.GetService<S>();
        }
    }
}
