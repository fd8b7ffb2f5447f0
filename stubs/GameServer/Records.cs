// Stand-in for the game server: the records it keeps in memory. Field names are those of the JSON the
// client reads (monocle/server/Requests); dates are milliseconds since 1970-01-01 UTC, as the client reads them.
using System.Collections.Generic;

namespace GameServer
{
    public class InventoryItem
    {
        public string itemName;
        public int itemQuantity;
        public long? lastRechargeTime;
        public int regeneratedSinceLastReset;
    }

    public class Card
    {
        public string cardID;
        public int xp;
        public int evoLevel;
        public Dictionary<string, int> skillLevels;
        public int equipmentLevel;
        public List<bool> equipmentAtSlots;
    }

    public class MissionState
    {
        public string missionDefID;
        public int stars;
    }

    public class QuestProgress
    {
        public string questID;
        public int progress;
        public bool isCompleted;
        public bool isClaimed;
        public long? lastUpdatedDate;
    }

    public class FtueProgress
    {
        public string phaseID;
        public string version;
        public string variant;
        public string lastCompletedStep;
    }

    // An action attached to an inbox item (InboxActionAttachmentInfo): its type's name (GUILD_INVITE) and parameters.
    public class InboxActionAttachment
    {
        public string actionType;
        public Dictionary<string, string> actionParams;
    }

    public partial class InboxItem
    {
        public string itemID;
        public string titleTextLocKey;
        public List<string> titleTextLocParams;
        public string bodyTextLocKey;
        public List<string> bodyTextLocParams;
        public string senderLocKey;
        public List<string> senderLocParams;
        public List<InventoryItem> attachments;
        public List<string> cardAttachments;
        public List<InboxActionAttachment> actionAttachments = new List<InboxActionAttachment>();
        public long datePosted;
        public long? dateExpires;
    }

    // A player: the fields of GetPlayerResponse (less the guild, which is looked up by guildID),
    // plus what the server keeps about the player.
    public partial class Player
    {
        public string id;
        public string name;
        public int level;
        public string friendCode;
        public bool isRegisteredForIslandPvP;
        public bool banned;
        public long? lastActiveDate;
        public int? islandPvpTierNumber;
        public long? islandPvpShardID;
        public long? islandPvpRank;
        public string islandPvpTierVersion;
        public Dictionary<string, string> islandSetsByTerritory;
        public List<InventoryItem> inventory;
        public List<Card> cards;
        public List<MissionState> missions;
        public Dictionary<string, List<string>> priorSquads;
        public List<QuestProgress> quests;
        public List<FtueProgress> ftueProgress;
        public int numDailyRewardsClaimed;
        public long? lastDailyRewardClaimedDate;
        public Dictionary<string, int> dailyPurchaseCounts;
        public long? lastDailyPurchaseCountResetDate;
        public Dictionary<string, int> lifetimePurchaseCounts;
        public List<string> boundAccounts;
        public int dailyQuestPlayerLevel;
        public long? dailyQuestPlayerLevelLastReset;

        // Kept by the server only.
        public string guildID;
        public string language;
        public string configVariant;
        public string storeVariant;
        public List<InboxItem> inbox;
    }

    public partial class Guild
    {
        public string id;
        public string name;
        public string motto;
        public string accessType;   // a GuildAccessType name
        public string ownerID;
        public List<string> adminIDs;
        public List<string> memberIDs;  // every member, the owner and admins included
        public long score;
    }
}
