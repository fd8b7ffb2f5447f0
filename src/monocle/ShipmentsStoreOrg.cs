/*
 * Shows the selected shipments store as rows of two items, with a refresh countdown. Populate
 * either shows the cached store or, when any shipment needs a refresh, clears the rows and
 * dispatches GetShipmentsSignal, whose success callback OnShipmentsReceived builds the view.
 * OnShipmentsReceived also gives GetShipments to the refresh timer as its expiry callback, so the
 * store refetches when the timer runs out. Items are grouped by type unless the store ignores sort
 * rules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.monocle.server;

namespace jalvabex.prirovex.monocle
{
	public class ShipmentsStoreOrg : MonoBehaviour, IStoreOrg
	{
		public StoreDefinitionListInfo storeInfo {get;set;}

		[SerializeField]
		private ScrollRect scrollRect;

		[SerializeField]
		private GameObject contentParent;

		[SerializeField]
		private GameObject storeItemPrefab;

		[SerializeField]
		private RefreshTimerOrg refreshTimerOrg;

		protected StoresListOrgParams parameters;


		public void Populate(IViewOrganizerParameter p)
		{
			parameters = (StoresListOrgParams)p;
			// currentSelectionIdx must be a valid index into the shipments list.
			storeInfo = parameters.storeDefinitionService.GetShipments()[parameters.currentSelectionIdx];
			if (parameters.storeDefinitionService.AnyShipmentsNeedRefresh())
			{
				GetShipments();
			}
			else
			{
				OnShipmentsReceived(storeInfo);
			}

		}

		/// <summary>
		/// Clears the rows before the request, so stale items are not shown while it is pending.
		/// The id comes from the storeInfo property set in Populate.
		/// </summary>
		protected void GetShipments()
		{
			for (int i = 0; i < contentParent.transform.childCount; i++)
			{
				Destroy(contentParent.transform.GetChild(i).gameObject);
			}
			GetShipmentsCommandParams getShipmentsCommandParams = new GetShipmentsCommandParams();
			getShipmentsCommandParams.storeID = storeInfo.id;
			getShipmentsCommandParams.successCallback = OnShipmentsReceived;
			getShipmentsCommandParams.failCallback = OnShipmentsError;
			parameters.GetShipmentsSignal.Dispatch(getShipmentsCommandParams);
		}

		/// <summary>
		/// The parameter hides the storeInfo property; the received store drives the timer and
		/// rows, while the property keeps the store chosen in Populate.
		/// </summary>
		protected void OnShipmentsReceived(StoreDefinitionListInfo storeInfo)
		{
			refreshTimerOrg.gameObject.SetActive(true);
			RefreshTimerOrgParams rttop = new RefreshTimerOrgParams();
			rttop.playerService = parameters.playerService;
			rttop.timeService = parameters.timeService;
			// With no timestamp, resetTime stays at its default DateTime.
			if (storeInfo.nextResetTimestamp != null)
			{
				rttop.resetTime = (DateTime)storeInfo.nextResetTimestamp;
			}
			rttop.shipmentsStoreInfo = storeInfo;
			rttop.OnPurchaseRefresh = parameters.OnPurchaseRefresh;
			// Closes the loop: expiry calls GetShipments, and its success repopulates the timer
			// with the new reset time.
			rttop.OnTimerExpired = GetShipments;
			refreshTimerOrg.Populate(rttop);

			for (int i = 0; i < contentParent.transform.childCount; i++)
			{
				Destroy(contentParent.transform.GetChild(i).gameObject);
			}
			List<StoreDefinitionInfo> sortedList = null;
			// Otherwise the order is shards, skills, equipment not buyable for gold, "SimTicket",
			// then equipment buyable for gold.
			if (storeInfo.IgnoreSortRules()) {
				sortedList = new List<StoreDefinitionInfo>(storeInfo.itemsList);
			}
			else {
				sortedList = new List<StoreDefinitionInfo>();
				foreach (StoreDefinitionInfo storeItem in storeInfo.itemsList) {
					if (MonocleGameConstants.ItemIsShard(storeItem.itemName)) {
						sortedList.Add(storeItem);
					}
				}
				foreach (StoreDefinitionInfo storeItem in storeInfo.itemsList) {
					if (MonocleGameConstants.ItemIsSkill(storeItem.itemName)) {
						sortedList.Add(storeItem);
					}
				}
				foreach (StoreDefinitionInfo storeItem in storeInfo.itemsList) {
					if (MonocleGameConstants.ItemIsEquipment(storeItem.itemName) && !storeItem.CanBeBoughtForGold()) {
						sortedList.Add(storeItem);
					}
				}
				foreach (StoreDefinitionInfo storeItem in storeInfo.itemsList) {
					if (storeItem.itemName.Equals("SimTicket")) {
						sortedList.Add(storeItem);
					}
				}
				foreach (StoreDefinitionInfo storeItem in storeInfo.itemsList) {
					if (MonocleGameConstants.ItemIsEquipment(storeItem.itemName) && storeItem.CanBeBoughtForGold()) {
						sortedList.Add(storeItem);
					}
				}
				// Items matching no group are appended in their original order, and each one logs
				// a warning.
				foreach (StoreDefinitionInfo storeItem in storeInfo.itemsList) {
					if (!sortedList.Contains(storeItem)) {
						Debug.LogWarning("Missed item type " + storeItem.itemName);
						sortedList.Add(storeItem);
					}
				}
			}
			// Each iteration takes two items because i is also advanced inside the loop. Example:
			// 5 items give rows (0,1), (2,3) and (4,null).
			for (int i=0; i<sortedList.Count; i++) {
				StoreDefinitionInfo storeItem = sortedList[i];
				StoreDefinitionInfo storeItem2 = null;
				i++;
				if (i<sortedList.Count) {
					storeItem2 = sortedList[i];
				}
				GameObject elem = GameObject.Instantiate(storeItemPrefab);
				elem.transform.SetParent(contentParent.transform);
				// Scale is reset to one after parenting.
				elem.transform.localScale = Vector3.one;
				DualStoreItemOrgParams service = new DualStoreItemOrgParams();
				service.assetsMgtService = parameters.assetsMgtService;
				service.playerService = parameters.playerService;
				service.cardDefinitionService = parameters.cardDefinitionService;
				service.equipmentRulesService = parameters.equipmentRulesService;
				service.cardRulesService = parameters.cardRulesService;
				service.timeService = parameters.timeService;
				service.storePurchasingService = parameters.storePurchasingService;
				service.StoreDefinitionInfo1 = storeItem;
				service.StoreDefinitionInfo2 = storeItem2;
				service.showBadge = false;
				service.OnPurchaseItem = parameters.OnPurchaseItem;
				DualStoreItemOrg storeItemOrg = elem.GetComponent<DualStoreItemOrg>();
				storeItemOrg.Populate(service);
			}
		}

		/// <summary>
		/// A failed request only logs, leaving the rows already cleared by GetShipments empty.
		/// </summary>
		protected void OnShipmentsError()
		{
			Debug.Log("Failed to get shipments");
		}
	}
}
