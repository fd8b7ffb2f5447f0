/*
 * Holds the store catalog parsed from JSON and answers lookups over its regular stores, shipment
 * stores and variant packs. Read replaces the whole model and rebuilds the list of distinct
 * variant IDs, and every query reads whichever model is current. UpdateShipmentsStore rebuilds a
 * shipment store in place from server data. ApplyStoreVariant registers a variant with the server,
 * and its success callback then overwrites store flags and matching product fields with that
 * variant's values. Cost and free-item queries combine catalog data with the player's purchase
 * counts and inventory status from PlayerService.
 */
using System.Text;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.monocle.server.Misc;


namespace jalvabex.prirovex.monocle
{

	public class StoreDefinitionService
	{
	
		/// <summary>
		/// Starts as a fresh model so the field is set before Read runs. Read replaces it
		/// wholesale, so lists fetched earlier keep pointing at the old model.
		/// </summary>
		protected StoreDefinitionModel storeDefinitionModel = new StoreDefinitionModel();
		/// <summary>
		/// Set only inside the ApplyStoreVariant success callback. It is cleared at the start of
		/// each ApplyStoreVariant call that reaches the server.
		/// </summary>
		private StoreDefinitionListInfo currentVariantInfo;
		/// <summary>
		/// Distinct non-null variant IDs in the order they first appear in variantPacks.
		/// GetStoreVariantsList hands out this same instance, and Read clears and refills it.
		/// </summary>
		private List<string> storeVariantsList = new List<string>();

		[Inject]
		public SharedLootService sharedLootService { get; set; }

		[Inject]
		public IServerService serverService { get; set; }

		[Inject]
		public TimeService timeService { get; set; }

		[Inject]
		public PlayerService playerService  { get; set; }

		[Inject]
		public PvPRulesService pvpRulesService { get; set; }
		
		[Inject]
		public CardDefinitionService cardDefinitionService { get; set; }

		public StoreDefinitionService ()
		{

		}

		public void Read(string json, string newVersion)
		{
			// Deserializing discards any shipment updates or applied variant values held in the
			// previous model.
			storeDefinitionModel = LitJson.JsonMapper.ToObject<StoreDefinitionModel>(json);

			//mark down all variants as we go:
			storeVariantsList.Clear ();

			foreach(StoreDefinitionListInfo sdli in storeDefinitionModel.variantPacks)
			{
				// For variantPacks with IDs "a", null, "a", "b", the list becomes ["a", "b"].
				if(sdli.variantID != null && !storeVariantsList.Contains(sdli.variantID))
				{
					storeVariantsList.Add (sdli.variantID);
				}
			}

		}
		

		public List<StoreDefinitionListInfo> GetStoresContainingItem(string itemID)
		{
			// A store matches when any item's parsed loot table has an entry whose itemName equals
			// itemID exactly. Store and item enabled or visible flags are not checked here.
			return storeDefinitionModel.stores.Where (s => s.itemsList.Any (i => sharedLootService.ParseTable(i.lootTable).Any(e => itemID.Equals(e.itemName)))).ToList();
		}
		
		public List<StoreDefinitionListInfo> GetStores()
		{
			return storeDefinitionModel.stores;
		}

		/// <summary>
		/// Flattens every store's items and keeps those with itemEnabled and itemVisible explicitly
		/// true, so a null flag counts as false. It then keeps the items whose parsed loot table
		/// names itemID. Shipment stores are not searched.
		/// </summary>
		public List<StoreDefinitionInfo> GetStoreItemsContainingItem(string itemID)
		{
			//Find all of the itmes within a store (not shipments) that contains the item. Maybe a slow and dirty way to do it.

			return storeDefinitionModel.stores
				.SelectMany(s => s.itemsList)
				.Where(i => i.itemEnabled.HasValue && i.itemEnabled.Value)
				.Where(v => v.itemVisible.HasValue && v.itemVisible.Value)
				.Where(i => sharedLootService.ParseTable(i.lootTable).Any(e => itemID.Equals(e.itemName))).ToList();
		}


