using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
    /// <summary>
    /// The rewards to list in the reward summary and the services the summary reads.
    /// </summary>
    public class RewardSummaryOrgParams : IViewOrganizerParameter
    {
        public RewardRoomViewParams rewards;
        public MonocleAssetsManagementService assetsMgtService;
        public CardDefinitionService cardDefinitionService;
        public CardRulesService cardRulesService;
        public EquipmentRulesService equipmentRulesService;
        public PlayerService playerService;
    }
}
