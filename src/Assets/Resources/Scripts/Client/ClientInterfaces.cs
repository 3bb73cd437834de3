/*
 * Declares one contract per client manager, made of events, state properties and request methods.
 * Code in this document reaches each manager through an MM_Client property without naming its
 * class. Several paths cross here: a shell's hit is gated on IStateManager.AppState and then
 * passed to IGameManager.GetDamage. A bird training posts its start and end through
 * IPlayerManager.ChangeBirdData and runs its countdown on ICooldownManager, and the fight camera
 * polls IGameManager.FirstPressPos each frame. C# takes a default argument from the static type a
 * call is made through, so for calls through these interfaces the defaults written here are the
 * ones that apply.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// The client's manager interfaces, as MM_Client and GameClient name them.
// Each declares the members the game calls through MM_Client.X / GameClient.Get<IX>(),
// with the signatures of the class that implements it (see GameClient's constructor).
// Each extends IService so that ServiceLocatorBase runs every manager's Init/Update/FixedUpdate.
// Defaults stand where callers leave arguments out.
// ITimerManager and IDebugManager are in Scripts/Base/TimerManager.cs (shared with the server).
namespace CockFighter.Client
{
    // implemented by DataManager (ClientSide/Code/Manager/DataManager.cs)
    public interface IDataManager : IService
    {
        event ChangeData DataLoadedEvent;

        PlayerData GetData { get; }
        int LoadingParts { get; set; }
        bool isTutorFightComplete { get; set; }
        /// <summary>
        /// isTutorFightStart has no setter here while isTutorFightComplete has one, so callers
        /// through this interface can set the tutorial fight as complete but cannot set it as
        /// started.
        /// </summary>
        bool isTutorFightStart { get; }

        void ResetPlayerData();
        void SavePlayerData();
        void SetColonyData();
    }

    // implemented by PlayerManager (Develop/Managers/PlayerManager.cs)
    public interface IPlayerManager : IService
    {
        event ChangePlayerData ChangePlayerNameEvent;
        event ChangePlayerData ChangePlayerUniqIDEvent;
        event ChangePlayerData ChangeLanguageEvent;
        event ChangePlayerData ChangeTournamentEvent;
        event ChangePlayerData ChangeCashEvent;
        event ChangePlayerData ChangingBirdEvent;
        event ChangePlayerData ChangeCurrentBirdEvent;
        event ChangePlayerData RefreshBidsScrollEvent;
        event ChangePlayerData ChangeFightProgram;
        event ChangePlayerData ChangeSelectFightProgram;
        event ChangeDataSingle onChangeCashSingle;
        event ChangePlayerData SponsorCardSettedEvent;
        event SyncronizeData DataSynchonizedEvent;
        event ChangePlayerDataArray WagerUpdated;
        event Action<Enumerators.BirdType> onTrainFinished;
        event ChangePlayerData AddedNewMessageEvent;
        event ChangePlayerData MessagesRemoved;

        DateTime FCAdsTime { get; set; }
        DateTime LastPurchasedTime { get; set; }
        /// <summary>
        /// SkillUpdatingData.FindBird walks GetPlayerData.playerBirds with no null check, so player
        /// data must be loaded before any training ends. It picks a bird whose training object is
        /// the finishing one, else the first bird of the same type.
        /// </summary>
        PlayerData GetPlayerData { get; set; }
        Bird GetCurrentBird { get; }
        bool NeedSaving { get; set; }
        bool IsBlockSwipeBird { get; set; }
        bool EditProgram { get; set; }
        bool EditMove { get; set; }
        bool WaitGame { get; set; }
        FightProgramm SelectProgram { get; set; }
        int SelectProgramMoveNum { get; set; }
        int SelectProgramNum { get; set; }
        bool isShowTrain { get; set; }
        bool isShowSponsor { get; set; }
        bool isShowAdditionalPurchases { get; set; }

        void CameraBActive(bool value);
        void ShowBird();
        void SetPlayerUniqID(string newID);
        void SetPlayerFBid(string FBid);
        void SetPlayerAndroidid(string android);
        void SetPlayerIOSd(string ios);
        void CheckBirdsReserving();
        void ChangePlayerName(string newName, bool isServerResponse = false);
        void ChangeLanguage(string language);
        /// <summary>
        /// All three flags default to false, so ChangeFCCount(5) passes (5, false, false, false).
        /// </summary>
        void ChangeFCCount(int value, bool isReplace = false, bool isServerResponse = false, bool isPlayAnim = false);
        /// <summary>
        /// colonyID and titleID default to -1, so a call that leaves them out passes -1 for both
        /// rather than any zero-based index.
        /// </summary>
        void ChangeDollarsCount(int value, bool isReplace = false, bool isServerResponse = false, bool isPlayAnim = false, int colonyID = -1, int titleID = -1);
        /// <summary>
        /// SkillUpdatingData calls this with two arguments, so isServerResponse is false there.
        /// Starting a training sends one START_TRAINING entry for its stat carrying {ticks,
        /// points}, and finishing sends the matching FINISH_TRAINING entry carrying 0L.
        /// </summary>
        void ChangeBirdData(Enumerators.BirdType birdType, List<StatsBirdData> stats, bool isServerResponse = false);
        void ChangeSposorsList(List<Sponsor> sponsors, bool isServerResponse = false);
        void IncreaseEnergy(int value);
        void IncreaseEnergy(int value, Enumerators.BirdType type);
        /// <summary>
        /// Unlike the flags above, sendData defaults to true, so DecreaseEnergy(n) passes true and
        /// a caller must pass false explicitly to get the other behaviour.
        /// </summary>
        void DecreaseEnergy(int value, bool sendData = true);
        void Create_EditProgram(FightProgramm program, bool isServerResponce = false);
        void DeleteProgram(bool isServerResponce = false);
        void EditProgrammInAllBird(string name);
        void OpenSkin(int skinIndex, bool isServerResponce = false);
        /// <summary>
        /// The holders come attacker then defender here, while Request_BotFight takes the defending
        /// holder first and Request_TitleFight the opponent before the player, so match these
        /// arguments by meaning, not by position.
        /// </summary>
        void TitleFight(int colonyID, int titleID, BattleProgram battleProg, PlayerLight attackHolder, PlayerLight deffHolder, bool isServerResponce = false);
        void ChangeTitleHolder(int colonyID, int titleID, PlayerLight newHolder);
        void ChangeTitleHolders(Dictionary<int, List<PlayerLight>> holders);
        void SetTitleWager(int colonyID, int titleID, int wager, bool isServerResponse = false);
        void UpdateFightProgram(FightProgramm program, bool isServerResponce = false);
        void SetTournamentsBirds(List<string> tournamentsBirds);
        void TrainingFinished(Enumerators.BirdType type);
        /// <summary>
        /// The three lists carry, side by side, the same items that ChangeTournament takes one at a
        /// time after its colony index.
        /// </summary>
        void ChangeTournaments(List<Tournament> tournaments, List<DateTime> roundsStarts, List<PlayerLight> tournamentsOpponents);
        void ChangeTournament(int colonyIndex, Tournament tournament, DateTime roundStart, PlayerLight tournamentOpponent);
        void AddMoveToFightProgram();
        void LoadProgram();
        void RefreshBirds();
        bool CheckProgrammName(string name);
        GameObject GetCurrentBirdModel();
        void ChangingBird();
        void PreviewSequence();
        void StopPreviewSequence();
        void SetCurrentBirdHealth(int health);
        void ChangeMessages(List<GlobalMessage> messages);
        void SetCurrentBirdMaterial();
        // value (isMatchup) = true: the 2-argument call (VsScreenPopUp "view matchup stats") shows matchup stats before a fight
        void ShowMatchupStuts(Bird bird1, Bird bird2, bool isMatchup = true, BirdFightStuts bfs1 = null, BirdFightStuts bfs2 = null, int fightLength = 0, int winnerX = 0, bool draw = false, bool isReserved = false);
        void ShowStandingMatchupStuts(TournStandingPlayer standingsPlayer, TournStandingPlayer standingsOpponent);
        void GotListOfMessagesForRemove(List<string> ids);
    }

    // implemented by ADManager (_Stash/Client/ADManager.cs)
    public interface IADManager : IService
    {
        void Connect();
        void ShowAD(Enumerators.AdsType type, Enumerators.AdsCaller caller);
        /// <summary>
        /// With both defaults, IsAdsReady() asks about a REWARDED ad for the REPLENISH caller.
        /// </summary>
        bool IsAdsReady(Enumerators.AdsType type = Enumerators.AdsType.REWARDED, Enumerators.AdsCaller caller = Enumerators.AdsCaller.REPLENISH);
        string GetCooldownTime(Enumerators.AdsCaller caller);
        /// <summary>
        /// params lets callers pass any number of values packed into an object array, so their
        /// count and types are not checked when compiling.
        /// </summary>
        void InitAdsData(params object[] obj);
    }

    // implemented by the client NetworkManager (Project_CockFighter/Assets/NewClient/Networking/_Manager/NetworkManager.cs)
    public interface INetworkManager : IService
    {
        event ClientNetworkDataEvent Event_NameChecked;
        event ClientNetworkDataEvent Event_NameSetted;
        event ClientNetworkDataEvent Event_NameChanged;
        event ClientNetworkDataEvent Event_GetCode;
        event ClientNetworkDataEvent Event_GetFriends;
        event ClientNetworkDataEvent Event_FindPlayers;
        event ClientNetworkDataEvent Event_AddGlobalMsg;
        event ClientNetworkDataEvent Event_RefreshInviteAFight;
        event ClientNetworkDataEvent Event_NewChatMsg;
        event ClientNetworkDataEvent Event_UpdateAllPlayerData;
        event ClientNetworkDataEvent Event_GetInviteFilter;
        event ClientNetworkEvent Event_GetDataForNewDevice;
        event ClientNetworkEvent Event_FBIntergrated;
        event ClientNetworkEvent Event_SendWrongCode;
        event ClientNetworkEvent Event_CheckIsCanPlay;

        bool IsConnected { get; }
        bool IsCanPlay { get; }
        bool IsUpdateAllPlayerData { get; }
        /// <summary>
        /// Exposes the LiteNetLib NetManager itself, so a caller can reach the transport directly
        /// as well as through the Request_ methods below.
        /// </summary>
        LiteNetLib.NetManager Client { get; }

        void RunNetworking();
        void StopClient();
        void RestartClient();
        void ClientWait(bool doesWait);
        void NoInternetConnection();
        /// <summary>
        /// Callers without an iOS id may stop at three arguments; IOSId then goes as null.
        /// </summary>
        void Request_LogIn(string Uid, string FBId, string AndroidId, string IOSId = null);
        void Request_CheckName(string name);
        // called with 3 arguments (TutorialPopUp: name, FBAcc, androidID)
        void Request_SetName(string name, string FBAcc, string GPGID, string GCID = null);
        /// <summary>
        /// Takes one id with its integration type, whereas Request_LogIn takes each platform's id
        /// as a separate argument.
        /// </summary>
        void Request_PlatformIntegration(Enumerators.PlatformIntegrationType type, string id);
        void Request_SendSupportEmail(string message, string playerName, string playerTag, string playerMail);
        void Request_GenerateLinkCode();
        void Request_SendCodeForLink(string code);
        void Request_CheckIsCanPlay();
        void Request_GetFriends();
        void Request_FindPlayerByName(string name);
        /// <summary>
        /// The wager goes as an int array here, while SetTitleWager and Request_SetWager take a
        /// single int.
        /// </summary>
        void Request_DoBid(int colonyIndex, int tournamentIndex, int[] wager);
        void Request_SendFriendInvite(string friendID);
        void Request_OnFriendInviteAction(string msgID, bool isAccept);
        void Requst_InviteAFight(GlobalInviteMessage msg);
        void Requst_RefreshInviteAFight(string msgID);
        void Requst_ChangeInviteAFight(string msgID, int fc);
        void Request_DoInviteAFight(string msgID);
        void RequestSendChatMsg(string chatID, string msg, string opponentID);
        void Request_DeleteMessages(List<string> messagesIds);
        void Request_SendDirectMessage(List<string> opponentsIDs, GlobalDirectMessage message);
        /// <summary>
        /// param defaults to 0 when only the message id is given.
        /// </summary>
        void Request_GlobalMsgWasRead(string messageId, int param = 0);
        void Request_ShareProgramm(string opponentID, FightProgramm program);
        void Request_GetInviteAFightFilter(string opponentID);
        void Request_OnGetProgramAction(string msgID, bool isAccept);
        void Request_EnterTournament(int colonyIndex, int tournamnetUniqIndex, Enumerators.BirdType birdType);
        void Request_ExitTournament(int colonyIndex, int tournamnetUniqIndex);
        void Request_BotFight(int colonyID, int titleID, BattleProgram battleProgram, PlayerLight defHolder, PlayerLight atackHolder);
        void Request_TitleFight(int colonyID, int titleID, BattleProgram battleProgram, PlayerLight opponentHolder, PlayerLight playerHolder);
        void Request_SetWager(int colonyID, int titleID, int wager);
        void Request_Swap(int colonyID, int titleID, PlayerLight oldOpponent);
        void Request_RemoveFriend(List<string> friendsIDsToRemove);
        void Request_SetReplanishADTime(int adIndex, string newTime);
        void Request_SetTrainADTime(int adIndex, string newTime);
        void Request_ADSReport(Enumerators.BirdType birdType, Enumerators.AdsCaller eventType);
        void Request_SetDollarsADTime(int adIndex, string newTime);
        void Request_PurchaseComplete();
    }

    // implemented by SoundManager (CockFighter/Clien/Managers/SoundManager.cs)
    public interface ISoundManager : IService
    {
        void ReinitSounds();
        void SetCurrentPitch(float value);
        void StopAllSoundsAdmin();
        /// <summary>
        /// By default the music does not loop and starts without delay.
        /// </summary>
        void PlayMusic(Enumerators.MusicCode _soundCode, bool isLoop = false, float delay = 0f);
        /// <summary>
        /// By default the effect does not loop, has a null position, no delay and mixer false.
        /// </summary>
        void PlaySound(Enumerators.SFXCode _soundCode, bool isLoop = false, Transform position = null, float delay = 0f, bool mixer = false);
        float GetVolume(bool isMusic);
        void VolumeMusic(float value);
        void VolumeSounds(float value);
        void RemoveAllSFx();
        void RemoveTargerSfx(Enumerators.SFXCode targetSfx);
        void StopAllMusicAndSound();
        bool CheckIsSFxPlaying(Enumerators.SFXCode code);
        bool CheckIsMusicPlaying(Enumerators.MusicCode code);
    }

    // implemented by UIManager (Assets/Scripts/Client/UI/UIManager.cs); GetElement comes from UIElementControllerBase
    public interface IUIManager : IService
    {
        /// <summary>
        /// ShowPage and ShowPopup take the same enum key as HidePopup and GetElement, and both
        /// return a UIElement to the caller.
        /// </summary>
        UIElement ShowPage(Enumerators.UIElementEnum UIElement);
        void HideElements();
        UIElement ShowPopup(Enumerators.UIElementEnum UIElement);
        void ShowErrorPopup(ErrorPopUp.ErrorType error);
        void HidePopup(Enumerators.UIElementEnum UIElement);
        void DestroyPage(GameObject uiObj, Enumerators.UIElementEnum uiKey);
        void DisposeUI();
        UIElement GetElement(Enumerators.UIElementEnum elementEnum);
    }

    // implemented by StateManager (CockFighter/Clien/Managers/StateManager.cs)
    public interface IStateManager : IService
    {
        event ChangeAppState AppStateChangeEvent;

        Enumerators.Scene Scene { get; set; }
        /// <summary>
        /// There is no setter here, so callers through this interface change the state only with
        /// ChangeApplicationState. Moover reads it when a shell hits and calls GetDamage only while
        /// it equals STATE_GAME, so a hit landing after that state is left deals no damage.
        /// </summary>
        Enumerators.ApplicationState AppState { get; }
        bool Load { get; set; }
        int LoadingNum { get; set; }
        float LoadingCount { get; set; }
        bool LoadingStart { get; }

        void ChangeApplicationState(Enumerators.ApplicationState state);
        void ChangeLoadState();
        void ChangeAppLoadScene();
        void ChangeLoadScene();
        float GetAsyncProgress();
    }

    // implemented by GameManager (GameManager.cs)
    public interface IGameManager : IService
    {
        event ChangeEvents onNextMove;
        event DamageEvents onDamage;
        event ChangeHolder Event_ChangeTitleHolder;
        event ChangeBirdEvent onChangeBird;

        Vector2 lastCoordinates { get; set; }
        bool IsReplay { get; set; }
        bool IsFight { get; set; }
        bool IsOpenCash { get; }
        bool isLockSwipeForGlobe { get; set; }
        bool IsUpgradeEvent { get; set; }
        int EnteredColonyID { get; set; }
        int EnteredTitle { get; set; }
        Bird[] birdsForWager { get; set; }
        Bird enemyBirdForFight { get; set; }
        BattleProgram BattleProgram { get; set; }
        Bird BirdPlayer { get; }
        Bird BirdOpponent { get; }
        int PlayerHealth { get; set; }
        int OppHealth { get; set; }
        GameObject BirdObject { get; }
        GameObject BirdOpponentObject { get; }
        bool IsFighting { get; set; }
        float BattleTimer { get; }
        Transform CameraTarget { get; }
        bool haveSwipe { get; set; }
        bool IsStunPlayer { get; }
        bool isPlayer { get; }
        bool isDestroy { get; }
        /// <summary>
        /// CameraOrbit reads this in every LateUpdate and returns at once while it is null. A
        /// non-null value is applied again on every frame, so the rig keeps turning until the value
        /// is cleared or both its x and y are zero.
        /// </summary>
        PressP FirstPressPos { get; set; }
        bool IsGame { get; set; }
        string MessageTournamentCache { get; set; }
        string CacheMsgStr { get; set; }

        Enumerators.ApplicationState GetLastState();
        int GetLastPagesCount();
        void ChangeTitle(PlayerLight oldHolder, PlayerLight newHolder);
        void ChangeBird(Bird bird);
        // The one call without a state (ColonyChampionshipTournamentPopUp, pages: its own popup and the colony view)
        // is made from the tournament screen, so that is where it returns.
        void SetLastPages(List<Enumerators.UIElementEnum> lastPage, Enumerators.ApplicationState lastState = Enumerators.ApplicationState.STATE_MENU_TOURNAMENT, bool isClear = true);
        void ClearLastState();
        void ChangeLastState();
        void ShowLastPages();
        void GetColonyInformation();
        void CalculateGold(List<List<string>> dates);
        Transform GetBattleCamera();
        void MoveCameraToKO();
        Transform GetAim(ParticlesTransform.ParticlePoint point, bool miss, bool side, Enumerators.TargetType target, int aim);
        // called with 6 arguments by the gatling gun and melee hits, which do not chill
        void GetDamage(string tag, int damage, bool side, Vector3 aimPos, bool ko, bool stun, bool chill = false);
        void StartBattle();
        void CalculationOfTheWinner();
        void OffEvents();
        void OffParticles();
        /// <summary>
        /// Both flags default to false, so CheckWiner() passes (false, false).
        /// </summary>
        void CheckWiner(bool ko = false, bool check = false);
        void Refresh();
    }

    // implemented by FacebookManager (ClientSide/Code/Manager/FacebookManager.cs); onLogIn is reached through a cast
    public interface IFacebookManager : IService
    {
        bool IsLogedIn { get; }

        void OnLogInEvent(bool state);
        void LogInFaceBook();
        void LogOut();
    }

    // implemented by KochavaManager (Assets/Resources/Scripts/Services/Kochava/KochavaManager.cs)
    public interface IKochavaManager : IService
    {
        /// <summary>
        /// Extra values go as params object[]; a call with only the event type passes an empty
        /// array.
        /// </summary>
        void SendEvent(Kochava.EventType eventType, params object[] param);
        void SendCustomEvent(string evntName);
    }

    // implemented by CooldownManager (ClientSide/Code/Manager/CooldownManager.cs)
    public interface ICooldownManager : IService
    {
        /// <summary>
        /// PowerControllerNew adds its element only when the refill end is after its start.
        /// SkillUpdatingData adds its element every time StartTraining runs, reusing the same
        /// object after the first call unless ReinitReserv has replaced it.
        /// </summary>
        void AddCooldownElement(CooldownElement newElement);
        /// <summary>
        /// SkillUpdatingData checks CheckCooldownElementId with the element's Identificator before
        /// each removal, so in this document removal is only asked for an id the manager reports as
        /// present.
        /// </summary>
        void RemoveCooldownElement(CooldownElement removeElement);
        /// <summary>
        /// Ids are the bird type's enum name followed by "Training" and the stat type's name, or by
        /// "Refill", so each bird and stat pair has one training id and each bird one refill id.
        /// </summary>
        bool CheckCooldownElementId(string id);
    }

    // implemented by UnityInAppPurchasesManager (CockFighter_V3.0/Assets/Scripts/Client/UnityInAppPurchasesManager.cs)
    public interface IUnityInAppPurchasesManager : IService
    {
        /// <summary>
        /// BuyProductID and GetPrice both name a product by the PurchaseSkuses enum rather than by
        /// a raw string.
        /// </summary>
        void BuyProductID(Enumerators.PurchaseSkuses productId);
        string GetPrice(Enumerators.PurchaseSkuses sku);
    }

    // implemented by SocialManager (CockFighter/Clien/Managers/SocialManager.cs)
    public interface ISocialManager : IService
    {
        event Login IsLoginSuccess;

        void LogIn();
        void OnLogOut();
    }
}
