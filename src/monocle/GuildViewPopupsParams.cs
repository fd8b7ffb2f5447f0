/*
 * Carries no data. ShowGuildTierRewards sends an empty instance.
 */
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
    public class GuildViewPopupsParams : IViewParams
    {
    }    
}
