/*
 * Holds the game rules definition parsed from JSON and answers questions about features, links,
 * reward multipliers and combat timing. Read replaces the model and the version. While no model is
 * loaded, the PvP and chat flags return true, the URLs return empty and the multipliers return 1.
 * The other getters read the model directly and need Read to have run.
 */
using System;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
[Serializable]
public class GameRulesService
{
    private GameRulesModel gameRulesModel { get; set; }

    protected string version;

    public GameRulesService()
    {
    }

    /// <summary>
    /// Called by the configuration service with the game rules text and its version. The log line
    /// serializes the parsed model back to JSON to show what was read.
    /// </summary>
    public void Read(string txt, string newVersion)
    {
        gameRulesModel = LitJson.JsonMapper.ToObject<GameRulesModel>(txt);
        version = newVersion;
        Debug.Log("GameRulesService Loaded" + LitJson.JsonMapper.ToJson(gameRulesModel));
    }

    public string GetVersion()
    {
        return version;
    }

    public bool IsPvpEnabled()
    {
        return (gameRulesModel == null) ? true : gameRulesModel.pvpIsEnabled;
    }

    public bool IsChatEnabled()
    {
        return (gameRulesModel == null) ? true : gameRulesModel.chatIsEnabled;
    }

    /// <summary>
    /// Store product IDs and the leaderboard ID have no fallback and need a loaded model.
    /// </summary>
    public string GetEnergyRefreshStoreProductID()
    {
        return gameRulesModel.energyRefreshStoreProductID;
    }

    public string GetGoldStoreProductID()
    {
        return gameRulesModel.goldStoreItemProductID;
    }

    public string GetPrivacyPolicyUrl()
    {
        return (gameRulesModel == null) ? string.Empty : gameRulesModel.urlForPrivacyPolicy;
    }

    public string GetEulaUrl()
    {
        return (gameRulesModel == null) ? string.Empty : gameRulesModel.urlForEulaAndroid;
    }

    public string GetTrusteUrl()
    {
        return (gameRulesModel == null) ? string.Empty : gameRulesModel.urlForTruste;
    }

    public string GetJalvabexUrl()
    {
        return (gameRulesModel == null) ? string.Empty : gameRulesModel.urlForJalvabex;
    }

    public string GetNewsUrl()
    {
        return (gameRulesModel == null) ? string.Empty : gameRulesModel.urlForNews;
    }

    public string GetForumUrl()
    {
        return (gameRulesModel == null) ? string.Empty : gameRulesModel.urlForForum;
    }

    public string GetNativePvpLeaderboardID()
    {
        return gameRulesModel.gpgsPvpLeaderboardID;
    }

    public int GetScaledQuantity(string itemName, int itemQuantity, string campaignID)
    {
        // unfortunate special-casing is necessary here because some source
        // drops, event drops, etc are specified in gold or xp
        if ("Gold".Equals(itemName))
        {
            // Only the exact, case-sensitive names Gold and XP are scaled. The cast truncates, so
            // 15 gold with a multiplier of 1.5 gives 22.
            return (int)(itemQuantity * GoldMultiplier(campaignID));
        }
        else if ("XP".Equals(itemName))
        {
            return (int)(itemQuantity * XpMultiplier(campaignID));
        }

        // Any other item keeps its quantity unchanged.
        return itemQuantity;
    }

    public double EquipmentMultiplier(string campaignID)
    {
        return (gameRulesModel == null) ? 1 : gameRulesModel.EquipmentMultiplier(campaignID);
    }

    public double GoldMultiplier(string campaignID)
    {
        return (gameRulesModel == null) ? 1 : gameRulesModel.GoldMultiplier(campaignID);
    }

    public double ShardMultiplier(string campaignID)
    {
        return (gameRulesModel == null) ? 1 : gameRulesModel.ShardMultiplier(campaignID);
    }

    public double TrainingMultiplier(string campaignID)
    {
        return (gameRulesModel == null) ? 1 : gameRulesModel.TrainingMultiplier(campaignID);
    }

    public double XpMultiplier(string campaignID)
    {
        return (gameRulesModel == null) ? 1 : gameRulesModel.XpMultiplier(campaignID);
    }

    /// <summary>
    /// Combat values and credits have no fallback and need a loaded model.
    /// </summary>
    public int GetMaxCombatTurnsPerCombatant()
    {
        return gameRulesModel.maxCombatTurnsPerCombatant;
    }

    public float GetCombatAutoplayTimeScale()
    {
        return (float)gameRulesModel.combatAutoplayTimeScale;
    }

    public float GetCombatDefaultTimeScale()
    {
        return (float)gameRulesModel.combatDefaultTimeScale;
    }

    public float GetTimeBeforeServerSyncPopupAfterBattle()
    {
        return (float)gameRulesModel.timeBeforeServerSyncPopupAfterBattle;
    }

    public CreditsJsonGroup[] GetScrollingCredits()
    {
        return gameRulesModel.scrollingCredits;
    }
}
}
