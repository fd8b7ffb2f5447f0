/*
 * Holds the game's shared constants (colors, loading and telemetry keys, error codes, storage
 * keys, tags, layers and item-name prefixes) and static helpers built on them. Item names take the
 * form PREFIX:id: the Get...Name methods build them, the ItemIs... methods test the prefix, and
 * the GetXIdFrom... methods strip the prefix and colon back off, so each pair round-trips. Card,
 * shard and equipment names are cached in static dictionaries shared by every caller. Number
 * formatting reuses one static StringBuilder. The remaining helpers turn max health and speed into
 * bar segment counts, pick a health color, and format counts with group separators or K/M/B
 * suffixes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using jalvabex.prirovex.sharedcomponents;
using UnityEngine;
using UnityEngine.Profiling;

namespace jalvabex.prirovex.monocle
{
    public class MonocleGameConstants
    {
        /// <summary>
        /// Color is a struct, so these are static fields rather than const; since they are not
        /// readonly, an assignment anywhere changes the color for every later reader.
        /// </summary>
        public static Color UI_SELECTED_TABS_COLOR = Color.white;
        /// <summary>
        /// Channels run from 0 to 1, giving a light blue-grey with full alpha.
        /// </summary>
        public static Color UI_UNSELECTED_TABS_COLOR = new Color(.68f, .78f, .84f, 1f);
        public static Color UI_DISABLED_COLOR = Color.gray;

        public const int TARGET_FRAMERATE = 30;

        public const int MAX_COMPLETE_BATTLE_RETRY_COUNT = 3;
        
        // Editor Keys
        public const string EDITOR_ASSETBUNDLES_SYNCASSET_BYPASS = "Editor_AssetBundles_Asset_Bypass";
        
        // Loading Keys
        public const string SERVER_INIT = "GameServer";
        /// <summary>
        /// Every value in this group differs from the others, so code matching on these strings can
        /// tell the steps apart; keep new keys unique.
        /// </summary>
        public const string NOTIFICATIONS_INIT = "Notifications";
        public const string MODELS_INIT = "Models";
        public const string CUSTOMER_SERVICE_INIT = "CustomerService";
        public const string ANALYTICS_INIT = "Analytics";
        public const string REVENUE_RECOGNITION_INIT = "RevenueRecognition";
        public const string LOC_ASSET_BUNDLES_INIT = "LocalizationBundles";
        public const string ASSET_BUNDLE_MANAGER_INIT = "AssetBundleManager";
        public const string HOCKEY_APP_INIT = "HockeyApp";
        public const string NATIVE_AUTH_INIT = "NativeAuth";
        public const string FACEBOOK_INIT = "Facebook";
        public const string PURCHASE_SERVICE_INIT = "PurchaseService";
        public const string PLAYER_STATE_INIT = "GetPlayer";
        public const string PLAYER_GUILD_INIT = "GetGuild";
        public const string MOPUB_INIT = "MoPub";
        public const string BASE_ASSET_BUNDLES_INIT = "BaseBundles";
        public const string CARD_ASSET_BUNDLES_INIT = "CardBundles";
        public const string GAME_CONFIGURATIONS_INIT = "GameConfigurations";
        public const string LOCAL_CONFIGURATION_INIT = "LocalConfiguration";
        public const string SPECIFIC_ASSET_BUNDLE_INIT = "Bundle:";
        public const string STORE_VARIANTS_INIT = "StoreVariantsInit";
        public const string FTUE_VARIANTS_INIT = "FtueVariantsInit";

        // Telemetry Keys
        public const string TELEMETRY_LOADINGEVENT_STARTUP = "StartupLoadingEvent";
        public const string TELEMETRY_LOADINGEVENT_BATTLE = "BattleLoadingEvent";
        public const string TELEMETRY_LOADINGEVENT_REWARDROOM = "RewardRoomLoadingEvent";
        public const string TELEMETRY_LOADINGEVENT_CHARACTERDETAILS = "CharacterDetailsLoadingEvent";
        public const string TELEMETRY_LOADINGEVENT_TOTAL = "GameLoadingInitEvent";
        public const string TELEMETRY_LOADINGEVENT_LOADCONFIG = "LoadConfigGameInitEvent";
        public const string TELEMETRY_LOADINGEVENT_ADJUST = "AdjustInitEvent";
        public const string TELEMETRY_LOADINGEVENT_HOCKEYAPP = "HockeyAppInitEvent";
        public const string TELEMETRY_LOADINGEVENT_NATIVEAUTH = "NativeAuthInitEvent";
        public const string TELEMETRY_LOADINGEVENT_SERVER = "ServerInitEvent";
        public const string TELEMETRY_LOADINGEVENT_GAME_CONFIG = "GameConfigInitEvent";
        public const string TELEMETRY_LOADINGEVENT_PLAYER_STATE = "PlayerStateInitEvent";
        public const string TELEMETRY_LOADINGEVENT_PLAYER_GUILD = "PlayerGuildInitEvent";
        public const string TELEMETRY_LOADINGEVENT_ANALYTICS = "AnalyticsInitEvent";
        public const string TELEMETRY_LOADINGEVENT_PURCHASE_SERVICE = "PurchaseServiceInitEvent";
        public const string TELEMETRY_LOADINGEVENT_CUSTOMER_SERVICE = "CustomerServiceInitEvent";
        public const string TELEMETRY_LOADINGEVENT_BASE_ASSET_BUNDLES = "BaseAssetBundlesInitEvent";
        public const string TELEMETRY_LOADINGEVENT_CARD_ASSET_BUNDLES = "CardAssetBundlesInitEvent";
        public const string TELEMETRY_LOADINGEVENT_LOC_ASSET_BUNDLES = "LocAssetBundlesInitEvent";
        public const string TELEMETRY_LOADINGEVENT_ASSET_BUNDLE_MANAGER = "AssetBundleManagerInitEvent";
        public const string TELEMETRY_LOADINGEVENT_STORE_VARIANTS = "StoreVariantsInitEvent";
        public const string TELEMETRY_LOADINGEVENT_FTUE_VARIANTS = "FTUEVariantsInitEvent";
        public const string TELEMETRY_LOADINGEVENT_REVENUE_RECOGNITION = "RevenueRecognitionInitEvent";
        public const string TELEMETRY_LOADINGEVENT_MOPUB = "MopubInitEvent";
        public const string TELEMETRY_LOADINGEVENT_FACEBOOK = "FacebookInitEvent";
        public const string TELEMETRY_LOADINGEVENT_PACKETZOOM = "PacketZoomInitEvent";
        public const string TELEMETRY_UI_NAVIGATION_EVENT = "UINavigationEvent";

        /// <summary>
        /// These prefixes embed rich-text color tags, which the Unity console and rich-text UI
        /// render as colored labels; anywhere else the tags appear literally.
        /// </summary>
        public const string MOPUB_LOG = "<color=#A9C3E5>MoPub Ads</color>: ";
        public const string IAP_LOG = "<color=#98BE0F>IAP</color>: ";
        
        // Game Errors
        public const string ERR_UNDER_MAINTENANCE = "ERR_UNDER_MAINTENANCE";
        public const string ERR_UNDER_PERMANENT_BAN = "ERR_UNDER_PERMANENT_BAN";
        public const string ERR_SHARD_INVALIDATED = "ERR_SHARD_INVALIDATED";   
        public const string ERR_BATTLE_COOLDOWN = "ERR_BATTLE_COOLDOWN";

        /// <summary>
        /// The guild error values drop the ERR_ prefix that the constant names carry, so a server
        /// code must be matched by its exact value, not by the naming pattern.
        /// </summary>
        public const string ERR_GUILD_FULL = "GUILD_FULL";
        public const string ERR_GUILD_NAME_TAKEN = "GUILD_NAME_TAKEN";
        public const string ERR_GUILD_INVITE_REVOKED = "GUILD_INVITE_REVOKED";
        public const string ERR_GUILD_ALREADY_INVITED = "GUILD_PLAYER_ALREADY_INVITED";
        public const string ERR_GUILD_ALREADY_IN_GUILD = "GUILD_MEMBERSHIP_EXISTS";
        public const string ERR_GUILD_DISBANDED = "GUILD_DISBANDED";
        public const string ERR_GUILD_MEMBER_LEFT = "GUILD_MEMBER_LEFT";
        public const string ERR_GUILD_INVALID_MOTTO = "INVALID_MOTTO";
        public const string ERR_GUILD_INVALID_NAME = "INVALID_NAME";
        public const string ERR_GUILD_ILLEGAL_ACCESS = "ILLEGAL_ACCESS";
        public const string ERR_GUILD_ADMIN_ACCESS_REQUIRED = "ADMIN_ACCESS_REQUIRED";
        public const string ERR_GUILD_ADMIN_LIST_FULL = "ADMIN_LIST_FULL";
        public const string ERR_GUILD_NOT_EMPTY = "GUILD_NOT_EMPTY";

        /// <summary>
        /// AND is the first member, value 0, so it is what a default-initialized field of this enum
        /// holds.
        /// </summary>
        public enum FILTERING_OPTIONS
        {
            AND,
            OR
        }

        public readonly static ManageAssetMode ManageModeMonocleCharacters = new ManageAssetMode("MonocleCharacters");

        // Tag Elements
        public const string TAG_ELEMENT_NATURE = "nature";
        public const string TAG_ELEMENT_DARK = "dark";
        public const string TAG_ELEMENT_MAGIC = "magic";
        public const string TAG_ELEMENT_WAR = "war";

        public const string NOTIFICATIONS_SHOWN_KEY = "NOTIFICATIONS_SHOWN_KEY";
        public const string PLAYER_NATIVE_NOTIFICATIONS_RESOLVED = "PLAYER_NATIVE_NOTIFICATIONS_RESOLVED";

        public const string NOTE_ID_TEST = "notes:test";
        public const string NOTE_ID_TEST2 = "notes:test2";
        public const string NOTE_ID_FULL_ENERGY = "notes:full_energy";
        public const string NOTE_ID_FREE_ENERGY = "notes:free_energy";
        public const string NOTE_ID_FREE_STORE_ITEM = "notes:free_store_item";
        public const string NOTE_ID_CLAIMABLE_QUEST = "notes:claimable_quest";
        
        public const string NOTES_ENERGY_FULL_TITLE = "kLang_Notifications.EnergyFull.Title";
        public const string NOTES_ENERGY_FULL_TEXT = "kLang_Notifications.EnergyFull.Text";
        
        public const string NOTES_FREE_ENERGY_TITLE = "kLang_Notifications.FreeEnergyAvailable.Title";
        public const string NOTES_FREE_ENERGY_TEXT = "kLang_Notifications.FreeEnergyAvailable.Text";
        
        public const string NOTES_FREE_STORE_ITEM_TITLE = "kLang_Notifications.FreeBasicDiscAvailable.Title";
        public const string NOTES_FREE_STORE_ITEM_TEXT = "kLang_Notifications.FreeBasicDiscAvailable.Text";
        
        public const string NOTES_UNCLAIMED_QUESTS_TITLE = "kLang_Notifications.UnclaimedQuest.Title";
        public const string NOTES_UNCLAIMED_QUESTS_TEXT = "kLang_Notifications.UnclaimedQuest.Text";

        public const string DEEPLINK_CAMPAIGN = "campaign";
        public const string DEEPLINK_GUILD = "guild";
        public const string DEEPLINK_COLLECTION = "collection";
        public const string DEEPLINK_CARD_DETAILS = "cardDetails";
        public const string DEEPLINK_PVP = "pvp";
        public const string DEEPLINK_STORE = "store";
        public const string DEEPLINK_EVENTS = "events";
        /// <summary>
        /// Holds the same string as SHIPMENTS_STORE_MAIN, so this deep link and that store category
        /// compare equal.
        /// </summary>
        public const string DEEPLINK_SHIPMENTS_MAIN = "store:shipmentsMain";

        public const string STORE_VARIANT = "storeVariant";
        public const string FTUE_VARIANT = "ftueVariant";
        public const string CONFIG_VARIANT = "configVariant";
        public const string CONFIG_VARIANT_OVERRIDE_KEY = "CONFIG_VARIANT_OVERRIDE_KEY";
        public const string FTUE_VARIANT_OVERRIDE_KEY = "FTUE_VARIANT_OVERRIDE_KEY";
        public const string STORE_VARIANT_OVERRIDE_KEY = "STORE_VARIANT_OVERRIDE_KEY";

        /// <summary>
        /// Same string as PROMO_MESSAGE_ID, so both constants refer to one key.
        /// </summary>
        public const string PROMO_ID = "promoMessageID";
        public const string PROMO_TEXT_LOC_KEY = "promoTextLocKey";
        public const string PROMO_MESSAGE_TYPE = "promoMessageType";
        public const string PROMO_MESSAGE_ID = "promoMessageID";
        public const string PROMO_DEEPLINK_KEY = "promoDeeplinkKey";
        public const string PROMO_ASSET_BUNDLE = "promoAssetBundle";
        public const string PROMO_IMAGE_KEY = "promoImageKey";
        public const string PROMO_NONE = "none";
        public const string PROMO_SHOW_CANCEL_BUTTON = "promoShowCancelButton";
        public const string PROMO_TITLE_KEY = "promoTitleLocKey";
        public const string PROMO_CTA_TITLE_KEY = "promoCTATitleLocKey";
        public const string PROMO_RESET_HOURS = "promoResetHours";
        public const string PROMO_NUMBER_OF_VIEWS = "promoNumberOfViews";
        public const string PROMO_MAX_NUMBER_OF_VIEWS = "promoMaxNumberOfViews";
        public const string PROMO_LAST_VIEWED_TIME = "promoLastViewedTime";
        public const string PROMO_ACTIVE_MESSAGES = "promoActiveMessages";
        public const string PROMO_END_TIME = "promoEndTime";
        public const string SIMPLE_PROMO_MESSAGE = "simplePromoMessage";

        public const string ENGAGEMENT_STORE_CONFIG = "RequestStoreConfig";
        public const string ENGAGEMENT_PROMO_MESSAGE = "CheckPromoMessage";
        public const string ENGAGEMENT_FTUE_VARIANT = "RequestFtueConfig";
        public const string ENGAGEMENT_CONFIG_VARIANT = "RequestConfigVariant";

        public const string TUTORIAL_PHASE = "tutorialPhase";
        public const string TUTORIAL_STEP = "tutorialStep";
        public const string TUTORIAL_VARIANT = "tutorialVariant";

        public const string CHAT_GLOBAL = "global";
        public const string CHAT_GUILDMEMBERS = "guildMembers";
        public const string CHAT_GUILDADMINS = "guildAdmins";
        public const string CHAT_PVPISLAND = "pvpIsland";

        public const int MAX_CHAT_MESSAGES = 100;
        public const string CHAT_ERR_INSUFFICIENT_PERMISSIONS = "INSUFFICIENT_PERMISSIONS";

        //Telemetry
        public const string ATTRIBUTION = "attribution";
        public const string ATTRIBUTION_AD_GROUP = "attrAdGroup";
        public const string ATTRIBUTION_CAMPAIGN = "attrCampaign";
        public const string ATTRIBUTION_CREATIVE = "attrCreative";
        public const string ATTRIBUTION_NETWORK = "attrNetwork";
        public const string ATTRIBUTION_FACEBOOK = "facebook";
        public const string CLIENT_DEVICE = "clientDevice";
        public const string ELAPSED_LOADING_SECONDS = "elapsedLoadingSeconds";
        public const string START_DLC = "startDLC";
        public const string END_DLC = "endDLC";
        public const string EULA_COMPLIANCE = "eulaCompliance";
        public const string EULA_SHOWN = "eulaShown";
        public const string IN_APP_PURCHASE = "inAppPurchase";
        public const string LOADING_SCREEN_START = "loadingScreenStart";
        public const string LOADING_SCREEN_END = "loadingScreenEnd";
        public const string LOAD_TYPE = "loadType";
        public const string LOAD_TYPE_SERVERSYNC = "ServerSync";
        public const string LOAD_TYPE_BATTLE = "Battle";
        public const string LOAD_TYPE_INITIAL = "InitialLoad";
        public const string TERMS_OF_SERVICE = "termsOfService";
        public const string NOTIFICATION_OPENED = "notificationOpened";
        public const string PROMO_MESSAGE_VIEWED = "promoMessageViewed";
        public const string REWARDED_VIDEO_START = "rewardedVideoStart";
        public const string TUTORIAL_PROGRESS = "tutorialProgress";
        public const string BATTLE_DEFEAT_SHOWN = "battleDefeatShown";
        public const string UPGRADABLE_HEROES = "upgradableHeroes";
        public const string BATTLE_DEFEAT_REDIRECT_FOLLOWED = "battleDefeatRedirectFollowed";
        public const string BATTLE_DEFEAT_REDIRECT_NOT_FOLLOWED = "battleDefeatRedirectNotFollowed";
        public const string MISSION_ID = "missionID";
        public const string QUEST_VIEW_OPENED = "questViewOpened";
        public const string QUEST_VIEW_CLOSED = "questViewClosed";
        public const string QUEST_VIEW_MODE = "questViewMode";
        public const string QUEST_ID = "questID";
        public const string QUEST_TYPE = "questType";
        public const string UNCLAIMED_QUEST_QUANTITY = "unclaimedQuestQuantity";
        public const string UI_NAVIGATION = "uiNavigation";
        public const string UI_NAVIGATION_SOURCE = "uiNavigationSource";
        public const string UI_NAVIGATION_TARGET = "uiNavigationTarget";
        public const string UI_NAVIAGTION_PARAMS = "uiNavigationParams";

        // Adjust
        public const string ADJUST_IAP_EVENT_TOKEN = "YOUR_ADJUST_EVENT_TOKEN";

        //Purchase Keys
        public const string PURCHASE_COUNT_KEY_PVP_HURRY = "pvpHurry";
        public const string PURCHASE_COUNT_KEY_PVP_RESET = "pvpReset";
        /// <summary>
        /// The _FMT keys are composite formats with one {0} slot, filled by GetStoreCountKey,
        /// GetShipmentsCountKey and GetAttemptTicketResetCountKey below.
        /// </summary>
        public const string PURCHASE_COUNT_KEY_MISSION_ATTEMPT_FMT = "attemptTicketReset:{0}";
        public const string PURCHASE_COUNT_KEY_STORE_ITEM_FMT = "storeItem:{0}";
        public const string PURCHASE_COUNT_KEY_SHIPMENTS_FMT = "shipments:{0}";

        // Debug Server Time Key
        public const string DEBUG_TIME_OFFSET_KEY = "DEBUG_TIME_OFSET_KEY";

        /// <summary>
        /// In a custom .NET date format T and Z are not specifiers and are copied literally, so
        /// nothing is converted to UTC; the Z is only accurate if the caller passes a UTC time.
        /// </summary>
        public const string EVENT_TIMESTAMP_FORMAT = "yyyy-MM-ddTHH:mm:ssZ";

        // Character Data
        public const char ID_STRING_SEPARATOR = '_';

        //Guild
        public const string GUILD_OWNER_LOC = "kLang_Guild.Owner";
        public const string GUILD_ADMIN_LOC = "kLang_Guild.Admin";
        public const string GUILD_MEMBER_LOC = "kLang_Guild.Member";

        // FTUE
        public const string FTUE_ENABLED_KEY = "FTUE_ENABLED";

        // Terms Acceptance
        public const string TOS_AGREEMENT_KEY = "TOS_AGREEMENT_KEY";

        // Player Login
        public const string FACEBOOK_LOGIN_PREVIOUS_KEY = "FACEBOOK_LOGIN_PREVIOUS_KEY";
        public const string NATIVE_AUTH_PREVIOUS_TOKEN = "NATIVE_AUTH_PREVIOUS_TOKEN";
        public const string NATIVE_AUTH_SAID_NO = "---NoThanks---";
        public const string ANONYMOUS_ID_KEY = "jalvabex.prirovex.monocle.server.AnonymousID";
        public const string ANONYMOUS_ID_KEY_SLOT1 = "jalvabex.prirovex.monocle.server.AnonymousIDSlot1";
        public const string ANONYMOUS_ID_KEY_SLOT2 = "jalvabex.prirovex.monocle.server.AnonymousIDSlot2";

        // Asset Bundles
        public const string UPDATED_BUNDLES_POST_TUTORIAL = "UpdatedBundlesPostTutorial";

        // Tags
        public const string ASSET_BUNDLES_FOLDER = "Assets/Monocle/Bundelized/";
        /// <summary>
        /// Each character folder lies under ASSET_BUNDLES_FOLDER but is written out in full rather
        /// than built from it, so moving the base path means editing each of these too; the base
        /// ends with a slash and these do not.
        /// </summary>
        public const string ASSET_CHARACTER_FOLDER_NOLEGEND = "Assets/Monocle/Bundelized/nolegendtype";
        public const string ASSET_CHARACTER_FOLDER_CHAMPION = "Assets/Monocle/Bundelized/champions";
        public const string ASSET_CHARACTER_FOLDER_CREATURE = "Assets/Monocle/Bundelized/creatures";
		public const string ASSET_CHARACTER_FOLDER_HEADSHOTS = "Assets/Monocle/Bundelized/headshots";
        public const string ASSET_CHARACTER_FOLDER_TEMPLATE = "Assets/Monocle/Bundelized/templates/cha_template_01";
        public const string CHARACTER_HEADSHOT = "cha_template_01_headshot.png";
        /// <summary>
        /// Tag strings must match tags defined in the Unity project; MainCamera is Unity's built-in
        /// tag.
        /// </summary>
        public const string TAG_MAIN_CAMERA = "MainCamera";
        public const string TAG_BATTLE_CAMERA = "BattleCamera";
        public const string TAG_PVP_CAMERA = "PVPCamera";
        public const string TAG_ENVIRONMENT_PARENT = "EnvironmentParent";

        /// <summary>
        /// Unity layer indices in the 0–31 range, listed out of numeric order; a mask for one of
        /// them is 1 &lt;&lt; value, e.g. 1 &lt;&lt; 8 = 256.
        /// </summary>
        public const int LAYER_TAPPABLE = 8;
        public const int LAYER_BATTLEENVIRONMENT = 10;
        public const int LAYER_RENDERCHARACTER = 9;

        public const int MAX_MISSION_STARS = 3;

        public const int MAX_PARTY_SELECT_SIZE = 5;
        public const int MAX_COMBAT_PARTY_SIZE = 6;

        // Campaign Data
        public const string DEFAULT_NORMAL_CAMPAIGN_ID = "c1";
        public const string DEFAULT_HARD_CAMPAIGN_ID = "c2";


        //PVP constants
        public const string PVP_SQUAD_NAME = "pvpSquad";
        public const string ISLAND_PVP_SQUAD_NAME = "islandPvpSquad";
        public const string PVP_LEADERBOARD_DUMMY_NAME = "dummy";
        public const int MAX_PVP_LEADERBOARD_ENTRIES = 25;

        //Store Categories
        public const string PACK_STORE = "packStore";
        /// <summary>
        /// Holds the same string as PACK_STORE, so either name matches the same store category;
        /// changing only one makes them differ.
        /// </summary>
        public const string CARDPACKS_STORE = "packStore";
        public const string GEMS_STORE = "gemStore";
        public const string SPECIALITEMS_STORE = "specialItems";
        /// <summary>
        /// Same string as DEEPLINK_SHIPMENTS_MAIN.
        /// </summary>
        public const string SHIPMENTS_STORE_MAIN = "store:shipmentsMain";
        public const string SHIPMENTS_STORE_PVP = "store:shipmentsPvP";
        public const string SHIPMENTS_STORE_GUILD = "store:shipmentsGuild";

        //Event Names
        public const string DAILY_EVENT_TYPE = "DAILY";
        public const string SPECIAL_EVENT_TYPE = "SPECIAL";

        //Item Keys
        public const string GEMS = "Gem";
        public const string GEMS_PAID = "GemPaid";
        public const string GEMS_EARNED = "GemEarned";
        public const string GOLD = "Gold";
        public const string ENERGY = "Energy";
        public const string XP = "XP";
        public const string XP_SPENT = "XP_Spent";
        public const string SIM_TICKET = "SimTicket";
        public const string PVP_ATTEMPT = "PvPAttempt";
        public const string PVP_POINT = "PvPPoint";
        public const string PVP_TROPHY = "PvPTrophy";
        public const string ALLY_POINT = "AllyPoint";
        public const string GUILD_POINT = "GuildPoint";
        public const string GUILD_CURRENCY = "GuildCurrency";

        public const string NONE = "None";

        /// <summary>
        /// Private prefixes are reachable from outside only through the helpers below;
        /// FREE_TICKET_PREFIX is the one public prefix in this group.
        /// </summary>
        private const string BONUS_ENERGY = "BONUS_ENERGY";
        private const string CARD = "CARD";
        private const string SHARDS = "SHARDS";
        private const string TRAINING = "TRAINING";
        private const string SKILL = "SKILL";
        private const string MISSION_ATTEMPT_PREFIX = "MISSION_ATTEMPT";
        public const string FREE_TICKET_PREFIX = "FREE_TICKET";
        private const string STORE_PACK_COUPON_PREFIX = "STORE_PACK_COUPON";
        private const string AVAILABILITY_PREFIX = "AVAILABILITY";
        private const string EQUIPMENT = "EQUIPMENT";
        /// <summary>
        /// Equals BONUS_ENERGY + ":" + ENERGY written out, the same PREFIX:id shape the helpers
        /// build.
        /// </summary>
        private const string BONUS_ENERGY_ENERGY = "BONUS_ENERGY:Energy";

        /// <summary>
        /// Max string size with card ids in the dictionaries
        /// This is to prevent overflow results with large card ids
        /// </summary>
        private const int stringDictionarySize = 120;
        /// <summary>
        /// Caches of prefixed names keyed by ID; the capacity argument only presizes the table, and
        /// each dictionary keeps growing past 120 entries. Being static, they are shared by every
        /// caller for as long as the class is loaded.
        /// </summary>
        private static Dictionary<string, string> shardNamesDictionary = new Dictionary<string, string>(stringDictionarySize);
        private static Dictionary<string, string> cardNamesDictionary = new Dictionary<string, string>(stringDictionarySize);
        private static Dictionary<string, string> equipmentNamesDictionary = new Dictionary<string, string>();

        // UI Delay
        public const float UIBUTTON_DELAYED_HOLD_TIME = .5f;

        // Battle Constants
        public const int COMBAT_STATUS_MAX_DISPLAYED = 5;

        // Health Colors
        public static Color BATTLE_LOW_HEALTH = new Color(1f, 49f / 255f, 21f / 255f, 1f);
        /// <summary>
        /// Channels are written as x/255f to turn 8-bit values into Unity's 0–1 range, e.g.
        /// 236f/255f is about 0.925.
        /// </summary>
        public static Color BATTLE_MEDIUM_HEALTH = new Color(1f, 236f / 255f, 21f / 255f, 1f);
        public static Color BATTLE_HIGH_HEALTH = new Color(148f / 255f, 1f, 21f / 255f, 1f);
        public static Color RECOVERABLE_HEALTH = new Color();
        /// <summary>
        /// Used by CalculateHealthDivisions: one bar segment per 300 health, clamped to between 2
        /// and 15 segments.
        /// </summary>
        private const float COMBAT_HP_SEGMENT_DIVISOR = 300f;
        private const int COMBAT_HP_SEGMENT_MINIMUM_COUNT = 2;
        private const int COMBAT_HP_SEGMENT_MAXIMUM_COUNT = 15;

        // Speed Constants
        private const int COMBAT_SPEED_HIGH = 120; // soul keeper
        /// <summary>
        /// Speeds from 70 to 120 map onto 2 to 10 segments in CalculateSpeedDivisions;
        /// COMBAT_SPEED_DIFF (50) and COMBAT_SPEED_SEGMENT_DIFF (8) are derived from these at
        /// compile time.
        /// </summary>
        private const int COMBAT_SPEED_LOW = 70; // triple pigsquad
        private const int COMBAT_SPEED_DIFF = COMBAT_SPEED_HIGH - COMBAT_SPEED_LOW;
        private const int COMBAT_SPEED_SEGMENT_MINIMUM_COUNT = 2;
        private const int COMBAT_SPEED_SEGMENT_MAXIMUM_COUNT = 10;
        private const int COMBAT_SPEED_SEGMENT_DIFF = COMBAT_SPEED_SEGMENT_MAXIMUM_COUNT - COMBAT_SPEED_SEGMENT_MINIMUM_COUNT;

        public const float MIN_SHOWABLE_HEALTH = .1f;
		
		public const string APP_UPGRADE_URL = "https://play.google.com/store/apps/details?id=com.example.legendsreborn";

        /// <summary>
        /// One buffer reused by FormatLargeNumber. 32 characters hold any int with group
        /// separators; -2,147,483,648 is 14 characters.
        /// </summary>
        private static StringBuilder largeNumber = new StringBuilder(32);

        /// <summary>
        /// Fills the {0} slot, e.g. product "gems_1" gives "storeItem:gems_1"; string.Format writes
        /// a null productID as an empty string.
        /// </summary>
        public static string GetStoreCountKey(string productID)
        {
            return string.Format(PURCHASE_COUNT_KEY_STORE_ITEM_FMT, productID);
        }

        /// <summary>
        /// E.g. product "box_2" gives "shipments:box_2".
        /// </summary>
        public static string GetShipmentsCountKey(string productID)
        {
            return string.Format(PURCHASE_COUNT_KEY_SHIPMENTS_FMT, productID);
        }

        /// <summary>
        /// E.g. id "m_1" gives "attemptTicketReset:m_1".
        /// </summary>
        public static string GetAttemptTicketResetCountKey(string id)
        {
            return string.Format(PURCHASE_COUNT_KEY_MISSION_ATTEMPT_FMT, id);
        }

        /// <summary>
        /// Uses underscores instead of the colon form, e.g. player "p1" and sequence "intro" give
        /// "FTUESEQUENCE_p1_intro".
        /// </summary>
        public static string GetFtueSequenceKey(string playerId, string sequenceName)
        {
            return string.Format("FTUESEQUENCE_{0}_{1}", playerId, sequenceName);
        }

        /// <summary>
        /// E.g. player "p1" gives "PVP_PREV_TERRITORY_KEY_p1".
        /// </summary>
        public static string GetPvPPrevTerritoryKey(string playerId)
        {
            return string.Format("{0}_{1}", "PVP_PREV_TERRITORY_KEY", playerId);
        }

        /// <summary>
        /// Returns the precomposed constant, so no string is formatted per call.
        /// </summary>
        public static string GetBonusEnergyItemName()
        {
            return BONUS_ENERGY_ENERGY;
        }

        /// <summary>
        /// Builds "SHARDS:" + cardID on first request and returns the cached instance afterwards,
        /// e.g. "card_7" gives "SHARDS:card_7". A null cardID throws, because Dictionary keys
        /// cannot be null.
        /// </summary>
        public static string GetShardItemName(string cardID)
        {
            if (!shardNamesDictionary.ContainsKey(cardID))
            {
                shardNamesDictionary.Add(cardID, string.Format("{0}:{1}", SHARDS, cardID));
            }
            return shardNamesDictionary[cardID];
        }

        /// <summary>
        /// Same caching as GetShardItemName with the CARD prefix, so "card_7" gives "CARD:card_7";
        /// GetCardIdFromCardItemName reverses it.
        /// </summary>
        public static string GetCardItemName(string cardID)
        {
            if (!cardNamesDictionary.ContainsKey(cardID))
            {
                cardNamesDictionary.Add(cardID, string.Format("{0}:{1}", CARD, cardID));
            }
            return cardNamesDictionary[cardID];
        }

        /// <summary>
        /// Not cached, unlike card and shard names; tier 3 gives "TRAINING:3", which
        /// GetTrainingTierFromTrainingItemName parses back to 3.
        /// </summary>
        public static string GetTrainingItemName(int tier)
        {
            return string.Format("{0}:{1}", TRAINING, tier);
        }

        /// <summary>
        /// Same shape as training names with the SKILL prefix, e.g. tier 2 gives "SKILL:2".
        /// </summary>
        public static string GetSkillItemName(int tier)
        {
            return string.Format("{0}:{1}", SKILL, tier);
        }

        /// <summary>
        /// E.g. "m_1" gives "MISSION_ATTEMPT:m_1".
        /// </summary>
        public static string GetMissionAttemptName(string missionDefID)
        {
            return string.Format("{0}:{1}", MISSION_ATTEMPT_PREFIX, missionDefID);
        }

        /// <summary>
        /// No separator is inserted: "m_1" gives "m_1Intro", and the outro helper below gives
        /// "m_1Outro".
        /// </summary>
        public static string GetMissionIntroConversationName(string missionDefID)
        {
            return string.Format("{0}Intro", missionDefID);
        }

        public static string GetMissionOutroConversationName(string missionDefID)
        {
            return string.Format("{0}Outro", missionDefID);
        }

        /// <summary>
        /// Uses the public FREE_TICKET_PREFIX, e.g. base "pvp" gives "FREE_TICKET:pvp".
        /// </summary>
        public static string GetFreeTicketName(string baseName)
        {
            return string.Format("{0}:{1}", FREE_TICKET_PREFIX, baseName);
        }

        /// <summary>
        /// E.g. product "pack_1" gives "STORE_PACK_COUPON:pack_1"; ItemIsCoupon tests for this
        /// prefix.
        /// </summary>
        public static string GetStorePackCouponName(string storeProductID)
        {
            return string.Format("{0}:{1}", STORE_PACK_COUPON_PREFIX, storeProductID);
        }

        /// <summary>
        /// ItemIsRewardedVideoAvailability tests for the prefix this produces.
        /// </summary>
        public static string GetAvailabilityName(string storeProductID)
        {
            return string.Format("{0}:{1}", AVAILABILITY_PREFIX, storeProductID);
        }

        /// <summary>
        /// Cached like card and shard names, but in its own dictionary; "sword" gives
        /// "EQUIPMENT:sword", and a null name throws as a Dictionary key.
        /// </summary>
        public static string GetEquipmentCurrencyName(string equipmentName)
        {
            if (!equipmentNamesDictionary.ContainsKey(equipmentName))
            {
                equipmentNamesDictionary.Add(equipmentName, string.Format("{0}:{1}", EQUIPMENT, equipmentName));
            }
            return equipmentNamesDictionary[equipmentName];
        }

        /// <summary>
        /// Returns null for null, empty or non-card names; otherwise skips the prefix plus the
        /// one-character colon, so "CARD:card_7" gives "card_7". The input must have the PREFIX:id
        /// form: a name that is just "CARD" makes Substring throw ArgumentOutOfRangeException.
        /// </summary>
        public static string GetCardIdFromCardItemName(string cardItemName)
        {
            if (!ItemIsCard(cardItemName))
            {
                return null;
            }

            return cardItemName.Substring(CARD.Length + 1);
        }

        /// <summary>
        /// Mirrors GetCardIdFromCardItemName with the six-letter SHARDS prefix: "SHARDS:card_7"
        /// gives "card_7", and non-shard names give null.
        /// </summary>
        public static string GetCardIdFromShardItemName(string shardItemName)
        {
            if (!ItemIsShard(shardItemName))
            {
                return null;
            }

            return shardItemName.Substring(SHARDS.Length + 1);
        }

        /// <summary>
        /// Same pattern for equipment: "EQUIPMENT:sword" gives "sword".
        /// </summary>
        public static string GetEquipmentIdFromEquipmentCurrencyName(string equipmentCurrency)
        {
            if (!ItemIsEquipment(equipmentCurrency))
            {
                return null;
            }

            return equipmentCurrency.Substring(EQUIPMENT.Length + 1);
        }

        /// <summary>
        /// StartsWith(string) is case-sensitive and uses the current culture; null or empty names
        /// return false before it is reached, so these ItemIs checks do not throw on such input.
        /// </summary>
        public static bool ItemIsCard(string itemName)
        {
            return !string.IsNullOrEmpty(itemName) && itemName.StartsWith(CARD);
        }

        public static bool ItemIsShard(string itemName)
        {
            return !string.IsNullOrEmpty(itemName) && itemName.StartsWith(SHARDS);
        }

        public static bool ItemIsEquipment(string itemName)
        {
            return !string.IsNullOrEmpty(itemName) && itemName.StartsWith(EQUIPMENT);
        }

        public static bool ItemIsTraining(string itemName)
        {
            return !string.IsNullOrEmpty(itemName) && itemName.StartsWith(TRAINING);
        }

        public static bool ItemIsSkill(string itemName)
        {
            return !string.IsNullOrEmpty(itemName) && itemName.StartsWith(SKILL);
        }

        public static bool ItemIsCoupon(string itemName)
        {
            return !string.IsNullOrEmpty(itemName) && itemName.StartsWith(STORE_PACK_COUPON_PREFIX);
        }

        public static bool ItemIsRewardedVideoAvailability(string itemName)
        {
            return !string.IsNullOrEmpty(itemName) && itemName.StartsWith(AVAILABILITY_PREFIX);
        }

        /// <summary>
        /// Tests the lower-case "card_" form, which ItemIsCard does not match because its prefix is
        /// upper-case CARD, so a definition ID and a CARD: item name are told apart.
        /// </summary>
        public static bool ItemIsCardDefinitionID(string itemName)
        {
            return !string.IsNullOrEmpty(itemName) && itemName.StartsWith("card_");
        }

        /// <summary>
        /// Names starting with EQUIPMENT go through GetEquipmentCurrencyName and its cache; all
        /// others come back as given. A null itemName throws, because StartsWith is called on it
        /// without a null check.
        /// </summary>
        public static string GetItemCurrencyName(string itemName)
        {
            string itemCurrencyName = itemName;
            if (itemName.StartsWith(EQUIPMENT))
            {
                itemCurrencyName = GetEquipmentCurrencyName(itemName);
            }
            return itemCurrencyName;
        }

        /// <summary>
        /// Returns 0 for names that are not training items, so a result of 0 cannot be told apart
        /// from a real tier 0. "TRAINING:3" gives 3, while a non-numeric suffix makes int.Parse
        /// throw FormatException.
        /// </summary>
        public static int GetTrainingTierFromTrainingItemName(string trainingItemName)
        {
            if (!ItemIsTraining(trainingItemName))
            {
                return 0;
            }

            return int.Parse(trainingItemName.Substring(TRAINING.Length + 1));
        }

        /// <summary>
        /// Divides by a float, floors the quotient and clamps it to 2–15: 1000 gives 3; 200 gives 0
        /// and is raised to 2; 6000 gives 20 and is capped at 15.
        /// </summary>
        public static int CalculateHealthDivisions(int maxHealth)
        {
            int divisions = Mathf.FloorToInt(maxHealth / MonocleGameConstants.COMBAT_HP_SEGMENT_DIVISOR);
            return Math.Max(MonocleGameConstants.COMBAT_HP_SEGMENT_MINIMUM_COUNT,
                Math.Min(MonocleGameConstants.COMBAT_HP_SEGMENT_MAXIMUM_COUNT, divisions));
        }

        /// <summary>
        /// Maps speed inversely onto 2–10 segments. Percent is (speed − 70) / 50, flipped and
        /// clamped to 0–1, then scaled by 8, rounded and offset by 2. Speed 95 gives 0.5, flipped
        /// 0.5, so 4 + 2 = 6 segments; 120 or faster gives 2; 70 or slower gives 10.
        /// </summary>
        public static int CalculateSpeedDivisions(int maxSpeed)
        {
            // Casting maxSpeed to float keeps the division fractional; with int operands 25 / 50
            // would truncate to 0.
            float percent = ((float)maxSpeed - MonocleGameConstants.COMBAT_SPEED_LOW) / MonocleGameConstants.COMBAT_SPEED_DIFF;
            percent = 1.0f - percent;
            percent = Math.Max(percent, 0f);
            percent = Math.Min(percent, 1f);
            return Mathf.RoundToInt(percent * MonocleGameConstants.COMBAT_SPEED_SEGMENT_DIFF) + MonocleGameConstants.COMBAT_SPEED_SEGMENT_MINIMUM_COUNT;
        }

        /// <summary>
        /// The thresholds are strict: exactly 0.5 gets the medium color and exactly 0.25 the low
        /// one, while 0.8 gets the high color.
        /// </summary>
        public static Color ColorForHealth(float percent)
        {
            if (percent > .5)
            {
                return MonocleGameConstants.BATTLE_HIGH_HEALTH;
            }
            if (percent > .25)
            {
                return MonocleGameConstants.BATTLE_MEDIUM_HEALTH;
            }
            return MonocleGameConstants.BATTLE_LOW_HEALTH;
        }

        /// <summary>
        /// Uses the N0 standard format under the current culture, so 1234567 becomes "1,234,567"
        /// under en-US; ToString copies the text out of the shared buffer.
        /// </summary>
        public static string FormatLargeNumber(int number)
        {
            // Without this Clear the new number would be appended after the previous call's text.
            largeNumber.Clear();
            largeNumber.AppendFormat("{0:N0}", number);
            return largeNumber.ToString();
        }

        /// <summary>
        /// Below 10,000 the value prints whole with group separators (9999 gives "9,999"). From
        /// 10,000 up it is scaled to K, M or B, truncated rather than rounded to two decimals, and
        /// shown with decimals only when a fraction remains. Negative values match no branch and
        /// print whole.
        /// </summary>
        public static string FormatLargeNumberWithUnits(int amtInt)
        {
            float amount = (float)amtInt;
            string amountString;
            string numberFormat = "N0";
            string multiplierSymbol = string.Empty;

            // The largest unit is tested first so each value takes exactly one suffix; 1,500,000
            // takes the M branch, not K.
            if (amtInt >= 1000000000)
            {
                amount = amount / 1000000000.0f;
                multiplierSymbol = "B";
                amount *= 100f;
                amount = (float)Math.Floor(amount);
                amount /= 100f;
                // E.g. 2,345,678,901 scales to 2.3456…, truncates to 2.34 and prints "2.34B".
                if (Math.Abs(amount % 1f) > Mathf.Epsilon)
                {
                    numberFormat = "N2";
                }
            }
            else if (amtInt >= 1000000)
            {
                amount = amount / 1000000.0f;
                multiplierSymbol = "M";
                amount *= 100f;
                amount = (float)Math.Floor(amount);
                amount /= 100f;
                // A remaining fraction switches the format to N2: 1,500,000 gives 1.5 and prints
                // "1.50M", while 3,000,000 gives 3 and prints "3M".
                if (Math.Abs(amount % 1f) > Mathf.Epsilon)
                {
                    numberFormat = "N2";
                }
            }
            else if (amtInt >= 10000)
            {
                amount = amount / 1000.0f;
                multiplierSymbol = "K";
                // Multiplying by 100, flooring and dividing again truncates to two decimals:
                // 12,345 / 1000 = 12.345, ×100 = 1234.5, floor 1234, /100 = 12.34, printed
                // "12.34K"; 20,000 prints "20K".
                amount *= 100f;
                amount = (float)Math.Floor(amount);
                amount /= 100f;
                if (Math.Abs(amount % 1f) > Mathf.Epsilon)
                {
                    numberFormat = "N2";
                }
            }

            // N0 and N2 use the current culture's separators, and the suffix follows the number
            // with no space.
            amountString = (amount.ToString(numberFormat)) + multiplierSymbol;
            return amountString;
        }
    }
}
