/*
 * Gives static, lazily cached access to the server's service interfaces. Each property calls
 * GameServer.Get for its interface on first use and reuses that instance afterwards. A null result
 * is not cached, so the lookup repeats on the next access.
 */
using UnityEngine;

namespace CockFighter.Server {
	public static class MM_Server {
		#region Variables
		private static IThreadManager _threadManager;
		private static IDataBaseManager _dataBaseManager;
		private static IDataManager _dataManager;
		private static IDebugManager _debugManager;
		private static ITimerManager _timerManager;
		private static IUIManager _uiManager;
		private static INetworkManager _networkManager;
		private static IColoniesManager _coloniesManager;
		#endregion
		#region Encapsulated properties
		public static IThreadManager ThreadManager {
			get {
				// Other code, such as DataManager, reaches services only through these properties,
				// so each service has to be retrievable from GameServer before its first use or
				// callers receive null.
				if(_threadManager == null) _threadManager = GameServer.Get<IThreadManager>();
				return _threadManager;
			}
		}
		public static IDataBaseManager DataBaseManager {
			get {
				if(_dataBaseManager == null) _dataBaseManager = GameServer.Get<IDataBaseManager>();
				return _dataBaseManager;
			}
		}
		public static IDataManager DataManager {
			get {
				if(_dataManager == null) _dataManager = GameServer.Get<IDataManager>();
				return _dataManager;
			}
		}
		public static IDebugManager DebugManager {
			get {
				if(_debugManager == null) _debugManager = GameServer.Get<IDebugManager>();
				return _debugManager;
			}
		}
		public static ITimerManager TimerManager {
			get {
				if(_timerManager == null) _timerManager = GameServer.Get<ITimerManager>();
				return _timerManager;
			}
		}
		public static IUIManager UIManager {
			get {
				if(_uiManager == null) _uiManager = GameServer.Get<IUIManager>();
				return _uiManager;
			}
		}
		public static INetworkManager NetworkManager {
			get {
				if(_networkManager == null) _networkManager = GameServer.Get<INetworkManager>();
				return _networkManager;
			}
		}
		public static IColoniesManager ColoniesManager {
			get {
				if (_coloniesManager == null) _coloniesManager = GameServer.Get<IColoniesManager>();
				return _coloniesManager;
			}
		}
		#endregion
	}
}
