/*
 * Carries the asset service, the player service and an ally-group visibility flag into a
 * squad-selection HUD organizer.
 */
using jalvabex.prirovex.monocle.combat;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using jalvabex.prirovex.sharedcomponents.core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
    public class SquadSelectionHUDOrgParams : IViewOrganizerParameter
    {

        public MonocleAssetsManagementService assetsMgtService;
        public PlayerService playerService;
        public bool showAllyGroup;
    }
}
