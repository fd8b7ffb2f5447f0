using System;
using System.Collections.Generic;
using jalvabex.prirovex.monocle.server.Requests;

namespace jalvabex.prirovex.monocle
{
    /// <summary>
    /// One quest of the quest catalog.
    /// </summary>
    [Serializable]
    public class QuestDefinitionInfo
    {
        public string id;
        public string type;
        public string description;
        public int sortIndex;
        public int completedAt;             // progress needed to complete the quest
        public string deepLinkTarget;       // where the Go button navigates ("campaign", "pvp", ...)
        public int resetsEveryHours;        // RECURRING quests
        public List<int> resetsOnWeekdays;  // [Monday = 1 ... Sunday = 7], DAY_OF_WEEK_RECURRING and guild tasks
        public QuestTrigger trigger = new QuestTrigger();
        public List<QuestAvailabilityRequirement> availabilityRequirements = new List<QuestAvailabilityRequirement>();
        public LootTableInfo rewards;
        public string nativeAchievementID;  // platform achievement completed with this quest, if any

        /// <summary>
        /// EVENT quests only; ISO 8601 times.
        /// </summary>
        public string eventStart;
        public string eventEnd;

        private DateTime? eventStartDateTime;
        private DateTime? eventEndDateTime;

        /// <summary>
        /// An unknown or missing type reads as TASK.
        /// </summary>
        public QuestType GetQuestType()
        {
            QuestType result;
            if (string.IsNullOrEmpty(type) || !Enum.TryParse(type, out result))
            {
                return QuestType.TASK;
            }
            return result;
        }

        public DateTime? GetEventStart()
        {
            if (eventStartDateTime == null && !string.IsNullOrEmpty(eventStart))
            {
                eventStartDateTime = DateTime.Parse(eventStart).ToUniversalTime();
            }
            return eventStartDateTime;
        }

        public DateTime? GetEventEnd()
        {
            if (eventEndDateTime == null && !string.IsNullOrEmpty(eventEnd))
            {
                eventEndDateTime = DateTime.Parse(eventEnd).ToUniversalTime();
            }
            return eventEndDateTime;
        }

        /// <summary>
        /// Null when the quest is not tied to a platform achievement.
        /// </summary>
        public string GetNativeAchievementID()
        {
            return string.IsNullOrEmpty(nativeAchievementID) ? null : nativeAchievementID;
        }
    }
}
