
/*
 * Holds the signed-in player's data on the client and is the single place where it gets changed:
 * name, FC and dollar balances, birds and their stats, fight programs, skins, sponsor cards,
 * colony titles, tournaments, wagers and global messages. Most mutators share one pattern. In
 * server mode (Main.IsUseSever) a first call only raises DataSynchonizedEvent or a NetworkManager
 * request. The same method is then called again with the server-response flag to apply the change
 * locally. Offline, the change is applied at once. Init must run first so that OnDataLoadedEvent
 * fills _playerData; every other member reads that object, and after each change the matching
 * public event is raised so the UI can refresh.
 */
namespace CockFighter.Client
{
    using System;
    using System.Collections.Generic;
    using System.Linq;


    using JsonFx.Json;

    using UnityEngine;
    using UnityEngine.Events;

    using Color = UnityEngine.Color;
    using Random = System.Random;

    /// <summary>
    /// Registered as a client service. Callers mostly reach it through MM_Client.PlayerManager,
    /// which is why many members reach their own state through that accessor instead of through
    /// this.
    /// </summary>
    public class PlayerManager : IPlayerManager, IService
    {
        private TimeSpan _hour = new TimeSpan(1, 0, 0);
        private TimeSpan _3hour = new TimeSpan(3, 0, 0);
        private TimeSpan _24hour = new TimeSpan(24, 0, 0);

        public delegate void TrainFinished();

        #region Public Events

        public event ChangePlayerData ChangePlayerNameEvent;

        public event ChangePlayerData ChangePlayerUniqIDEvent;

        public event ChangePlayerData ChangeLanguageEvent;

        public event ChangePlayerData ChangeTournamentEvent;

        public event ChangePlayerData ChangeCashEvent;

        public event ChangePlayerData ChangingBirdEvent;

        public event ChangePlayerData ChangeCurrentBirdEvent;

        public event ChangePlayerData RefreshBidsScrollEvent;

        public event ChangePlayerData ChangeFightProgram;

        public event ChangePlayerData ChangeSelectFightProgram;

        public event ChangePlayerData ChangePlayerAndroidEvent;

        public event ChangePlayerData ChangePlayerIOSEvent;

        public event ChangeDataSingle onChangeCashSingle;

        public event ChangePlayerData SponsorCardSettedEvent;

        public event SyncronizeData DataSynchonizedEvent;

        public event ChangePlayerDataArray WagerUpdated;
        /// <summary>
        /// Time of the last FC-related ad, set and read by callers; this class only stores it.
        /// </summary>
        public DateTime FCAdsTime { get; set; }
        public DateTime LastPurchasedTime { get; set; }
        /// <summary>
        /// Raised by TrainingFinished with the bird type whose training ended.
        /// </summary>
        public event System.Action<Enumerators.BirdType> onTrainFinished;
        public event ChangePlayerData AddedNewMessageEvent;
        public event ChangePlayerData MessagesRemoved;

        #endregion


        #region Properties

        /// <summary>
        /// Chat exposed through GetMessages. Global messages themselves live in
        /// PlayerData.globalMassagesPack, not here.
        /// </summary>
        private Chat _messages;
        /// <summary>
        /// Backing PlayerData. It is null until OnDataLoadedEvent runs, so any member that reads it
        /// before data has loaded will throw.
        /// </summary>
        public PlayerData GetPlayerData { get => _playerData; set => _playerData = value; }
        private PlayerData _playerData;
        /// <summary>
        /// get current tournament by current colony index
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        public Tournament GetTournamentByIndex(int i)
        {
            // The argument is not read. The tournament always comes from the colony whose index is
            // GameManager.EnteredColonyID.
            return _playerData.Colonies[MM_Client.GameManager.EnteredColonyID].tournament;
        }

        public Chat GetMessages { get => _messages; set => _messages = value; }

        /// <summary>
        /// Indexes playerBirds by currentBirdIndex, so that index must stay within the list
        /// whenever birds are added or removed.
        /// </summary>
        public Bird GetCurrentBird => _playerData.playerBirds[_playerData.currentBirdIndex];

        /// <summary>
        /// Dirty flag polled by TimerToSavePlayerData. Setting it true queues one save on the next
        /// timer tick instead of saving at once.
        /// </summary>
        public bool NeedSaving { get; set; }

        public bool IsBlockSwipeBird { get; set; }

        private bool _isLoadData;

        public bool EditProgram { get; set; }

        public bool EditMove { get; set; }

        public bool WaitGame { get; set; }

        private FightProgramm _selectProgram;

        /// <summary>
        /// The setter goes through SetSelectProgram so that ChangeSelectFightProgram fires on every
        /// assignment, even when the same program is assigned again.
        /// </summary>
        public FightProgramm SelectProgram { get => _selectProgram; set => SetSelectProgram(value); }

        /// <summary>
        /// Position of the selected move inside the selected program; it is only stored here.
        /// </summary>
        public int SelectProgramMoveNum { get; set; }

        /// <summary>
        /// Index into PlayerData.fightProgramms used by Create_EditProgram in edit mode and by
        /// DeleteProgram. It is set to the last index after a new program is created.
        /// </summary>
        public int SelectProgramNum { get; set; }

        /// <summary>
        /// Cached scene object for the 3D camera, looked up by path on first use.
        /// </summary>
        private GameObject CameraB;

        public void CameraBActive(bool value)
        {
            // The lookup happens lazily and only once. If the path is missing from the scene, Find
            // returns null and the SetActive call below throws.
            if (CameraB == null)
            {
                CameraB = GameObject.Find("Main/3DModels/Camera");
            }

            CameraB.SetActive(value);
        }


        #endregion

        public bool isShowTrain { get; set; }

        public bool isShowSponsor { get; set; }
        public bool isShowRePermission { get; set; }
        public bool isShowAdditionalPurchases { get; set; }

        /// <summary>
        /// Must run before any player data is used. It hooks the data-loaded callback that fills
        /// _playerData and the network feed of global messages. It also registers a repeating timer
        /// with interval 1 that flushes NeedSaving.
        /// </summary>
        public void Init()
        {
            MM_Client.DataManager.DataLoadedEvent += OnDataLoadedEvent;
            MM_Client.NetworkManager.Event_AddGlobalMsg += GotNewMessage;
            MM_Client.TimerManager.AddTimer(TimerToSavePlayerData, null, 1, true);
        }

        /// <summary>
        /// Prepares the 3D scene to show one bird. It turns on the camera and every 3D model child,
        /// turns off every bird model, then turns on only the model whose child index equals the
        /// chosen bird's BirdType value.
        /// </summary>
        public void ShowBird()
        {
            MM_Client.PlayerManager.CameraBActive(true);
            Transform background = GameObject.Find("Main/3DModels/BackGround_Sprite").transform;
            Transform defaultBird = GameObject.Find("Main/3DModels").transform;
            // Re-enables every child of 3DModels, because an earlier screen may have hidden parts
            // of it.
            for (int i = 0; i < defaultBird.childCount; i++)
            {
                defaultBird.GetChild(i).gameObject.SetActive(true);
            }
            background.localPosition = new Vector3(-11.8f, 1.7f, -38);

            // Children of 3DModels/Birds are ordered so that child index N holds the model for
            // BirdType value N. The casts below rely on that order.
            GameObject birdModels = GameObject.Find("Main").transform.Find("3DModels/Birds").gameObject;
            // Parent of Birds is 3DModels again, so this loop repeats the enabling done above
            // before the birds are hidden.
            for (int i = 0; i < birdModels.transform.parent.childCount; i++)
            {
                birdModels.transform.parent.GetChild(i).gameObject.SetActive(true);
            }
            for (int i = 0; i < birdModels.transform.childCount; i++)
            {
                birdModels.transform.GetChild(i).gameObject.SetActive(false);
            }

            // During a battle the player's own bird is chosen by owner name, checking the player
            // slot first and then the opponent slot. Outside a battle the current bird is used,
            // with the background moved to a different position.
            if (MM_Client.GameManager.BattleProgram.birdPlayer.ownerName == MM_Client.PlayerManager.GetPlayerData.playerName)
            {
                GameObject birdModel = birdModels.transform.GetChild((int)MM_Client.GameManager.BattleProgram.birdPlayer.birdType).gameObject;
                birdModel.SetActive(true);
                birdModel.transform.localRotation = Quaternion.identity;
                // Damage is shown only when the bird is below full health. The Animator speed is
                // set to 0 so the damaged pose stays frozen.
                if (MM_Client.GameManager.BattleProgram.birdPlayer.currentHealth != MM_Client.GameManager.BattleProgram.birdPlayer.maxHealth)
                {
                    birdModel.GetComponentInChildren<ParticlesTransform>().damaged.Show(MM_Client.GameManager.BattleProgram.birdPlayer.currentHealth, MM_Client.GameManager.BattleProgram.birdPlayer.maxHealth);
                    birdModel.GetComponentInChildren<ParticlesTransform>().GetComponent<Animator>().speed = 0;
                }
            }
            else if (MM_Client.GameManager.BattleProgram.birdOpponent.ownerName == MM_Client.PlayerManager.GetPlayerData.playerName)
            {
                GameObject birdModel = birdModels.transform.GetChild((int)MM_Client.GameManager.BattleProgram.birdOpponent.birdType).gameObject;
                birdModel.SetActive(true);
                birdModel.transform.localRotation = Quaternion.identity;
                if (MM_Client.GameManager.BattleProgram.birdOpponent.currentHealth != MM_Client.GameManager.BattleProgram.birdOpponent.maxHealth)
                {
                    birdModel.GetComponentInChildren<ParticlesTransform>().damaged.Show(MM_Client.GameManager.BattleProgram.birdOpponent.currentHealth, MM_Client.GameManager.BattleProgram.birdOpponent.maxHealth);
                    birdModel.GetComponentInChildren<ParticlesTransform>().GetComponent<Animator>().speed = 0;
                }
            }
            else
            {
                background.localPosition = new Vector3(-16.2f, 7.8f, -38);
                GameObject birdModel = birdModels.transform.GetChild((int)MM_Client.PlayerManager.GetCurrentBird.birdType).gameObject;
                birdModel.SetActive(true);
                birdModel.transform.localRotation = Quaternion.identity;
                if (MM_Client.PlayerManager.GetCurrentBird.currentHealth != MM_Client.PlayerManager.GetCurrentBird.maxHealth)
                {
                    birdModel.GetComponentInChildren<ParticlesTransform>().damaged.Show(MM_Client.PlayerManager.GetCurrentBird.currentHealth, MM_Client.PlayerManager.GetCurrentBird.maxHealth);
                    birdModel.GetComponentInChildren<ParticlesTransform>().GetComponent<Animator>().speed = 0;
                }
            }
        }

