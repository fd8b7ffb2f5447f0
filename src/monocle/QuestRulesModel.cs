using System;

namespace jalvabex.prirovex.monocle
{
    /// <summary>
    /// The quest rules (QUEST_RULES).
    /// </summary>
    [Serializable]
    public class QuestRulesModel
    {
        public string version;
        public int dailyAndEventUnlocksAt;  // player level at which daily and event quests unlock
    }
}
