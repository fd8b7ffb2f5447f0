/*
 * Store container for shipments: GetStore returns the shipments list from storeDefinitionService,
 * or null before parameters are set, and Populate runs the base setup and then hides the filters
 * group.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using TMPro;
using UnityEngine.EventSystems;

namespace jalvabex.prirovex.monocle
{
	public class ShipmentsContainerOrg : BaseStoresContainerOrg
	{

		protected override List<StoreDefinitionListInfo> GetStore() {
			if (parameters != null)
			{
				return parameters.storeDefinitionService.GetShipments();
			}
			return null;
		}

		public override void Populate(IViewOrganizerParameter p) {
			base.Populate(p);
			//shipments shouldn't show filters
			if (filtersGroup != null) {
				filtersGroup.gameObject.SetActive(false);
			}
		}
	}
}