		public List<StoreDefinitionListInfo> GetShipmentsContainingItem(string itemID)
		{
	
			List<StoreDefinitionListInfo> shipmentStores = new List<StoreDefinitionListInfo>();
			
			List<StoreDefinitionListInfo> shipments = GetShipments();
			
			for(int i = 0; i < shipments.Count; i++)
			{
				// Looks the shipment up again by id, which returns the first shipment in the same
				// list carrying that id.
				StoreDefinitionListInfo ship = GetShipments(shipments[i].id);
				
				bool shipmentFlag = false;
				
				// The PvP shipment is skipped entirely while the player's level is below the level
				// PvP rules require.
				if(ship.id.Equals("store:shipmentsPvP"))
				{
					int pvpLevelRequired = pvpRulesService.GetRequiredPlayerLevel();
					
					if(playerService.GetPlayerLevel() < pvpLevelRequired)
					{
						continue;
					}
				}
				
				// The search stops at the first item named itemID. The shipment is added only if
				// that item is not marked purchased, where null counts as not purchased. A
				// purchased first match ends the search without looking at later items.
				for(int j = 0; j < ship.itemsList.Count && !shipmentFlag; j++)
				{
					StoreDefinitionInfo sdi = ship.itemsList[j];
					
					if(sdi.itemName.Equals(itemID))
					{
						if(!sdi.isAlreadyPurchased.HasValue || !sdi.isAlreadyPurchased.Value)
						{
							shipmentStores.Add(ship);
							shipmentFlag = true;
						}	
						
						break;
					}
				}
			}
			
			return shipmentStores;
		}

		public List<StoreDefinitionInfo> GetRewardedVideoProducts()
		{
			// Only stores with storeVisible and storeEnabled explicitly true contribute. Their
			// items are kept when rewardedVideo is set, and item-level flags are ignored.
			return GetStores()
				.Where(s => s.storeVisible.HasValue && s.storeVisible.Value)
				.Where(s => s.storeEnabled.HasValue && s.storeEnabled.Value)
				.SelectMany(s => s.itemsList)
				.Where(i => i.rewardedVideo != null)
				.ToList();
		}

		public string GetVersion()
		{
			return storeDefinitionModel.version;
		}

		/// <summary>
		/// Gets the items purchasble with cash.  That is, any item that has a storeType with a product ID defined can be purchased w/ cash.
		/// </summary>
		/// <returns>The items purchasble with cash.</returns>
		public List<StoreDefinitionInfo> GetItemsPurchasbleWithCash()
		{
			// Uses the same store filter as GetRewardedVideoProducts. An item qualifies when it
			// has at least one native store product entry.
			return this.GetStores()
				.Where (s => s.storeVisible.HasValue && s.storeVisible.Value)
				.Where (s => s.storeEnabled.HasValue && s.storeEnabled.Value)
				.SelectMany(s => s.itemsList)
				.Where(i => i.nativeStoreProducts != null && i.nativeStoreProducts.Count > 0)
				.ToList ();
		}

		public List<StoreDefinitionInfo> GetItemListForStoreID(string storeListName)
		{
			foreach(StoreDefinitionListInfo sdli in storeDefinitionModel.stores)
			{
				if(string.Equals(sdli.id, storeListName))
				{
					// Returns the model's live list, so callers that edit it change the catalog.
					// The first store with a matching id wins, and null means no store matched.
					return sdli.itemsList;
				}
			}

			return null;
		}

		public StoreDefinitionListInfo GetStoreDefinitionListInfoForStoreID(string storeListName)
		{
			foreach(StoreDefinitionListInfo sdli in storeDefinitionModel.stores)
			{
				if(string.Equals(sdli.id, storeListName))
				{
					return sdli;
				}
			}
			
			return null;
		}

		public StoreDefinitionInfo GetStoreDefinitionInfoForProductID(string productID)
		{
			// Searches regular stores in order and returns the first item with that productID.
			// Shipment stores are not searched.
			List<StoreDefinitionListInfo> sdlis = this.GetStores ();

			foreach(StoreDefinitionListInfo sdli in sdlis)
			{
				foreach(StoreDefinitionInfo sdi in sdli.itemsList)
				{
					if(string.Equals(sdi.productID, productID))
					{
						return sdi;
					}
				}
			}
			
			return null;
		}

