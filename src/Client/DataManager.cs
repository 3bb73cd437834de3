/*
 * Builds, loads and saves the player's PlayerData. Init fills a default PlayerData through
 * SetBaseData (start birds, one fight program and five bot-populated colonies) and sets the static
 * _startLoadData flag. Update then runs one LoadingData step every 0.2 seconds: the first step
 * replaces the defaults with the save file's contents when the file is non-empty, and the next
 * raises DataLoadedEvent and sets _dataIsLoaded. The save file holds PlayerData serialized by
 * Parser and encrypted with NetMsg.PRIVATE_FOR_DATA. SavePlayerData writes nothing until
 * _dataIsLoaded is set, so defaults never overwrite a file that has not been read yet.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using JsonFx.Json;
using System.IO;
using System.Net.NetworkInformation;
using System.Linq;
using System.Text;
using Ionic.Zip;
namespace CockFighter.Client
{
    public class DataManager : IDataManager, IService
    {
        #region Variable Declaration
        /// <summary>
        /// Static, so shared by every DataManager; Init sets it and the final LoadingData step
        /// clears it, which stops Update from stepping.
        /// </summary>
        public static bool _startLoadData = false;
        /// <summary>
        /// Set once loading has finished; SavePlayerData does nothing before that.
        /// </summary>
        public static bool _dataIsLoaded = false;

        PlayerData _playerData;
        Dictionary<Enumerators.UIElementEnum, GameObject> _uiElementsPrefabs;
        Dictionary<int, StandingsData> standings;
        Dictionary<int, PrizeList> prizeList;
        int _numData = 0;
        float _timer = 0;
        string allText = string.Empty;
        public List<StandingsData> tournamentsPlayers = new List<StandingsData>();
        public bool isTutorFightComplete { get; set; }
        public bool isTutorFightStart { get; set; }
        /// <summary>
        /// Bumped once per completed load through MM_Client.DataManager and logged with
        /// DataLoadedEvent.
        /// </summary>
        int _loadingParts = 0;
        #endregion

        #region Event Declaration

        public event ChangeData PrefabsLoadedEvent;
        public event ChangeData DataLoadedEvent;

        #endregion

        #region Getter/Setter
        public PlayerData GetData
        {
            get
            {
                return _playerData;
            }
        }

        public Dictionary<Enumerators.UIElementEnum, GameObject> UIElementsPrefabs
        {
            get
            {
                return _uiElementsPrefabs;
            }
        }

        public int LoadingParts
        {
            get
            {
                return _loadingParts;
            }
            set
            {
                _loadingParts = value;
            }
        }
        #endregion

        #region IDataManager members
        /// <summary>
        /// SetBaseData must run before loading starts, because LoadPlayerData replaces _playerData
        /// only when the save file has content.
        /// </summary>
        public void Init()
        {
            SetBaseData();

            _startLoadData = true;
        }

        public void SetBaseData()
        {
            _playerData = new PlayerData();

            _playerData.SetStartBirds();
            _playerData.SetBaseOwnedSponsors();
            _playerData.currentBirdIndex = 0;
            _playerData.skins = Main.defaultSkins;
            _playerData.fightProgramms = new List<FightProgramm>();
            _playerData.fightProgramms.Add(new FightProgramm().FirstProg());
            SetColonyData();
            // SetStartBirds appends without clearing, so the list is cleared and refilled to end
            // with exactly one Bird per entry of Main.birdsNames.
            _playerData.playerBirds.Clear();
            _playerData.SetStartBirds();

            _playerData.globalMassagesPack = new GlobalMessagePack();
        }

        /// <summary>
        /// Builds five colonies indexed 0 to 4, one per boss type Boss1 to Boss5, found with
        /// Enum.Parse, which throws if that name is missing from BirdType. The same three bot
        /// NetPlayers are shared by every colony: two go into each botList and the third names the
        /// tournament holder.
        /// </summary>
        public void SetColonyData()
        {
            NetPlayer newBoss = new NetPlayer("Juliet");
            NetPlayer tournamentHolder = new NetPlayer("Juliet");
            NetPlayer newBird = new NetPlayer("Juliet");
            newBoss.isBot = true;
            tournamentHolder.isBot = true;
            newBird.isBot = true;
            _playerData.Colonies = new Colony[5];
            for (int i = 0; i < _playerData.Colonies.Length; i++)
            {
                _playerData.Colonies[i] = new Colony(i);
                Enumerators.BirdType type = (Enumerators.BirdType)Enum.Parse(typeof(Enumerators.BirdType), "Boss" + (i + 1));
                _playerData.Colonies[i].boss = _playerData.GetStartBirds().Find(_Bird => _Bird.birdType == type);
                _playerData.Colonies[i].boss.program = FightProgramm.GetFightProgram(type, false);
                _playerData.Colonies[i].boss = new Bird(_playerData.GetStartBirds().Find(_Bird => _Bird.birdType == type));
                if (i < 3)
                    _playerData.Colonies[i].boss.secondaryColor = Color.yellow;
                else
                    _playerData.Colonies[i].boss.secondaryColor = Color.red;

                _playerData.Colonies[i].botList.Add(newBoss);
                _playerData.Colonies[i].botList.Add(tournamentHolder);

                _playerData.Colonies[i].birdsList = InitBirdsList(i);
                _playerData.Colonies[i].tournamentWager = new Wager();
                _playerData.Colonies[i].nextRoundStartTime = DateTime.Now + new TimeSpan(1, 0, 0);

                // Boss levels by colony index are 1, 2, 3, 6 and 7; any other index keeps the
                // level the copied bird already had.
                switch (i)
                {
                    case 0:
                        _playerData.Colonies[i].boss.SetLevel(1);
                        break;
                    case 1:
                        _playerData.Colonies[i].boss.SetLevel(2);
                        break;
                    case 2:
                        _playerData.Colonies[i].boss.SetLevel(3);
                        break;
                    case 3:
                        _playerData.Colonies[i].boss.SetLevel(6);
                        break;
                    case 4:
                        _playerData.Colonies[i].boss.SetLevel(7);
                        break;
                    default:
                        break;
                }
                _playerData.Colonies[i].boss.currentPower = _playerData.Colonies[i].boss.power;
                _playerData.Colonies[i].boss.currentHealth = _playerData.Colonies[i].boss.maxHealth;
                // Random.Range with int arguments excludes the upper bound, so win is 10 to 39,
                // lose 10 to 29, draw 10 to 19, kos 1 to 9 and streak -2 to 1.
                _playerData.Colonies[i].boss.win = UnityEngine.Random.Range(10, 40);
                _playerData.Colonies[i].boss.lose = UnityEngine.Random.Range(10, 30);
                _playerData.Colonies[i].boss.draw = UnityEngine.Random.Range(10, 20);
                _playerData.Colonies[i].boss.kos = UnityEngine.Random.Range(1, 10);
                _playerData.Colonies[i].boss.streak = UnityEngine.Random.Range(-2, 2);

                // Each title gets a random bot from the two in botList, a copy of a random bird
                // from this colony's birdsList and a wager from 0 to 4.
                foreach (var title in _playerData.Colonies[i].titles)
                {
                    NetPlayer bird = _playerData.Colonies[i].botList[UnityEngine.Random.Range(0, _playerData.Colonies[i].botList.Count)];
                    title.titleHolder = new PlayerLight(bird.name, bird.uniqID, new Bird(_playerData.Colonies[i].birdsList[UnityEngine.Random.Range(0, _playerData.Colonies[i].birdsList.Count)]), 0);
                    title.titleHolder.wager = UnityEngine.Random.Range(0, 5);
                }
                _playerData.Colonies[i].tournament = new Tournament();
                _playerData.Colonies[i].tournament.holder = new PlayerLight(newBird.name, newBird.uniqID, _playerData.Colonies[i].boss, 0);
                _playerData.Colonies[i].boss.ownerName = "BOSS";
            }

            // After the loop, colony 0's title at index 8 gets a fixed MedBird exemplar with 98
            // health, so Colony must create at least nine titles.
            _playerData.Colonies[0].titles[8].titleHolder.holdingBirdExemplar = new Bird(Enumerators.BirdType.MedBird, new int[] { 1, 5, 48, 61, 52 }, new int[] { 1, 1, 1, 2, 2, 2, 3, 3, 4, 4 }, "Zephyr", true, string.Empty, false);
            _playerData.Colonies[0].titles[8].titleHolder.holdingBirdExemplar.ownerName = Bird.GetNameByType(_playerData.Colonies[0].titles[8].titleHolder.holdingBirdExemplar.birdType);
            _playerData.Colonies[0].titles[8].titleHolder.holdingBirdExemplar.maxHealth = 98;
            _playerData.Colonies[0].titles[8].titleHolder.holdingBirdExemplar.currentHealth = 98;
        }

        public void Update()
        {
            if (_startLoadData)
            {
                _timer += Time.deltaTime;

                // With frames accumulating time, step 0 runs once more than 0.2 seconds have
                // passed since Init, and the finishing step runs after a second such interval.
                if (_timer > 0.2f)
                {
                    _timer = 0;
                    LoadingData(_numData);
                    _numData++;
                }
            }
        }

        public void FixedUpdate()
        {
        }

        #endregion

        /// <summary>
        /// Picks uniformly from Main.primaryColors or Main.secondaryColors; the int Range excludes
        /// its upper bound, so every index drawn is in the array.
        /// </summary>
        Color32 GetRandomColor(bool isPrimary)
        {
            Color32 temp = new Color32();
            if (isPrimary)
            {
                temp = Main.primaryColors[UnityEngine.Random.Range(0, Main.primaryColors.Length)];
            }
            else
            {
                temp = Main.secondaryColors[UnityEngine.Random.Range(0, Main.secondaryColors.Length)];
            }
            return temp;
        }

        /// <summary>
        /// Colony 0 gets a small and a medium bird; colonies 1 to 4 each get small, medium, medium,
        /// small; any other index gives an empty list. Every bird is a copy of one of the two
        /// templates, given random primary and secondary colours.
        /// </summary>
        List<Bird> InitBirdsList(int i)
        {
            List<Bird> tmpBirdsList = new List<Bird>();
            Bird tempSmallBird = new Bird(Enumerators.BirdType.SmallBird, Main.birdsBasicStats[Enumerators.BirdType.SmallBird], Main.birdsSponsorsPlaces[Enumerators.BirdType.SmallBird], Main.birdsNames[Enumerators.BirdType.SmallBird], true, string.Empty, false);
            Bird tempMedBird = new Bird(Enumerators.BirdType.MedBird, Main.birdsBasicStats[Enumerators.BirdType.MedBird], Main.birdsSponsorsPlaces[Enumerators.BirdType.MedBird], Main.birdsNames[Enumerators.BirdType.MedBird], true, string.Empty, false);
            switch (i)
            {
                case 0:
                    tmpBirdsList.Add(new Bird(tempSmallBird));
                    tmpBirdsList.Add(new Bird(tempMedBird));
                    break;
                case 1:
                    tmpBirdsList.Add(new Bird(tempSmallBird));
                    tmpBirdsList.Add(new Bird(tempMedBird));
                    tmpBirdsList.Add(new Bird(tempMedBird));
                    tmpBirdsList.Add(new Bird(tempSmallBird));
                    break;
                case 2:
                    tmpBirdsList.Add(new Bird(tempSmallBird));
                    tmpBirdsList.Add(new Bird(tempMedBird));
                    tmpBirdsList.Add(new Bird(tempMedBird));
                    tmpBirdsList.Add(new Bird(tempSmallBird));
                    break;
                case 3:
                    tmpBirdsList.Add(new Bird(tempSmallBird));
                    tmpBirdsList.Add(new Bird(tempMedBird));
                    tmpBirdsList.Add(new Bird(tempMedBird));
                    tmpBirdsList.Add(new Bird(tempSmallBird));
                    break;
                case 4:
                    tmpBirdsList.Add(new Bird(tempSmallBird));
                    tmpBirdsList.Add(new Bird(tempMedBird));
                    tmpBirdsList.Add(new Bird(tempMedBird));
                    tmpBirdsList.Add(new Bird(tempSmallBird));
                    break;
                default:
                    break;
            }
            foreach (var bird in tmpBirdsList)
            {
                bird.mainColor = GetRandomColor(true);
                bird.secondaryColor = GetRandomColor(false);
            }
            return tmpBirdsList;
        }

        /// <summary>
        /// Step 0 loads the save file. Any later step finishes loading: it bumps LoadingParts,
        /// raises DataLoadedEvent, resets the step counter and flips the flags that stop Update and
        /// allow saving. DataLoadedEvent is invoked directly, so a handler must be attached before
        /// this step.
        /// </summary>
        void LoadingData(int num)
        {
            switch (num)
            {
                case 0:
                    LoadPlayerData();
                    break;

                default:
                    MM_Client.DebugManager.Log("Load Data.");
                    MM_Client.DataManager.LoadingParts++;
                    MM_Client.DebugManager.Log("DataLoadedEvent " + MM_Client.DataManager.LoadingParts); DataLoadedEvent();
                    _numData = 0;
                    _startLoadData = false;
                    _dataIsLoaded = true;
                    break;
            }
        }

        #region JSON methods

        /// <summary>
        /// Looks first in Application.persistentDataPath, then under
        /// /data/data/&lt;identifier&gt;/files. A non-empty file is decrypted and deserialized into
        /// _playerData, replacing the defaults. An empty file is recreated empty where it was
        /// found, and when neither file exists an empty one is created in persistentDataPath. Lines
        /// are read separately and joined without separators in Decrypt.
        /// </summary>
        public void LoadPlayerData()
        {
            FileStream NewStream;

            if (System.IO.File.Exists(Application.persistentDataPath + "/SuperCockfighterSound.txt"))
            {
                string[] readText = System.IO.File.ReadAllLines(Application.persistentDataPath + "/SuperCockfighterSound.txt");

                if (readText.Length > 0)
                {
                    _playerData = Parser.DeParse<PlayerData>(Decrypt(readText), Parser.MODE_FULL);
                }
                else
                {
                    NewStream = new FileStream(Application.persistentDataPath + "/SuperCockfighterSound.txt",
                    FileMode.Create,
                    FileAccess.Write);
                    NewStream.Close();
                }

            }
            else if (System.IO.File.Exists("/data/data/" + Application.identifier + "/files//SuperCockfighterSound.txt"))
            {
                string[] readText = System.IO.File.ReadAllLines("/data/data/" + Application.identifier + "/files//SuperCockfighterSound.txt");
                if (readText.Length > 0)
                {
                    _playerData = Parser.DeParse<PlayerData>(Decrypt(readText), Parser.MODE_FULL);
                }
                else
                {
                    NewStream = new FileStream("/data/data/" + Application.identifier + "/files//SuperCockfighterSound.txt",
                    FileMode.Create,
                    FileAccess.Write);
                    NewStream.Close();
                }
            }
            else
            {
                NewStream = new FileStream(Application.persistentDataPath + "/SuperCockfighterSound.txt",
                FileMode.Create,
                FileAccess.Write);
                NewStream.Close();
            }
        }

        /// <summary>
        /// Serializes _playerData with Parser in full mode, encrypts it with
        /// NetMsg.PRIVATE_FOR_DATA and writes the UTF-8 bytes to persistentDataPath, never to the
        /// fallback path that LoadPlayerData may have read from.
        /// </summary>
        public void SavePlayerData()
        {
            if (_dataIsLoaded)
            {
                string personal = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);

                string JSONString = Parser.Parse<PlayerData>(_playerData, Parser.MODE_FULL);

                JSONString = (JSONString.Encrypt(NetMsg.PRIVATE_FOR_DATA));

                // File.Create truncates any existing file and is disposed at once, releasing the
                // handle before the FileStream below reopens it.
                File.Create(Application.persistentDataPath + "/SuperCockfighterSound.txt").Dispose();

                FileStream NewStream = new FileStream(Application.persistentDataPath + "/SuperCockfighterSound.txt",
                FileMode.Create);

                byte[] Data = Encoding.UTF8.GetBytes(JSONString);
                NewStream.Write(Data, 0, Data.Length);
                NewStream.Close();
            }
        }

        /// <summary>
        /// Rebuilds the defaults, hands the new object to PlayerManager, deletes the save file and
        /// writes the defaults back; the write is skipped if loading has not finished.
        /// </summary>
        public void ResetPlayerData()
        {
            SetBaseData();
            MM_Client.PlayerManager.GetPlayerData = _playerData;
            if (System.IO.File.Exists(Application.persistentDataPath + "/SuperCockfighterSound.txt"))
            {
                string personal = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                System.IO.File.Delete(Application.persistentDataPath + "/SuperCockfighterSound.txt");
            }
            SavePlayerData();
        }

        /// <summary>
        /// Joins the lines into the allText field and tries to decrypt them with
        /// NetMsg.PRIVATE_FOR_DATA. Any exception is swallowed, and if the result is null or empty
        /// the joined raw text is returned instead, so text that does not decrypt reaches the
        /// parser unchanged.
        /// </summary>
        string Decrypt(string[] readText)
        {
            allText = "";
            foreach (string _text in readText)
            {
                allText += _text;
            }

            string decryptString = string.Empty;
            try
            {
                decryptString = allText.Decrypt(NetMsg.PRIVATE_FOR_DATA);
            }
            catch
            {
                //do nothing
            }

            if (!string.IsNullOrEmpty(decryptString))
            {
                allText = decryptString;
            }
            return allText;
        }

        #endregion
    }
}
