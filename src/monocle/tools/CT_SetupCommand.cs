/*
 * Runs when SetupSignal is dispatched. It loads each GameData JSON file that exists into its
 * matching service, tagged "campaignTool". It then creates the localization manager from a
 * Resources prefab and loads English strings. Last, it dispatches StartSignal, so listeners such
 * as AT_MainViewMediator run only after the data is loaded. The class also has loot-import helpers
 * that share the dictionaries below: BuildSharedLootTableLookup must run before
 * AddCampaignToReplacementLootTables, because the latter resolves every item name through
 * sharedLootItemsDictionary.
 */
using System;
using jalvabex.prirovex.monocle.server.Requests;
using strange.extensions.command.impl;
using System.IO;
using System.Collections.Generic;
using strange.extensions.context.api;
using UnityEngine;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.tools
{
	public class CT_SetupCommand : Command
	{
		[Inject]
		public StartSignal startSignal { get; set; }
		[Inject]
		public CampaignsService campaignService { get; set; }
		[Inject]
		public CT_ShowTopMenuViewSignal<IViewParams> showTopMenuViewSignal { get; set; }
		[Inject]
		public EquipmentRulesService equipmentRulesService { get; set; }
		[Inject]
		public PlayerRulesService playerRulesService { get; set; }
		[Inject]
		public SetRulesService setRulesService { get; set; }
		[Inject]
		public CardDefinitionService cardDefinitionService { get; set; }
		[Inject]
		public TagRulesService tagRulesService { get; set; }
		[Inject]
		public CardRulesService cardRulesService { get; set; }
		[Inject(ContextKeys.CONTEXT_VIEW)]
		public GameObject contextView { get; set; }

		/// <summary>
		/// These GameData paths match the one CT_ExportCampaignJsonCommand writes, so an export
		/// round-trips through this loader.
		/// </summary>
		private string campaignDefinitionsFile
		{
			get 
			{ 
				return Application.dataPath + "/../../GameData/CampaignDefinitions.json";
			}
		}

		private string cardDefinitionsFile
		{
			get 
			{ 
				return Application.dataPath + "/../../GameData/CardDefinitions.json";
			}
		}

		private string equipmentRulesFile
		{
			get 
			{ 
				return Application.dataPath + "/../../GameData/EquipmentRules.json";
			}
		}

		private string cardRulesFile
		{
			get 
			{ 
				return Application.dataPath + "/../../GameData/CardRules.json";
			}
		}

		private string playerRulesFile
		{
			get 
			{ 
				return Application.dataPath + "/../../GameData/PlayerRules.json";
			}
		}

		private string tagRulesFile
		{
			get 
			{ 
				return Application.dataPath + "/../../GameData/TagRules.json";
			}
		}

		private string setRulesFile
		{
			get 
			{ 
				return Application.dataPath + "/../../GameData/SetRules.json";
			}
		}

		private string englishLocFile
		{
			get 
			{ 
				return Application.dataPath + "/../../GameData/localization/strings_en.csv";
			}
		}

		/// <summary>
		/// Unlike the GameData files, the loot import texts sit inside the project's Assets folder,
		/// directly under Application.dataPath.
		/// </summary>
		private string sharedLootTables
		{
			get 
			{ 
				return Application.dataPath + "/MonocleTools/Scripts/CampaignTool/ImportedLootData/CT_lootData_Shared Loot Tables.txt";
			}
		}
		private string normalCampaignLootImport
		{
			get 
			{ 
				return Application.dataPath + "/MonocleTools/Scripts/CampaignTool/ImportedLootData/CT_lootData_Normal.txt";
			}
		}
		private string hardCampaignLootImport
		{
			get 
			{ 
				return Application.dataPath + "/MonocleTools/Scripts/CampaignTool/ImportedLootData/CT_lootData_Hard.txt";
			}
		}

		/// <summary>
		/// Repeatable loot tables keyed by mission code, built as campaign id + "s" + sector + "m"
		/// + mission. For example, campaign "c1", sector 2, mission 3 gives "c1s2m3". Filled only
		/// with items not marked first-time.
		/// </summary>
		Dictionary<string, LootTableInfo> replacementLootDictionary = new Dictionary<string, LootTableInfo>();
		/// <summary>
		/// Same keying as replacementLootDictionary, but this one holds only the items whose shared
		/// entry is flagged First-time.
		/// </summary>
		Dictionary<string, LootTableInfo> replacementFirstTimeLootDictionary = new Dictionary<string, LootTableInfo>();
		/// <summary>
		/// Shared loot items keyed by the name in column 0 of the shared table. Filled by
		/// BuildSharedLootTableLookup.
		/// </summary>
		Dictionary<string, SharedLootItem> sharedLootItemsDictionary = new Dictionary<string, SharedLootItem>();
		/// <summary>
		/// Keyed by campaign id + "s" + sector. The first row of a sector sets the value, and later
		/// rows with a different value only log an error. The energy and borrow dictionaries below
		/// follow the same rule.
		/// </summary>
		Dictionary<string, int> perSectorLevelRequired = new Dictionary<string, int>();
		Dictionary<string, int> perSectorEnergyCost = new Dictionary<string, int>();
		Dictionary<string, int> perSectorBorrowReward = new Dictionary<string, int>();

		public override void Execute()
		{
			Debug.Log("The tool Starts now");

			// Campaign Defs
			Debug.Log("CampaignToolStartCommand loading " + campaignDefinitionsFile);
			// A missing file is skipped without a message, and its service is left unread. The
			// later loads and StartSignal still run.
			if(File.Exists(campaignDefinitionsFile))
			{
				Debug.Log("Populating from " + campaignDefinitionsFile);
				string jsonSerializedNews = File.ReadAllText(campaignDefinitionsFile);
				campaignService.Read(jsonSerializedNews, "campaignTool");
			}
			// Card Definitions
			if(File.Exists(cardDefinitionsFile))
			{
				Debug.Log("Populating from " + cardDefinitionsFile);
				string jsonSerializedNews = File.ReadAllText(cardDefinitionsFile);
				cardDefinitionService.Read(jsonSerializedNews, "campaignTool");
			}
			// Tag Rules
			if(File.Exists(tagRulesFile))
			{
				Debug.Log("Populating from " + tagRulesFile);
				string jsonSerializedNews = File.ReadAllText(tagRulesFile);
				tagRulesService.Read(jsonSerializedNews, "campaignTool");
			}
			// Set Rules
			if(File.Exists(setRulesFile))
			{
				Debug.Log("Populating from " + setRulesFile);
				string jsonSerializedNews = File.ReadAllText(setRulesFile);
				setRulesService.Read(jsonSerializedNews, "campaignTool");
			}
			// Equipment Rules
			if(File.Exists(equipmentRulesFile))
			{
				Debug.Log("Populating from " + equipmentRulesFile);
				string jsonSerializedNews = File.ReadAllText(equipmentRulesFile);
				equipmentRulesService.Read(jsonSerializedNews, "campaignTool");
			}
			// Player Rules
			if(File.Exists(playerRulesFile))
			{
				Debug.Log("Populating from " + playerRulesFile);
				string jsonSerializedNews = File.ReadAllText(playerRulesFile);
				playerRulesService.Read(jsonSerializedNews, "campaignTool");
			}
			// Card Rules
			if(File.Exists(cardRulesFile))
			{
				Debug.Log("Populating from " + cardRulesFile);
				string jsonSerializedNews = File.ReadAllText(cardRulesFile);
				cardRulesService.Read(jsonSerializedNews, "campaignTool");
			}

			// Requires a Resources asset named LocalizationManagerInitializer that carries that
			// component. The clone is parented under contextView so it lives with the context's
			// root object.
			LocalizationManagerInitializer locInitializer = UnityEngine.Object.Instantiate(Resources.Load("LocalizationManagerInitializer", typeof(LocalizationManagerInitializer))) as LocalizationManagerInitializer;
			locInitializer.transform.parent = contextView.transform;
			locInitializer.Initialize();
			// The English strings are loaded only if the CSV exists. The manager has been
			// initialized either way.
			if(File.Exists(englishLocFile))
			{
				string englishCsv = File.ReadAllText(englishLocFile);
				LocalizationManager.GetInstance().LoadStringsFromCsvFile(englishCsv, true, true);
			}

			// Dispatched last, so every listener sees the services already populated.
			startSignal.Dispatch();
		}

		/// <summary>
		/// itemName stores the item-type column (column 2), not the row's lookup name. The lookup
		/// name is the dictionary key.
		/// </summary>
		class SharedLootItem
		{
			public string itemName;
			public int quantity;
			public float dropPct;
			public bool isFirstTimeOnly;
		}

		/// <summary>
		/// Each row needs at least six comma-separated columns. Column 3 must parse as an integer
		/// quantity and column 4 as a float, with any "%" removed. Rows that fail these checks,
		/// such as a header, are skipped. For example, "Shred C,x,CRD,3,0.25,First-time" stores
		/// quantity 3, drop 0.25, type CRD and first-time only, under the key "Shred C".
		/// </summary>
		void BuildSharedLootTableLookup(string importedText)
		{
			// Cleared first, so each call replaces the lookup rather than merging into it.
			sharedLootItemsDictionary.Clear();
			string[] lootLines = importedText.Split('\n');
			foreach(string lootLine in lootLines)
			{
				// Splitting is plain comma splitting with no quoting, so no field may itself
				// contain a comma.
				string[] lootLineParams = lootLine.Split(new char[] {','});
				int lootItemQty;
				float lootDropPct;
				if(lootLineParams.Length >= 6 && 
					int.TryParse(lootLineParams[3], out lootItemQty) && 
					float.TryParse(lootLineParams[4].Replace("%", string.Empty), out lootDropPct))
				{
					string sharedLootItemName = lootLineParams[0]; // Eg: Shred C
					string sharedLootItemType = lootLineParams[2]; // Eg: CRD
					string sharedIsFirstTime = lootLineParams[5]; // Eg: First-time
					SharedLootItem s = new SharedLootItem();
					s.itemName = sharedLootItemType;
					s.dropPct = lootDropPct;
					s.quantity = lootItemQty;

					// This is an exact, case-sensitive match. Any other text in column 5 makes the
					// item repeatable.
					if(sharedIsFirstTime.Equals("First-time"))
					{
						s.isFirstTimeOnly = true;
					}
					else
					{
						s.isFirstTimeOnly = false;
					}
					// When a name repeats, the first row is kept and later rows only log an error.
					if(sharedLootItemsDictionary.ContainsKey(sharedLootItemName))
					{
						Debug.LogError("Duplicate loot item name:" + sharedLootItemName);
					}
					else
					{
						sharedLootItemsDictionary.Add(sharedLootItemName, s);
					}
				}
			}
		}

		/// <summary>
		/// Each row is sector, mission, level required, energy cost, a borrow-item name in column
		/// 4, and then loot item names from column 5 on. Rows with fewer than five columns, or
		/// whose first four columns aren't integers, are skipped. The dictionaries are never
		/// cleared here, so calls for different campaign ids accumulate.
		/// </summary>
		void AddCampaignToReplacementLootTables(string campaignId, string importedText)
		{
			string[] lootLines = importedText.Split('\n');
			foreach(string lootLine in lootLines)
			{
				string[] lootLineParams = lootLine.Split(new char[] {','});
				if(lootLineParams.Length >= 5)
				{
					int sectorId, missionId, levelRequired, energyCost;
					string sharedLootItemName = lootLineParams[4];

					if(int.TryParse(lootLineParams[0], out sectorId) && 
						int.TryParse(lootLineParams[1], out missionId) &&
						int.TryParse(lootLineParams[2], out levelRequired) &&
						int.TryParse(lootLineParams[3], out energyCost))
					{
						string sectorCode = campaignId+"s"+sectorId;
						string missionCode = sectorCode + "m" + missionId;
						if(perSectorLevelRequired.ContainsKey(sectorCode))
						{
							if(perSectorLevelRequired[sectorCode] != levelRequired)
							{
								Debug.LogError("sectorId:" + sectorCode + " has inconsistent level requirements");
							}
						}
						else
						{
							perSectorLevelRequired.Add(sectorCode, levelRequired);
						}

						if(perSectorEnergyCost.ContainsKey(sectorCode))
						{
							if(perSectorEnergyCost[sectorCode] != energyCost)
							{
								Debug.LogError("sectorId:" + sectorCode + " has inconsistent energy costs");
							}
						}
						else
						{
							perSectorEnergyCost.Add(sectorCode, energyCost);
						}

						int borrowReward = 0;
						// The borrow reward is the quantity of the shared item named in column 4.
						// An empty or unknown name gives 0, and that 0 still takes part in the
						// sector consistency check.
						if(sharedLootItemsDictionary.ContainsKey(sharedLootItemName))
						{
							SharedLootItem s = sharedLootItemsDictionary[sharedLootItemName];
							borrowReward = s.quantity;
						}

						if(perSectorBorrowReward.ContainsKey(sectorCode))
						{
							if(perSectorBorrowReward[sectorCode] != borrowReward)
							{
								Debug.LogError("sectorId:" + sectorCode + " has inconsistent borrow Reward");
							}
						}
						else
						{
							perSectorBorrowReward.Add(sectorCode, borrowReward);
						}

						// Empty cells are ignored. Each remaining name must exist in the shared
						// lookup, or else it is logged and skipped.
						for(int i = 5; i < lootLineParams.Length; i++)
						{
							string sectorLootItemName = lootLineParams[i];
							if(!string.IsNullOrEmpty(sectorLootItemName))
							{
								if(sharedLootItemsDictionary.ContainsKey(sectorLootItemName))
								{
									SharedLootItem s = sharedLootItemsDictionary[sectorLootItemName];

									List<LootTableEntryInfo> lootEntryForSector = new List<LootTableEntryInfo>();
									LootTableInfo lootTable = null;
									if(s.isFirstTimeOnly)
									{
										if(replacementFirstTimeLootDictionary.ContainsKey(missionCode))
										{
											lootTable = replacementFirstTimeLootDictionary[missionCode];
										}
										else
										{
											lootTable = new LootTableInfo();
											replacementFirstTimeLootDictionary.Add(missionCode, lootTable);
										}
									}
									else
									{
										if(replacementLootDictionary.ContainsKey(missionCode))
										{
											lootTable = replacementLootDictionary[missionCode];
										}
										else
										{
											lootTable = new LootTableInfo();
											replacementLootDictionary.Add(missionCode, lootTable);
										}
									}

									LootTableEntryInfo lootEntry = new LootTableEntryInfo();
									lootEntry.itemName = s.itemName;
									lootEntry.itemQuantity = s.quantity;
									// Weights are out of 1000, and the cast truncates. A drop of
									// 0.25 gives the item 250 and a "None" entry 750, and a drop
									// of 0.2505 also gives 250. At 1.0 or more, no None entry is
									// added and the item's weight is set to 1.
									lootEntry.weight = (int)(s.dropPct * 1000.0f);
									int missWeight = 1000 - lootEntry.weight;
									if(missWeight > 0)
									{
										LootTableEntryInfo missCard = new LootTableEntryInfo();
										missCard.itemName = "None";
										missCard.itemQuantity = 0;
										missCard.weight = missWeight;
										lootEntryForSector.Add(missCard);
									}
									else
									{
										lootEntry.weight = 1;
									}
									lootEntryForSector.Add(lootEntry);
									// Each item column appends its own group to the mission's
									// table: the None entry when one is needed, then the item.
									lootTable.entries.Add(lootEntryForSector);
								}
								else
								{
									Debug.LogError("Failed to find shared loot item named " + sectorLootItemName);
								}
							}
						}
					}
				}
			}
		}
	}
}