		/// <summary>
		/// Gets the native identifier for product identifier.
		/// </summary>
		/// <returns>The native identifier for product identifier.</returns>
		/// <param name="productID">Product ID.</param>
		public string GetNativeIDForProductID(string productID, string storeType)
		{
			List<StoreDefinitionListInfo> sdlis = this.GetStores ();

			foreach(StoreDefinitionListInfo sdli in sdlis)
			{
				foreach(StoreDefinitionInfo sdi in sdli.itemsList)
				{
					// A zero result from string.Compare counts as equal. The first native entry
					// whose storeType matches is returned, and null means no product or store type
					// matched.
					if(string.Compare(productID, sdi.productID) == 0 && sdi.nativeStoreProducts != null)
					{
						foreach(NativeStoreDefinitionInfo ndi in sdi.nativeStoreProducts)
						{
							if(string.Compare(storeType, ndi.storeType) == 0)
							{
								return ndi.id;
							}
						}
					}
					
				}
			}
			
			return null;
		}

		public int CountFreeItems(StoreDefinitionListInfo sdli) 
		{
			// Each item's cost options depend on how many the player bought today. An item counts
			// as free when one option's currency starts with "FREE_TICKET" and that ticket's
			// status is AVAILABLE or RESTING.
			int freeCount = 0;
			foreach(StoreDefinitionInfo sdi in sdli.itemsList) 
			{
				int numPurchased = playerService.GetAmountPurchasedToday (sdi);
				List<CostOptionInfo> costOptions = sdi.GetCostOptions(numPurchased);
					
				// since free items can only have a single cost option, simply get that first one
				CostOptionInfo costOption = costOptions.FirstOrDefault(c => c.currency.StartsWith("FREE_TICKET"));
				if (costOption != null)
				{
					INVENTORY_ITEM_STATUS status = playerService.GetInventoryItemType1Status(costOption.currency, sdi.freeTicket);
					if (status == INVENTORY_ITEM_STATUS.AVAILABLE || status == INVENTORY_ITEM_STATUS.RESTING) 
					{
						freeCount++;
					}
				}
			}
			return freeCount;
		}

		public int GetCostForItem(string productID, string currencyType)
		{
			List<StoreDefinitionListInfo> sdlis = this.GetStores ();
			
			foreach(StoreDefinitionListInfo sdli in sdlis)
			{
				foreach(StoreDefinitionInfo sdi in sdli.itemsList)
				{
					if(string.Compare(productID, sdi.productID) == 0)
					{
						// If this product lacks the currency, scanning goes on through later items
						// with the same productID.
						List<CostOptionInfo> costOptions = sdi.GetCostOptions(playerService.GetAmountPurchasedToday(sdi));

						foreach(CostOptionInfo coi in costOptions)
						{
							if(string.Compare(currencyType, coi.currency) == 0)
							{
								return coi.quantity;
							}
						}
						
					}
					
				}
			}
			
			// Zero also means no product or currency matched, so callers cannot tell that apart
			// from a zero price.
			return 0;
		}
	
		public bool AnyShipmentsNeedRefresh()
		{
			foreach(StoreDefinitionListInfo ship in storeDefinitionModel.shipmentStores)
			{
				// A shipment with no reset time counts as needing refresh. An empty shipment list
				// yields false.
				if (!ship.nextResetTimestamp.HasValue)
					return true;
				
				if(timeService.GetTimeLeftTillNextReset(ship.nextResetTimestamp.Value).TotalMilliseconds <= 0)
				{
					return true;
				}
			}
			
			return false;
		}


		public List<StoreDefinitionListInfo> GetShipments()
		{
			return storeDefinitionModel.shipmentStores;
		}

		/// <summary>
		/// Returns the first shipment whose id equals storeID, or null if there is none.
		/// </summary>
		public StoreDefinitionListInfo GetShipments(string storeID)
		{
			foreach(StoreDefinitionListInfo ship in storeDefinitionModel.shipmentStores)
			{
				if(ship.id == storeID)
				{
					return ship;
				}
			}
			
			return null;
		}
		
