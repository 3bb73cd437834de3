using System;
using System.Collections.Generic;

namespace CockFighter.Server
{
	/// <summary>
	/// Colony indexes are colony ids 0..4 and index the colony array directly, so a value outside
	/// that range throws. Tournament indexes are Tournament.index values, the ones the network
	/// carries.
	/// </summary>
	public interface IColoniesManager : IService
	{
		/// <summary>
		/// The lock RunRound holds for the whole round calculation of any colony.
		/// </summary>
		object CalcStart { get; }
		List<Tournament> GetTournaments(int[] tournIndexes, string uniqID);
		List<DateTime> GetTournamentsRoundsStart();
		List<PlayerLight> FindTournamentsOpponents(List<int> tournIndexes, List<string> tournBirdTypes, NetPlayer player);
		void DoBid(int colonyIndex, int tournIndex, string playerID, int[] bid);
		Tournament GetTournament(int colonyIndex, int tournIndex, string playerID);
		DateTime GetTournamentRoundsStart(int colonyIndex);
		bool IsPlayerPlayInTournament(int colonyIndex, NetPlayer player);
		PlayerLight FindTournamentOpponent(int colonyIndex, int tournIndex, NetPlayer player);
		int GetFreeTournamentIndex(int colonyIndex);
		Tournament EnterTournament(int colonyIndex, ref int tournIndex, NetPlayer player, Enumerators.BirdType birdType);
		Enumerators.BirdType ExitTournament(int colonyIndex, int tournIndex, NetPlayer player);
		string GetColonyName(int colonyID);
		bool IsPlayerPlayInSomeColonyTournament(NetPlayer player);
	}

	/// <summary>
	/// The five colonies (NetColony, index = colony id 0..4) and their championship tournaments.
	/// NetColony holds the per-colony logic; this class loads/creates the colonies, runs each colony's
	/// round at its time and maps a tournament's index (what the network carries) to its list position.
	/// </summary>
	public class ColoniesManager : IColoniesManager
	{
		// Round-1 seats of a tournament (NetColony.CreateTournament: standings[0] = 128).
		private const int BotsCount = 128;

		private readonly object _calcStart = new object();
		private NetColony[] _colonies = new NetColony[0];

		public object CalcStart { get { return _calcStart; } }

		#region IService

		public void Init()
		{
			IDataBaseManager db = MM_Server.DataBaseManager;

			// Bots must exist before the colonies are set up, because a new tournament below is
			// filled from GetBots.
			CreateBots();

			List<NetColony> stored = db.GetAllFromTable<NetColony>(DataBaseManager.dbType.COLONIES);
			NetColony[] colonies = new NetColony[5];

			for (int i = 0; i < colonies.Length; i++)
			{
				// The cast needs Main.colonyNames to have a key for each of the five ids; a
				// missing key throws KeyNotFoundException.
				string name = Main.colonyNames[(Enumerators.TitlesColorType)i];
				// Stored colonies are matched by name, not position. A stored row whose name is
				// not in Main.colonyNames is never picked, and a new colony is created and
				// inserted in its place.
				NetColony colony = stored.Find(c => c.name == name);

				if (colony != null)
				{
					colony.ParseFromDB();
				}
				else
				{
					colony = new NetColony(name);
					colony.PrepeareForDB();
					db.InsertInTable<NetColony>(DataBaseManager.dbType.COLONIES, colony);
				}

				// A stored colony with no tournaments gets a tournament 0, the same as a new
				// colony does.
				if (colony.Tournaments == null || colony.Tournaments.Count == 0)
				{
					if (colony.Tournaments == null) colony.Tournaments = new List<Tournament>();
					colony.CreateTournament(0);
					// fills the 128 seats with bots and stores colony and bots
					colony.CheckAndSetupNewTournaments(0, GetBots(), true, true);
				}

				colonies[i] = colony;
			}

			// The array is published only once all five colonies are ready. Until then Update
			// loops over the empty array and starts nothing.
			_colonies = colonies;
		}

