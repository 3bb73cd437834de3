/*
 * Holds the player's saved state plus two small record types. The PlayerData constructor fills
 * every collection and sets starting values, including a 5 by 10 holdingTime grid and five
 * placeholder friend entries, so a new object can be used before any load. Some members are tagged
 * ParserIgnore, while the object as a whole is what DataManager serializes to the save file. Start
 * birds are built from Main's bird tables by position, and CalctulateBirdsCount derives each
 * colony's boss-defeated flag from how many birds the player owns.
 */
using System;
using System.Collections.Generic;

namespace CockFighter.Client
{
    public class StandingsData
    {
        public string name;
        public Enumerators.BirdType birdType;
        public int w;
        public int l;
        public int d;
    }

    public class PrizeList
    {
        public int quality;
        public string namePrize;
        public string prizeValue;
        public string spriteName;
    }

    public class PlayerData
    {
        #region Encrypt

        public string playerName;

        public PlayerData()
        {
            playerName = "PLAYER NAME";
            uniqID = string.Empty;
            androidID = string.Empty;
            iosID = string.Empty;
            FBAcc = string.Empty;
            fightProgramms = new List<FightProgramm>();
            language = "en";

            messages = new Chat();
            TempFillChat();

            isNameWasChanged = false;
            tutorPart = 0;
            isTutorComplete = false;
            playerBirds = new List<Bird>();
            // Five rows of ten DateTime values, each starting at the DateTime default.
            holdingTime = new DateTime[5][];
            for (int i = 0; i < 5; i++)
            {
                holdingTime[i] = new DateTime[10];
            }
            FC = 1200;
            Dollars = 1100;
            sponsorsCards = new List<Sponsor>();
            globalFriendsPack = new Dictionary<string, string>();
            TempFillFriends();

            globalUsersForInvitePack = new Dictionary<string, string>();
            TempFillUsersForInvite();
            
            globalMassagesPack = new GlobalMessagePack();
            linkCounter = 3;
            linkCounterShowingCounter = 0;
            NewOpenedBirdsIndexes = new List<int>();
        }	

        public string uniqID { get; set; }

        public string androidID { get; set; }

        public string iosID { get; set; }

        public string FBAcc { get; set; }

        public List<Sponsor> sponsorsCards;

        [ParserIgnore]
        public float FC { get; set; }

        [ParserIgnore]
        public int Dollars { get; set; }

        [ParserIgnore]
        public List<FightProgramm> fightProgramms { get; set; }

        public string language { get; set; }

        [ParserIgnore]
        public Chat messages { get; set; }

        [ParserIgnore]
        public GlobalMessagePack globalMassagesPack { get; set; }

        [ParserIgnore]
        public Dictionary<string, string> globalFriendsPack { get; set; }

        [ParserIgnore]
        public Dictionary<string, string> globalUsersForInvitePack { get; set; }

        public bool isNameWasChanged { get; set; }

        public int tutorPart { get; set; }

        public bool isTutorComplete { get; set; }

        public int currentBirdIndex { get; set; }

        [ParserIgnore]
        public Colony[] Colonies { get;  set; }

        public DateTime[][] holdingTime { get; set; }

        [ParserIgnore]
        public List<Skin> skins { get; set; }

        [ParserIgnore]
        public List<Bird> playerBirds { get; set; }

        public int linkCounter { get; set; }

        public int linkCounterShowingCounter { get; set; }

        public List<int> NewOpenedBirdsIndexes { get; set; }

        public int SessionsCounter { get; set; }

        public bool PushNotificationEnable { get; set; }

        #endregion

        #region Default Init

        /// <summary>
        /// Appends one Bird per entry of Main.birdsNames without clearing playerBirds. It pairs the
        /// i-th key and name of birdsNames with the i-th values of birdsBasicStats and
        /// birdsSponsorsPlaces, which relies on the three dictionaries enumerating in matching
        /// order.
        /// </summary>
        public void SetStartBirds()
        {
            for (int i = 0; i < Main.birdsNames.Count; i++)
            {
                playerBirds.Add(new Bird(new List<Enumerators.BirdType>(Main.birdsNames.Keys)[i],
                    new List<int[]>(Main.birdsBasicStats.Values)[i],
                    new List<int[]>(Main.birdsSponsorsPlaces.Values)[i],
                    new List<string>(Main.birdsNames.Values)[i],
                    false, string.Empty, false));
            }
        }

        /// <summary>
        /// Same construction as SetStartBirds, but into a new list, leaving playerBirds untouched;
        /// each call returns fresh Bird objects.
        /// </summary>
        public List<Bird> GetStartBirds()
        {
            List<Bird> tmp = new List<Bird>();
            for (int i = 0; i < Main.birdsNames.Count; i++)
            {
                tmp.Add(new Bird(new List<Enumerators.BirdType>(Main.birdsNames.Keys)[i],
                    new List<int[]>(Main.birdsBasicStats.Values)[i],
                    new List<int[]>(Main.birdsSponsorsPlaces.Values)[i],
                    new List<string>(Main.birdsNames.Values)[i],
                    false, string.Empty, false));
            }
            return tmp;
        }

        public void SetBaseOwnedSponsors()
        {

        }

        #endregion

        public void TempFillOfMessages()
        {
        }

        /// <summary>
        /// Adds five entries keyed id-0 to id-4; Dictionary.Add throws on a duplicate key, so this
        /// can run only once per dictionary.
        /// </summary>
        void TempFillFriends()
        {
            for (int i = 0; i < 5; i++)
            {
                globalFriendsPack.Add("id-" + i, "FriendJohn" + i);
            }
        }

        /// <summary>
        /// Clears every colony's isBossDefeated, then marks colony i - 3 for each bird index i from
        /// 3 up: with 5 birds, colonies 0 and 1 are marked. Colonies must be set, and with five
        /// colonies more than 8 birds would index past the array.
        /// </summary>
        public void CalctulateBirdsCount()
        {
            foreach (Colony _colony in Colonies)
                _colony.isBossDefeated = false;

            for (int i = 0; i < playerBirds.Count; i++)
            {
                if (i < 3)
                    continue;

                Colonies[i - 3].isBossDefeated = true;
            }
        }

        void TempFillUsersForInvite()
        {
        }

        void TempFillChat()
        {
        }
    }
}