		public void UpdateShipmentsStore(ShipmentStoreInfo store)
		{
			// Only the first shipment with a matching id is rebuilt, and an unknown id changes
			// nothing. Its previous items are replaced by a new list, and products that convert to
			// null are left out.
			foreach(StoreDefinitionListInfo ship in storeDefinitionModel.shipmentStores)
			{
				if(ship.id.Equals(store.shipmentStoreID))
				{
					ship.id = store.shipmentStoreID;
					ship.storeEnabled = true;
					ship.storeVisible = true;
					ship.nextResetTimestamp = store.nextResetTimestamp;
					ship.itemsList = new List<StoreDefinitionInfo>();
					ship.SetStoreVersion(store.storeVersion);
					
					foreach(ShipmentStoreProductInfo sspi in store.products)
					{
						StoreDefinitionInfo sdi = CreateShipmentStoreDefinitionInfo(sspi);
						if(sdi != null)
						{
							ship.itemsList.Add(sdi);
						}
					}

					break;
				}
			}
			
		}

		protected StoreDefinitionInfo CreateShipmentStoreDefinitionInfo(ShipmentStoreProductInfo p)
		{
			StoreDefinitionInfo sdi = null;

			// A product whose first loot group is empty yields null. Otherwise only the first
			// entry of that group and the first cost option are copied.
			if(p.lootTable.entries.Count > 0 && p.lootTable.entries[0].Count > 0)
			{
				sdi = new StoreDefinitionInfo();
				sdi.productID = p.productID;
				sdi.lootTable = new LootTableInfo();
				sdi.lootTable.entries = new List<List<LootTableEntryInfo>>();
				sdi.lootTable.entries.Add(new List<LootTableEntryInfo>());
				sdi.costOptions = new List<CostOptionInfo>();
				
				CostOptionInfo coi = new CostOptionInfo();
				coi.currency = p.costOptions[0].currency;
				coi.quantity = p.costOptions[0].quantity;
				
				sdi.costOptions.Add(coi);
				
				LootTableEntryInfo ltei = new LootTableEntryInfo();
				ltei.itemName = p.lootTable.entries[0][0].itemName;
				ltei.itemQuantity = p.lootTable.entries[0][0].itemQuantity;
				ltei.weight = p.lootTable.entries[0][0].weight;
				

				sdi.lootTable.entries[0].Add(ltei);
				sdi.itemName = p.lootTable.entries[0][0].itemName;
				
				
				if(MonocleGameConstants.ItemIsShard(p.lootTable.entries[0][0].itemName)
				   || MonocleGameConstants.ItemIsCard(p.lootTable.entries[0][0].itemName)) 
				{
					// The card definition ID is the second colon-separated part of the item name,
					// so "x:abc" looks up "abc".
					string[] nameParts = p.lootTable.entries[0][0].itemName.Split(new char[] { ':' });
					string cardDefId = nameParts[1];
					CardDefinitionInfo cardDefinition = cardDefinitionService.GetCardDefinition(cardDefId);
					sdi.itemImageAsset = cardDefinition.cardDefinitionID;
					sdi.itemImageBundle = cardDefinition.assetsBundle;
				} else 
				{
					sdi.itemImageAsset = playerService.GetIconNameForInventoryItem(p.lootTable.entries[0][0].itemName);
					sdi.itemImageBundle = playerService.GetAssetBundleNameForInventoryItem(p.lootTable.entries[0][0].itemName);
				}
				
				
				sdi.itemEnabled = p.itemEnabled;
				sdi.itemVisible = p.itemVisible;
				sdi.isAlreadyPurchased = p.isAlreadyPurchased;
				sdi.SetPvPTierForItem(p.requiredPvpTierNumber);

			}

			return sdi;

		}

		public StoreDefinitionListInfo GetCurrentStoreVariant()
		{
			// Null until a variant has been applied successfully.
			return this.currentVariantInfo;
		}
		public List<string> GetStoreVariantsList()
		{
			return this.storeVariantsList;
		}

