/*
 * Gives the rest of the client one static access point for each game service, each fetched from
 * GameClient.Get on first use and kept in a static field. Every property follows the same pattern:
 * return the cached instance when it exists, otherwise ask GameClient and store the answer. The
 * services must be available from GameClient before a property is first read. After the first
 * non-null lookup, later reads never consult GameClient again, so a service swapped out there
 * afterwards is not seen through this class.
 */
using UnityEngine;

namespace CockFighter.Client
{
	public static class MM_Client
	{
        /// <summary>
        /// Each backing field stays null until its property is first read; a null answer from
        /// GameClient.Get leaves it null, so the next read asks again instead of caching the miss.
        /// </summary>
        private static IDataManager _dataManager;
        private static IDebugManager _debugManager;
        private static IPlayerManager _playerManager;
        private static ISoundManager _soundManager;
        private static ITimerManager _timerManager;
        private static IUIManager _uiManager;
        private static IStateManager _stateManager;
        private static IGameManager _gameManager;
        private static INetworkManager _networkManager;
        private static IKochavaManager _kochavaManager;
        private static IADManager _adManager;
        private static IFacebookManager _facebookManager;
        private static ICooldownManager _cooldownManager;
        private static IUnityInAppPurchasesManager _inAppPurchasesManager;
        private static ISocialManager _socialManager;

		/// <summary>
		/// The lookup happens on first read rather than in a static constructor, so merely touching
		/// the class does not require any service to exist yet.
		/// </summary>
		public static IDataManager DataManager
		{
			get
			{
				// Only null triggers a lookup; once a non-null instance is stored it is returned
				// unchanged for the life of the static class.
				if (_dataManager == null)
				{
					_dataManager = GameClient.Get<IDataManager>();
				}
				return _dataManager;
			}
		}

		public static IDebugManager DebugManager
		{
			get
			{
				if (_debugManager == null)
				{
					_debugManager = GameClient.Get<IDebugManager>();
				}
				return _debugManager;
			}
		}

		public static IPlayerManager PlayerManager
		{
			get
			{
				if (_playerManager == null)
				{
					_playerManager = GameClient.Get<IPlayerManager>();
				}
				return _playerManager;
			}
		}

		public static ISoundManager SoundManager
		{
			get
			{
				if (_soundManager == null)
				{
					_soundManager = GameClient.Get<ISoundManager>();
				}
				return _soundManager;
			}
		}

		public static ITimerManager TimerManager
		{
			get
			{
				if (_timerManager == null)
				{
					_timerManager = GameClient.Get<ITimerManager>();
				}
				return _timerManager;
			}
		}

		public static IUIManager UIManager
		{
			get
			{
				if (_uiManager == null)
				{
					_uiManager = GameClient.Get<IUIManager>();
				}
				return _uiManager;
			}
		}

		public static IStateManager StateManager
		{
			get
			{
				if (_stateManager == null)
				{
					_stateManager = GameClient.Get<IStateManager>();
				}
				return _stateManager;
			}
		}

		public static IGameManager GameManager
		{
			get
			{
				if (_gameManager == null)
				{
					_gameManager = GameClient.Get<IGameManager>();
				}
				return _gameManager;
			}
		}

		public static INetworkManager NetworkManager
		{
			get
			{
				if (_networkManager == null)
				{
					_networkManager = GameClient.Get<INetworkManager>();
				}
				return _networkManager;
			}
		}

		public static IADManager ADManager
		{
			get
			{
				if (_adManager == null)
				{
					_adManager = GameClient.Get<IADManager>();
				}
				return _adManager;
			}
		}

		public static IKochavaManager KochavaManager
		{
			get
			{
				if (_kochavaManager == null)
				{
					_kochavaManager = GameClient.Get<IKochavaManager>();
				}
				return _kochavaManager;
			}
		}

		public static IFacebookManager FacebookManager
		{
			get
			{
				if (_facebookManager == null)
				{
					_facebookManager = GameClient.Get<IFacebookManager>();
				}
				return _facebookManager;
			}
		}

		public static ICooldownManager CooldownManager
		{
			get
			{
				if (_cooldownManager == null)
				{
					_cooldownManager = GameClient.Get<ICooldownManager>();
				}
				return _cooldownManager;
			}
		}

		/// <summary>
		/// The property name differs from the interface it returns, so searches for
		/// IUnityInAppPurchasesManager usages through this class must look for
		/// InAppPurchasesUnityManager.
		/// </summary>
		public static IUnityInAppPurchasesManager InAppPurchasesUnityManager
		{
			get
			{
				if (_inAppPurchasesManager == null)
				{
					_inAppPurchasesManager = GameClient.Get<IUnityInAppPurchasesManager>();
				}
				return _inAppPurchasesManager;
			}
		}

		/// <summary>
		/// Same lazy pattern as the properties above; a new service added here needs its own static
		/// field and null check in the same shape.
		/// </summary>
		public static ISocialManager SocialManager
		{
			get
			{
				if (_socialManager == null)
				{
					_socialManager = GameClient.Get<ISocialManager>();
				}
				return _socialManager;
			}
		}
	}

}
