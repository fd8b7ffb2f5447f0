/*
 * Turns item, card, store and mission data from the services on the serialized main view into
 * localized labels, lookup tables and icons.
 */
using System.Collections.Generic;
using UnityEngine;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.core;
using System.Linq;
using AssetBundles;


namespace jalvabex.prirovex.monocle.tools.admin {
	public class ConfigUtil : MonoBehaviour {
		[SerializeField]
		private AT_MainView view;

		/// <summary>
		/// Maps the localized display name of each of seven currency-like items to its item id.
		/// Dictionary.Add throws ArgumentException if two items localize to the same text.
		/// </summary>
		public Dictionary<string,string> GetShortInventoryList() {
			List<string> items = new List<string>(){ "Gem", "Gold", "PvPPoint", "AllyPoint", "GuildCurrency", MonocleGameConstants.GetBonusEnergyItemName(), "SimTicket" };
			Dictionary<string,string> names = new Dictionary<string, string>();
			items.ForEach ((i) => {
				names.Add(GetItemName(i), i);
			});
			return names;
		}

		public Dictionary<string,string> GetLongInventoryList() {
			List<string> items = new List<string>(){ "XP", "PvPAttempt", "PvPTrophy" };
			// Starts from the short list, then adds three more items, one shard entry per card
			// definition and one coupon entry per store item; any repeated display text makes Add
			// throw.
			Dictionary<string,string> names = GetShortInventoryList ();
			LocalizationManager loc = LocalizationManager.GetInstance ();
			items.ForEach ((i) => {
				names.Add(GetItemName(i), i);
			});
			view.cardDefinitionService.GetCardDefinitions ().ToList ().ForEach ((card) => {
				var name = MonocleGameConstants.GetShardItemName(card.cardDefinitionID);
				names.Add(loc.GetString(name), name);
			});
			view.storeDefinitionService.GetStores()
				.SelectMany(store => store.itemsList)
				.ToList()
				.ForEach ((sdi) => {
				var name = MonocleGameConstants.GetStorePackCouponName(sdi.productID);
				// Coupon labels end with the product id, so store items that share a localized
				// name but differ in product id get distinct keys.
				var text = "Coupon: " + loc.GetString(sdi.itemName) + " -- " + sdi.productID;
				names.Add(text, name);
			});
			return names;
		}

		public bool MissionPrerequisitesAreMet(GetPlayerResponse player, string missionId) {
			MissionDefinitionInfo mission = view.campaignService.GetMissionInfo (missionId);
			bool prereqsMet = true;
			// Every prerequisite needs a recorded mission with at least one star, and a missing or
			// zero-star entry fails it. For example, prerequisites m1 and m2, with m1 at two stars
			// and m2 at zero, return false; a mission with no prerequisites returns true.
			foreach(string prereq in mission.prerequisites) {
				MissionStateInfo state = player.missions.FirstOrDefault ((m) => { return m.missionDefID.Equals(prereq); });
				if (state == null || state.stars <= 0) {
					prereqsMet = false;
				}
			}
			return prereqsMet;
		}

		public Sprite GetImageForInventoryItem(string itemID){
			var iconName = view.playerService.GetIconNameForInventoryItem(itemID);
			if (string.IsNullOrEmpty (iconName)) {
				return null;
			}
			var bundleName = view.playerService.GetAssetBundleNameForInventoryItem(itemID);
			var bundleError = string.Empty;
			// Only reads a bundle that is already loaded; an unloaded bundle or any reported error
			// gives null instead of starting a load.
			LoadedAssetBundle curABundle = AssetBundleManager.GetLoadedAssetBundle(bundleName, out bundleError);
			if (!string.IsNullOrEmpty(bundleError) || curABundle == null || curABundle.m_AssetBundle == null)
			{
				return null;
			}
			return curABundle.m_AssetBundle.LoadAsset(iconName, typeof(Sprite)) as Sprite;
		}

		public string GetString(string item) {
			return LocalizationManager.GetInstance ().GetString (item);
		}

		public string GetItemName(string id) {
			return LocalizationManager.GetInstance ().GetString ("kLang_InventoryItem." + id);
		}

		public string GetItemDescription(string id) {
			return LocalizationManager.GetInstance ().GetString ("kLang_InventoryItem_Desc." + id);
		}

		internal string getMissionName (string missionDefID)
		{
			var mdi = view.campaignService.GetMissionInfo (missionDefID);
			return LocalizationManager.GetInstance ().GetString (CampaignsService.GetLocKeyForMission (mdi));
		}
	}
}
