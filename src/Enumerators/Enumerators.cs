/*
 * Declares the enums shared by client and server: app states, scenes and UI element ids, bird,
 * move, target and stat kinds, reservation, battle and message kinds, data-sync kinds, ads,
 * per-colony sponsor rarity and title color, purchases, platforms and skins, SQL column-name sets,
 * tutorial steps and audio codes. Several of them meet through casts from a colony index 0..4, so
 * one colony maps to the same position in SponsorType and TitlesColorType.
 */
namespace CockFighter.Enumerators
{
    // The game's shared enums. A namespace (not a class) so that both `Enumerators.X.Y`
    // (from CockFighter, CockFighter.Client, CockFighter.Server) and `using CockFighter.Enumerators;`
    // with bare `X.Y` bind. Values that travel as numbers (wire, save file) or are cast to/from int
    // keep the order the code relies on.

    public enum ApplicationState
    {
        /// <summary>
        /// Members after NONE count up implicitly from 1, so inserting one in the middle renumbers
        /// every state after it.
        /// </summary>
        NONE = 0,
        STATE_START_LOADING,
        STATE_LOADING,
        STATE_TUTORIAL,
        STATE_GAME,
        STATE_MENU_GLOBE,
        STATE_MENU_COLONY_VIEW_PAGE,
        STATE_MENU_TOURNAMENT,
        STATE_MENU_WORKSHOP,
        STATE_MENU_WORKSHOP_BIRDSTATS,
        STATE_MENU_WORKSHOP_REPAIR,
        STATE_MENU_CUSTOMIZE,
        STATE_MENU_PROGRAM,
        STATE_MENU_TRAINING_UPGRADE,
        STATE_MENU_SPONSORS,
        STATE_MENU_MESSAGE,
        STATE_MENU_WAGER_MESSAGE_RESULT,
        STATE_MENU_VICTORY
    }

    public enum Scene
    {
        /// <summary>
        /// Implicitly numbered 0..10 with no NONE member, so default(Scene) is SCENE_START_LOADING.
        /// </summary>
        SCENE_START_LOADING,
        SCENE_LOADING,
        SCENE_TUTORIAL,
        SCENE_GAME,
        SCENE_MENU_GLOBE,
        SCENE_MENU_TOURNAMENT,
        SCENE_MENU_WORKSHOP,
        SCENE_MENU_CUSTOMIZE,
        SCENE_MENU_PROGRAM,
        SCENE_MENU_MESSAGE,
        SCENE_SERVER
    }

    public enum UIElementEnum
    {
        /// <summary>
        /// NONE (0) is the default value, while UNDEFINED is a separate member with the value 1.
        /// </summary>
        NONE = 0,
        UNDEFINED,

        PAGE_START_LOADING,
        PAGE_LOADING,
        PAGE_GLOBE_VIEW,
        PAGE_COLONY_VIEW,
        PAGE_BIRD,
        PAGE_FIGHT,
        PAGE_VICTORY_SCREEN,
        PAGE_WAGER,
        PAGE_WAGER_MESSAGE,
        PAGE_SERVER_CONTROL,

