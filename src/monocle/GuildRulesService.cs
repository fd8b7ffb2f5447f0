/*
 * Holds the guild rules parsed from JSON and exposes the creation cost, size and name limits, and
 * leaderboard reward tiers. Read must run before any getter, since each one reads the model
 * directly.
 */
using System.Collections.Generic;
using jalvabex.prirovex.monocle.server.Requests;

namespace jalvabex.prirovex.monocle
{
public class GuildRulesService
{
    protected GuildRulesModel guildRulesModel { get; set; }

    protected string version;

    public GuildRulesService()
    {
    }

    /// <summary>
    /// Parse the model
    /// </summary>
    /// <param name="json">Json.</param>
    public void Read(string json, string newVersion)
    {
        guildRulesModel = LitJson.JsonMapper.ToObject<GuildRulesModel>(json);
        version = newVersion;
    }

    public CostOptionInfo GetGuildCreateCost()
    {
        return guildRulesModel.createGuildCost;
    }

    public int GetMaxGuildAdmins()
    {
        return guildRulesModel.maxAdminCount;
    }

    public int GetMaxGuildMembers()
    {
        return guildRulesModel.maxMemberCount;
    }

    public int GetMinPlayerLevel()
    {
        return guildRulesModel.minPlayerLevel;
    }

    public int GetMinNameLength()
    {
        // A missing minimum becomes 0 and a missing maximum becomes int.MaxValue, so an unset
        // bound does not limit names.
        return guildRulesModel.nameRules.minLength ?? 0;
    }

    public int GetMaxNameLength()
    {
        return guildRulesModel.nameRules.maxLength ?? int.MaxValue;
    }

    public int GetMaxMottoLength()
    {
        return guildRulesModel.maxMottoLength;
    }

    public List<GuildLeaderboardRewardTier> GetGuildsLeaderboardRewards()
    {
        return guildRulesModel.guildsLeaderboardRewards;
    }

    public GuildLeaderboardRewardTier GetGuildsLeaderboardRewardsAtRank(long rank)
    {
        // Returns the first tier, in list order, whose minRank is at least the given rank; tiers
        // with no minRank are skipped. With tiers of minRank 1, 10 and 50 in that order, rank 7
        // gets the second tier and rank 60 gets null.
        for (int i = 0; i < guildRulesModel.guildsLeaderboardRewards.Count; i++)
        {
            GuildLeaderboardRewardTier t = guildRulesModel.guildsLeaderboardRewards[i];

            long? minRankLong = (t.minRank != null) ? (long?)t.minRank.Value : null;
            if (minRankLong != null && rank <= minRankLong.Value)
            {
                return t;
            }
        }
        return null;
    }
}
}
