/*
 * Parameter bundle for the character scroll panel: the shared services, a callback taking a
 * string, a string list, two flags, and a target element tag that is used when
 * highlightElementCompatibility is set.
 */
using System;
using System.Collections.Generic;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
    public class CharcterScrollPanelOrgParams : IViewOrganizerParameter
    {
        public MonocleAssetsManagementService assetsMgtService;
        public PlayerService playerService;
        public CardDefinitionService cardDefinitionService;
        public FtueManagerService ftueManagerService;
        public CardRulesService cardRulesService;
        public EquipmentRulesService equipmentRulesService;
        #region Loadout Specific
        public Action<string> onScrollCharCallback;
        public List<string> filteredCardList;      
        public bool onlyBadgeForTraining;
        public bool useBufferImages;
        public bool highlightElementCompatibility;
        public string targetedElementTag;
        #endregion
    }
}
