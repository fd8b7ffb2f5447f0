using System;
using System.Collections;

namespace jalvabex.prirovex.monocle
{
    /// <summary>
    /// The trigger of a quest: its type name and its parameters (for example missionID,
    /// campaignID, currencyName). Parameter values are read as JSON values; use ToString() for a
    /// scalar, or cast to LitJson.JsonData for an array.
    /// </summary>
    [Serializable]
    public class QuestTrigger
    {
        public string type;
        public Hashtable parameters = new Hashtable();

        /// <summary>
        /// A missing, empty or unknown type name reads as None.
        /// </summary>
        public QuestTriggerType GetQuestTriggerType()
        {
            QuestTriggerType result;
            if (string.IsNullOrEmpty(type) || !Enum.TryParse(type, out result))
            {
                return QuestTriggerType.None;
            }
            return result;
        }
    }
}
