/*
 * Carries the services, island settings, tier, topology ID, player color, view mode and
 * hex-selection callback that a PvPIslandHexMapOrg is set up with, as plain public fields with no
 * logic or checks of their own.
 */
using UnityEngine;
using UnityEngine.UI;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.monocle.server.Requests;

namespace jalvabex.prirovex.monocle
{
	/// <summary>
	/// Container of PvPIslandHexMapOrg intialization parameters.
	/// </summary>
	public class PvPIslandHexMapOrgParams : IViewOrganizerParameter
	{
		public PlayerService playerService;
		public IslandPvPRulesService islandPvpRulesService;
		public CardDefinitionService cardDefinitionService;
		public CardRulesService cardRulesService;
		public EquipmentRulesService equipmentRulesService;
		public bool isIslandEditorMode;
		public int islandTier;
		public string usedTopologyID;
		public Color playerColor;
		public bool use3dView;

		public System.Action<PvPIslandHexOrg> hexSelectedCallback;
	}
}