        POPUP_ADDITIONAL_PURCHASES,
        POPUP_ANOTHER_GAME_STARTED,
        POPUP_ARE_YOU_SURE,
        POPUP_BIRD_STATS,
        POPUP_CHANGE_BIRD_NAME,
        POPUP_CHANGE_NAME,
        POPUP_CHASSIS_UPGRADE,
        POPUP_CHOOSE_BIRD_SMALL_SCROLL,
        POPUP_CODE,
        POPUP_COLONY_CHAMPIONSHIP_TOURNAMENT,
        POPUP_COLONY_SPONSORSHIP_FIGHT,
        POPUP_CONTACT_US,
        POPUP_CUSTOMIZE_YOUR_BIRD,
        POPUP_DATACHANGED,
        POPUP_DATA_WILL_REPLACED,
        POPUP_DELETE_MESSAGE,
        POPUP_DELETE_PROGRAMM,
        POPUP_ERROR,
        POPUP_EXIT_TOURNAMENT,
        POPUP_FAIL_VERSION,
        POPUP_FC_STORE,
        POPUP_FIGHT_MUSIC,
        POPUP_FIGHT_PROGRAM,
        POPUP_FIGHT_PROGRAM_SELECT_TARGET,
        POPUP_FIGHT_PROGRAM_SELECT_WEAPON,
        POPUP_FULL_TOURNAMENT,
        POPUP_GET_MORE_FC,
        POPUP_GO_TO_SPONSORS,
        POPUP_GO_TO_TRAIN,
        POPUP_HOLD_ON,
        POPUP_INCOME_PER_HOUR,
        POPUP_INFORMATION,
        POPUP_INFORMATION_ABOUT_COLONY_CHOSEN,
        POPUP_INVITE_A_FIGHT_CHALLENGE,
        POPUP_INVITE_A_FIGHT_CHAT_SYSTEM,
        POPUP_INVITE_A_FIGHT_SETUP,
        POPUP_LANGUAGE,
        POPUP_LINCK_DEVICES,
        POPUP_LOADING,
        POPUP_LOSS,
        POPUP_MENU,
        POPUP_MESSAGES,
        POPUP_MORE_INFO,
        POPUP_MUTCHUP_STATS,
        POPUP_NEWOLD_DEVICE,
        POPUP_NEW_BIRD,
        POPUP_NOINTERNET,
        POPUP_PAINT_SKINS,
        POPUP_PROGRAM_A_FIGHT_NEW,
        POPUP_REMOVE_SPONSOR_CARD,
        POPUP_REPAIR,
        POPUP_REPERMISSION,
        POPUP_RETRIEVE_DATA,
        POPUP_REWARD,
        POPUP_REWARD_TRAIN,
        POPUP_SELECT_BIRD,
        POPUP_SELECT_TITLE,
        POPUP_SETTINGS,
        POPUP_SPONSORSHIP_AND_RESULTS_FIGHT,
        POPUP_SPONSOR_CARDS,
        POPUP_SPONSOR_CARDS_BIRD,
        POPUP_STANDINGS,
        POPUP_TAKE_PHOTO,
        POPUP_TRAINING,
        POPUP_TUTORIAL,
        POPUP_UNIT_AUTO_REPLENISH,
        POPUP_VICTORY_SCREEN,
        POPUP_VICTORY_TAUNT,
        POPUP_VS_SCREEN,
        POPUP_WAGER_CONFIRM,
        POPUP_WAIT,
        POPUP_WATCH_QIUCK_VIDEO_FOR_REWARD,
        POPUP_WORKSHOP
    }

    // Index into BirdsModels / BirdMaterials / sprites; (int)type > 2 is a boss.
    public enum BirdType
    {
        /// <summary>
        /// Worked check: Boss1 is 3, which is greater than 2, so it counts as a boss; HugeBird is
        /// 2, so it does not.
        /// </summary>
        SmallBird = 0,
        MedBird = 1,
        HugeBird = 2,
        Boss1 = 3,
        Boss2 = 4,
        Boss3 = 5,
        Boss4 = 6,
        Boss5 = 7,

        // Other names the code uses for "the last non-boss bird" and "the first boss".
        CHEETA = HugeBird,
        GM_3 = HugeBird,
        HEN = HugeBird,
        Stork = HugeBird,
        SHAMO = Boss1
    }

    // Animator "AttackType" and SpriteGetter.SpriteWeapon index; (int)type < 5 is an attack move.
    public enum MoveType
    {
        /// <summary>
        /// Melee (4) is the last attack move. Special (5), Dodge and Shield fail the "&lt; 5"
        /// check.
        /// </summary>
        MachineGun = 0,
        GattlingGun = 1,
        Missiles = 2,
        Cannon = 3,
        Melee = 4,
        Special = 5,
        Dodge = 6,
        Shield = 7
    }

    public enum TargetType
    {
        /// <summary>
        /// NONE is 2, not 0, so default(TargetType) is HEAD.
        /// </summary>
        HEAD = 0,
        BODY = 1,
        NONE = 2
    }

    public enum StatType
    {
        /// <summary>
        /// Implicitly 0..3. AdsCaller lists the same four stats in the same order, but at 1..4.
        /// </summary>
        SPEED,
        POWER,
        ENDURANCE,
        ACCURACY
    }

    // Bird.isReserved; "(int)isReserved > 0" means reserved.
    public enum Reserved
    {
        /// <summary>
        /// INVITE, TOURNAMENT and IN_A_TOURNAMENT are 1..3, so each of them counts as reserved.
        /// EnterTournament refuses any value other than NONE.
        /// </summary>
        NONE = 0,
        INVITE,
        TOURNAMENT,
        IN_A_TOURNAMENT
    }