		//For testing!!! When new PvP season rolls around, it should be applied via the server:
		public void ApplyStoreVariant(string variantID)
		{
			//Use a local user preference to override whatever the server says:
			if(PlayerPrefs.HasKey("STORE_VARIANT_OVERRIDE_KEY"))
			{
				// A stored override replaces the requested variant unless its value is "None".
				string variantOverrideValue = PlayerPrefs.GetString("STORE_VARIANT_OVERRIDE_KEY");
				
				if(!variantOverrideValue.Equals("None"))
				{
					variantID = variantOverrideValue;
				}
			}
			
			//Actually validate with server:
			if(string.IsNullOrEmpty(variantID))
			{
				//Never mind, don't bother validating with server:
				return;	
			}
			
			//Make sure we have a clean slate here:
			currentVariantInfo = null;

			// Variant values are applied only in the server's success callback. On failure
			// OnErrorCallback logs, and currentVariantInfo stays null.
			serverService.GetServerManager().RegisterStoreVariant(variantID, () => 
			                                                      {
				if(variantID == null)
				{
					return;
				} else 
				{
					foreach(StoreDefinitionListInfo sdli in storeDefinitionModel.variantPacks)
					{
						if(sdli.variantID == variantID)
						{
							// Takes the first variant pack with this ID. If none matches, nothing
							// below runs and the stores keep their values.
							currentVariantInfo = sdli;
							break;
						}
					}
					
					if(currentVariantInfo != null)
					{
						foreach(StoreDefinitionListInfo sdli in storeDefinitionModel.stores)
						{
							// Store flags are updated first, then each product in the variant pack
							// is copied onto matching store items.
							ProcessStoreVariant(variantID, sdli);
						}

						foreach(StoreDefinitionInfo sdi in currentVariantInfo.itemsList)
						{
							ProcessStoreProductVariant(sdi);
						}
					}
					
				}

			}, OnErrorCallback);
			
		}

		protected void OnErrorCallback(string msg, jalvabex.prirovex.monocle.server.Requests.ErrorResponse response)
		{
			Debug.LogError("Can't apply store variant! " + msg + " " + response.err);
		}

		protected void ProcessStoreVariant(string variantID, StoreDefinitionListInfo sdli)
		{
			//Pull the store-level variant data:
			if(sdli.variants != null && sdli.variants.Count >= 0)
			{
				// Every entry with this variant ID is applied in order, so a later entry's set
				// flags override an earlier one's. Flags left null in the variant keep the store's
				// current value.
				foreach(StoreVariantInfo svi in sdli.variants)
				{
					if(svi.variantID == variantID)
					{
						if(svi.storeEnabled.HasValue)
						{
							sdli.storeEnabled = svi.storeEnabled.Value;
						}					
						
						if(svi.storeVisible.HasValue)
						{
							sdli.storeVisible = svi.storeVisible.Value;
						}
					}
				}
			}
		}

		protected void ProcessStoreProductVariant(StoreDefinitionInfo sdi)
		{
			foreach(StoreDefinitionListInfo sdli in storeDefinitionModel.stores)
			{
				foreach(StoreDefinitionInfo sdi2 in sdli.itemsList)
				{
					if(sdi2.productID == sdi.productID)
					{
						if(sdi.lootTable != null)
						{
							foreach(LootTableEntryInfo ltei in sdi.lootTable.FlatEntries())
							{
								Debug.Log(ltei.itemName);
							}
						}

						// Logs the variant product's loot entries and every non-null public field
						// before copying.
						foreach(System.Reflection.FieldInfo fi in sdi.GetType().GetFields())
						{
							if(fi.GetValue(sdi) != null)
							{
								Debug.Log(fi.Name + " " + fi.GetValue(sdi));
							}
						}

						//New strategy is to just check for any fields that are not null, and hope that there aren't strings with "" :s
						foreach(System.Reflection.FieldInfo fi in sdi.GetType().GetFields())
						{
							// Copies every non-null public field except productID onto each store
							// item with the same productID in any store. Fields of non-nullable
							// value types box to non-null values, so they are always copied.
							if(fi.Name != "productID" && sdi2.GetType().GetField(fi.Name) != null && sdi.GetType().GetField(fi.Name).GetValue(sdi) != null)
							{
								sdi2.GetType().GetField(fi.Name).SetValue(sdi2, fi.GetValue(sdi));
							}
						}
					}

				}
			}
		}


	}
}
