using System;
using System.Collections;

namespace jalvabex.prirovex.monocle
{
    /// <summary>
    /// One condition a player must meet before a quest is offered, with its parameters (minLevel,
    /// maxLevel, cardID, cardType, quantity, questID, missionID, variants).
    /// </summary>
    [Serializable]
    public class QuestAvailabilityRequirement
    {
        public string type;
        public Hashtable parameters = new Hashtable();

        /// <summary>
        /// A missing or unrecognized type name reads as UNKNOWN, which makes the quest unavailable.
        /// </summary>
        public QuestAvailabilityRequirementsType GetQuestAvailabilityRequirementsType()
        {
            QuestAvailabilityRequirementsType result;
            if (string.IsNullOrEmpty(type) || !Enum.TryParse(type, out result))
            {
                return QuestAvailabilityRequirementsType.UNKNOWN;
            }
            return result;
        }
    }
}