    public enum BattleType
    {
        NONE = 0,
        PVP,
        INVITE,
        TURNAMENT
    }

    public enum GlobalMessageType
    {
        /// <summary>
        /// SYSTEM is 0, so a message whose type was never set reads as SYSTEM.
        /// </summary>
        SYSTEM = 0,
        SYSTEM_NOTIFICATION,
        CHALENGE_INVITE,
        CHALENGE_RESULT,
        COLONY_TITLE_FIGHT_RESULT,
        TURNAMENT_ROUND_RESULT,
        SHARE_FIGHT_PROGRAM,
        FRIENDSHIP_REQUEST,
        DIRECT_MESSAGE,
        TOURNAMENT_WAGER_RESULT
    }

    // default(GlobalMessageStatus) is treated as "nothing new".
    public enum GlobalMessageStatus
    {
        UNDEFINED = 0,
        WAITING,
        VIEWED,
        UPDATED,
        ACCEPTED,
        REJECTED
    }

    public enum DataSyncType
    {
        /// <summary>
        /// Has no NONE member, so default(DataSyncType) is Name.
        /// </summary>
        Name,
        UniqID,
        FC,
        Dollars,
        Bird,
        List_Birds,
        Sponsor,
        List_Sponsors,
        FightProgram_Create,
        FightProgram_Edit,
        FightProgram_Delete,
        FightProgram_Updated,
        Skin
    }

    public enum DataSyncBirdStatType
    {
        /// <summary>
        /// The stat-specific members come in blocks of four, in speed, power, endurance, accuracy
        /// order.
        /// </summary>
        CHANGE_BIRD_NAME,
        CHANGE_BIRD_RESERV,
        CHANGE_BIRDSTAT_WIN,
        CHANGE_BIRDSTAT_LOSE,
        CHANGE_BIRDSTAT_DRAW,
        CHANGE_BIRDSTAT_KOS,
        CHANGE_BIRDSTAT_STREAK,
        CHANGE_PROGRAMSTAT_WIN,
        CHANGE_PROGRAMSTAT_LOSE,
        CHANGE_PROGRAMSTAT_KOS,
        CHANGE_CURRENT_HEALTH,
        CHANGE_FULL_VALUE_OF_HEALTH,
        CHANGE_ENERGY,
        CHANGE_LEVELUP,
        CHANGE_OVERALL,
        CHANGE_FIGHTPROGRAM,
        CHANGE_CUSTOMIZE_PRIMARY,
        CHANGE_CUSTOMIZE_SECONDARY,
        CHANGE_CUSTOMIZE_SKINTYPE,
        CHANGE_SPONSOR_CARDS_ADD,
        CHANGE_SPONSOR_CARDS_REMOVE,
        CHANGE_SKILL_UPDATING_SPEED,
        CHANGE_SKILL_UPDATING_POWER,
        CHANGE_SKILL_UPDATING_ENDURANCE,
        CHANGE_SKILL_UPDATING_ACURACY,
        START_TRAINING_SPEED,
        START_TRAINING_POWER,
        START_TRAINING_ENDURANCE,
        START_TRAINING_ACCURACY,
        FINISH_TRAINING_SPEED,
        FINISH_TRAINING_POWER,
        FINISH_TRAINING_ENDURANCE,
        FINISH_TRAINING_ACCURACY,
        UP_STAT_SPEED,
        UP_STAT_POWER,
        UP_STAT_ENDURANCE,
        UP_STAT_ACCURACY,
        START_REFILL_POWER
    }

    public enum AdsCaller
    {
        /// <summary>
        /// NONE is 0, so the four stat callers run SPEED=1 through ACCURACY=4.
        /// </summary>
        NONE = 0,
        SPEED,
        POWER,
        ENDURANCE,
        ACCURACY,
        REPLENISH,
        GET_FC_ADS,
        GET_DOLLARS_ADS,
        WATCH_FREE_ADS
    }

    public enum AdsType
    {
        INTERSTITIAL,
        REWARDED
    }

    // (SponsorType)colonyIndex: colony 0..4 -> rarity.
    public enum SponsorType
    {
        /// <summary>
        /// Example: colony 2 casts to Rare. A cast from 5 or more is not checked and yields an
        /// unnamed value.
        /// </summary>
        Common = 0,
        SemiRare = 1,
        Rare = 2,
        SuperRare = 3,
        UltraRare = 4
    }