		/// <summary>
		/// Runs each colony's tournament round when its time has come (NetColony.StartFights moves the time on).
		/// </summary>
		public void Update()
		{
			DateTime now = DateTime.Now;

			foreach (NetColony colony in _colonies)
			{
				// isFightsStart stops a colony from being queued again on later frames while its
				// round runs in the background.
				if (colony.isFightsStart || now < colony.GetRoundStartTime()) continue;

				// The flag is set here on the calling thread, before the work is queued. Setting
				// it inside RunRound would leave a window in which a second run could start.
				colony.isFightsStart = true;
				MM_Server.ThreadManager.RunBack(() => RunRound(colony));
			}
		}

		public void FixedUpdate()
		{
		}

		#endregion

		#region IColoniesManager

		/// <summary>
		/// tournIndexes is read by colony id, so it needs at least one entry per colony.
		/// </summary>
		public List<Tournament> GetTournaments(int[] tournIndexes, string uniqID)
		{
			List<Tournament> tournaments = new List<Tournament>();
			for (int i = 0; i < _colonies.Length; i++)
			{
				tournaments.Add(_colonies[i].GetTournament(tournIndexes[i], uniqID));
			}
			return tournaments;
		}

		public List<DateTime> GetTournamentsRoundsStart()
		{
			List<DateTime> times = new List<DateTime>();
			for (int i = 0; i < _colonies.Length; i++)
			{
				times.Add(_colonies[i].GetRoundStartTime());
			}
			return times;
		}

		public List<PlayerLight> FindTournamentsOpponents(List<int> tournIndexes, List<string> tournBirdTypes, NetPlayer player)
		{
			List<PlayerLight> opponents = new List<PlayerLight>();
			for (int i = 0; i < _colonies.Length; i++)
			{
				// An empty bird type gives null for that colony without any search. Both lists
				// need one entry per colony.
				opponents.Add(string.IsNullOrEmpty(tournBirdTypes[i]) ? null : FindTournamentOpponent(i, tournIndexes[i], player));
			}
			return opponents;
		}

		public void DoBid(int colonyIndex, int tournIndex, string playerID, int[] bid)
		{
			NetColony colony = _colonies[colonyIndex];
			int pos = PositionOf(colony, tournIndex);
			// An unknown tournament index drops the bid without any message.
			if (pos < 0) return;

			colony.DoBid(pos, playerID, bid);
		}

		public Tournament GetTournament(int colonyIndex, int tournIndex, string playerID)
		{
			return _colonies[colonyIndex].GetTournament(tournIndex, playerID);
		}

		public DateTime GetTournamentRoundsStart(int colonyIndex)
		{
			return _colonies[colonyIndex].GetRoundStartTime();
		}

		public bool IsPlayerPlayInTournament(int colonyIndex, NetPlayer player)
		{
			return _colonies[colonyIndex].IsPlayerPlayInTournaments(player);
		}

		public PlayerLight FindTournamentOpponent(int colonyIndex, int tournIndex, NetPlayer player)
		{
			NetColony colony = _colonies[colonyIndex];
			int pos = PositionOf(colony, tournIndex);
			// no such tournament, or its round is being calculated past the final
			if (pos < 0 || colony.Tournaments[pos].round > 8) return null;

			return colony.FindTournamentOpponent(pos, player);
		}

		public int GetFreeTournamentIndex(int colonyIndex)
		{
			return _colonies[colonyIndex].GetFreeTournamentIndex();
		}

		/// <summary>
		/// Seats the player in place of a bot (a new tournament when no bot seat is left); null when that
		/// cannot be done now: the colony is calculating a round, the player plays there already, or the
		/// bird is not his or is reserved.
		/// </summary>
		public Tournament EnterTournament(int colonyIndex, ref int tournIndex, NetPlayer player, Enumerators.BirdType birdType)
		{
			NetColony colony = _colonies[colonyIndex];

			if (colony.isFightsStart || colony.IsPlayerPlayInTournaments(player)) return null;

			Bird bird = MM_Server.NetworkManager.GetPlayerBirdByType(player, birdType);
			if (bird == null || bird.isReserved != Enumerators.Reserved.NONE) return null;

			Tournament joined = colony.InsertHumanPlayerInTournament(player, birdType);
			// The incoming tournIndex is never read; it is overwritten with the index of the
			// tournament actually joined.
			tournIndex = joined.index;
			return joined;
		}

