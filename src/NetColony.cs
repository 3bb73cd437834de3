/*
 * Keeps one colony's set of knockout tournaments and stores them as a single database row, with
 * the tournament list serialized into a string column. Bots are seeded into the round-1 slots by
 * CheckAndSetupNewTournaments, and a human entrant takes over a bot's slot through
 * InsertHumanPlayerInTournament. StartFights resolves one round of every tournament per call:
 * CalculateFight moves pair winners into the next standings array, and in round 8 the last entrant
 * fights the stored holder. Each player's choice of bird for this colony lives in one of five
 * tourn*BirdType string fields, picked by GetColonyID. PrepeareForDB must run before each colony
 * write, and ParseFromDB must run after a load; most state-changing entry points take _enterLock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CockFighter.Server;
using SQLite;
using Debug = UnityEngine.Debug;
using Random = System.Random;

namespace CockFighter
{
	/// <summary>
	/// One row per colony, keyed by name. The parameterless constructor lets the SQLite mapper
	/// create instances, so loaded rows need ParseFromDB before Tournaments is usable.
	/// </summary>
	public class NetColony
	{
		/// <summary>
		/// The colony name also selects the colony id (0–4) through GetColonyID, and that id picks
		/// which player field, bird slice, hour and minute offset apply.
		/// </summary>
		[PrimaryKey]
		public string name { get; set; }
        
		/// <summary>
		/// The serialized copy of Tournaments that is stored in the database; it matches the list
		/// only right after PrepeareForDB.
		/// </summary>
		public string tournaments { get; set; }
		/// <summary>
		/// Not stored; it is rebuilt from the tournaments string by ParseFromDB.
		/// </summary>
		[Ignore]
		public List<Tournament> Tournaments { get; set; }
		/// <summary>
		/// Set by SetRoundStartTime on construction and load, then moved forward by
		/// Main.RoundsWaitTime at the end of each StartFights.
		/// </summary>
		public DateTime roundStartTime;
		/// <summary>
		/// True only while StartFights is running its loop over tournaments.
		/// </summary>
		public bool isFightsStart;

		/// <summary>
		/// Created lazily because instances built by the parameterless constructor never set _rand.
		/// </summary>
		[Ignore]
		private Random GetRandom { get { if (_rand == null) { _rand = new Random(); } return _rand; } }
		private Random _rand;
		
		/// <summary>
		/// Serializes human entry and exit, bidding, opponent lookup and fight calculation on this
		/// colony; C# lock is reentrant, so nested calls from these methods do not deadlock.
		/// </summary>
		private object _enterLock = new object();
		
		public NetColony()
		{
			
		}
		
		/// <summary>
		/// A new colony starts with no tournaments, so SetRoundStartTime gives only the first-round
		/// time with no per-round offset.
		/// </summary>
		public NetColony(string name)
		{
			this.name = name;
			tournaments = string.Empty;
			
			Tournaments = new List<Tournament>();

			_rand = new Random();
			SetRoundStartTime();
		}

		/// <summary>
		/// Appends a tournament whose holder is a random bot's random bird from this colony's
		/// slice, with empty standings; the caller supplies the group used as Tournament.index. At
		/// least one bot row must exist, or indexing bots[0] after Next(0, 0) throws.
		/// </summary>
		public void CreateTournament(int group)
		{
			Tournament tourn = new Tournament();
			tourn.uniqID = MM_Server.DataManager.CreateUniqueID(false);
            tourn.index = group;

			List<NetPlayer> bots = MM_Server.DataBaseManager.GetListFromTable<NetPlayer>(DataBaseManager.dbType.MAIN, new string[] { "isBot" }, new object[] { 1 });
			int botsIndex = GetRandom.Next(0, bots.Count);
			NetPlayer firstBot = bots[botsIndex];

			List<Bird> deParsedBirds = Parser.DeParse<List<Bird>>(firstBot.birds);
			List<Bird> birdsOfColony = new List<Bird>();

			// Copies four consecutive birds starting at the colony id, e.g. id 2 takes indices 2,
			// 3, 4 and 5, so the bot needs at least id + 4 birds.
			for (int i = GetColonyID(); i < (GetColonyID() + 4); i++)
			{
				birdsOfColony.Add(deParsedBirds[i]);
			}

			List<Bird> tempBirds = new List<Bird>();
			for (int i = 0; i < birdsOfColony.Count; i++)
			{
				if (birdsOfColony[i].isReserved == Enumerators.Reserved.NONE)
				{
					tempBirds.Add(birdsOfColony[i]);
				}
			}

			// The holder bird is drawn from all four birds of the slice.
			int rndBirdIndex = GetRandom.Next(0, birdsOfColony.Count);
			Bird firstBird = birdsOfColony[rndBirdIndex];

			// Serializing and deserializing produces a separate Bird, so later changes to the
			// holder do not alter the bot's own bird list.
			Bird firstTournBird = Parser.DeParse<Bird>(Parser.Parse(firstBird));			
			// SetNullToBird clears fields on this same instance and returns it.
			firstTournBird = SetNullToBird(firstTournBird);

			tourn.holder = new PlayerLight(firstBot.name, firstBot.uniqID, firstTournBird, 0);
			tourn.holderHoldingTime = DateTime.Now;

			// standings[r - 1] holds the entrants of round r: 128 in round 1, halving each round
			// down to 1 in round 8, and that one entrant then fights the holder.
			tourn.standings = new[] { new TournStandingPlayer[128], new TournStandingPlayer[64], new TournStandingPlayer[32], new TournStandingPlayer[16], new TournStandingPlayer[8], new TournStandingPlayer[4], new TournStandingPlayer[2], new TournStandingPlayer[1] };

			Tournaments.Add(tourn);
		}

		/// <summary>
		/// Clears the skill-updating entries and the power controller on the given instance and
		/// returns the same reference.
		/// </summary>
		private Bird SetNullToBird(Bird bird)
		{			
			bird.skillUpdatingSpeed = null;
			bird.skillUpdatingAccuracy = null;
			bird.skillUpdatingEndur = null;
			bird.skillUpdatingPower = null;
			bird.powerControllerNew = null;
			return bird;
		}

		/// <summary>
		/// Puts each bot from the list into a free round-1 slot and records its tournament bird.
		/// With isReplaseAll, every bot gets a newly chosen bird, and because the break leaves only
		/// the slot loop, the bot fills the first free slot of every tournament that still has one.
		/// Without it, bots already entered in this colony reuse their bird and only
		/// Tournaments[tournIndex] is filled.
		/// </summary>
		public void CheckAndSetupNewTournaments(int tournIndex, List<NetPlayer> bots, bool isUpdateNeeded = true, bool isReplaseAll = false)
		{			
			bool isRolled = false;

			if (isReplaseAll)
			{
				MM_Server.DebugManager.Log(name + " SetupNewTournament. ");

				for (int i = 0; i < bots.Count; i++)
				{
					// This already writes the bird type into the bot's field for this colony and
					// reserves the bird, even if no free slot is found below.
					Bird tempBird = InsertBotPlayerInTournament(tournIndex, bots[i]);
					
					for (int k = 0; k < Tournaments.Count; k++)
					{
						for (int j = 0; j < Tournaments[k].standings[0].Length; j++)
						{
							if (Tournaments[k].standings[0][j] == null)
							{
								TournStandingPlayer tempPlayer = new TournStandingPlayer(bots[i].uniqID, bots[i].name, tempBird.birdType, tempBird.win,
									tempBird.lose, tempBird.draw, 1, tempBird.birdLevel, tempBird.speed,
									tempBird.power, tempBird.endur, tempBird.accuracy, tempBird.kos,
									tempBird.program.chanceOFHead, tempBird.program.chanceOfBody,
									tempBird.mainColor, tempBird.secondaryColor, tempBird.skinType,
									tempBird.birdName, tempBird.currentHealth);

								if (tempPlayer == null)
								{
									tempPlayer = new TournStandingPlayer(bots[i].uniqID, bots[i].name, tempBird.birdType, tempBird.win,
									tempBird.lose, tempBird.draw, 1, tempBird.birdLevel, tempBird.speed,
									tempBird.power, tempBird.endur, tempBird.accuracy, tempBird.kos,
									tempBird.program.chanceOFHead, tempBird.program.chanceOfBody,
									tempBird.mainColor, tempBird.secondaryColor, tempBird.skinType,
									tempBird.birdName, tempBird.currentHealth);
								}

								// A failed assignment is logged and the scan goes on to the next
								// slot.
								try
								{
									Tournaments[k].standings[0][j] = tempPlayer;
									break;
								}
								catch (Exception err)
								{
									MM_Server.DebugManager.Log(err.ToString());
									MM_Server.DebugManager.Log(err.ToString());
								}
							}
						}						
					}

					// Any processed bot counts, so an empty bots list is the only case that skips
					// the database write.
					if (!isRolled) { isRolled = true; }
				}
			}
			else
			{
				MM_Server.DebugManager.Log(name + " SetupNewTournament. ");
				
				for (int i = 0; i < bots.Count; i++)
				{
					Bird tempBird = null;

					// A bot counts as entered here when its field for this colony parses as an
					// integer.
					if (IsPlayerPlayInTournaments(bots[i]))
					{
						tempBird = GetTournamentBird(bots[i]);
					}
					else
					{
						tempBird = InsertBotPlayerInTournament(tournIndex, bots[i]);
					}

					// Only the first empty slot is used; when the tournament is full, the bot is
					// not placed.
					for (int j = 0; j < Tournaments[tournIndex].standings[0].Length; j++)
					{
						if (Tournaments[tournIndex].standings[0][j] == null)
						{
							Tournaments[tournIndex].standings[0][j] = new TournStandingPlayer(bots[i].uniqID, bots[i].name, tempBird.birdType, tempBird.win, 
								tempBird.lose, tempBird.draw, 1, tempBird.birdLevel, tempBird.speed, 
								tempBird.power, tempBird.endur, tempBird.accuracy, tempBird.kos, 
								tempBird.program.chanceOFHead, tempBird.program.chanceOfBody, 
								tempBird.mainColor, tempBird.secondaryColor, tempBird.skinType, 
								tempBird.birdName, tempBird.currentHealth);
							break;
						}
					}

					if (!isRolled) { isRolled = true; }
				}
			}


			if (isRolled)
			{
				if (isUpdateNeeded)
				{
					// The colony must be reserialized before the write, or the stored tournaments
					// column would lag behind the list.
					PrepeareForDB();
					MM_Server.DataBaseManager.UpdateListInTable<NetPlayer>(DataBaseManager.dbType.MAIN, bots);
					MM_Server.DataBaseManager.UpdateInTable<NetColony>(DataBaseManager.dbType.COLONIES, this);
				}
			}
		}

		/// <summary>
		/// Returns the Tournament.index of the first tournament whose round-1 entrants include a
		/// bot, and 0 when none does. Every round-1 slot must be filled, since each slot's playerID
		/// is read.
		/// </summary>
		public int GetFreeTournamentIndex()
		{
			int tournIndex = 0;
			for (int i = 0; i < Tournaments.Count; i++)
			{
				List<string> standingIDs = new List<string>();
				for (int j = 0; j < Tournaments[i].standings[0].Length; j++)
				{
					standingIDs.Add(Tournaments[i].standings[0][j].playerID);
				}

				List<NetPlayer> tempPlayers = MM_Server.DataBaseManager.GetPlayersByIDs(standingIDs);
				bool isBotFinded = false;
				for (int j = 0; j < tempPlayers.Count; j++)
				{
					if (tempPlayers[j].isBot)
					{
						tournIndex = Tournaments[i].index;
						isBotFinded = true;
						break;
					}
				}

				if (isBotFinded) { break; }
			}

			return tournIndex;
		}

		/// <summary>
		/// Resolves the current round of each tournament, then saves the colony, schedules the next
		/// round and sends the end-of-fights notice. The loop runs backwards so that RemoveAt(j)
		/// cannot shift tournaments that are not yet visited.
		/// </summary>
		public void StartFights(DateTime serverTime)
		{			
			isFightsStart = true;

			for (int j = Tournaments.Count - 1; j >= 0; j--)
			{
				MM_Server.DebugManager.Log(name + " Tournament: " + Tournaments[j].index + " Start Fights. Round:" + Tournaments[j].round);
				
				DateTime time = DateTime.Now;

				// True once the holder has held the title three times in a row.
				bool isNeedNewTournament = CalculateFight(Tournaments[j]);

				if (isNeedNewTournament)
				{
					// With more than one tournament, the finished one is dropped; the last
					// remaining one is instead reset with a new bot holder.
					if (Tournaments.Count > 1)
					{
						Tournaments.RemoveAt(j);
						continue;
					}
					else
					{
						List<NetPlayer> bots = MM_Server.DataBaseManager.GetListFromTable<NetPlayer>(DataBaseManager.dbType.MAIN, new string[] { "isBot" }, new object[] { 1 });
						int botsIndex = GetRandom.Next(0, bots.Count);
						NetPlayer firstBot = bots[botsIndex];

						List<Bird> deParsedBirds = Parser.DeParse<List<Bird>>(firstBot.birds);
						List<Bird> birdsOfColony = new List<Bird>();

						for (int i = GetColonyID(); i < (GetColonyID() + 4); i++)
						{
							birdsOfColony.Add(deParsedBirds[i]);
						}

						List<Bird> tempBirds = new List<Bird>();
						for (int i = 0; i < birdsOfColony.Count; i++)
						{
							if (birdsOfColony[i].isReserved == Enumerators.Reserved.NONE)
							{
								tempBirds.Add(birdsOfColony[i]);
							}
						}

						int rndBirdIndex = GetRandom.Next(0, birdsOfColony.Count);
						Bird firstBird = birdsOfColony[rndBirdIndex];

						Bird firstTournBird = Parser.DeParse<Bird>(Parser.Parse(firstBird));
						// Unlike CreateTournament, the new holder here starts at full health.
						firstTournBird.currentHealth = firstTournBird.maxHealth;
						firstTournBird = SetNullToBird(firstTournBird);

						Tournaments[j].holder = new PlayerLight(firstBot.name, firstBot.uniqID, firstTournBird, 0);
						Tournaments[j].holderHoldingTime = DateTime.Now;

						Tournaments[j].standings = new[] { new TournStandingPlayer[128], new TournStandingPlayer[64], new TournStandingPlayer[32], new TournStandingPlayer[16], new TournStandingPlayer[8], new TournStandingPlayer[4], new TournStandingPlayer[2], new TournStandingPlayer[1] };

						Tournaments[j].challenger = null;
						Tournaments[j].bidders = null;
						Tournaments[j].round = 1;
						Tournaments[j].isContainHumans = false;

						// Only the tournament at list position 0 is reseeded with bots; the
						// replace-all mode puts every bot into each tournament that has free
						// slots.
						if (j == 0)
						{
							List<NetPlayer> lsitBots = MM_Server.DataBaseManager.GetListFromTable<NetPlayer>(DataBaseManager.dbType.MAIN, new string[] { "isBot" }, new object[] { 1 });
							
							CheckAndSetupNewTournaments(j, lsitBots, true, true);
						}

					}
				}
				else
				{
					// CalculateFight has already advanced round 8 to 9, so a value above 8 means
					// the title fight just finished and the bracket restarts at round 1 with the
					// same holder.
					if (Tournaments[j].round > 8)
					{
						Tournaments[j].standings = new[] { new TournStandingPlayer[128], new TournStandingPlayer[64], new TournStandingPlayer[32], new TournStandingPlayer[16], new TournStandingPlayer[8], new TournStandingPlayer[4], new TournStandingPlayer[2], new TournStandingPlayer[1] };

						Tournaments[j].challenger = null;
						Tournaments[j].bidders = null;
						Tournaments[j].round = 1;
						Tournaments[j].isContainHumans = false;

						if (j == 0)
						{
							List<NetPlayer> bots = MM_Server.DataBaseManager.GetListFromTable<NetPlayer>(DataBaseManager.dbType.MAIN, new string[] { "isBot" }, new object[] { 1 });
							
							CheckAndSetupNewTournaments(j, bots, true, true);
						}
					}						
				}

				DateTime endT = DateTime.Now;
				// Round is logged as round - 1 because CalculateFight has already incremented it.
				MM_Server.DebugManager.Log(name + ". Tournament: " + Tournaments[j].index + ". Round:" + (Tournaments[j].round - 1) + " Fights end! Calculating time, s:" + (endT - time).TotalSeconds);
			}
			
			PrepeareForDB();

			MM_Server.DataBaseManager.UpdateInTable<NetColony>(DataBaseManager.dbType.COLONIES, this);

			// The next round is scheduled by adding the fixed wait to the previous start, not by
			// reading the clock again.
			roundStartTime += Main.RoundsWaitTime;
	
			NetMsg.SendMsg(NetMsg.MsgType.COLONIE_FIGHT_END, name);

			isFightsStart = false;
		}

		/// <summary>
		/// With tournIndex -1, finds the first tournament holding a bid entry that contains uniqID
		/// as a substring of its "id╫bets" text. Otherwise it matches Tournament.index, not list
		/// position. If nothing matches, a random tournament is returned, which needs a non-empty
		/// list.
		/// </summary>
		public Tournament GetTournament(int tournIndex, string uniqID)
		{
			if (tournIndex == -1)
			{
				for (int i = 0; i < Tournaments.Count; i++)
				{
					if (Tournaments[i].bidders != null)
					{
						for (int j = 0; j < Tournaments[i].bidders.Count; j++)
						{
							if (Tournaments[i].bidders[j].Contains(uniqID))
							{
								return Tournaments[i];
							}
						}
					}
				}
			}
			else
			{
				for (int i = 0; i < Tournaments.Count; i++)
				{
					if (Tournaments[i].index == tournIndex) { return Tournaments[i]; }
				}
			}

			return Tournaments[GetRandom.Next(0, Tournaments.Count)];
		}

		/// <summary>
		/// Records the chosen bird type for this colony, reserves the player's first bird of that
		/// type, and then replaces a bot in some tournament's round 1 with the player. The player
		/// must own a bird of birdType, or bird stays null and building the standing entry throws.
		/// A leaver is only reserved and gets null.
		/// </summary>
		public Tournament InsertHumanPlayerInTournament(NetPlayer player, Enumerators.BirdType birdType, bool isLeaver = false)
		{
			lock (_enterLock)
			{
				MM_Server.DebugManager.Log("Player with id: " + player.uniqID + " was enter " + name + " colonie tournament!");
				switch (name)
				{
					case "WESTMORE": player.tourn1BirdType = ((int)(birdType)).ToString(); break;
					case "DONNEGAUL": player.tourn2BirdType = ((int)(birdType)).ToString(); break;
					case "SLIGO": player.tourn3BirdType = ((int)(birdType)).ToString(); break;
					case "NEW CARLO": player.tourn4BirdType = ((int)(birdType)).ToString(); break;
					case "BREAKBEAK": player.tourn5BirdType = ((int)(birdType)).ToString(); break;
				}

				Bird bird = null;
				List<Bird> birds = Parser.DeParse<List<Bird>>(player.birds);
				for (int i = 0; i < birds.Count; i++)
				{
					if (birdType == birds[i].birdType)
					{
						birds[i].isReserved = Enumerators.Reserved.IN_A_TOURNAMENT;
						bird = birds[i];
						bird.isReserved = Enumerators.Reserved.IN_A_TOURNAMENT;
						break;
					}
				}

				// The reservation is written back into the player's serialized bird list; saving
				// the player row is left to the caller.
				player.birds = Parser.Parse(birds);

				if (isLeaver) { return null; }

				bool isTournedRolled = false;
				Tournament enteredTournament = null;

				for (int i = 0; i < Tournaments.Count; i++)
				{
					List<string> standingIDs = new List<string>();
					for (int j = 0; j < Tournaments[i].standings[0].Length; j++)
					{
						standingIDs.Add(Tournaments[i].standings[0][j].playerID);
					}

					// botIndex below is a position in this returned list but is used as a slot
					// index, so this relies on GetPlayersByIDs returning players in slot order.
					List<NetPlayer> players = MM_Server.DataBaseManager.GetPlayersByIDs(standingIDs);

					int botIndex = 0;
					for (int j = 0; j < players.Count; j++)
					{
						if (players[j].isBot)
						{
							botIndex = j;
							isTournedRolled = true;
							break;
						}
					}

					if (isTournedRolled)
					{
						// RemoveBotFromTournament acts only when exactly one tournament exists; it
						// frees the displaced bot's bird and field without writing the bot row
						// here.
						RemoveBotFromTournament(players[botIndex], true);

						Tournaments[i].standings[0][botIndex] = new TournStandingPlayer(player.uniqID, player.name, bird.birdType, bird.win, 
							bird.lose, bird.draw, 1, bird.birdLevel, bird.speed, 
							bird.power, bird.endur, bird.accuracy, bird.kos, 
							bird.program.chanceOFHead, bird.program.chanceOfBody, 
							bird.mainColor, bird.secondaryColor, bird.skinType, 
							bird.birdName, bird.currentHealth);

						Tournaments[i].isContainHumans = true;
						enteredTournament = Tournaments[i];
						break;
					}
				}

				// With no bot slot anywhere, a new tournament is created at the end of the list,
				// filled with bots, and slot 0 is then given to the human.
				if (!isTournedRolled)
				{
					CreateTournament(Tournaments.Count);

					List<NetPlayer> bots = MM_Server.DataBaseManager.GetListFromTable<NetPlayer>(DataBaseManager.dbType.MAIN, new string[] { "isBot" }, new object[] { 1 });

					CheckAndSetupNewTournaments(Tournaments.Count - 1, bots, true);

					RemoveBotFromTournament(bots[0], false);

					Tournaments[Tournaments.Count - 1].standings[0][0] = new TournStandingPlayer(player.uniqID, player.name, bird.birdType, bird.win, 
						bird.lose, bird.draw, 1, bird.birdLevel, bird.speed, 
						bird.power, bird.endur, bird.accuracy, bird.kos, 
						bird.program.chanceOFHead, bird.program.chanceOfBody, 
						bird.mainColor, bird.secondaryColor, bird.skinType, 
						bird.birdName, bird.currentHealth);

					Tournaments[Tournaments.Count - 1].isContainHumans = true;

					MM_Server.DataBaseManager.UpdateListInTable<NetPlayer>(DataBaseManager.dbType.MAIN, bots);
				}

				PrepeareForDB();
				MM_Server.DataBaseManager.UpdateInTable<NetColony>(DataBaseManager.dbType.COLONIES, this);

				// Falls back to the newly created last tournament when no bot slot was replaced.
				return enteredTournament ?? Tournaments[Tournaments.Count - 1];
			}
		}

		/// <summary>
		/// Marks the player's current-round entry as forfeited (isWin -1) and unreserves their
		/// bird; tournamentIndex is a list position. CalculateFight later runs a forfeited bird
		/// with its moves cleared. Returns the standing's bird type, or SmallBird when the player
		/// is not in the current round.
		/// </summary>
		public Enumerators.BirdType ExitHumanPlayerFromTournament(int tournamentIndex, NetPlayer player)
		{
			lock (_enterLock)
			{

				for (int j = 0; j < Tournaments[tournamentIndex].standings[Tournaments[tournamentIndex].round - 1].Length; j++)
				{

					if (string.Equals(Tournaments[tournamentIndex].standings[Tournaments[tournamentIndex].round - 1][j].playerID, player.uniqID))
					{
						Tournaments[tournamentIndex].standings[Tournaments[tournamentIndex].round - 1][j].isWin = -1;

						List<StatsBirdData> stats = new List<StatsBirdData>();
						UnreserveTournamentBird(player, GetTournamentBird(player), Tournaments[tournamentIndex], stats);

						return (Tournaments[tournamentIndex].standings[Tournaments[tournamentIndex].round - 1][j].standBirdType);
					}
				}
				return (Enumerators.BirdType.SmallBird);
			}
		}

		public DateTime GetRoundStartTime() { return roundStartTime; }

		/// <summary>
		/// Stores one bid entry per bidder in the form id╫b0,b1,…; e.g. id "p7" with bid {5, 0, 10}
		/// gives "p7╫5,0,10". An existing entry whose text contains the id is overwritten,
		/// otherwise a new entry is added, and the colony is saved either way.
		/// </summary>
		public void DoBid(int tournamentIndex, string bidderUniqID, int[] bid)
		{
			lock (_enterLock)
			{

				if (Tournaments[tournamentIndex].bidders == null)
				{
					Tournaments[tournamentIndex].bidders = new List<string>();
				}

				string bidderData = bidderUniqID + "╫";

				for (int i = 0; i < bid.Length; i++)
				{
					// Commas go between values only, so the last value has no trailing comma.
					bidderData += i < bid.Length - 1 ? bid[i] + "," : bid[i] + string.Empty;
				}

				for (int i = 0; i < Tournaments[tournamentIndex].bidders.Count; i++)
				{
					if (Tournaments[tournamentIndex].bidders[i].Contains(bidderUniqID))
					{
						Tournaments[tournamentIndex].bidders[i] = bidderData;
						PrepeareForDB();
						MM_Server.DataBaseManager.UpdateInTable<NetColony>(DataBaseManager.dbType.COLONIES, this);

						return;
					}
				}

				Tournaments[tournamentIndex].bidders.Add(bidderData);
				PrepeareForDB();
				MM_Server.DataBaseManager.UpdateInTable<NetColony>(DataBaseManager.dbType.COLONIES, this);
			}

		}

		/// <summary>
		/// Finds the player in the current round and returns the paired opponent with that
		/// opponent's tournament bird. Slots pair as (0,1), (2,3) and so on: slot 5 meets slot 4,
		/// slot 6 meets slot 7. In round 8 the opponent is the holder. Returns null when the player
		/// is not in the current round.
		/// </summary>
		public PlayerLight FindTournamentOpponent(int tournIndex, NetPlayer player)
		{
			lock (_enterLock)
			{
				for (int i = 0; i < Tournaments[tournIndex].standings[(Tournaments[tournIndex].round - 1)].Length; i++)
				{
					if (string.Equals(Tournaments[tournIndex].standings[(Tournaments[tournIndex].round - 1)][i].playerID, player.uniqID))
					{
						if (Tournaments[tournIndex].round < 8)
						{
							if (i % 2 == 0)
							{
								TournStandingPlayer st = Tournaments[tournIndex].standings[(Tournaments[tournIndex].round - 1)][i + 1];
								return new PlayerLight(st.playerName, st.playerID, GetTournamentBird(MM_Server.DataBaseManager.GetPlayerByID(st.playerID)), 0);
							}
							else
							{
								TournStandingPlayer st = Tournaments[tournIndex].standings[(Tournaments[tournIndex].round - 1)][i - 1];
								return new PlayerLight(st.playerName, st.playerID, GetTournamentBird(MM_Server.DataBaseManager.GetPlayerByID(st.playerID)), 0);
							}

						}
						else
						{
							TournStandingPlayer st = Tournaments[tournIndex].standings[(Tournaments[tournIndex].round - 1)][i];

							return new PlayerLight(Tournaments[tournIndex].holder.playerName, Tournaments[tournIndex].holder.uniqID, Tournaments[tournIndex].holder.holdingBirdExemplar, 0);
						}
					}
				}
				return null;
			}
		}

		/// <summary>
		/// True when the player's field for this colony holds an integer; an empty or null field,
		/// or a name outside the switch, gives false.
		/// </summary>
		public bool IsPlayerPlayInTournaments(NetPlayer bot)
		{
			bool isIntPraseSuccess = false;
			int result = -1;

			switch (name)
			{
				case "WESTMORE":
					isIntPraseSuccess = int.TryParse(bot.tourn1BirdType, out result);
					break;
				case "DONNEGAUL":
					isIntPraseSuccess = int.TryParse(bot.tourn2BirdType, out result);
					break;
				case "SLIGO":
					isIntPraseSuccess = int.TryParse(bot.tourn3BirdType, out result);
					break;
				case "NEW CARLO":
					isIntPraseSuccess = int.TryParse(bot.tourn4BirdType, out result);
					break;
				case "BREAKBEAK":
					isIntPraseSuccess = int.TryParse(bot.tourn5BirdType, out result);
					break;

			}

			return isIntPraseSuccess;
		}

		/// <summary>
		/// Maps the five colony names to 0–4; any other name also yields 0.
		/// </summary>
		public int GetColonyID()
		{
			int id = 0;
            switch (name)
			{
				case "WESTMORE":
					id = 0;
					break;
				case "DONNEGAUL":
					id = 1;
					break;
				case "SLIGO":
					id = 2;					
					break;
				case "NEW CARLO":
					id = 3;
					break;
				case "BREAKBEAK":
					id = 4;
					break;
			}

			return id;
		}

		#region COLONEY_CALCULATINGS

		/// <summary>
		/// Must be called before every write of this colony, since only the tournaments string is
		/// stored.
		/// </summary>
		public void PrepeareForDB()
		{
			tournaments = Parser.Parse(Tournaments);
		}

		/// <summary>
		/// Call after loading a row; it restores the list and recomputes roundStartTime from the
		/// current clock.
		/// </summary>
		public void ParseFromDB()
		{
			Tournaments = Parser.DeParse<List<Tournament>>(tournaments);
			SetRoundStartTime();
		}

		/// <summary>
		/// The first round starts at hour 5 + id × 3 and minute id × 10; e.g. id 2 starts at 11:20.
		/// Each round already played in tournament 0 adds one Main.RoundsWaitTime.
		/// </summary>
		private void SetRoundStartTime()
		{
			Func<int, DateTime> GetRoundsStartTime = delegate (int hour) 
			{
				DateTime time = DateTime.Now;
				TimeSpan onMinute = new TimeSpan(0, 1, 0);

				// If the target hour has already passed today, the clock is stepped forward one
				// minute at a time until it reaches that hour tomorrow, so only the date of the
				// stepped value is kept. If the current hour is the target hour or earlier,
				// today's date is used.
				if (time.Hour > hour)
				{
					do
					{
						time += onMinute;
					} while (time.Hour != hour);
				}

				DateTime firstRoundTime = new DateTime(time.Year, time.Month, time.Day, hour, GetColonyID() * 10, 0);

				MM_Server.DebugManager.Log(name + " first round fights will start at:  " + firstRoundTime);

				if (Tournaments.Count > 0)
				{

					// Round 3 means two rounds are done, so two waits are added, e.g. 11:20 plus
					// twice the wait.
					for (int i = 0; i < (Tournaments[0].round - 1); i++)
					{
						MM_Server.DebugManager.Log(i.ToString());
						firstRoundTime += Main.RoundsWaitTime;
					}

					MM_Server.DebugManager.Log(name + " " + Tournaments[0].round + " round fights will start at: " + firstRoundTime);
				}

				return firstRoundTime;
			};

			roundStartTime = GetRoundsStartTime(5 + GetColonyID() * 3);
		}

		/// <summary>
		/// Overload for a PlayerLight holder: loads the player, ignores bots, applies the
		/// final-round prize, and saves the player row.
		/// </summary>
		private void SendLeaverMsg(PlayerLight holder, Tournament tournament)
		{
			NetPlayer player = MM_Server.DataBaseManager.GetPlayerByID(holder.uniqID);
			if (player.isBot) { return; }
			SendLeaverMsg(player, tournament, true);
			MM_Server.DataBaseManager.UpdateInTable<NetPlayer>(DataBaseManager.dbType.MAIN, player);
		}

		/// <summary>
		/// Sends a leaver notice. In the last round it credits Main.TournamentGrandPrize to fc;
		/// otherwise it credits the round's dollar prize at index round - 1, e.g. round 3 uses
		/// TournamentRoundPrizes[2]. Bots get nothing.
		/// </summary>
		private void SendLeaverMsg(NetPlayer player, Tournament tournament, bool isLastRound = false)
		{
			if (player.isBot) { return; }

			SystemNotificationMessage leaverMSG = new SystemNotificationMessage(MM_Server.DataManager.CreateUniqueID<NetChat>(false, DataBaseManager.dbType.MESSAGES, "uniqID"),
							Enumerators.GlobalMessageType.SYSTEM_NOTIFICATION, Enumerators.GlobalMessageStatus.WAITING, DateTime.Now, MM_Server.DataManager.GetMessagesTitles[DataManager.msgTitle.TOURNAMENT_LEAVER], "You passed round " + tournament.round, isLastRound ? "You got " + Main.TournamentGrandPrize + " FC" : "You got " + Main.TournamentRoundPrizes[tournament.round - 1] + " $");

			MM_Server.NetworkManager.AddGlobalMessage(player, leaverMSG, leaverMSG.gmType);

			if (isLastRound)
			{
				player.fc += Main.TournamentGrandPrize;
				NetMsg.SendMsg(NetMsg.MsgType.SET_FC, player, player.fc.ToString());
			}
			else
			{
				player.dollars += Main.TournamentRoundPrizes[tournament.round - 1];
				NetMsg.SendMsg(NetMsg.MsgType.SET_MONEY, player, Parser.Parse(new[] { player.dollars, -1, -1 }));
			}
		}

		/// <summary>
		/// Holder overload: always uses the final-round rules and saves the player afterwards; bots
		/// are skipped.
		/// </summary>
		private void SendResultMsg(PlayerLight holder, BattleProgram program, Tournament tournament, bool isWin)
		{
			NetPlayer player = MM_Server.DataBaseManager.GetPlayerByID(holder.uniqID);
			if (player.isBot) { return; }

			SendResultMsg(player, program, tournament, isWin, true);

			MM_Server.DataBaseManager.UpdateInTable<NetPlayer>(DataBaseManager.dbType.MAIN, player);
		}

		/// <summary>
		/// Prize shown and paid: a final win earns the grand prize, a final loss earns 0, a win in
		/// an earlier round earns TournamentRoundPrizes[round - 1], and a loss earns 0. In earlier
		/// rounds SET_MONEY is sent even after a loss.
		/// </summary>
		private void SendResultMsg(NetPlayer player, BattleProgram program, Tournament tournament, bool isWin, bool isFinalRound = false)
		{
			if (player.isBot) { return; }

			TurnamentRoundResult resultMsg = new TurnamentRoundResult(MM_Server.DataManager.CreateUniqueID<NetChat>(false, DataBaseManager.dbType.MESSAGES, "uniqID"), Enumerators.GlobalMessageType.TURNAMENT_ROUND_RESULT, Enumerators.GlobalMessageStatus.WAITING, DateTime.Now,
				MM_Server.DataManager.GetMessagesTitles[DataManager.msgTitle.TOURNAMENT_ROUND_RESULT], "Round: " + tournament.round + " Results!", 0, program,
				isFinalRound ? isWin ? Main.TournamentGrandPrize : 0 : isWin ? Main.TournamentRoundPrizes[tournament.round - 1] : 0, GetColonyID(), tournament.round, roundStartTime, false);

			MM_Server.NetworkManager.AddGlobalMessage(player, resultMsg, resultMsg.gmType);

			if (isFinalRound)
			{
				if (isWin)
				{
					player.fc += Main.TournamentGrandPrize;
					NetMsg.SendMsg(NetMsg.MsgType.SET_FC, player, player.fc.ToString());
				}
			}
			else
			{
				if (isWin) { player.dollars += Main.TournamentRoundPrizes[tournament.round - 1]; }
				NetMsg.SendMsg(NetMsg.MsgType.SET_MONEY, player, Parser.Parse(new[] { player.dollars, -1, -1 }));
			}
		}

		/// <summary>
		/// Fights the current round of one tournament. In rounds 1–7 each slot pair fights and the
		/// winner goes to the next array; in round 8 the single entrant fights the holder. It then
		/// increments round and returns true when the holder reaches three title holds.
		/// </summary>
		private bool CalculateFight(Tournament tournament)
		{
			lock (_enterLock)
			{
				BattleProgram battleProgram = null;

				Bird bpWinnerBird = null;
				Bird bpLooserBird = null;

				bool isKillTourn = false;

				List<string> roundPlayersIDs = new List<string>();
				// Every slot of the current round must be filled, since each playerID is read.
				for (int i = 0; i < tournament.standings[(tournament.round - 1)].Length; i++)
				{
					roundPlayersIDs.Add(tournament.standings[(tournament.round - 1)][i].playerID);
				}

				if (tournament.round <= 7)
				{
					string winnerID = string.Empty;
					int pairsCounter = 0;
					// Pair (2k, 2k+1) sends its winner to next-round slot k through pairsCounter;
					// e.g. slots 6 and 7 feed slot 3.
					for (int i = 0; i < roundPlayersIDs.Count; i += 2)
					{
						// The work for a pair runs inside LockID for both player ids, the first id
						// wrapping the second.
						MM_Server.NetworkManager.LockID(roundPlayersIDs[i], delegate
						{
							MM_Server.NetworkManager.LockID(roundPlayersIDs[i + 1], delegate
							{
								// players[0] and players[1] are taken to match slots i and i + 1
								// in that order.
								List<NetPlayer> players = MM_Server.DataBaseManager.GetPlayersByIDs(new List<string> { roundPlayersIDs[i], roundPlayersIDs[i + 1] });
								List<List<StatsBirdData>> birdStats = new List<List<StatsBirdData>> { new List<StatsBirdData>(), new List<StatsBirdData>() };

								Bird fBird = GetTournamentBird(players[0]);
								Bird sBird = GetTournamentBird(players[1]);

								List<Move> tempFMoves = null;
								List<Move> tempSMoves = null;
								bool isMoveRemoved = false;

								// A forfeited bird (isWin -1) fights with its moves removed; the
								// moves are saved here and put back after the simulation. The
								// first slot is checked before the second.
								if (tournament.standings[(tournament.round - 1)][i].isWin == -1)
								{
									tempFMoves = new List<Move>();
									tempFMoves.AddRange(fBird.program.moves);
									fBird.program.moves.Clear();
								}
								else if (tournament.standings[(tournament.round - 1)][i + 1].isWin == -1)
								{
									tempSMoves = new List<Move>();
									tempSMoves.AddRange(sBird.program.moves);
									sBird.program.moves.Clear();
								}
								else if (tournament.standings[(tournament.round - 1)][i].isWin == -1 && tournament.standings[(tournament.round - 1)][i + 1].isWin == -1)
								{
									isMoveRemoved = RandomBool();
									if (isMoveRemoved)
									{
										tempFMoves = new List<Move>();
										tempFMoves.AddRange(fBird.program.moves);
										fBird.program.moves.Clear();
									}
									else
									{
										tempSMoves = new List<Move>();
										tempSMoves.AddRange(sBird.program.moves);
										sBird.program.moves.Clear();
									}
								}

								string tournBirdData1 = Parser.Parse(fBird);
								string tournBirdData2 = Parser.Parse(sBird);

								int attempts = 0;

								// Battles are rerun until one is not a draw; from the 100th
								// attempt the constructor gets an extra true argument.
								do
								{
									attempts++;
									battleProgram = attempts < 100 ? new BattleProgram(tournBirdData1, tournBirdData2, GetColonyID()) : new BattleProgram(tournBirdData1, tournBirdData2, GetColonyID(), true);
								} while (battleProgram.draw);

								SetProgramReward(ref battleProgram, tournament.round, false);

								if (tournament.standings[(tournament.round - 1)][i].isWin == -1)
								{
									fBird.program.moves.AddRange(tempFMoves);
								}
								else if (tournament.standings[(tournament.round - 1)][i + 1].isWin == -1)
								{
									sBird.program.moves.AddRange(tempSMoves);
								}
								else if (tournament.standings[(tournament.round - 1)][i].isWin == -1 && tournament.standings[(tournament.round - 1)][i + 1].isWin == -1)
								{
									if (isMoveRemoved)
									{
										fBird.program.moves.AddRange(tempFMoves);
									}
									else
									{
										sBird.program.moves.AddRange(tempSMoves);
									}
								}

								// The winning side is found by comparing the battle's winner name
								// with each bird's owner name.
								if (battleProgram.winer == battleProgram.birdPlayer.ownerName)
								{
									winnerID = roundPlayersIDs[i];
									bpWinnerBird = battleProgram.birdPlayer;
									bpLooserBird = battleProgram.birdOpponent;

									tournament.standings[(tournament.round - 1)][i].isWin = 1;
									tournament.standings[(tournament.round - 1)][i].currentHP = bpWinnerBird.currentHealth;

									tournament.standings[(tournament.round - 1)][i + 1].isWin = 0;
									tournament.standings[(tournament.round - 1)][i + 1].currentHP = bpLooserBird.currentHealth;
								}
								else if (battleProgram.winer == battleProgram.birdOpponent.ownerName)
								{
									winnerID = roundPlayersIDs[i + 1];
									bpWinnerBird = battleProgram.birdOpponent;
									bpLooserBird = battleProgram.birdPlayer;

									tournament.standings[(tournament.round - 1)][i].isWin = 0;
									tournament.standings[(tournament.round - 1)][i].currentHP = bpLooserBird.currentHealth;

									tournament.standings[(tournament.round - 1)][i + 1].isWin = 1;
									tournament.standings[(tournament.round - 1)][i + 1].currentHP = bpWinnerBird.currentHealth;
								}

								MM_Server.NetworkManager.AddSponsorCardReward(players[0], battleProgram, birdStats[0], true);

								MM_Server.NetworkManager.AddSponsorCardReward(players[1], battleProgram, birdStats[1], true);

								// The winner enters the next round at maxHealth, not at the health
								// left after this fight.
								tournament.standings[(tournament.round)][pairsCounter] = new TournStandingPlayer(winnerID, bpWinnerBird.ownerName, bpWinnerBird.birdType, bpWinnerBird.win,
									bpWinnerBird.lose, bpWinnerBird.draw, 1, bpWinnerBird.birdLevel, bpWinnerBird.speed,
									bpWinnerBird.power, bpWinnerBird.endur, bpWinnerBird.accuracy, bpWinnerBird.kos,
									bpWinnerBird.program.chanceOFHead, bpWinnerBird.program.chanceOfBody,
									bpWinnerBird.mainColor, bpWinnerBird.secondaryColor, bpWinnerBird.skinType,
									bpWinnerBird.birdName, bpWinnerBird.maxHealth);

								// j = 0 and 1 cover slots i and i + 1, which match players[0] and
								// players[1].
								for (int j = 0; j <= 1; j++)
								{
									if (tournament.standings[(tournament.round - 1)][i + j].isWin == 1)
									{
										Bird tournBird = MM_Server.NetworkManager.SetWinnerStats(players[j], bpWinnerBird, battleProgram, birdStats[j], false, false);						
																
										UpdateTournamentBird(players[j], tournBird, birdStats[j]);

										SendResultMsg(players[j], battleProgram, tournament, true);

										// The round-7 winner is the one who fights the holder
										// next, so it is stored as challenger with its stripped
										// bird.
										if (tournament.round == 7)
										{
											Bird bird = SetNullToBird(tournBird);

											tournament.challenger = new PlayerLight(players[j].name, players[j].uniqID, bird, 0);
										}
									}
									else if (tournament.standings[(tournament.round - 1)][i + j].isWin == 0)
									{
										Bird tournBird = MM_Server.NetworkManager.SetLooserStats(players[j], bpLooserBird, battleProgram, birdStats[j], true, true);

										// A loser's bird is freed and its field for this colony is
										// cleared, which ends its entry here.
										UnreserveTournamentBird(players[j], tournBird, tournament, birdStats[j]);

										SendResultMsg(players[j], battleProgram, tournament, false);
									}
								}

								MM_Server.DataBaseManager.UpdateListInTable<NetPlayer>(DataBaseManager.dbType.MAIN, players);

								pairsCounter++;
							});
						});

					}					
				}
				else if (tournament.round == 8)
				{
					MM_Server.NetworkManager.LockID(roundPlayersIDs[0], delegate
					{
						MM_Server.NetworkManager.LockID(tournament.holder.uniqID, delegate
						{
							NetPlayer player2 = MM_Server.DataBaseManager.GetPlayerByID(roundPlayersIDs[0]);
							PlayerLight winner = tournament.holder;

							List<StatsBirdData> stats2 = new List<StatsBirdData>();
							List<StatsBirdData> statsWinner = new List<StatsBirdData>();

							Bird fBird = GetTournamentBird(player2);
							List<Move> tempFMoves = null;
							if (tournament.standings[(tournament.round - 1)][0].isWin == -1)
							{
								tempFMoves = new List<Move>();
								tempFMoves.AddRange(fBird.program.moves);
								fBird.program.moves.Clear();
							}

							string tournBirdData1 = Parser.Parse(fBird);
							string winBirdData = Parser.Parse(winner.holdingBirdExemplar);

							int attempts = 0;

							do
							{
								attempts++;
								battleProgram = attempts < 100 ? new BattleProgram(tournBirdData1, winBirdData, GetColonyID()) : new BattleProgram(tournBirdData1, winBirdData, GetColonyID(), true);
							} while (battleProgram.draw);

							SetProgramReward(ref battleProgram, tournament.round, true);

							if (tournament.standings[(tournament.round - 1)][0].isWin == -1)
							{
								fBird.program.moves.AddRange(tempFMoves);
							}

							// When the tournament has no humans, other tournaments exist and
							// nobody has bid, the holder keeps the title whatever the battle
							// result. Only win and loss counts are bumped, and the challenger's
							// bird is unreserved.
							if (!tournament.isContainHumans && (Tournaments.Count > 1 && (tournament.bidders == null || tournament.bidders.Count <= 0)))
							{
								winner.holdingBirdExemplar.win++;
								fBird.lose++;

								Bird bird = SetNullToBird(winner.holdingBirdExemplar);

								tournament.holder = new PlayerLight(winner.playerName, winner.uniqID, bird, 0);

								MM_Server.DebugManager.Log("Colony " + name + " Champion retained his title!! ");

								tournament.holderCounter += 1;

								UnreserveTournamentBird(player2, fBird, tournament, stats2);
							}
							else if (battleProgram.winer == battleProgram.birdPlayer.ownerName)
							{
								bpWinnerBird = battleProgram.birdPlayer;
								bpLooserBird = battleProgram.birdOpponent;

								tournament.standings[(tournament.round - 1)][0].isWin = 1;

								Bird tournBird = MM_Server.NetworkManager.SetWinnerStats(player2, bpWinnerBird, battleProgram, stats2, true, true);
								
								UnreserveTournamentBird(player2, tournBird, tournament, stats2);

								SendResultMsg(player2, battleProgram, tournament, true, true);

								winner.holdingBirdExemplar.UpdateStats(bpLooserBird, battleProgram);
								winner.holdingBirdExemplar.currentHealth = bpLooserBird.currentHealth;
								winner.holdingBirdExemplar.currentPower = bpLooserBird.currentPower;

								SendResultMsg(winner, battleProgram, tournament, false);

								tournBird = SetNullToBird(tournBird);
								tournament.holder = new PlayerLight(player2.name, player2.uniqID, tournBird, 0);
								tournament.holder.holdingBirdExemplar.currentHealth = tournament.holder.holdingBirdExemplar.maxHealth;
								tournament.holder.holdingBirdExemplar.currentPower = tournament.holder.holdingBirdExemplar.power;

								tournament.holderCounter = 1;
								tournament.holderHoldingTime = DateTime.Now;

								MM_Server.DebugManager.Log("Colony " + name + " got new Champ!!! " + player2.name + "__" + player2.uniqID);
							}
							else if (battleProgram.winer == battleProgram.birdOpponent.ownerName)
							{
								bpWinnerBird = battleProgram.birdOpponent;
								bpLooserBird = battleProgram.birdPlayer;

								tournament.standings[(tournament.round - 1)][0].isWin = 0;

								Bird tournBird = MM_Server.NetworkManager.SetLooserStats(player2, bpLooserBird, battleProgram, stats2, true, true);

								UnreserveTournamentBird(player2, tournBird, tournament, stats2);

								SendResultMsg(player2, battleProgram, tournament, false, true);

								winner.holdingBirdExemplar.UpdateStats(bpWinnerBird, battleProgram);
								winner.holdingBirdExemplar.currentHealth = bpWinnerBird.maxHealth;
								winner.holdingBirdExemplar.currentPower = bpWinnerBird.power;

								SendResultMsg(winner, battleProgram, tournament, true);

								tournament.holderCounter += 1;
								
								MM_Server.DebugManager.Log("Colony " + name + " Champion retained his title!! ");
							}

							AddCashToBidders(tournament, battleProgram);

							// On the third hold the tournament is marked finished; StartFights
							// then removes or resets it.
							if (tournament.holderCounter == 3)
							{
								isKillTourn = true;
								tournament.holderHoldingTime = new DateTime();
							}

							MM_Server.DataBaseManager.UpdateInTable<NetPlayer>(DataBaseManager.dbType.MAIN, player2);
						});
					});
				}

				// Round advances after every call, including round 8, which becomes 9 and is
				// handled by StartFights.
				tournament.round += 1;
				return isKillTourn;
			}
		}

		/// <summary>
		/// Chooses a random unreserved bird from this colony's four-bird slice, or any of the four
		/// when all are reserved. It records the type in the bot's field and, through
		/// BirdGlobalUpdate, sets it to full health and power and marks it reserved. Returns a
		/// separate copy of that bird.
		/// </summary>
		private Bird InsertBotPlayerInTournament(int tournIndex, NetPlayer bot)
		{
			List<Bird> deParsedBirds = Parser.DeParse<List<Bird>>(bot.birds);
			List<Bird> birdsOfColony = new List<Bird>();

			for (int i = GetColonyID(); i < (GetColonyID() + 4); i++)
			{
				birdsOfColony.Add(deParsedBirds[i]);
			}

			List<Bird> tempBirds = new List<Bird>();
			for (int i = 0; i < birdsOfColony.Count; i++)
			{
				if (birdsOfColony[i].isReserved == Enumerators.Reserved.NONE)
				{
					tempBirds.Add(birdsOfColony[i]);
				}
			}

			// The range follows whichever list is used; e.g. 3 free birds give Next(0, 3), which
			// yields 0–2.
			int rndBirdIndex = GetRandom.Next(0, tempBirds.Count > 0 ? tempBirds.Count : birdsOfColony.Count);
			Bird tempBird = tempBirds.Count > 0 ? tempBirds[rndBirdIndex] : birdsOfColony[rndBirdIndex];

			Bird tournBird = Parser.DeParse<Bird>(Parser.Parse(tempBird));

			switch (GetColonyID())
			{
				case 0:
					bot.tourn1BirdType = ((int)(tournBird.birdType)).ToString();
					break;
				case 1:
					bot.tourn2BirdType = ((int)(tournBird.birdType)).ToString();
					break;
				case 2:
					bot.tourn3BirdType = ((int)(tournBird.birdType)).ToString();
					break;
				case 3:
					bot.tourn4BirdType = ((int)(tournBird.birdType)).ToString();
					break;
				case 4:
					bot.tourn5BirdType = ((int)(tournBird.birdType)).ToString();
					break;
			}

			MM_Server.NetworkManager.BirdGlobalUpdate(ref bot, tournBird, null, delegate
			{
				tournBird.currentHealth = tournBird.maxHealth;
				tournBird.currentPower = tournBird.power;
				tournBird.isReserved = Enumerators.Reserved.IN_A_TOURNAMENT;
			});

			return tournBird;
		}
		/// <summary>
		/// Ends a player's entry in this colony. Humans are always released; bots only in the
		/// tournament whose index is 0. A bot with no entry left in any colony is reshuffled before
		/// round 4 and has its bird unreserved from round 4 on; otherwise the bird is unreserved
		/// and a reservation-change stat is recorded.
		/// </summary>
		private void UnreserveTournamentBird(NetPlayer player, Bird updatedBird, Tournament tournament, List<StatsBirdData> stats)
		{
			if (!player.isBot || (player.isBot && tournament.index == 0))
			{
				switch (GetColonyID())
				{
					case 0:
						player.tourn1BirdType = string.Empty;
						break;
					case 1:
						player.tourn2BirdType = string.Empty;
						break;
					case 2:
						player.tourn3BirdType = string.Empty;
						break;
					case 3:
						player.tourn4BirdType = string.Empty;
						break;
					case 4:
						player.tourn5BirdType = string.Empty;
						break;
				}

				if (player.isBot && !MM_Server.ColoniesManager.IsPlayerPlayInSomeColonyTournament(player))
				{
					if (tournament.round < 4)
					{
						MM_Server.DataManager.BotRandomizer(player);
					}
					else
					{
						MM_Server.NetworkManager.BirdGlobalUpdate(ref player, updatedBird, null, delegate
						{
							updatedBird.isReserved = Enumerators.Reserved.NONE;
						});
					}

				}
				else
				{
					MM_Server.NetworkManager.BirdGlobalUpdate(ref player, updatedBird, stats, delegate
					{
						stats.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_BIRD_RESERV, 0));
						updatedBird.isReserved = Enumerators.Reserved.NONE;
					});
				}
			}
		}

		/// <summary>
		/// Works only when the colony has exactly one tournament and the bot has an entry here. It
		/// clears the entry, unreserves the first bird of the stored type, and reshuffles the bot
		/// once it no longer plays in this colony, which holds after the clear.
		/// </summary>
		private void RemoveBotFromTournament(NetPlayer bot, bool isUpdateNeeded = true)
		{
			if (Tournaments.Count != 1) { return; }
			string birdType = null;
			switch (GetColonyID())
			{
				case 0:
					birdType = bot.tourn1BirdType;
					break;
				case 1:
					birdType = bot.tourn2BirdType;
					break;
				case 2:
					birdType = bot.tourn3BirdType;
					break;
				case 3:
					birdType = bot.tourn4BirdType;
					break;
				case 4:
					birdType = bot.tourn5BirdType;
					break;
			}

			if (string.IsNullOrEmpty(birdType)) { return; }
			switch (GetColonyID())
			{
				case 0:
					bot.tourn1BirdType = string.Empty;
					break;
				case 1:
					bot.tourn2BirdType = string.Empty;
					break;
				case 2:
					bot.tourn3BirdType = string.Empty;
					break;
				case 3:
					bot.tourn4BirdType = string.Empty;
					break;
				case 4:
					bot.tourn5BirdType = string.Empty;
					break;
			}

			// The field holds the enum's integer as text, and Enum.Parse accepts such numeric
			// strings.
			Enumerators.BirdType bType = (Enumerators.BirdType)Enum.Parse(typeof(Enumerators.BirdType), birdType);

			List<Bird> birds = Parser.DeParse<List<Bird>>(bot.birds);
			for (int i = 0; i < birds.Count; i++)
			{
				if (bType == birds[i].birdType)
				{
					birds[i].isReserved = Enumerators.Reserved.NONE;
					break;
				}
			}

			bot.birds = Parser.Parse(birds);

			if (!IsPlayerPlayInTournaments(bot))
			{
				MM_Server.DataManager.BotRandomizer(bot);
			}

			if (isUpdateNeeded)
			{
				MM_Server.DataBaseManager.UpdateInTable<NetPlayer>(DataBaseManager.dbType.MAIN, bot);
			}
		}

		/// <summary>
		/// Reads the bird type stored for this colony and fetches the player's bird of that type.
		/// int.TryParse writes 0 on failure, so an empty field yields BirdType value 0.
		/// </summary>
		private Bird GetTournamentBird(NetPlayer player)
		{
			int birdTournType = -1;
			switch (GetColonyID())
			{
				case 0:
					int.TryParse(player.tourn1BirdType, out birdTournType);
					break;
				case 1:
					int.TryParse(player.tourn2BirdType, out birdTournType);
					break;
				case 2:
					int.TryParse(player.tourn3BirdType, out birdTournType);
					break;
				case 3:
					int.TryParse(player.tourn4BirdType, out birdTournType);
					break;
				case 4:
					int.TryParse(player.tourn5BirdType, out birdTournType);
					break;
			}


			return MM_Server.NetworkManager.GetPlayerBirdByType(player, (Enumerators.BirdType)birdTournType);
		}

		private void UpdateTournamentBird(NetPlayer player, Bird tournBird, List<StatsBirdData> stats)
		{
			MM_Server.NetworkManager.BirdGlobalUpdate(ref player, tournBird, stats);
		}

		/// <summary>
		/// Parses each "id╫bets" entry into 12 bet slots, where missing or empty values count as 0
		/// and a non-numeric value makes Int32.Parse throw. Each bidder then gets a wager-result
		/// message built from the battle, and the bidders are saved. bidderBets[i] is paired with
		/// players[i], so this relies on the lookup keeping the order of the ids.
		/// </summary>
		private void AddCashToBidders(Tournament tournament, BattleProgram battleProgram)
		{
			if (tournament.bidders == null || tournament.bidders.Count <= 0) { return; }

			List<string> bidderIDs = new List<string>();
			List<int[]> bidderBets = new List<int[]>();
			for (int i = 0; i < tournament.bidders.Count; i++)
			{
				string[] bidData = tournament.bidders[i].Split('╫');
				string bidderID = bidData[0];
				bidderIDs.Add(bidderID);
				string[] bidStr = bidData[1].Split(',');
				int[] betCats = new int[12];
				for (int j = 0; j < bidStr.Length && j < betCats.Length; j++)
				{
					if (string.IsNullOrEmpty(bidStr[j]))
					{
						betCats[j] = 0;
					}
					else
					{
						betCats[j] = Int32.Parse(bidStr[j]);
					}
				}

				bidderBets.Add(betCats);
			}

			List<NetPlayer> players = MM_Server.DataBaseManager.GetPlayersByIDs(bidderIDs);
			for (int i = 0; i < players.Count; i++)
			{
				NetPlayer tempPlayer = players[i];

				TournamentWagerResultMessage wagerTournDone = new TournamentWagerResultMessage(MM_Server.DataManager.CreateUniqueID<NetChat>(false, DataBaseManager.dbType.MESSAGES, "uniqID"),
					Enumerators.GlobalMessageType.TOURNAMENT_WAGER_RESULT, Enumerators.GlobalMessageStatus.WAITING, DateTime.Now, MM_Server.DataManager.GetMessagesTitles[DataManager.msgTitle.COLONY_CHAMPIONSHIP_TITLE_FIGHT_WAGERS], "Wager Results!",
					battleProgram, bidderBets[i]);

				MM_Server.NetworkManager.AddGlobalMessage(tempPlayer, wagerTournDone, wagerTournDone.gmType);
			}

			MM_Server.DataBaseManager.UpdateListInTable<NetPlayer>(DataBaseManager.dbType.MAIN, players);
		}

		/// <summary>
		/// Next(0, 2) returns 0 or 1, giving an even chance of each result.
		/// </summary>
		private bool RandomBool()
		{
			int result = GetRandom.Next(0, 2);
			return result == 0 ? false : true;
		}

		/// <summary>
		/// Attaches the tournament reward to the battle: the grand prize in the final, otherwise
		/// the prize at index round - 1, with the winner's power, or 0 when the winner matches
		/// neither owner.
		/// </summary>
		private void SetProgramReward(ref BattleProgram battleProg, int round, bool isFinalRound)
		{
			int winnerPower = 0;

			if (string.Equals(battleProg.winer, battleProg.birdPlayer.ownerName))
			{
				winnerPower = battleProg.birdPlayer.power;
			}
			else if (string.Equals(battleProg.winer, battleProg.birdOpponent.ownerName))
			{
				winnerPower = battleProg.birdOpponent.power;
			}

			if (isFinalRound)
			{
				battleProg.SetRewardData(Main.TournamentGrandPrize, 0, winnerPower, null, GetColonyID(), -1, Enumerators.BattleType.TURNAMENT);
			}
			else
			{
				battleProg.SetRewardData(Main.TournamentRoundPrizes[round - 1], 0, winnerPower, null, GetColonyID(), -1, Enumerators.BattleType.TURNAMENT);
			}
		}

		#endregion

		/// <summary>
		/// The tournaments text shown is the last serialized form, current only after
		/// PrepeareForDB.
		/// </summary>
		public override string ToString() { return "NetColony:\n name: " + name + "\n tournaments: " + tournaments + "\n______________"; }
    }
}