    // (TitlesColorType)colonyIndex, same order as Main.colonyNames.
    public enum TitlesColorType
    {
        /// <summary>
        /// ColoniesManager casts colony indexes 0..4 to this type as keys into Main.colonyNames.
        /// NONE (5) sits just past the last colony, and GetColonyName casts its argument without a
        /// range check.
        /// </summary>
        RED = 0,
        YELLOW = 1,
        GREEN = 2,
        BLUE = 3,
        PINK = 4,
        NONE = 5
    }

    // (PurchaseSkuses)i over the coin packs.
    public enum PurchaseSkuses
    {
        /// <summary>
        /// Eight packs, so a loop casting i over 0..7 covers them all.
        /// </summary>
        COIN_PACK1 = 0,
        COIN_PACK2,
        COIN_PACK3,
        COIN_PACK4,
        COIN_PACK5,
        COIN_PACK6,
        COIN_PACK7,
        COIN_PACK8
    }

    public enum PlatformIntegrationType
    {
        FB,
        ANDROID,
        IOS
    }

    public enum SkinType
    {
        BUY,
        WINTOUNLOCK,
        OPENED
    }

    // Member names are the SQL column names (ToString()).
    public enum PlayerParam
    {
        /// <summary>
        /// Renaming a member changes the column name that its ToString produces.
        /// </summary>
        uniqID,
        name,
        AndroidID,
        iosID,
        FBAcc,
        linkCode
    }

    /// <summary>
    /// This and the next two single-member enums all give "uniqID" from ToString, the same field
    /// string ColoniesManager passes to CreateUniqueID.
    /// </summary>
    public enum TitleHolderParam
    {
        uniqID
    }

    public enum TitleCashParam
    {
        uniqID
    }

    public enum ChatParam
    {
        uniqID
    }

    public enum TrainingProgressBarStatusType
    {
        DISABLED,
        ENABLED,
        SELECTED,
        OWNED
    }

    public enum TypeOfMessagePopupAction
    {
        NONE,
        SEND_MESSAGE,
        SEND_FIGHT_INVITE
    }

    public enum MessageOpenedPanelType
    {
        MESSAGES,
        FRIENDS
    }

    // PlayerData.tutorPart steps (see TutorialPopUp.Show).
    public enum TutorialStep
    {
        /// <summary>
        /// Only steps 4 and 10 are named. Casting any other step number gives an unnamed value
        /// whose ToString is just the number.
        /// </summary>
        PROGRAM_HOW_TO = 4,
        TUTOR_WORKSHOP = 10
    }

    // Member names must equal the AudioClip names (Enum.Parse(clip.name)).
    public enum MusicCode
    {
        /// <summary>
        /// Enum.Parse is case-sensitive by default, so a clip whose name differs only in case from
        /// a member makes it throw.
        /// </summary>
        None = 0,
        LoadScreenJingle,
        Workshop_screens,
        fight_programming,
        Colony1,
        Colony2,
        Colony3,
        Colony4,
        Garuda
    }

    // Member names must equal the AudioClip names (Enum.Parse(clip.name)).
    public enum SFXCode
    {
        /// <summary>
        /// LanguagePopUp plays NavigationButtonV1 for both the language buttons and the close
        /// button.
        /// </summary>
        None = 0,
        NavigationButtonV1,
        Cancel_CloseoutNavigation,
        FightButton,
        QuickSwiping,
        SelectingTarget,
        SelectOffensiveMove,
        SelectDefensiveMove,
        load_fight_prog,
        Large_Purchase_Tap,
        CollectingIncome,
        IncomeTallyingUp,
        EarningNewBird,
        InstantlyrRepairingYourBird,
        PowerUnitRequirementMet,
        Sponsor_card_equip,
        add_training_unit,
        start_training,
        custom_color_unlock,
        SmallVictoryMusic,
        MediumVictoryMusic,
        MassiveVictoryMusic,
        LosingFight,
        DamagedBirdLoop,
        Destruction,
        KO,
        DodgeLeft_Right,
        MachineGun_Deploy,
        MachineGun_Fire_One,
        GatlingGun_Deploy,
        GatlingGun_Fire_One,
        MissileDeploy,
        MissileFire,
        Cannon_Deploy,
        Cannon_Fire,
        Melee,
        Shield_Deploy,
        Shield_Use,
        EMPElectricalBlast,
        FreezeBlast,
        GroundPoundEarthquake,
        SpinningBlade,
        UltimateBossAttack
    }
}
