namespace jalvabex.prirovex.monocle
{
    /// <summary>
    /// The kind of a quest, named as in the quest catalog's "type" strings.
    /// </summary>
    public enum QuestType
    {
        TASK,
        EPIC,
        RECURRING,
        DAY_OF_WEEK_RECURRING,
        EVENT,
        GUILD_TASK_REWARD
    }
}