        #region Player Data

        /// <summary>
        /// Polled each frame by whoever drives the services. The only job here is turning the
        /// Escape key into a quit prompt.
        /// </summary>
        public void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                EscapeButtonFunctionality();
            }
        }

        /// <summary>
        /// Stores the language code and raises ChangeLanguageEvent so listeners can reload text.
        /// The value is not synced to the server here.
        /// </summary>
        public void ChangeLanguage(string language)
        {
            _playerData.language = language;

            if (ChangeLanguageEvent != null)
            {
                ChangeLanguageEvent(language);
            }
        }

        /// <summary>
        /// Updates the unique ID that SetWager matches against tournament bidder entries, then
        /// notifies listeners.
        /// </summary>
        public void SetPlayerUniqID(string newID)
        {
            _playerData.uniqID = newID;

            if (ChangePlayerUniqIDEvent != null)
            {
                ChangePlayerUniqIDEvent(newID);
            }
        }

        /// <summary>
        /// An empty or null ID still overwrites FBAcc, but only a non-empty one reports a
        /// successful Facebook login.
        /// </summary>
        public void SetPlayerFBid(string FBid)
        {
            _playerData.FBAcc = FBid;
            if (!string.IsNullOrEmpty(FBid))
            {
                MM_Client.FacebookManager.OnLogInEvent(true);
            }
        }

        public void SetPlayerAndroidid(string android)
        {
            _playerData.androidID = android;
            if (ChangePlayerAndroidEvent != null)
            {
                ChangePlayerAndroidEvent(android);
            }
        }

        public void SetPlayerIOSd(string ios)
        {
            _playerData.iosID = ios;
            if (ChangePlayerIOSEvent != null)
            {
                ChangePlayerIOSEvent(ios);
            }
        }

        /// <summary>
        /// Clears the tournament reservation of any bird still marked IN_A_TOURNAMENT that no
        /// longer appears, under the player's name, in the current round's standings of any colony.
        /// </summary>
        public void CheckBirdsReserving()
        {
            MM_Client.DebugManager.Log("CheckBirdsReserving");
            foreach (Bird bird in MM_Client.PlayerManager.GetPlayerData.playerBirds)
            {
                if (bird.isReserved == Enumerators.Reserved.IN_A_TOURNAMENT)
                {
                    bool isReserved = false;
                    // Checks exactly the first 5 colonies. Each colony's tournament.round must be
                    // at least 1, because round - 1 is used as the index into standings.
                    for (int i = 0; i < 5; i++)
                    {
                        TournStandingPlayer[] standing = MM_Client.PlayerManager.GetPlayerData.Colonies[i].tournament.standings[MM_Client.PlayerManager.GetPlayerData.Colonies[i].tournament.round - 1];
                        for (int j = 0; j < standing.Length; j++)
                        {
                            // Matching is by both player name and bird name. Renaming a bird or
                            // the player while it is in a tournament would make it look
                            // unreserved.
                            if (standing[j].playerName == MM_Client.PlayerManager.GetPlayerData.playerName && standing[j].birdname == bird.birdName)
                            {
                                isReserved = true;
                            }
                        }
                    }
                    // An unmatched bird gets CHANGE_BIRD_RESERV with value 0, sent through
                    // ChangeBirdData. In server mode this is only a sync request until the server
                    // replies.
                    if (!isReserved)
                    {
                        MM_Client.DebugManager.Log("Bird " + bird.birdType + " was wrecked! It's unreserved now");
                        List<StatsBirdData> newData = new List<StatsBirdData>();
                        newData.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_BIRD_RESERV, 0));
                        ChangeBirdData(bird.birdType, newData);
                    }
                }
            }
        }

        /// <summary>
        /// Renames the player and, through the callback, every owned bird's ownerName as well. This
        /// keeps owner-name checks such as those in ShowBird consistent. In server mode the rename
        /// only takes effect when the server response calls back with isServerResponse true.
        /// </summary>
        public void ChangePlayerName(string newName, bool isServerResponse = false)
        {
            System.Action Callback = () =>
            {
                GetPlayerData.playerName = newName;
                foreach (Bird bird in MM_Client.PlayerManager.GetPlayerData.playerBirds)
                {
                    bird.ownerName = newName;
                }
                if (ChangePlayerNameEvent != null)
                {
                    ChangePlayerNameEvent(newName);
                }
            };

            // Shared sync pattern. If the server is in use and this is not the response, only
            // DataSynchonizedEvent is raised; with no subscriber, nothing happens at all. The
            // response call, or offline mode, runs Callback.
            if (Main.IsUseSever)
            {
                if (isServerResponse == true)
                {
                    Callback();
                }
                else
                {
                    if (DataSynchonizedEvent != null)
                    {
                        DataSynchonizedEvent(Enumerators.DataSyncType.Name, newName);
                    }
                }
            }
            else
            {
                Callback();
            }
        }

        /// <summary>
        /// Changes the FC balance by value, or sets it to value when isReplace is true, and raises
        /// ChangeCashEvent. Example offline: FC 50, value -20 gives 30; with isReplace it gives
        /// -20.
        /// </summary>
        public void ChangeFCCount(int value, bool isReplace = false, bool isServerResponse = false, bool isPlayAnim = false)
        {
            System.Action Callback = () =>
            {
                GetPlayerData.FC = isReplace ? value : GetPlayerData.FC + value;
                if (ChangeCashEvent != null)
                {
                    ChangeCashEvent(null);
                }
            };

            if (Main.IsUseSever)
            {
                if (isServerResponse == true)
                {
                    Callback();
                }
                else
                {
                    // The animation receives the expected new balance, computed before the change
                    // is applied. For example, FC 50 and value 10 gives 60.
                    if (isPlayAnim && onChangeCashSingle != null) onChangeCashSingle(true, (int)GetPlayerData.FC + value);
                    // In server mode the local balance is already increased here, before the sync
                    // event, without raising ChangeCashEvent. isReplace is not used on this path.
                    GetPlayerData.FC += value;
                    if (DataSynchonizedEvent != null)
                    {
                        DataSynchonizedEvent(Enumerators.DataSyncType.FC, value);
                    }
                }
            }
            else
            {
                if (isPlayAnim && onChangeCashSingle != null) onChangeCashSingle(true, (int)GetPlayerData.FC + value);
                Callback();
            }
        }

        /// <summary>
        /// Same pattern as ChangeFCCount, but for dollars. When colonyID and titleID are both 0 or
        /// more, the callback also empties that title's cashBank, since the payout comes from the
        /// title bank.
        /// </summary>
        public void ChangeDollarsCount(int value, bool isReplace = false, bool isServerResponse = false, bool isPlayAnim = false, int colonyID = -1, int titleID = -1)
        {
            System.Action Callback = () =>
            {
                GetPlayerData.Dollars = isReplace ? value : GetPlayerData.Dollars + value;
                if (ChangeCashEvent != null)
                {
                    ChangeCashEvent(null);
                }
                if (colonyID >= 0 && titleID >= 0)
                {
                    GetPlayerData.Colonies[colonyID].titles[titleID].cashBank = 0;
                }
            };

            if (Main.IsUseSever)
            {
                if (isServerResponse == true)
                {
                    Callback();
                }
                else
                {
                    // Unlike the FC path, no local change happens here in server mode. The balance
                    // only moves when the response calls back.
                    if (isPlayAnim && onChangeCashSingle != null) onChangeCashSingle(false, (int)GetPlayerData.Dollars + value);
                    if (DataSynchonizedEvent != null)
                    {
                        // The server payload packs three ints in order: amount, colony, title.
                        // Negative colony or title values mean that no bank is involved.
                        DataSynchonizedEvent(Enumerators.DataSyncType.Dollars, new int[] { value, colonyID, titleID });
                    }
                }
            }
            else
            {
                if (isPlayAnim && onChangeCashSingle != null) onChangeCashSingle(false, (int)GetPlayerData.Dollars + value);
                Callback();
            }
        }

        /// <summary>
        /// Applies a list of stat changes to the owned bird of birdType, then raises the bird
        /// refresh events. If no owned bird has that type, the stat's carried bird is added
        /// instead, which is how new birds are unlocked. In server mode the change is sent first
        /// and applied on the response call.
        /// </summary>
        public void ChangeBirdData(Enumerators.BirdType birdType, List<StatsBirdData> stats, bool isServerResponse = false)
        {
            System.Action Callback = () =>
            {
                // Lookup is by BirdType, so the code assumes at most one owned bird per type.
                var findBird = MM_Client.PlayerManager.GetPlayerData.playerBirds.FirstOrDefault(x => x.birdType == birdType);
                foreach (var stat in stats)
                {
                    if (findBird == null)
                    {
                        // The new bird is taken from the stat as is, stamped with the player's
                        // name and appended. Its index is recorded in NewOpenedBirdsIndexes, and
                        // NeedSaving queues a save.
                        var newBirrd = stat.dataSyncBirdStatBird;
                        newBirrd.ownerName = GetPlayerData.playerName;
                        MM_Client.PlayerManager.GetPlayerData.playerBirds.Add(newBirrd);
                        MM_Client.PlayerManager.GetPlayerData.CalctulateBirdsCount();
                        MM_Client.PlayerManager.GetPlayerData.NewOpenedBirdsIndexes.Add(MM_Client.PlayerManager.GetPlayerData.playerBirds.Count - 1);
                        MM_Client.PlayerManager.NeedSaving = true;
                    }
                    else
                    {
                        // Every bird of the matching type is edited, using the same BirdType
                        // comparison as the lookup.
                        for (int i = 0; i < MM_Client.PlayerManager.GetPlayerData.playerBirds.Count; i++)
                        {
                            if (findBird.birdType == MM_Client.PlayerManager.GetPlayerData.playerBirds[i].birdType)
                            {
                                var birdForEdit = MM_Client.PlayerManager.GetPlayerData.playerBirds[i];
                                switch (stat.dataSyncBirdStatType)
                                {
                                    case Enumerators.DataSyncBirdStatType.CHANGE_BIRDSTAT_WIN:
                                        // Counter stats carry their delta in dataSyncBirdStatLong.
                                        // It is cast to int and added, so a negative value lowers
                                        // the counter.
                                        var changeWinAmount = (int)stat.dataSyncBirdStatLong;
                                        birdForEdit.win = birdForEdit.win + changeWinAmount;
                                        break;
                                    case Enumerators.DataSyncBirdStatType.CHANGE_PROGRAMSTAT_WIN:
                                        var programWinAmount = (int)stat.dataSyncBirdStatLong;
                                        birdForEdit.program.win = birdForEdit.program.win + programWinAmount;
                                        break;
                                    case Enumerators.DataSyncBirdStatType.CHANGE_BIRDSTAT_LOSE:
                                        var changeLoseAmount = (int)stat.dataSyncBirdStatLong;
                                        birdForEdit.lose = birdForEdit.lose + changeLoseAmount;
                                        break;
                                    case Enumerators.DataSyncBirdStatType.CHANGE_PROGRAMSTAT_LOSE:
                                        var programLoseAmount = (int)stat.dataSyncBirdStatLong;
                                        birdForEdit.program.lose = birdForEdit.program.lose + programLoseAmount;
                                        break;
                                    case Enumerators.DataSyncBirdStatType.CHANGE_BIRDSTAT_DRAW:
                                        var changeDrawAmount = (int)stat.dataSyncBirdStatLong;
                                        birdForEdit.draw = birdForEdit.draw + changeDrawAmount;
                                        break;
                                    case Enumerators.DataSyncBirdStatType.CHANGE_BIRDSTAT_KOS:
                                        var changeKOsAmount = (int)stat.dataSyncBirdStatLong;
                                        birdForEdit.kos = birdForEdit.kos + changeKOsAmount;
                                        break;
                                    case Enumerators.DataSyncBirdStatType.CHANGE_PROGRAMSTAT_KOS:
                                        var programKOsAmount = (int)stat.dataSyncBirdStatLong;
                                        birdForEdit.program.kos = birdForEdit.program.kos + programKOsAmount;
                                        break;
                                    // Only the sign of the value matters; the streak changes by
                                    // one step. Examples: streak 3 with a negative value becomes
                                    // -1, streak -2 becomes -3. Streak -2 with a non-negative
                                    // value becomes 1, and streak 0 or 2 becomes 1 or 3.
                                    case Enumerators.DataSyncBirdStatType.CHANGE_BIRDSTAT_STREAK:
                                        var changeStreakAmount = (int)stat.dataSyncBirdStatLong;
                                        if (changeStreakAmount < 0)
                                        {
                                            if (birdForEdit.streak > 0)
                                            {
                                                birdForEdit.streak = -1;
                                            }
                                            else
                                            {
                                                birdForEdit.streak = birdForEdit.streak - 1;
                                            }
                                        }
                                        else
                                        {
                                            if (birdForEdit.streak >= 0)
                                            {
                                                birdForEdit.streak = birdForEdit.streak + 1;
                                            }
                                            else
                                            {
                                                birdForEdit.streak = 1;
                                            }
                                        }
                                        break;
                                    // Colour and skin stats replace values; they are not deltas.
                                    // The skin type is the index later used in SetMaterial to pick
                                    // a texture.
                                    case Enumerators.DataSyncBirdStatType.CHANGE_CUSTOMIZE_PRIMARY:
                                        var changePrimaryColor = stat.dataSyncBirdStatColor32;
                                        birdForEdit.mainColor = changePrimaryColor;
                                        break;
                                    case Enumerators.DataSyncBirdStatType.CHANGE_CUSTOMIZE_SECONDARY:
                                        var changeSecondaryColor = stat.dataSyncBirdStatColor32;
                                        birdForEdit.secondaryColor = changeSecondaryColor;
                                        break;
                                    case Enumerators.DataSyncBirdStatType.CHANGE_CUSTOMIZE_SKINTYPE:
                                        var changeSkinType = (int)stat.dataSyncBirdStatLong;
                                        birdForEdit.skinType = changeSkinType;
                                        break;
                                    case Enumerators.DataSyncBirdStatType.CHANGE_SPONSOR_CARDS_ADD:
                                        var addSponsor = stat.dataSyncBirdStatSponsor;
                                        birdForEdit.sponosrs.Add(addSponsor);
                                        break;
                                    // The value is the position in the bird's sponsors list to
                                    // remove, not a sponsor type. It must be within the list, or
                                    // RemoveAt throws.
                                    case Enumerators.DataSyncBirdStatType.CHANGE_SPONSOR_CARDS_REMOVE:
                                        var removeSponsor = (int)stat.dataSyncBirdStatLong;
                                        birdForEdit.sponosrs.RemoveAt(removeSponsor);
                                        break;
                                    // The program object is assigned directly, so callers pass a
                                    // fresh copy, as LoadProgram and EditProgrammInAllBird do.
                                    case Enumerators.DataSyncBirdStatType.CHANGE_FIGHTPROGRAM:
                                        var newProgram = stat.dataSyncBirdStatFightProgram;
                                        birdForEdit.program = newProgram;
                                        break;
                                    case Enumerators.DataSyncBirdStatType.CHANGE_BIRD_NAME:
                                        var newName = stat.dataSyncBirdStatString;
                                        birdForEdit.birdName = newName;
                                        break;
                                    // The long is cast to int and then to the Reserved enum.
                                    // CheckBirdsReserving sends 0 here.
                                    case Enumerators.DataSyncBirdStatType.CHANGE_BIRD_RESERV:
                                        var newReserv = (Enumerators.Reserved)(int)stat.dataSyncBirdStatLong;
                                        birdForEdit.isReserved = newReserv;
                                        break;
                                    // The value is a delta clamped to the range 0 to maxHealth.
                                    // For example, health 80 of 100 plus 30 gives 100, and 20
                                    // minus 50 gives 0.
                                    case Enumerators.DataSyncBirdStatType.CHANGE_CURRENT_HEALTH:
                                        var upCurrentHealth = (int)stat.dataSyncBirdStatLong;
                                        birdForEdit.currentHealth = birdForEdit.currentHealth + upCurrentHealth;
                                        if (birdForEdit.currentHealth > birdForEdit.maxHealth)
                                        {
                                            birdForEdit.currentHealth = birdForEdit.maxHealth;
                                        }
                                        if (birdForEdit.currentHealth < 0)
                                        {
                                            birdForEdit.currentHealth = 0;
                                        }
                                        break;
                                    // The energy delta is clamped to the range 0 to power. The
                                    // power-changed notification is raised on the current bird,
                                    // whichever bird was edited.
                                    case Enumerators.DataSyncBirdStatType.CHANGE_ENERGY:
                                        var upCurrentPower = (int)stat.dataSyncBirdStatLong;
                                        birdForEdit.currentPower = birdForEdit.currentPower + upCurrentPower;
                                        if (birdForEdit.currentPower > birdForEdit.power)
                                        {
                                            birdForEdit.currentPower = birdForEdit.power;
                                        }
                                        if (birdForEdit.currentPower < 0)
                                        {
                                            birdForEdit.currentPower = 0;
                                        }
                                        GetCurrentBird.BirdsPowerValueChanged();
                                        break;
                                    // Adds ticks to the training timer and lets the bird re-check
                                    // its training. The training popup is refreshed for push
                                    // notifications, and the client is released from its network
                                    // wait state. The popup must exist, or the cast result is null
                                    // and this throws.
                                    case Enumerators.DataSyncBirdStatType.CHANGE_SKILL_UPDATING_ACURACY:
                                        var upSkillAcurracy = stat.dataSyncBirdStatLong;
                                        birdForEdit.skillUpdatingAccuracy.ticks = birdForEdit.skillUpdatingAccuracy.ticks + upSkillAcurracy;
                                        birdForEdit.CheckLoadedDataOfTraining();
                                        (MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_TRAINING) as TrainingPopUp).CheckPushNatification(birdForEdit);
                                        MM_Client.NetworkManager.ClientWait(false);
                                        break;
                                    case Enumerators.DataSyncBirdStatType.CHANGE_SKILL_UPDATING_SPEED:
                                        var upSkillSpeed = stat.dataSyncBirdStatLong;
                                        birdForEdit.skillUpdatingSpeed.ticks = birdForEdit.skillUpdatingSpeed.ticks + upSkillSpeed;
                                        birdForEdit.CheckLoadedDataOfTraining();
                                        (MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_TRAINING) as TrainingPopUp).CheckPushNatification(birdForEdit);
                                        MM_Client.NetworkManager.ClientWait(false);
                                        break;
                                    case Enumerators.DataSyncBirdStatType.CHANGE_SKILL_UPDATING_ENDURANCE:
                                        var upSkillEndur = stat.dataSyncBirdStatLong;
                                        birdForEdit.skillUpdatingEndur.ticks = birdForEdit.skillUpdatingEndur.ticks + upSkillEndur;
                                        birdForEdit.CheckLoadedDataOfTraining();
                                        (MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_TRAINING) as TrainingPopUp).CheckPushNatification(birdForEdit);
                                        MM_Client.NetworkManager.ClientWait(false);
                                        break;
                                    case Enumerators.DataSyncBirdStatType.CHANGE_SKILL_UPDATING_POWER:
                                        var upSkillPower = stat.dataSyncBirdStatLong;
                                        birdForEdit.skillUpdatingPower.ticks = birdForEdit.skillUpdatingPower.ticks + upSkillPower;
                                        birdForEdit.CheckLoadedDataOfTraining();
                                        (MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_TRAINING) as TrainingPopUp).CheckPushNatification(birdForEdit);
                                        MM_Client.NetworkManager.ClientWait(false);
                                        break;
                                    // The list is read as [value, remaining to train, progress]
                                    // and must hold at least 3 entries.
                                    case Enumerators.DataSyncBirdStatType.UP_STAT_ACCURACY:
                                        var newAccuracy = stat.dataSyncBirdStatIntList;
                                        birdForEdit.accuracy = newAccuracy[0];
                                        birdForEdit.accuracyToTrain = newAccuracy[1];
                                        birdForEdit.accuracyProgress = newAccuracy[2];
                                        break;
                                    case Enumerators.DataSyncBirdStatType.UP_STAT_ENDURANCE:
                                        var newEndur = stat.dataSyncBirdStatIntList;
                                        birdForEdit.endur = newEndur[0];
                                        birdForEdit.endurToTrain = newEndur[1];
                                        birdForEdit.endurProgress = newEndur[2];
                                        break;
                                    case Enumerators.DataSyncBirdStatType.UP_STAT_SPEED:
                                        var newSpeed = stat.dataSyncBirdStatIntList;
                                        birdForEdit.speed = newSpeed[0];
                                        birdForEdit.speedToTrain = newSpeed[1];
                                        birdForEdit.speedProgress = newSpeed[2];
                                        break;
                                    case Enumerators.DataSyncBirdStatType.UP_STAT_POWER:
                                        var newPower = stat.dataSyncBirdStatIntList;
                                        birdForEdit.power = newPower[0];
                                        birdForEdit.powerToTrain = newPower[1];
                                        birdForEdit.powerProgress = newPower[2];
                                        break;
                                    // Sets health to absolute values: [current, max]. No clamping
                                    // is applied here, unlike CHANGE_CURRENT_HEALTH.
                                    case Enumerators.DataSyncBirdStatType.CHANGE_FULL_VALUE_OF_HEALTH:
                                        var newValueOfHealth = stat.dataSyncBirdStatIntList;
                                        birdForEdit.currentHealth = newValueOfHealth[0];
                                        birdForEdit.maxHealth = newValueOfHealth[1];
                                        break;
                                    case Enumerators.DataSyncBirdStatType.CHANGE_OVERALL:
                                        var overallRating = (int)stat.dataSyncBirdStatLong;
                                        birdForEdit.overallRating = overallRating;
                                        break;
                                    // The long array is read as [timer ticks, score points added
                                    // on completion]. Training is then marked as running.
                                    case Enumerators.DataSyncBirdStatType.START_TRAINING_SPEED:
                                        var startTrainSpeed = stat.dataSyncBirdStatLongMass;
                                        birdForEdit.skillUpdatingSpeed.ticks = startTrainSpeed[0];
                                        birdForEdit.skillUpdatingSpeed.addingOwnedScorePoints = (int)startTrainSpeed[1];
                                        birdForEdit.skillUpdatingSpeed.isTrainingInProgress = true;
                                        break;
                                    case Enumerators.DataSyncBirdStatType.START_TRAINING_POWER:
                                        var startTrainPower = stat.dataSyncBirdStatLongMass;
                                        birdForEdit.skillUpdatingPower.ticks = startTrainPower[0];
                                        birdForEdit.skillUpdatingPower.addingOwnedScorePoints = (int)startTrainPower[1];
                                        birdForEdit.skillUpdatingPower.isTrainingInProgress = true;
                                        break;
                                    case Enumerators.DataSyncBirdStatType.START_TRAINING_ACCURACY:
                                        var startTrainAccuracy = stat.dataSyncBirdStatLongMass;
                                        birdForEdit.skillUpdatingAccuracy.ticks = startTrainAccuracy[0];
                                        birdForEdit.skillUpdatingAccuracy.addingOwnedScorePoints = (int)startTrainAccuracy[1];
                                        birdForEdit.skillUpdatingAccuracy.isTrainingInProgress = true;
                                        break;
                                    case Enumerators.DataSyncBirdStatType.START_TRAINING_ENDURANCE:
                                        var startTrainEndur = stat.dataSyncBirdStatLongMass;
                                        birdForEdit.skillUpdatingEndur.ticks = startTrainEndur[0];
                                        birdForEdit.skillUpdatingEndur.addingOwnedScorePoints = (int)startTrainEndur[1];
                                        birdForEdit.skillUpdatingEndur.isTrainingInProgress = true;
                                        break;
                                    // Finishing only stops the timer and clears pending points.
                                    // The stat values themselves arrive through the UP_STAT_*
                                    // cases.
                                    case Enumerators.DataSyncBirdStatType.FINISH_TRAINING_SPEED:
                                        birdForEdit.skillUpdatingSpeed.isTrainingInProgress = false;
                                        birdForEdit.skillUpdatingSpeed.addingOwnedScorePoints = 0;
                                        break;
                                    case Enumerators.DataSyncBirdStatType.FINISH_TRAINING_POWER:
                                        birdForEdit.skillUpdatingPower.isTrainingInProgress = false;
                                        birdForEdit.skillUpdatingPower.addingOwnedScorePoints = 0;
                                        break;
                                    case Enumerators.DataSyncBirdStatType.FINISH_TRAINING_ACCURACY:
                                        birdForEdit.skillUpdatingAccuracy.isTrainingInProgress = false;
                                        birdForEdit.skillUpdatingAccuracy.addingOwnedScorePoints = 0;
                                        break;
                                    case Enumerators.DataSyncBirdStatType.FINISH_TRAINING_ENDURANCE:
                                        birdForEdit.skillUpdatingEndur.isTrainingInProgress = false;
                                        birdForEdit.skillUpdatingEndur.addingOwnedScorePoints = 0;
                                        break;
                                    // The whole power-refill controller is replaced with the one
                                    // carried in the stat.
                                    case Enumerators.DataSyncBirdStatType.START_REFILL_POWER:
                                        var newPowerController = stat.dataSyncBirdStatPowerControllerNew;
                                        birdForEdit.powerControllerNew = newPowerController;
                                        break;
                                    // The level changes by the given delta.
                                    case Enumerators.DataSyncBirdStatType.CHANGE_LEVELUP:
                                        var levelUp = (int)stat.dataSyncBirdStatLong;
                                        birdForEdit.birdLevel = birdForEdit.birdLevel + levelUp;
                                        break;
                                }
                            }
                        }
                    }
                }
                // Runs once after all stats are applied, so the UI refreshes once per call rather
                // than once per stat.
                RefreshBirds();
            };
            if (Main.IsUseSever)
            {
                if (isServerResponse == true)
                {
                    Callback();
                }
                else
                {
                    if (DataSynchonizedEvent != null)
                    {
                        // The bird type and the full stat list are sent together, so the server
                        // response can replay the same list through this method.
                        DataSynchonizedEvent(Enumerators.DataSyncType.Bird, new SyncBirdData(birdType, stats));
                    }
                }
            }
            else
            {
                Callback();
            }
        }

        /// <summary>
        /// Replaces the sponsor card list reference wholesale, then raises SponsorCardSettedEvent.
        /// Offline callers such as TitleFight pass back the list they just edited in place.
        /// </summary>
        public void ChangeSposorsList(List<Sponsor> sponsors, bool isServerResponse = false)
        {
            System.Action Callback = () =>
            {
                GetPlayerData.sponsorsCards = sponsors;
                if (SponsorCardSettedEvent != null)
                {
                    SponsorCardSettedEvent(null);
                }
            };
            if (Main.IsUseSever)
            {
                if (isServerResponse)
                {
                    Callback();
                }
                else
                {
                    if (DataSynchonizedEvent != null)
                    {
                        DataSynchonizedEvent(Enumerators.DataSyncType.List_Sponsors, sponsors);
                    }
                }
            }
            else
            {
                Callback();
            }
        }

        /// <summary>
        /// Shortcut that adds energy to the current bird through ChangeBirdData, where it is
        /// clamped to the range 0 to power.
        /// </summary>
        public void IncreaseEnergy(int value)
        {
            List<StatsBirdData> newData = new List<StatsBirdData>();
            newData.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_ENERGY, value));
            MM_Client.PlayerManager.ChangeBirdData(MM_Client.PlayerManager.GetCurrentBird.birdType, newData);
        }

        /// <summary>
        /// Same as above, but for a given bird type instead of the current bird.
        /// </summary>
        public void IncreaseEnergy(int value, Enumerators.BirdType type)
        {
            List<StatsBirdData> newData = new List<StatsBirdData>();
            newData.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_ENERGY, value));
            MM_Client.PlayerManager.ChangeBirdData(type, newData);
        }

        /// <summary>
        /// Sends a negative energy delta for the current bird. With sendData false, the call does
        /// nothing.
        /// </summary>
        public void DecreaseEnergy(int value, bool sendData = true)
        {
            if (sendData)
            {
                List<StatsBirdData> newData = new List<StatsBirdData>();
                newData.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_ENERGY, -value));
                MM_Client.PlayerManager.ChangeBirdData(MM_Client.PlayerManager.GetCurrentBird.birdType, newData);
            }
        }

        /// <summary>
        /// Uses EditProgram to choose the mode. In create mode a copy is appended and selected; in
        /// edit mode a copy replaces the entry at SelectProgramNum. EditProgram must still have the
        /// same value when the server response arrives, or the wrong branch runs.
        /// </summary>
        public void Create_EditProgram(FightProgramm program, bool isServerResponce = false)
        {
            System.Action Callback = () =>
            {
                if (!EditProgram)
                {
                    // A copy is stored so later edits to the caller's object do not change the
                    // saved program.
                    GetPlayerData.fightProgramms.Add(new FightProgramm(program));
                    SelectProgramNum = GetPlayerData.fightProgramms.Count - 1;
                    MM_Client.PlayerManager.RefreshBirds();
                }
                else
                {
                    GetPlayerData.fightProgramms[SelectProgramNum] = new FightProgramm(program);
                }
            };

            if (Main.IsUseSever)
            {
                if (isServerResponce == true)
                {
                    Callback();
                }
                else
                {
                    if (DataSynchonizedEvent != null)
                    {
                        if (EditProgram == true)
                        {
                            // The edit payload is the index, a '┬' separator and the serialized
                            // program, all in one string. For example, index 2 gives "2┬" followed
                            // by the program text.
                            DataSynchonizedEvent(Enumerators.DataSyncType.FightProgram_Edit, $"{SelectProgramNum}" + "┬" + Parser.Parse<FightProgramm>(program));
                        }
                        else
                        {
                            DataSynchonizedEvent(Enumerators.DataSyncType.FightProgram_Create, program);
                        }
                    }
                }
            }
            else
            {
                Callback();
            }
        }

        /// <summary>
        /// Removes the program at SelectProgramNum and tells the fight program popup to drop it.
        /// That popup must exist when the callback runs. Only the index is sent to the server.
        /// </summary>
        public void DeleteProgram(bool isServerResponce = false)
        {
            System.Action Callback = () =>
            {
                GetPlayerData.fightProgramms.RemoveAt(SelectProgramNum);
                (MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_FIGHT_PROGRAM) as FightProgramPopUp).DeleteProgramm();
            };

            if (Main.IsUseSever)
            {
                if (isServerResponce)
                {
                    Callback();
                }
                else
                {
                    if (DataSynchonizedEvent != null)
                    {
                        DataSynchonizedEvent(Enumerators.DataSyncType.FightProgram_Delete, SelectProgramNum);
                    }
                }
            }
            else
            {
                Callback();
            }
        }

        /// <summary>
        /// Gives every bird whose assigned program has this name a fresh copy of SelectProgram,
        /// through one ChangeBirdData call per bird. In server mode each of these is a separate
        /// sync request.
        /// </summary>
        public void EditProgrammInAllBird(string name)
        {
            foreach (var bird in _playerData.playerBirds)
            {
                if (bird.program != null)
                {
                    if (bird.program.fpName == name)
                    {
                        List<StatsBirdData> newData = new List<StatsBirdData>();
                        newData.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_FIGHTPROGRAM, new FightProgramm(SelectProgram)));
                        MM_Client.PlayerManager.ChangeBirdData(bird.birdType, newData);
                    }
                }
            }
        }

        /// <summary>
        /// Marks the skin at skinIndex as OPENED. An index outside the list changes nothing.
        /// </summary>
        public void OpenSkin(int skinIndex, bool isServerResponce = false)
        {
            System.Action Callback = () =>
            {
                for (int i = 0; i < GetPlayerData.skins.Count; i++)
                {
                    if (i == skinIndex)
                    {
                        GetPlayerData.skins[i].skinType = Enumerators.SkinType.OPENED;
                    }
                }
            };

            if (Main.IsUseSever)
            {
                if (isServerResponce)
                {
                    Callback();
                }
                else
                {
                    if (DataSynchonizedEvent != null)
                    {
                        DataSynchonizedEvent(Enumerators.DataSyncType.Skin, skinIndex);
                    }
                }
            }
            else
            {
                Callback();
            }
        }

        /// <summary>
        /// Settles a title fight. Online, the fight goes to the server as a bot fight (the defender
        /// has no uniqID, or the opponent owner is "BOSS") or as a player title fight, and the
        /// response call changes the holder. Offline, rewards and bird stats are applied here, and
        /// then the title passes to the winner.
        /// </summary>
        public void TitleFight(int colonyID, int titleID, BattleProgram battleProg, PlayerLight attackHolder, PlayerLight deffHolder, bool isServerResponce = false)
        {
            System.Action Callback = () =>
            {
                // The new holder is the attacker if the battle winner's name matches the attacker;
                // otherwise the defender keeps the title.
                MM_Client.PlayerManager.ChangeTitleHolder(colonyID, titleID, battleProg.winer == attackHolder.playerName ? attackHolder : deffHolder);
            };

            if (Main.IsUseSever)
            {
                if (isServerResponce)
                {
                    Callback();
                }
                else
                {
                    if (string.IsNullOrEmpty(deffHolder.uniqID) || battleProg.birdOpponent.ownerName == "BOSS")
                    {
                        MM_Client.NetworkManager.Request_BotFight(colonyID, titleID, battleProg, deffHolder, attackHolder);
                    }
                    else
                    {
                        MM_Client.NetworkManager.Request_TitleFight(colonyID, titleID, battleProg, deffHolder, attackHolder);
                    }
                }
            }
            else
            {
                // Offline win path: each non-zero reward is paid through the normal change
                // methods, and the attacker's bird copy takes on the fight's results.
                if (battleProg.winer == attackHolder.playerName)
                {
                    if (battleProg.battleReward.dollars != 0)
                    {
                        MM_Client.PlayerManager.ChangeDollarsCount(battleProg.battleReward.dollars);
                    }
                    if (battleProg.battleReward.FCDollars != 0)
                    {
                        MM_Client.PlayerManager.ChangeFCCount(battleProg.battleReward.FCDollars);
                    }
                    if (battleProg.battleReward.energy != 0)
                    {
                        MM_Client.PlayerManager.IncreaseEnergy(battleProg.battleReward.energy);
                    }
                    if (battleProg.battleReward.sponsor != null)
                    {
                        // A reward sponsor card merges into an owned card of the same type by
                        // adding counts, or is added as a new entry. The list is then re-set so
                        // that listeners are notified.
                        var isFind = false;
                        for (int i = 0; i < MM_Client.PlayerManager.GetPlayerData.sponsorsCards.Count; i++)
                        {
                            if (MM_Client.PlayerManager.GetPlayerData.sponsorsCards[i].type == battleProg.battleReward.sponsor.type)
                            {
                                MM_Client.PlayerManager.GetPlayerData.sponsorsCards[i].count = MM_Client.PlayerManager.GetPlayerData.sponsorsCards[i].count + battleProg.battleReward.sponsor.count;
                                isFind = true;
                            }
                        }
                        if (isFind == false)
                        {
                            MM_Client.PlayerManager.GetPlayerData.sponsorsCards.Add(battleProg.battleReward.sponsor);
                        }
                        MM_Client.PlayerManager.ChangeSposorsList(MM_Client.PlayerManager.GetPlayerData.sponsorsCards);
                    }
                    attackHolder.holdingBirdExemplar.UpdateStats(battleProg.birdPlayer, battleProg);
                    // After a win, the stored bird gets its power back to full and keeps the
                    // health it ended the fight with.
                    attackHolder.holdingBirdExemplar.currentPower = battleProg.birdPlayer.power;
                    attackHolder.holdingBirdExemplar.currentHealth = battleProg.birdPlayer.currentHealth;
                    if (battleProg.birdPlayer.power<0 || attackHolder.holdingBirdExemplar.currentPower < 0)
                    {
                        MM_Client.DebugManager.Log("attackHolderholdingBirdExemplar!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
                    }

                    // Sponsor cashback sums every sponsor's winValue on an outright win by the
                    // bird's owner, and loseValue otherwise, including on a draw. For example, two
                    // sponsors with winValue 10 and 15 pay 25 on a win.
                    int sponsorCashBack = 0;
                    for (int i = 0; i < attackHolder.holdingBirdExemplar.sponosrs.Count; i++)
                    {
                        if (battleProg.winer == attackHolder.holdingBirdExemplar.ownerName && !battleProg.draw)
                        {
                            sponsorCashBack += attackHolder.holdingBirdExemplar.sponosrs[i].winValue;
                        }
                        else
                        {
                            sponsorCashBack += attackHolder.holdingBirdExemplar.sponosrs[i].loseValue;
                        }
                    }
                    MM_Client.PlayerManager.ChangeDollarsCount(sponsorCashBack);
                }
                else
                {
                    // Loss path: the attacker's bird keeps the power and health it finished with,
                    // while the defender's bird is restored to full health and power.
                    attackHolder.holdingBirdExemplar.UpdateStats(battleProg.birdPlayer, battleProg);
                    attackHolder.holdingBirdExemplar.currentPower = battleProg.birdPlayer.currentPower;
                    attackHolder.holdingBirdExemplar.currentHealth = battleProg.birdPlayer.currentHealth;

                    deffHolder.holdingBirdExemplar.UpdateStats(battleProg.birdOpponent, battleProg);
                    deffHolder.holdingBirdExemplar.currentHealth = battleProg.birdOpponent.maxHealth;
                    deffHolder.holdingBirdExemplar.currentPower = battleProg.birdOpponent.power;
                }

                Callback();
            }
        }

        /// <summary>
        /// Puts newHolder on the given title and tells GameManager about the old and new holders.
        /// titleID -1 means there is no title, and nothing happens.
        /// </summary>
        public void ChangeTitleHolder(int colonyID, int titleID, PlayerLight newHolder)
        {
            if (titleID != -1)
            {
                Title title = MM_Client.PlayerManager.GetPlayerData.Colonies[colonyID].titles[titleID];

                // Only a change of holder name restarts the holding timer and empties the bank.
                // The timer is server time plus 3 days. A holder winning again keeps both.
                if (newHolder.playerName != title.titleHolder.playerName)
                {
                    GetPlayerData.holdingTime[colonyID][titleID] = MM_Client.TimerManager.ServerTime + new TimeSpan(3, 0, 0, 0);
                    title.cashBank = 0;
                }

                // The old holder is copied before being replaced, so ChangeTitle receives its
                // prior state rather than the new one.
                var oldHolder = new PlayerLight(title.titleHolder.playerName, title.titleHolder.uniqID, title.titleHolder.holdingBirdExemplar, title.titleHolder.wager);
                title.titleHolder = newHolder;

                MM_Client.GameManager.ChangeTitle(oldHolder, newHolder);
            }
        }

        /// <summary>
        /// Resets every colony's income, then assigns all title holders from the dictionary.
        /// holders must have an entry for each colony index, with one holder per title.
        /// </summary>
        public void ChangeTitleHolders(Dictionary<int, List<PlayerLight>> holders)
        {
            for (int i = 0; i < MM_Client.PlayerManager.GetPlayerData.Colonies.Length; i++)
            {
                MM_Client.PlayerManager.GetPlayerData.Colonies[i].ResetIncome(i);
            }

            for (int i = 0; i < GetPlayerData.Colonies.Length; i++)
            {
                for (int j = 0; j < GetPlayerData.Colonies[i].titles.Length; j++)
                {
                    // Colony 0, title 8 is left unchanged while the tutorial is incomplete and
                    // tutorPart is below 7.
                    if (i == 0 && j == 8 && !MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
                    {
                        if (MM_Client.PlayerManager.GetPlayerData.tutorPart < 7)
                        {
                            continue;
                        }
                    }
                    Title title = GetPlayerData.Colonies[i].titles[j];
                    title.titleHolder = holders[i][j];
                }
            }
        }

        /// <summary>
        /// Sets the wager on a title holder and raises WagerUpdated with [colonyID, titleID].
        /// Online, the request goes straight to NetworkManager instead of DataSynchonizedEvent.
        /// </summary>
        public void SetTitleWager(int colonyID, int titleID, int wager, bool isServerResponse = false)
        {
            System.Action Callback = () =>
            {
                GetPlayerData.Colonies[colonyID].titles[titleID].titleHolder.wager = wager;
                if (WagerUpdated != null)
                {
                    WagerUpdated(new object[] { colonyID, titleID });
                }
            };
            if (Main.IsUseSever)
            {
                if (isServerResponse == true)
                {
                    Callback();
                }
                else
                {
                    MM_Client.NetworkManager.Request_SetWager(colonyID, titleID, wager);
                }
            }
            else
            {
                Callback();
            }
        }

        /// <summary>
        /// Replaces, with a copy, every saved program whose name matches. Online, a call without
        /// the response flag does nothing; nothing is sent.
        /// </summary>
        public void UpdateFightProgram(FightProgramm program, bool isServerResponce = false)
        {
            System.Action Callback = () =>
            {
                for (int i = 0; i < GetPlayerData.fightProgramms.Count; i++)
                {
                    if (GetPlayerData.fightProgramms[i].fpName == program.fpName)
                    {
                        GetPlayerData.fightProgramms[i] = new FightProgramm(program);
                    }
                }
            };

            if (Main.IsUseSever)
            {
                if (isServerResponce)
                {
                    Callback();
                }
            }
            else
            {
                Callback();
            }
        }

        /// <summary>
        /// Each list position is a colony index, and each non-empty string is a bird index into
        /// playerBirds. For example, ["", "2"] reserves bird 2 for colony 1 and leaves colony 0
        /// unchanged.
        /// </summary>
        public void SetTournamentsBirds(List<string> tournamentsBirds)
        {
            for (int i = 0; i < tournamentsBirds.Count; i++)
            {
                if (!string.IsNullOrEmpty(tournamentsBirds[i]))
                {
                    MM_Client.PlayerManager.GetPlayerData.Colonies[i].reservedTournamentBird = MM_Client.PlayerManager.GetPlayerData.playerBirds[int.Parse(tournamentsBirds[i])];
                }
            }
        }

        #endregion

        /// <summary>
        /// Forwards a finished training to onTrainFinished subscribers.
        /// </summary>
        public void TrainingFinished(Enumerators.BirdType type)
        {
            if (onTrainFinished != null)
                onTrainFinished(type);
        }

        #region GameData

        /// <summary>
        /// Applies a bulk tournament update. Wagers and opponents are set per colony, and then the
        /// tournaments and round start times are stored through SetData. The loop runs over the
        /// opponent list, so the tournament list must be at least that long.
        /// </summary>
        public void ChangeTournaments(List<Tournament> tournaments, List<DateTime> roundsStarts, List<PlayerLight> tournamentsOpponents)
        {
            for (int i = 0; i < tournamentsOpponents.Count; i++)
            {
                SetWager(tournaments[i], i);

                if (tournamentsOpponents[i] != null)
                {
                    _playerData.Colonies[i].tournamentOpponent = tournamentsOpponents[i];
                }
                else
                {
                    // With no opponent, the colony's reserved tournament bird is cleared too.
                    _playerData.Colonies[i].tournamentOpponent = null;
                    _playerData.Colonies[i].reservedTournamentBird = null;
                }
                // Checked inside the loop, so the tournament popup's buttons are refreshed once
                // per colony while that screen is open.
                if (MM_Client.StateManager.AppState == Enumerators.ApplicationState.STATE_MENU_TOURNAMENT)
                {
                    (MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_COLONY_CHAMPIONSHIP_TOURNAMENT) as ColonyChampionshipTournamentPopUp).ActivateButtons();
                }
            }

            SetData(tournaments, roundsStarts);
        }

        /// <summary>
        /// Stores each colony's tournament and next round start. Colonies without an opponent have
        /// their tournament notifications cancelled when push notifications are on. roundsStarts
        /// must be at least as long as tournaments.
        /// </summary>
        public void SetData(List<Tournament> tournaments, List<DateTime> roundsStarts)
        {
            for (int i = 0; i < tournaments.Count; i++)
            {
                this._playerData.Colonies[i].tournament = tournaments[i];
                this._playerData.Colonies[i].nextRoundStartTime = roundsStarts[i];
                if (MM_Client.PlayerManager.GetPlayerData.PushNotificationEnable && this._playerData.Colonies[i].tournamentOpponent == null)
                {
                    for (int j = 0; j < 8; j++)
                    {
                        // Notification IDs are the digits 1, colony index and slot concatenated.
                        // For example, colony 2, slot 5 gives "125", which is 125. The same scheme
                        // is used in ChangeTournament.
                        string notificationID = "" + 1 + "" + i + "" + j;
                        LocalNotification.CancelNotification(System.Convert.ToInt32(notificationID));
                    }
                }
            }
        }

        /// <summary>
        /// Updates one colony's tournament, start time, wager and opponent, then raises
        /// ChangeTournamentEvent with the colony index.
        /// </summary>
        public void ChangeTournament(int colonyIndex, Tournament tournament, DateTime roundStart, PlayerLight tournamentOpponent)
        {
            this._playerData.Colonies[colonyIndex].tournament = tournament;
            this._playerData.Colonies[colonyIndex].nextRoundStartTime = roundStart;
            SetWager(tournament, colonyIndex);

            if (tournamentOpponent != null)
            {
                if (MM_Client.PlayerManager.GetPlayerData.PushNotificationEnable)
                {
                    // Schedules 8 round-result notifications. The first fires at
                    // nextRoundStartTime minus server time, and each later one fires
                    // Main.RoundsWaitTime after the previous. For example, with a 2h start and a
                    // 1h wait, they fire at 2h, 3h and so on up to 9h.
                    TimeSpan timeSpan = new TimeSpan();
                    for (int i = 0; i < 8; i++)
                    {
                        string notificationID = "" + 1 + "" + colonyIndex + "" + i;

                        if (i <= 0)
                        {
                            timeSpan = this._playerData.Colonies[colonyIndex].nextRoundStartTime - MM_Client.TimerManager.ServerTime;
                        }
                        else
                        {
                            timeSpan = timeSpan + Main.RoundsWaitTime;
                        }

                        // Cancelling the same ID before sending replaces any earlier notification
                        // for that slot instead of leaving a duplicate.
                        LocalNotification.CancelNotification(System.Convert.ToInt32(notificationID));
                        LocalNotification.SendNotification(System.Convert.ToInt32(notificationID),
                            timeSpan,
                            "Cockfighter",
                            "Tournament Round Results are in!",
                            new Color32(255, 68, 68, 255),
                            true,
                            true,
                            true,
                            "app_icon");
                    }
                }
                this._playerData.Colonies[colonyIndex].tournamentOpponent = tournamentOpponent;
            }
            else
            {
                this._playerData.Colonies[colonyIndex].tournamentOpponent = null;
                this._playerData.Colonies[colonyIndex].reservedTournamentBird = null;
            }
            if (MM_Client.StateManager.AppState == Enumerators.ApplicationState.STATE_MENU_TOURNAMENT)
            {
                (MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_COLONY_CHAMPIONSHIP_TOURNAMENT) as ColonyChampionshipTournamentPopUp).ActivateButtons();
            }

            if (ChangeTournamentEvent != null)
            {
                ChangeTournamentEvent(colonyIndex);
            }
        }

        /// <summary>
        /// Reads the player's own bid out of the tournament bidders into the colony's Wager. The
        /// colony wager is reset to a new Wager only when the bidder list is null or empty. If
        /// bidders exist but none is the player, the old wager stays.
        /// </summary>
        private void SetWager(Tournament tournament, int colonyIndex)
        {
            if (tournament.bidders != null && tournament.bidders.Count > 0)
            {
                int index = -1;

                for (int j = 0; j < tournament.bidders.Count; j++)
                {
                    // Each bidder entry is "uniqID╫comma list". Only the first entry whose ID
                    // equals the player's uniqID is used.
                    string[] httpdata = tournament.bidders[j].Split('╫');

                    if (httpdata[0] == MM_Client.PlayerManager.GetPlayerData.uniqID)
                    {
                        MM_Client.DebugManager.Log(httpdata[0]);
                        index = j;
                        break;
                    }
                }
                if (index != -1)
                {
                    string[] httpdata = tournament.bidders[index].Split('╫');

                    string[] arrayOfWager = httpdata[1].Split(',');

                    // At most 12 values are read, one per Wager field, in the order of the cases
                    // below. Empty fields become 0, and fewer fields leave the remaining Wager
                    // fields unchanged.
                    int[] wager = new int[12];

                    for (int j = 0; j < arrayOfWager.Length && j < wager.Length; j++)
                    {
                        if (string.IsNullOrEmpty(arrayOfWager[j]))
                        {
                            wager[j] = 0;
                        }
                        else
                        {
                            // int.Parse throws on a non-numeric field, which aborts the rest of
                            // the update.
                            wager[j] = int.Parse(arrayOfWager[j]);
                        }
                        switch (j)
                        {
                            case 0:
                                MM_Client.PlayerManager.GetPlayerData.Colonies[colonyIndex].tournamentWager.betByWinAttackerBird = wager[j];
                                break;
                            case 1:
                                MM_Client.PlayerManager.GetPlayerData.Colonies[colonyIndex].tournamentWager.betByKOAttackerBird = wager[j];
                                break;
                            case 2:
                                MM_Client.PlayerManager.GetPlayerData.Colonies[colonyIndex].tournamentWager.betByFightLengthAttackerBird = wager[j];
                                break;
                            case 3:
                                MM_Client.PlayerManager.GetPlayerData.Colonies[colonyIndex].tournamentWager.betByWinDefenderBird = wager[j];
                                break;
                            case 4:
                                MM_Client.PlayerManager.GetPlayerData.Colonies[colonyIndex].tournamentWager.betByKODefenderBird = wager[j];
                                break;
                            case 5:
                                MM_Client.PlayerManager.GetPlayerData.Colonies[colonyIndex].tournamentWager.betByFightLengthDefenderBird = wager[j];
                                break;
                            case 6:
                                MM_Client.PlayerManager.GetPlayerData.Colonies[colonyIndex].tournamentWager.betBigByWinAttackerBird = wager[j];
                                break;
                            case 7:
                                MM_Client.PlayerManager.GetPlayerData.Colonies[colonyIndex].tournamentWager.betBigByKOAttackerBird = wager[j];
                                break;
                            case 8:
                                MM_Client.PlayerManager.GetPlayerData.Colonies[colonyIndex].tournamentWager.betBigByFightLengthAttackerBird = wager[j];
                                break;
                            case 9:
                                MM_Client.PlayerManager.GetPlayerData.Colonies[colonyIndex].tournamentWager.betBigByWinDefenderBird = wager[j];
                                break;
                            case 10:
                                MM_Client.PlayerManager.GetPlayerData.Colonies[colonyIndex].tournamentWager.betBigByKODefenderBird = wager[j];
                                break;
                            case 11:
                                MM_Client.PlayerManager.GetPlayerData.Colonies[colonyIndex].tournamentWager.betBigByFightLengthDefenderBird = wager[j];
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            else
            {
                MM_Client.PlayerManager.GetPlayerData.Colonies[colonyIndex].tournamentWager = new Wager();
            }
        }

        /// <summary>
        /// event, когда в программе добавляется новый или удаляется ход
        /// </summary>
        public void AddMoveToFightProgram()
        {
            // Notifies listeners that the program's move list changed, passing EditMove as the
            // argument.
            if (ChangeFightProgram != null)
            {
                ChangeFightProgram(EditMove);
            }
        }

        /// <summary>
        /// Builds the current bird's program from SelectProgram. Bird types up to CHEETA in enum
        /// order lose every Special move. The program is then recalculated for the bird type, and a
        /// copy is applied through ChangeBirdData.
        /// </summary>
        public void LoadProgram()
        {
            // Works on a copy so that removing moves does not change the selected program itself.
            FightProgramm calcProg = new FightProgramm(SelectProgram);
            if (MM_Client.PlayerManager.GetCurrentBird.birdType <= Enumerators.BirdType.CHEETA)
            {
                for (int i = 0; i < calcProg.moves.Count; i++)
                {
                    if (calcProg.moves[i].type == Enumerators.MoveType.Special)
                    {
                        calcProg.moves.RemoveAt(i);
                        // Steps back after RemoveAt so the move that slid into position i is
                        // checked too. Without this, two Special moves in a row would leave the
                        // second one.
                        i--;
                    }
                }
            }
            calcProg.CalculateProgram(MM_Client.PlayerManager.GetCurrentBird.birdType);

            List<StatsBirdData> newData = new List<StatsBirdData>();
            newData.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_FIGHTPROGRAM, new FightProgramm(calcProg)));
            MM_Client.PlayerManager.ChangeBirdData(MM_Client.PlayerManager.GetCurrentBird.birdType, newData);
        }

        /// <summary>
        /// Raises both the current-bird and the bird-scroll refresh events with null. It is used
        /// after bird data or program changes.
        /// </summary>
        public void RefreshBirds()
        {
            if (ChangeCurrentBirdEvent != null)
            {
                ChangeCurrentBirdEvent(null);
            }

            if (RefreshBidsScrollEvent != null)
            {
                RefreshBidsScrollEvent(null);
            }
        }

        /// <summary>
        /// Returns true when a name is already taken by any bird's assigned program or by a saved
        /// program. While editing, it always returns false, so an edited program can keep its own
        /// name.
        /// </summary>
        public bool CheckProgrammName(string name)
        {
            if (MM_Client.PlayerManager.EditProgram)
            {
                return false;
            }

            foreach (var bird in _playerData.playerBirds)
            {
                if (bird.program != null)
                {
                    if (bird.program.fpName == name)
                    {
                        return true;
                    }
                }
            }

            foreach (var program in _playerData.fightProgramms)
            {
                if (program.fpName == name)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the displayed bird model from the small bird-choice popup, or null when that popup
        /// is not available.
        /// </summary>
        public GameObject GetCurrentBirdModel()
        {
            if ((GameClient.Get<IUIManager>().GetElement(Enumerators.UIElementEnum.POPUP_CHOOSE_BIRD_SMALL_SCROLL) as ChooseBirdSmallScrollPopUp) == null)
            {
                return null;
            }
            return (GameClient.Get<IUIManager>().GetElement(Enumerators.UIElementEnum.POPUP_CHOOSE_BIRD_SMALL_SCROLL) as ChooseBirdSmallScrollPopUp).CurrentBirdModel();
        }

        /// <summary>
        /// Raises ChangingBirdEvent with null for listeners reacting to a bird switch.
        /// </summary>
        public void ChangingBird()
        {
            if (ChangingBirdEvent != null)
            {
                ChangingBirdEvent(null);
            }
        }

        /// <summary>
        /// Clent Event When player start to previewSquenceProgram
        /// </summary>
        public void PreviewSequence()
        {
            this.GetCurrentBird.PreviewProgram(SelectProgram);
        }

        /// <summary>
        /// Clent Event When player click to stop previewSquenceProgram
        /// </summary>
        public void StopPreviewSequence()
        {
            this.GetCurrentBird.StopPreviewProgram();
        }

        /// <summary>
        /// Despite the name, the value is sent as a health delta, which ChangeBirdData adds and
        /// clamps to the range 0 to maxHealth.
        /// </summary>
        public void SetCurrentBirdHealth(int health)
        {
            List<StatsBirdData> newData = new List<StatsBirdData>();
            newData.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_CURRENT_HEALTH, health));
            MM_Client.PlayerManager.ChangeBirdData(MM_Client.PlayerManager.GetCurrentBird.birdType, newData);
        }

        #endregion

        #region server

        /// <summary>
        /// Изменяю файт прогу
        /// </summary>
        private void SetSelectProgram(FightProgramm value)
        {
            // Assigns first and notifies afterwards, so handlers reading SelectProgram see the new
            // value.
            _selectProgram = value;
            if (ChangeSelectFightProgram != null)
            {
                ChangeSelectFightProgram(null);
            }
        }

        /// <summary>
        /// Изменяю лист сообщений
        /// </summary>
        /// <param name="messages"></param>
        public void ChangeMessages(List<GlobalMessage> messages)
        {
            // A null list is ignored. Messages are added as they come; unlike GotNewMessage, no
            // existing copy is removed first.
            if (messages == null)
            {
                return;
            }
            for (int i = 0; i < messages.Count; i++)
            {
                GetPlayerData.globalMassagesPack.AddGlobalMessage(messages[i]);
            }
        }

        /// <summary>
        /// Sets up a bird material from skin index and colours, then shares it across all of the
        /// bird's main renderers. skinType picks a texture from camouflagesForBird, so it must be a
        /// valid index into that array.
        /// </summary>
        public static void SetMaterial(Material mat, ParticlesTransform pt, Color32 mainColor, Color32 secondaryColor, int skinType)
        {
            mat.mainTexture = pt.camouflagesForBird[skinType];

            // Skin index 3 is used as the metallic map for other skins and has none itself. Its
            // gloss values are 0.3, skin 9 gets 0.5, and every other skin gets 0.2.
            if (skinType != 3)
            {
                mat.SetTexture("_MetallicGlossMap", pt.camouflagesForBird[3]);
                if (skinType == 9)
                {
                    mat.SetFloat("_SmoothnessTextureChannel", 0.5f);
                    mat.SetFloat("_GlossMapScale", 0.5f);
                    mat.SetFloat("_Glossiness", 0.5f);
                    mat.SetFloat("_Metallic", 0.5f);
                }
                else
                {
                    mat.SetFloat("_SmoothnessTextureChannel", 0.2f);
                    mat.SetFloat("_GlossMapScale", 0.2f);
                    mat.SetFloat("_Glossiness", 0.2f);
                    mat.SetFloat("_Metallic", 0.2f);
                }
                // In Unity's Standard shader, the _METALLICGLOSSMAP keyword has to be on for the
                // metallic texture to be sampled, and off when the texture is removed.
                mat.EnableKeyword("_METALLICGLOSSMAP");
            }
            else
            {
                mat.SetTexture("_MetallicGlossMap", null);
                mat.SetFloat("_SmoothnessTextureChannel", 0.3f);
                mat.SetFloat("_GlossMapScale", 0.3f);
                mat.SetFloat("_Glossiness", 0.3f);
                mat.SetFloat("_Metallic", 0.3f);
                mat.DisableKeyword("_METALLICGLOSSMAP");
            }
            // The secondary colour, converted from bytes to the 0–1 range and doubled, drives the
            // emission. For example, red 128 becomes about 0.5 and then about 1.0.
            var color = new Color(secondaryColor.r / 255f, secondaryColor.g / 255f, secondaryColor.b / 255f, secondaryColor.a / 255f) * 2f;
            mat.SetColor("_EmissionColor", color);
            mat.color = mainColor;
            // The same material is assigned as sharedMaterial on every renderer. Under Unity
            // rules, changes to it show on every renderer that shares it.
            for (int i = 0; i < pt.mainMaterial.Length; i++)
            {
                pt.mainMaterial[i].sharedMaterial = mat;
            }
        }

        /// <summary>
        /// Re-applies the current bird's colours and skin to the model shown in the choice popup.
        /// That popup's model must exist, or the chained calls throw on null.
        /// </summary>
        public void SetCurrentBirdMaterial()
        {
            SetMaterial(MM_Client.PlayerManager.GetCurrentBirdModel().GetComponentInChildren<ParticlesTransform>().mainMaterial[0].sharedMaterial, MM_Client.PlayerManager.GetCurrentBirdModel().GetComponentInChildren<ParticlesTransform>(), MM_Client.PlayerManager.GetCurrentBird.mainColor, MM_Client.PlayerManager.GetCurrentBird.secondaryColor, MM_Client.PlayerManager.GetCurrentBird.skinType);
        }

        /// <summary>
        /// Passes the two birds and optional fight figures to the matchup stats popup, which
        /// decides what to show.
        /// </summary>
        public void ShowMatchupStuts(Bird bird1, Bird bird2, bool isMatchup, BirdFightStuts bfs1 = null, BirdFightStuts bfs2 = null, int fightLength = 0, int winnerX = 0, bool draw = false, bool isReserved = false)
        {
            (GameClient.Get<IUIManager>().GetElement(Enumerators.UIElementEnum.POPUP_MUTCHUP_STATS) as MatchupStatsPopUp).CheckInfo(draw, bird1, bird2, isMatchup, bfs1, bfs2, fightLength, winnerX, isReserved);
        }

        /// <summary>
        /// Same popup, filled from two tournament standing entries instead of birds.
        /// </summary>
        public void ShowStandingMatchupStuts(TournStandingPlayer standingsPlayer, TournStandingPlayer standingsOpponent)
        {
            (GameClient.Get<IUIManager>().GetElement(Enumerators.UIElementEnum.POPUP_MUTCHUP_STATS) as MatchupStatsPopUp).CheckInfo(standingsPlayer, standingsOpponent);
        }

        #endregion server

        #region private methods

        /// <summary>
        /// The quit confirmation is shown in every state except the two loading states.
        /// </summary>
        private void EscapeButtonFunctionality()
        {
            if (MM_Client.StateManager.AppState != Enumerators.ApplicationState.STATE_LOADING && MM_Client.StateManager.AppState != Enumerators.ApplicationState.STATE_START_LOADING)
            {
                MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_ARE_YOU_SURE);
            }
        }

        #endregion private methods

        #region Events

        /// <summary>
        /// Called once data has loaded. It adopts the loaded PlayerData, counts the session, and
        /// fills colony data before asking GameManager for colony information. Networking starts
        /// only if the player has a bird list.
        /// </summary>
        public void OnDataLoadedEvent()
        {
            _playerData = MM_Client.DataManager.GetData;
            _playerData.SessionsCounter++;
            MM_Client.DataManager.SetColonyData();
            MM_Client.GameManager.GetColonyInformation();

            _isLoadData = true;
            _playerData.linkCounter++;

            // With a null bird list, networking is not started, although both counters have
            // already been incremented.
            if (_playerData.playerBirds == null)
            {
                return;
            }
            MM_Client.NetworkManager.RunNetworking();
        }

        /// <summary>
        /// Handles a pushed global message. Any stored message with the same ID is removed first,
        /// so a resent message replaces the old one instead of duplicating it.
        /// </summary>
        private void GotNewMessage(object[] obj)
        {
            var newMsg = obj[0] as GlobalMessage;
            var findMsg = MM_Client.DataManager.GetData.globalMassagesPack.GetMessageById(newMsg.gmMessageId);
            if (findMsg != null)
            {
                MM_Client.DataManager.GetData.globalMassagesPack.RemoveMessage(findMsg);
            }
            MM_Client.DataManager.GetData.globalMassagesPack.AddGlobalMessage(newMsg);
            if (AddedNewMessageEvent != null)
            {
                AddedNewMessageEvent(newMsg);
            }
        }

        /// <summary>
        /// Removes each listed message ID that is present; unknown IDs are skipped. MessagesRemoved
        /// fires once, even if nothing was found.
        /// </summary>
        public void GotListOfMessagesForRemove(List<string> ids)
        {
            if (ids == null)
            {
                return;

            }
            for (int i = 0; i < ids.Count; i++)
            {
                var findMsg = MM_Client.DataManager.GetData.globalMassagesPack.GetMessageById(ids[i]);
                if (findMsg != null)
                {
                    MM_Client.DataManager.GetData.globalMassagesPack.RemoveMessage(findMsg);
                }
            }
            if (MessagesRemoved != null)
            {
                MessagesRemoved(null);
            }
        }

        /// <summary>
        /// Hands the raw training/ads payload straight to ADManager.
        /// </summary>
        public void OnGetTrainingsData(object[] obj)
        {
            MM_Client.ADManager.InitAdsData(obj);
        }

        /// <summary>
        /// Runs on the Init timer. The flag is cleared before saving, so a change made during the
        /// save sets it again and gets saved on a later tick.
        /// </summary>
        private void TimerToSavePlayerData(object[] param)
        {
            if (NeedSaving == true)
            {
                NeedSaving = false;
                MM_Client.DataManager.SavePlayerData();
            }
        }
        
        /// <summary>
        /// Kept empty; nothing is done on the fixed update step.
        /// </summary>
        public void FixedUpdate()
        {
        }

        #endregion Events
    }
}
