namespace jalvabex.prirovex.monocle
{
    /// <summary>
    /// What advances a quest, named as in the quest catalog's trigger "type" strings. None means
    /// the quest has no trigger: it is completed by time alone and only claimed.
    /// </summary>
    public enum QuestTriggerType
    {
        None,
        Campaign_CompleteMission,
        Campaign_CompleteNumberOfMissions,
        Campaign_WinMission,
        Campaign_WinNumberOfMissions,
        Cards_CollectAtEvoLevel,
        Cards_CollectAtLevel,
        Cards_CollectOfType,
        Cards_LevelUp,
        Combat_AnyBattle,
        Combat_DefeatEnemies,
        Combat_WinWithSquadType,
        Daily_Quests_Complete,
        Equipment_Any,
        Equipment_Full,
        Guild_NumMembers,
        Inv_EarnCurrency,
        Inv_SpendCurrency,
        Player_ReachLevel,
        PvP_DoBattle,
        PvP_IslandEarnPromotion,
        PvP_WinBattle,
        Store_OpenPacksOfType
    }
}
