namespace jalvabex.prirovex.monocle.combat
{
    /// <summary>
    /// Kind of one entry in CombatResultsLogInfo.actionLog; each CombatResultsLogActionInfo
    /// subclass fixes its own value.
    /// </summary>
    public enum CombatResultsLogActionType
    {
        NewCombatantJoined,
        SkillUsed,
        CombatantTaggedOut,
        CombatantStateChanged
    }
}
