/*
 * A serializable container for the quest catalog: a version string and a list of quest entries,
 * which starts empty rather than null.
 */
using System;
using System.Collections.Generic;

namespace jalvabex.prirovex.monocle
{
    /// <summary>
    /// The quest catalog (QUEST_CATALOG).
    /// </summary>
    [Serializable]
    public class QuestDefinitionModel
    {
        public string version;
        public List<QuestDefinitionInfo> quests = new List<QuestDefinitionInfo>();
    }
}
