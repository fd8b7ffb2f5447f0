/*
 * Groups event and campaign definitions with several services into one object of public fields, so
 * they can be passed as a single argument. Nothing here sets or checks them.
 */
using strange.extensions.injector.api;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
    public class EventItemOrgParams
    {
        #region Fields
        public EventDefinitionInfo eventDefinitionInfo;
        public CampaignDefinitionInfo campaignDefinitionInfo;
        public EventDefinitionsService eventDefinitionsService;
        public PlayerService playerService;
        public MonocleAssetsManagementService assetsMgtService;
        public TimeService timeService;
        #endregion
    }
}
