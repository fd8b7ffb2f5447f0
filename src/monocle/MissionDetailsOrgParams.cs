/// <summary>
/// MissionDetailsOrg assigns elements of a MissionDefinitionInfo to UI elements to show details about a particular mission to the user.
/// </summary>
namespace jalvabex.prirovex.monocle
{
    using jalvabex.prirovex.sharedcomponents;
    using jalvabex.prirovex.sharedcomponents.core;
    using jalvabex.prirovex.monocle.combat;
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using TMPro;
    /// <summary>
    /// The parameter object passed to the mission details organizer. It bundles the services the
    /// organizer reads from, the mission being shown along with its set name, and the PvP enemy
    /// cards.
    /// </summary>
    public class MissionDetailsOrgParams : IViewOrganizerParameter
    {
        public MonocleAssetsManagementService assetsMgtService;
        public MissionDefinitionInfo currentMissionInfo;
        public string setName;
        public CardDefinitionService cardDefinitionService;
        public PlayerService playerService;
        public EquipmentRulesService equipmentRulesService;
        public CardRulesService cardRulesService;
        public SetRulesService setRulesService;
        public CampaignsService campaignService;
        public SharedLootService lootService;
        public List<CardInfo> pvpEnemies;

        /// <summary>
        /// These are supplied by the caller. The first callback takes a card's CardStateInfo and
        /// the second takes a string, one for each kind of thumbnail.
        /// </summary>
        public Action<CardStateInfo> onCardThumbnailDetailsCallback;
        public Action<string> onItemThumbnailDetailsCallback;
    }
    /// <summary>
    /// Describes one enemy card for display. Level, equipment level and evo level are plain ints,
    /// and the enemy type is kept as a string, not an enum.
    /// </summary>
    public class MissionDetailsOrgCardInfo
    {
        public string cardID;
        public int cardLevel;
        public int cardEquipmentLevel;
        public int cardEvoLevel;
        public string enemyTypeString;
    }
}
