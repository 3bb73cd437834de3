/*
 * Supplies server-side game data: fixed message titles, a default fight program list, random bot
 * players and bird stats, opponent lookup and unique ID generation. Opponent search reads
 * potential opponents from the database within ±25% of an overall rating. Any gap is filled with
 * bots from GenerateBotByOverall, which builds on GetBirdByIndex and SetBirdLvlAndStats. One
 * shared System.Random drives every random choice. Update, called each frame, counts time and
 * periodically starts a background pass in which a generated bot challenges player-held colony
 * titles, and the outcome is applied, reported and saved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Threading;

namespace CockFighter.Server{
	public class DataManager : IDataManager, IService {
 		#region Variables
		/// <summary>
		/// Keys for the display strings built in the constructor; each of the ten members gets an
		/// entry there, so indexing GetMessagesTitles with any of them succeeds.
		/// </summary>
		public enum msgTitle{
			INVITE_A_FIGHT_CHALLENGE,
			INVITE_A_FIGHT_RESULTS,
			FIGHT_PROGRAMM_RECIEVED,
			FRIENDSHIP_REQUEST,
			DIRECT_MESSAGE_TITLE,
			TOURNAMENT_LEAVER,
			TOURNAMENT_ROUND_RESULT,
			COLONY_CHAMPIONSHIP_TITLE_CHALLENGED,
			COLONY_SPONSORSHIP_TITLE_CHALLENGED,
			COLONY_CHAMPIONSHIP_TITLE_FIGHT_WAGERS
		}

		private List<FightProgramm> _defaultFightPrograms;
		private Dictionary<msgTitle, string> _titleInfo;
		/// <summary>
		/// Shared by all random generation in this class, including the calls made from the
		/// background pass in RunBotsInviders.
		/// </summary>
		private System.Random _random;

		/// <summary>
		/// Seconds accumulated since the last bot pass, compared in Update against
		/// _botInvidersTimeSpan.
		/// </summary>
		private float _botInvidersTimer;
		private float _botInvidersTimeSpan;
		#endregion

		#region Encapsulated properties
		public List<FightProgramm> GetDefaultsProgramms {
			get {
				return _defaultFightPrograms;
			}
		}
		public Dictionary<msgTitle, string> GetMessagesTitles{
			get{
				return _titleInfo;
			}
		}
		/// <summary>
		/// Return a quoted JSON property name followed by its colon, matching text such as
		/// "birdType":5 in serialized data.
		/// </summary>
		public string GetBirdTypeSearch{
			get{
				return "\"birdType\":";
			}
		}
		public string GetProgramNameSearch{
			get{
				return "\"fpName\":";
			}
		}
		#endregion

		#region Public methods
		public DataManager(){
			_defaultFightPrograms = new List<FightProgramm>(){ new FightProgramm().FirstProg(), };
			Dictionary<msgTitle, string> tempDict = new Dictionary<msgTitle, string>();
			tempDict.Add(msgTitle.INVITE_A_FIGHT_CHALLENGE, "INVITE-A-FIGHT CHALLENGE");
			tempDict.Add(msgTitle.INVITE_A_FIGHT_RESULTS, "INVITE-A-FIGHT RESULTS");
			tempDict.Add(msgTitle.FIGHT_PROGRAMM_RECIEVED, "FIGHT PROGRAM RECEIVED");
			tempDict.Add(msgTitle.FRIENDSHIP_REQUEST, "FRIEND REQUEST");
			tempDict.Add(msgTitle.DIRECT_MESSAGE_TITLE, "YOU GOT MESSAGE FROM");
			tempDict.Add(msgTitle.TOURNAMENT_LEAVER, "YOU'R OPPONENT LEAVE TOURNAMENT");
			tempDict.Add(msgTitle.TOURNAMENT_ROUND_RESULT, "TOURNAMENT ROUND END");
			tempDict.Add(msgTitle.COLONY_CHAMPIONSHIP_TITLE_CHALLENGED, "COLONY CHAMPIONSHIP TITLE CHALLENGED");
			tempDict.Add(msgTitle.COLONY_SPONSORSHIP_TITLE_CHALLENGED, "COLONY SPONSORSHIP TITLE CHALLENGED");
			tempDict.Add(msgTitle.COLONY_CHAMPIONSHIP_TITLE_FIGHT_WAGERS, "CHAMPIONSHIP TITLE FIGHT");

			_titleInfo = tempDict;

			_random = new System.Random();

			// The first bot pass fires after one hour; later gaps are redrawn in Update.
			_botInvidersTimeSpan = 3600f;//1 hour
		}
		public void Init(){

		}
		public void Update(){
			// Time.deltaTime keeps this frame-rate independent; any excess beyond the span is
			// dropped when the timer resets to 0.
			_botInvidersTimer += Time.deltaTime;
			if(_botInvidersTimer >= _botInvidersTimeSpan){
				_botInvidersTimer = 0;
				// Random.Next excludes its upper bound, so the next gap is 6 to 11 whole hours
				// (21600 to 39600 seconds).
				_botInvidersTimeSpan = 3600 * _random.Next(6, 12);
				RunBotsInviders();
			}
		}
		public void FixedUpdate(){

		}
		/// <summary>
		/// Turns a NetPlayer into a bot. It gets a random name not yet present in the MAIN
		/// database's name column and eight birds, one for each type index 0 to 7 in order, each
		/// leveled against an overall target.
		/// </summary>
		public void BotRandomizer(NetPlayer bot){
			IEnumerable<string> tempNames;
			// Repeats the draw until the database has no player with that name.
			do{
				tempNames = Main.botNames.Shuffle().Take(1).ToList();
			}while(MM_Server.DataBaseManager.IsTableContain<NetPlayer>(DataBaseManager.dbType.MAIN, "name", tempNames.First()));

			string name = tempNames.ToList()[0];

			bot.name = name;
			List<Bird> birds = new List<Bird>();
			for(int i = 0; i < 8; i++){
				// getRange is false, so index i is used directly and the birds come out in type
				// order.
				Bird tempBird = GetBirdByIndex(i, false, false);
				// Upper bound is exclusive, so the target is 200 to 385.
				int overallValue = _random.Next(200, 386);
				SetBirdLvlAndStats (ref tempBird, overallValue, name);
				birds.Add(tempBird);
			}
			// The bird list is stored in the form produced by Parser.Parse.
			bot.birds = Parser.Parse<List<Bird>>(birds);
		}
		/// <summary>
		/// Builds a PlayerLight bot with a random name from Main.botNames (names can repeat; uniqID
		/// stays empty). It holds one bird of a random type index below birdsLimitsID, leveled
		/// against a jittered overallValue.
		/// </summary>
		public PlayerLight GenerateBotByOverall(int overallValue, int birdsLimitsID, bool isFirstCol = false){
			PlayerLight bot = new PlayerLight(){
				playerName = Main.botNames[_random.Next(0, Main.botNames.Count)],
				uniqID = string.Empty,
				holdingBirdExemplar = GetBirdByIndex(birdsLimitsID, true, isFirstCol),
			};
			// Jitters the target by -25% to +24%: overallValue 200 with a draw of -10 gives 200 +
			// round(-20) = 180.
			int randOverall = overallValue + Mathf.RoundToInt(overallValue * (_random.Next(-25, 25) / 100f));
			SetBirdLvlAndStats(ref bot.holdingBirdExemplar, randOverall, bot.playerName);
			// Wager is 0 to 9.
			bot.wager = _random.Next(0, 10);
			return bot;
		}
		/// <summary>
		/// Returns five priority groups, keys 0 to 4, each used as the colony index, with ten slots
		/// apiece. Slots 0 to 4 take the first database candidate for that colony and title whose
		/// bird lies within ±25% of the player's topOverall. Every slot still null, including all
		/// of slots 5 to 9, then gets a generated bot.
		/// </summary>
		public Dictionary<int, List<PlayerLight>> FindOpponentsByOverall(NetPlayer player){
			Dictionary<int, List<PlayerLight>> opponentsByPriority = new Dictionary<int, List<PlayerLight>>();
			for(int i = 0; i < 5; i++){
				opponentsByPriority.Add(i, new List<PlayerLight>());
				for(int j = 0; j < 10; j++){
					opponentsByPriority[i].Add(null);
				}
			}

			int overall = player.topOverall;
			// Integer math truncates: topOverall 30 gives flux 7 and a band of 23 to 37, and
			// topOverall 200 gives 150 to 250.
			int fluxOverall = overall * 25 / 100;

			int minOverall = overall - fluxOverall;
			int maxOverall = overall + fluxOverall;

			for (int i = 0; i < opponentsByPriority.Count; i++) {
				for(int j = 0; j < opponentsByPriority[i].Count; j++){
					// Only title slots 0 to 4 are looked up; slots 5 to 9 stay null for the bot
					// pass below.
					if(j < 5){
						var colonyOpp = MM_Server.DataBaseManager.GetPotentialOpponents(i, j);
						if(colonyOpp != null){
							for(int p = 0; p < colonyOpp.Count; p++){
								if(colonyOpp[p].holdingBirdExemplar.overallRating >= minOverall && colonyOpp[p].holdingBirdExemplar.overallRating <= maxOverall){
									opponentsByPriority[i][j] = colonyOpp[p];
									// The first candidate inside the band wins and the rest of the
									// list is ignored.
									break;
								}
							}
						}
					}
				}
			}
			for(int i = 0; i < opponentsByPriority.Count; i++){
				for(int j = 0; j < opponentsByPriority[i].Count; j++){
					if(opponentsByPriority[i][j] == null){
						PlayerLight opp;
						// Colony 0 slots 5 to 9 get birds built with isFirstCol set.
						if(i == 0 && j > 4){
							// A limit of i + 3 allows bird indices 0 to i + 2, so colony 0 gets
							// only the three basic birds and colony 4 can reach the fourth boss.
							opp = GenerateBotByOverall(player.topOverall, i + 3, true);
						} else {
							opp = GenerateBotByOverall(player.topOverall, i + 3);
						};
						// Stores a new PlayerLight built from the bot's fields, not the bot object
						// itself.
						opponentsByPriority [i][j] = new PlayerLight (opp.playerName, opp.uniqID, opp.holdingBirdExemplar, opp.wager);
					}
				}
			}
			return opponentsByPriority;
		}
		/// <summary>
		/// Single-slot form of the search above. It returns the first potential opponent for
		/// colonyID and titleID inside the ±25% band, skipping any whose uniqID equals
		/// oldOpponent's. Failing that, it returns a bot with bird indices below colonyID + 3, and
		/// a titleID of 5 or more always yields a bot.
		/// </summary>
		public PlayerLight FindOpponentByOverall(int overall, int colonyID, int titleID, PlayerLight oldOpponent = null){
			int fluxOverall = overall * 25 / 100;
			
			int minOverall = overall - fluxOverall;
			int maxOverall = overall + fluxOverall;

			if(titleID < 5){
				var colonyOpp = MM_Server.DataBaseManager.GetPotentialOpponents(colonyID, titleID);
				if(colonyOpp != null){
					for(int p = 0; p < colonyOpp.Count; p++){
						if(oldOpponent == null){
							if(colonyOpp[p].holdingBirdExemplar.overallRating >= minOverall && colonyOpp[p].holdingBirdExemplar.overallRating <= maxOverall){
								return colonyOpp[p];
							}
						}else if(colonyOpp[p].holdingBirdExemplar.overallRating >= minOverall && colonyOpp[p].holdingBirdExemplar.overallRating <= maxOverall && !string.Equals(colonyOpp[p].uniqID, oldOpponent.uniqID)){
							return colonyOpp[p];
						}
					}
				}
			}
			return GenerateBotByOverall(overall, colonyID + 3);
		}
		/// <summary>
		/// Generates a random ID and retries until idField in T's table of the given database lacks
		/// it. When lenght is positive, it must also still have exactly lenght characters after
		/// filtering.
		/// </summary>
		public string CreateUniqueID<T>(bool isLowerCase, DataBaseManager.dbType dbType, string idField, int lenght = 0) where T : new() {
			while(true){
				var guid = Guid.NewGuid();
				// A 16-byte GUID encodes to 24 Base64 characters, so lenght must not exceed 24 or
				// Remove throws.
				string id = Convert.ToBase64String(guid.ToByteArray());
				if(lenght > 0){
					// Truncation comes before filtering, so removed characters can drop the ID
					// below lenght: lenght 8 with one '0' removed leaves 7 and forces another try.
					id = id.Remove(lenght);
				}
				if(isLowerCase){
					id = id.ToLower();
				}
				foreach(char ch in Main.deprecatedChars){//Проверка на наличие в идентификаторе запрещённых символов
					if(id.Contains(ch)){
						id = id.Replace(ch.ToString(), string.Empty);
					}
				}
				foreach(char ch in "0Oo"){//Небольшая проверка чтобы не смущать игроков
					if(id.Contains(ch)){
						id = id.Replace(ch.ToString(), string.Empty);
					}
				}
				if(MM_Server.DataBaseManager.IsTableContain<T>(dbType, idField, id)){//Если такой идентификатор уже есть - перегененируем
					continue;
				} else if(lenght > 0 && id.Length < lenght){
					continue;//Если генерация после всех символов не даёт нужный лимит - перегененируем
				}
				MM_Server.DebugManager.Log("Create new uniq ID: " + id);
				return id;
			}
		}
		/// <summary>
		/// Same generation as above, but collisions are checked against the ids list; a null list
		/// skips that check and only the length rule applies.
		/// </summary>
		public string CreateUniqueID(bool isLowerCase, List<string> ids, int lenght = 0){
			while(true){
				var guid = Guid.NewGuid();
				string id = Convert.ToBase64String(guid.ToByteArray());
				if(lenght > 0){
					id = id.Remove(lenght);
				}
				if(isLowerCase){
					id = id.ToLower();
				}
				foreach(char ch in Main.deprecatedChars){//Проверка на наличие в идентификаторе запрещённых символов
					if(id.Contains(ch)){
						id = id.Replace(ch.ToString(), string.Empty);
					}
				}
				foreach(char ch in "0Oo"){//Небольшая проверка чтобы не смущать игроков
					if(id.Contains(ch)){
						id = id.Replace(ch.ToString(), string.Empty);
					}
				}
				if(ids == null){
					if(lenght > 0 && id.Length < lenght){
						continue;//Если генерация после всех символов не даёт нужный лимит - перегененируем
					}
					MM_Server.DebugManager.Log("Create new uniq ID: " + id);
					return id;
				}
				if(ids.Contains(id)){//Если такой идентификатор уже есть - перегененируем
					continue;
				} else if(lenght > 0 && id.Length < lenght){
					continue;//Если генерация после всех символов не даёт нужный лимит - перегененируем
				}
				MM_Server.DebugManager.Log("Create new uniq ID: " + id);
				return id;
			}
		}
		/// <summary>
		/// Returns true when any value occurs more than once under the type's default equality;
		/// each duplicated value is logged once, however many copies it has.
		/// </summary>
		public bool CheckDublicates<T>(List<T> listToCheck){
			bool isDublicated = false;
			// Skip(1).Take(1) keeps one element from each group of two or more, so [a, b, a, a]
			// yields [a].
			List<T> dublicateList = listToCheck.GroupBy(a => a).SelectMany(ab => ab.Skip(1).Take(1)).ToList();
			foreach(T tt in dublicateList){
				MM_Server.DebugManager.Log(tt.ToString());
				isDublicated = true;
			}
			return isDublicated;
		}
		/// <summary>
		/// Maps an index to a new Bird: 0 to 2 are the basic types, which also take isFirstCol, 3
		/// to 7 the five bosses, and anything else a default Bird. With getRange the index is drawn
		/// from 0 to num - 1, and Next(0, 0) returns 0, so num 0 gives the small bird.
		/// </summary>
		public Bird GetBirdByIndex(int num, bool getRange = true, bool isFirstCol = false){
			int index = num;
			if(getRange){
				index = _random.Next(0, num);
			}
			switch(index){
				case 0: return new Bird(Enumerators.BirdType.SmallBird, Main.birdsBasicStats[Enumerators.BirdType.SmallBird], Main.birdsSponsorsPlaces[Enumerators.BirdType.SmallBird], Main.birdsNames[Enumerators.BirdType.SmallBird], true, string.Empty, isFirstCol);
				case 1: return new Bird(Enumerators.BirdType.MedBird, Main.birdsBasicStats[Enumerators.BirdType.MedBird], Main.birdsSponsorsPlaces[Enumerators.BirdType.MedBird], Main.birdsNames[Enumerators.BirdType.MedBird], true, string.Empty, isFirstCol);
				case 2: return new Bird(Enumerators.BirdType.HugeBird, Main.birdsBasicStats[Enumerators.BirdType.HugeBird], Main.birdsSponsorsPlaces[Enumerators.BirdType.HugeBird], Main.birdsNames[Enumerators.BirdType.HugeBird], true, string.Empty, isFirstCol);
				case 3: return new Bird(Enumerators.BirdType.Boss1, Main.birdsBasicStats[Enumerators.BirdType.Boss1], Main.birdsSponsorsPlaces[Enumerators.BirdType.Boss1], Main.birdsNames[Enumerators.BirdType.Boss1], true);
				case 4: return new Bird(Enumerators.BirdType.Boss2, Main.birdsBasicStats[Enumerators.BirdType.Boss2], Main.birdsSponsorsPlaces[Enumerators.BirdType.Boss2], Main.birdsNames[Enumerators.BirdType.Boss2], true);
				case 5: return new Bird(Enumerators.BirdType.Boss3, Main.birdsBasicStats[Enumerators.BirdType.Boss3], Main.birdsSponsorsPlaces[Enumerators.BirdType.Boss3], Main.birdsNames[Enumerators.BirdType.Boss3], true);
				case 6: return new Bird(Enumerators.BirdType.Boss4, Main.birdsBasicStats[Enumerators.BirdType.Boss4], Main.birdsSponsorsPlaces[Enumerators.BirdType.Boss4], Main.birdsNames[Enumerators.BirdType.Boss4], true);
				case 7: return new Bird(Enumerators.BirdType.Boss5, Main.birdsBasicStats[Enumerators.BirdType.Boss5], Main.birdsSponsorsPlaces[Enumerators.BirdType.Boss5], Main.birdsNames[Enumerators.BirdType.Boss5], true);
				default: return new Bird();
			}
		}
		/// <summary>
		/// Assigns random colors, a level and random record stats to a bird owned by playerName.
		/// The level depends on how far overallValue exceeds the bird's overallRating, which is
		/// read before SetLevel changes it.
		/// </summary>
		public void SetBirdLvlAndStats(ref Bird bird, int overallValue, string playerName){
			bird.mainColor = Main.primaryColors[_random.Next(0, Main.primaryColors.Length)];
			bird.secondaryColor = Main.secondaryColors[_random.Next(0, Main.secondaryColors.Length)];
			// One level per 12 points of surplus, clamped to 0..9 and then shifted to 1..10: 300
			// against 240 gives 60 / 12 = 5, so level 6.
			int tempLvl = (overallValue - bird.overallRating) / 12;
			if(tempLvl < 0) tempLvl = 0;
			if(tempLvl > 9) tempLvl = 9;
			tempLvl += 1;
			bird.SetLevel(tempLvl);
			bird.ownerName = playerName;
			// Ranges scale with level and exclude the upper bound. At level 6, wins are 60 to 239,
			// losses 60 to 179, draws 60 to 119, knockouts 6 to 59 and streak -12 to 11. Level is
			// at least 1, so each lower bound stays below its upper bound.
			bird.win = _random.Next(tempLvl * 10, tempLvl * 40);
			bird.lose = _random.Next(tempLvl * 10, tempLvl * 30);
			bird.draw = _random.Next(tempLvl * 10, tempLvl * 20);
			bird.kos = _random.Next(tempLvl, tempLvl * 10);
			bird.streak = _random.Next(tempLvl * -2, tempLvl * 2);
		}
		#endregion
		#region Private methods
		/// <summary>
		/// Runs on a background thread via ThreadManager.RunBack. For each titles record it locks
		/// that ID, loads the player and finds the first title (colony j, slot k) the player holds
		/// personally. A bot near that bird's overall attacks it, both sides and the title are
		/// updated, and the outcome is sent to the client and saved. The break at the end limits
		/// each player to one defended title per pass.
		/// </summary>
		private void RunBotsInviders(){
			MM_Server.ThreadManager.RunBack(delegate(){
				var playersTitles = MM_Server.DataBaseManager.GetAllFromTable<NetTitles>(DataBaseManager.dbType.COLONIES);
				for(int i = 0; i < playersTitles.Count; i++){
					MM_Server.NetworkManager.LockID(playersTitles[i].uniqID, delegate(){
						NetPlayer player = MM_Server.DataBaseManager.GetPlayerByID(playersTitles[i].uniqID);
						for(int j = 0; j < 5; j++){
							for(int k = 0; k < 5; k++){
								PlayerLight playerAtTitle = playersTitles[i].GetHolder(j, k);
								// Only titles whose holder is this player are challenged.
								if(string.Equals(playerAtTitle.uniqID, playersTitles[i].uniqID)){
									PlayerLight opp = GenerateBotByOverall(playerAtTitle.holdingBirdExemplar.overallRating, j + 3);
									BattleProgram temporaryBattleProgram = new BattleProgram(Parser.Parse<Bird>(opp.holdingBirdExemplar), Parser.Parse<Bird>(playerAtTitle.holdingBirdExemplar), j, false);
									// Reward values are six times titlesIncome[j, k] and twice the
									// holder's wager, with a sponsor whose type is the colony
									// index.
									temporaryBattleProgram.SetRewardData(Main.titlesIncome[j, k] * 6, playerAtTitle.wager * 2, temporaryBattleProgram.GetEnergyReward(), new Sponsor((Enumerators.SponsorType)j, 1), j, k, Enumerators.BattleType.PVP);
									List<StatsBirdData> statsBirdData = new List<StatsBirdData>();
									MM_Server.NetworkManager.AddSponsorCardReward(player, temporaryBattleProgram, statsBirdData, true);
									// The branches below use results[0] as the winner's bird stats
									// and results[1] as the loser's.
									var results = MM_Server.NetworkManager.CheckResult(temporaryBattleProgram);
									PlayerLight currentBattleWinner = null;
									if(temporaryBattleProgram.draw){//Если ничья
										// On a draw the holder keeps the title and gets the
										// loser-side update, and no result message is queued.
										var holderUpdatedStats = MM_Server.NetworkManager.SetLooserStats(player, results[1], temporaryBattleProgram, statsBirdData, false, false);
										MM_Server.NetworkManager.BirdGlobalUpdate(ref player, holderUpdatedStats, statsBirdData);
										playerAtTitle.holdingBirdExemplar.UpdateStats(results[1], temporaryBattleProgram);
										currentBattleWinner = playerAtTitle;
									} else {//Если победил один из битвы
										Bird winnerStats = results[0];
										Bird looserStats = results[1];
										if(string.Equals(temporaryBattleProgram.winer, temporaryBattleProgram.birdPlayer.ownerName)){//Если победил атакующий, теряет трон всегда
											opp.holdingBirdExemplar.UpdateStats(winnerStats, temporaryBattleProgram);
											opp.holdingBirdExemplar.currentPower = winnerStats.power;
											opp.holdingBirdExemplar.currentHealth = winnerStats.maxHealth;
											var holderUpdatedStats = MM_Server.NetworkManager.SetLooserStats(player, looserStats, temporaryBattleProgram, statsBirdData, false, false);
											MM_Server.NetworkManager.BirdGlobalUpdate(ref player, holderUpdatedStats, statsBirdData);
											playerAtTitle.holdingBirdExemplar.UpdateStats(looserStats, temporaryBattleProgram);
											currentBattleWinner = opp;
											// Clears the player's cash time for slot j, k with an
											// empty value now that the bot holds it.
											MM_Server.NetworkManager.ChangePlayerCashTime(player.uniqID, j, k, string.Empty);
										} else if(string.Equals(temporaryBattleProgram.winer, temporaryBattleProgram.birdOpponent.ownerName)){//Если победил защищающийся, удерживает трон
											var attackerUpdatedStats = MM_Server.NetworkManager.SetWinnerStats(player, winnerStats, temporaryBattleProgram, statsBirdData, false, false);
											MM_Server.NetworkManager.BirdGlobalUpdate(ref player, attackerUpdatedStats, statsBirdData);
											playerAtTitle.holdingBirdExemplar.UpdateStats(winnerStats, temporaryBattleProgram);
											// After a successful defence the holder's bird is
											// restored to full health and the winner's power.
											playerAtTitle.holdingBirdExemplar.currentHealth = winnerStats.maxHealth;
											playerAtTitle.holdingBirdExemplar.currentPower = winnerStats.power;
											opp.holdingBirdExemplar.UpdateStats(looserStats, temporaryBattleProgram);
											opp.holdingBirdExemplar.currentHealth = looserStats.currentHealth;
											opp.holdingBirdExemplar.currentPower = looserStats.currentPower;
											currentBattleWinner = playerAtTitle;
										}
										// Queued only for a decisive result. It uses the
										// sponsorship-challenged title, and its ID is checked
										// against the MESSAGES table.
										GlobalInviteResult tempMsgToBattleResult = new GlobalInviteResult(MM_Server.DataManager.CreateUniqueID<NetChat>(false, DataBaseManager.dbType.MESSAGES, "uniqID"),
											Enumerators.GlobalMessageType.COLONY_TITLE_FIGHT_RESULT,
											Enumerators.GlobalMessageStatus.WAITING, 
											DateTime.Now, 
											MM_Server.DataManager.GetMessagesTitles[msgTitle.COLONY_SPONSORSHIP_TITLE_CHALLENGED],
											MM_Server.ColoniesManager.GetColonyName(j), 
											temporaryBattleProgram, temporaryBattleProgram.battleReward.FCDollars, temporaryBattleProgram.battleReward.dollars, (Enumerators.TitlesColorType)j, false);
										MM_Server.NetworkManager.AddGlobalMessage(player, tempMsgToBattleResult, tempMsgToBattleResult.gmType);
									}
									if(!temporaryBattleProgram.draw){
										if(string.Equals(player.name, results[0].ownerName)){//Только для игрока
											// Rewards go into the player's balances, and the
											// updated sponsors list is synced to the client.
											player.dollars += temporaryBattleProgram.battleReward.dollars;
											player.fc += temporaryBattleProgram.battleReward.FCDollars;
											MM_Server.NetworkManager.AddSponsorCard(player, temporaryBattleProgram);
											NetMsg.SendMsg(NetMsg.MsgType.S_DataWasSync_C, player, new string[] {
												player.uniqID,
												Enumerators.DataSyncType.List_Sponsors + "┼" + player.sponsors,
											});	
										}
									}
									// Applied in every case, so after a draw or a defence the
									// holder is written back with its updated bird.
									MM_Server.NetworkManager.ChangePlayerTitle(player.uniqID, j, k, currentBattleWinner);
									NetMsg.SendMsg(NetMsg.MsgType.S_TournChangeDollars_C, player, new string[]{
										Parser.Parse<int[]>(new int[]{player.dollars, -1, -1})
									});
									NetMsg.SendMsg(NetMsg.MsgType.S_TournChangeFC_C, player, new string[]{
										player.fc.ToString()								
									});
									NetMsg.SendMsg(NetMsg.MsgType.S_TitleCheck_C, player, new string[]{
										j.ToString(),
										k.ToString(),
										Parser.Parse<BattleProgram>(temporaryBattleProgram),
										Parser.Parse<PlayerLight>(playerAtTitle),
										Parser.Parse<PlayerLight>(opp)
									});
									// Persists the player once all messages are sent; the loop
									// then stops at this first handled title.
									MM_Server.DataBaseManager.UpdateInTable<NetPlayer>(DataBaseManager.dbType.MAIN, player);
									break;
								}
							}
						}
					});
				}
			}, System.Threading.ThreadPriority.Normal);
		}
		#endregion
	}
}