		public Enumerators.BirdType ExitTournament(int colonyIndex, int tournIndex, NetPlayer player)
		{
			NetColony colony = _colonies[colonyIndex];
			int pos = PositionOf(colony, tournIndex);
			// An unknown index returns SmallBird and writes nothing to the database.
			if (pos < 0) return Enumerators.BirdType.SmallBird;

			Enumerators.BirdType birdType = colony.ExitHumanPlayerFromTournament(pos, player);

			// PrepeareForDB runs before the update, the same order Init uses before inserting.
			colony.PrepeareForDB();
			MM_Server.DataBaseManager.UpdateInTable<NetColony>(DataBaseManager.dbType.COLONIES, colony);

			return birdType;
		}

		public string GetColonyName(int colonyID)
		{
			return Main.colonyNames[(Enumerators.TitlesColorType)colonyID];
		}

		public bool IsPlayerPlayInSomeColonyTournament(NetPlayer player)
		{
			foreach (NetColony colony in _colonies)
			{
				if (colony.IsPlayerPlayInTournaments(player)) return true;
			}
			return false;
		}

		#endregion

		#region Private

		private void RunRound(NetColony colony)
		{
			// One lock covers all colonies, so two colonies due in the same frame calculate their
			// rounds one after the other.
			lock (_calcStart)
			{
				// Read before StartFights, so a failure can tell whether the start time had
				// already been moved.
				DateTime planned = colony.GetRoundStartTime();
				try
				{
					colony.StartFights(DateTime.Now);
				}
				catch (Exception e)
				{
					MM_Server.DebugManager.LogError(colony.name + " round failed: " + e);
					// do not retry the failed round every frame
					if (colony.roundStartTime <= planned) colony.roundStartTime = planned + Main.RoundsWaitTime;
					// Cleared here only when the round failed.
					colony.isFightsStart = false;
				}
			}
		}

		/// <summary>
		/// Tournament.index (what the network carries) → position in NetColony.Tournaments
		/// (they differ once StartFights has removed a tournament).
		/// </summary>
		private static int PositionOf(NetColony colony, int tournIndex)
		{
			// Returns -1 when no tournament has that index; the callers check for it.
			return colony.Tournaments.FindIndex(t => t.index == tournIndex);
		}

		private static List<NetPlayer> GetBots()
		{
			// Bots are the MAIN rows whose isBot column equals 1.
			return MM_Server.DataBaseManager.GetListFromTable<NetPlayer>(DataBaseManager.dbType.MAIN, new string[] { "isBot" }, new object[] { 1 });
		}

		/// <summary>
		/// The bots that fill the tournaments' seats; none ship, so they are made on a first start.
		/// </summary>
		private static void CreateBots()
		{
			int have = GetBots().Count;
			// For example, 100 stored bots means 28 are created; 128 or more means none.
			if (have >= BotsCount) return;

			HashSet<string> ids = new HashSet<string>();
			List<NetPlayer> bots = new List<NetPlayer>();

			while (have + bots.Count < BotsCount)
			{
				string id = MM_Server.DataManager.CreateUniqueID<NetPlayer>(true, DataBaseManager.dbType.MAIN, "uniqID", 7);
				// A repeated id is skipped, so no two bots in this batch share one.
				if (!ids.Add(id)) continue;

				// the bot constructor also adds the id to NetworkManager.IDLock
				NetPlayer bot = new NetPlayer(id, string.Empty, null, null, true);
				MM_Server.DataManager.BotRandomizer(bot);
				MM_Server.DataBaseManager.InsertInTable<NetPlayer>(DataBaseManager.dbType.MAIN, bot);
				bots.Add(bot);
			}

			MM_Server.DebugManager.Log("ColoniesManager: created " + bots.Count + " bots");
		}

		#endregion
	}
}
