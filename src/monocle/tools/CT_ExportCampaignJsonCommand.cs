/*
 * Serializes the campaigns model to pretty-printed JSON and overwrites the shared campaign
 * definitions file, then, if the payload asks for it, writes one loot CSV report per campaign.
 * Each report has a header row and then one row per item name: fixed currencies, four skill items,
 * one per equipment definition, and a shard row and a card row per card definition. AddLootItemRow
 * builds every row from the campaign service's missions, so all rows share the same column order.
 * The command runs when CT_ExportCampaignJsonSignal is dispatched, and its payload is injected as
 * parameters. When the files are written it invokes the payload callback, and it logs timings
 * along the way.
 */
using System;
using strange.extensions.command.impl;
using jalvabex.prirovex.monocle;
using System.IO;
using System.Text;
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

namespace jalvabex.prirovex.monocle.tools
{
    /// <summary>
    /// Signal payload for the export. callback must be non-null, because Execute invokes it
    /// unconditionally after writing.
    /// </summary>
    public class CT_ExportCampaignJsonParams
    {
        public Boolean exportLootTables;
        public Action callback; 
    }

	public class CT_ExportCampaignJsonCommand : Command
	{
		[Inject]
		public CampaignsService campaignService { get; set; }
		[Inject]
		public EquipmentRulesService equipmentRulesService { get; set; }
		[Inject]
		public CardDefinitionService cardDefinitionService { get; set; }
		[Inject]
		public CT_ExportCampaignJsonParams parameters { get; set; }

		/// <summary>
		/// This is the same GameData path that CT_SetupCommand reads at startup, so the next tool
		/// launch loads what this command writes.
		/// </summary>
		private string campaignDefinitionsFile
		{
			get 
			{ 
				return Application.dataPath + "/../../GameData/CampaignDefinitions.json";
			}
		}

		/// <summary>
		/// File.WriteAllText does not create directories, so this folder must already exist before
		/// loot reports are exported.
		/// </summary>
		private string campaignReportFolder
		{
			get 
			{ 
				return Application.dataPath + "/../../Tools/CampaignReports/";
			}
		}

		public override void Execute()
		{
            Debug.Log("CT_ExportCampaignJsonCommand:Execute");
			Stopwatch sw = new Stopwatch();
			sw.Start();
            StringBuilder builder = new StringBuilder();
            JsonWriter writer = new JsonWriter(builder);
            writer.PrettyPrint = true;
            // The whole campaignsModel is serialized by reflection. Serialization finishes before
            // the existing file is touched.
            JsonMapper.ToJson(campaignService.campaignsModel, writer);
            // The old file is deleted only after serialization succeeds, so it is kept if
            // serialization fails.
            if(File.Exists(campaignDefinitionsFile))
            {
                File.Delete(campaignDefinitionsFile);
            }
            File.WriteAllText(campaignDefinitionsFile, builder.ToString());
			if(parameters.exportLootTables)
			{
				foreach(CampaignDefinitionInfo campaignDef in campaignService.GetCampaigns())
				{
					Stopwatch sw2 = new Stopwatch();
					sw2.Start();
					// The name holds the campaign id and the local time to the second, so two
					// exports of one campaign within the same second write to the same file.
					string exportFile = campaignReportFolder + "LootReport_" + campaignDef.id + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".csv";
		            StringBuilder sb = new StringBuilder();
		            JsonWriter jsonWriter = new JsonWriter(builder);
		            jsonWriter.PrettyPrint = true;

					// An empty item id makes AddLootItemRow return the header row, so it must be
					// the first row of the report.
					sb.Append(AddLootItemRow(string.Empty, campaignDef.id));
					sb.Append(AddLootItemRow("Gem", campaignDef.id));
					sb.Append(AddLootItemRow("Gold", campaignDef.id));
					sb.Append(AddLootItemRow("XP", campaignDef.id));
					sb.Append(AddLootItemRow("AllyPoint", campaignDef.id));
					sb.Append(AddLootItemRow("PvPPoint", campaignDef.id));
					sb.Append(AddLootItemRow("GuildPoint", campaignDef.id));
					sb.Append(AddLootItemRow(MonocleGameConstants.GetSkillItemName(1), campaignDef.id));
					sb.Append(AddLootItemRow(MonocleGameConstants.GetSkillItemName(2), campaignDef.id));
					sb.Append(AddLootItemRow(MonocleGameConstants.GetSkillItemName(3), campaignDef.id));
					sb.Append(AddLootItemRow(MonocleGameConstants.GetSkillItemName(4), campaignDef.id));
					// The equipment count is re-read on every iteration, giving one row per
					// definition index from 0 to count minus 1.
					for(int i = 0;i < equipmentRulesService.GetNumEquipmentDefinitions(); i++)
					{
						EquipmentDefinition equipmentDef = equipmentRulesService.GetEquipmentDefinition(i);
						sb.Append(AddLootItemRow(MonocleGameConstants.GetEquipmentCurrencyName(equipmentDef.id), campaignDef.id));
					}
					foreach(CardDefinitionInfo cardDef in cardDefinitionService.GetCardDefinitions())
					{
						sb.Append(AddLootItemRow(MonocleGameConstants.GetShardItemName(cardDef.cardDefinitionID), campaignDef.id));
						sb.Append(AddLootItemRow(MonocleGameConstants.GetCardItemName(cardDef.cardDefinitionID), campaignDef.id));
					}
		            File.WriteAllText(exportFile, sb.ToString());
					Debug.Log("CT_ExportCampaignJsonCommand campaign " + campaignDef.id + " took " + sw2.ElapsedMilliseconds + "ms");
				} 
			}
			// The callback is invoked only after every file write has returned. An exception from
			// any write skips it.
			parameters.callback();
			Debug.Log("CT_ExportCampaignJsonCommand took " + sw.ElapsedMilliseconds + "ms");
		}

		/// <summary>
		/// Builds one CSV line. Total sums the raw reward quantity over the missions that
		/// GetAllMissions returns for campaignId. MissionCount counts those missions whose quantity
		/// times drop percentage is above zero. The line then adds qty, rate and avg columns for
		/// every mission in campaignsModel.missions. For example, quantity 5 at rate 0.2 gives avg
		/// 1, and that mission is counted. Quantity 5 at rate 0 still adds 5 to Total but is not
		/// counted.
		/// </summary>
		private string AddLootItemRow(string itemId, string campaignId)
		{
			int totalItemOfInterest = 0;
			int missionCount = 0;
			IEnumerable<MissionDefinitionInfo> missions = campaignService.GetAllMissions(campaignId);
			foreach(MissionDefinitionInfo missionDef in missions)
			{
				if(!string.IsNullOrEmpty(itemId))
				{
					totalItemOfInterest += missionDef.GetPotentialItemRewardQty(itemId);
					int qtyForMission = missionDef.GetPotentialItemRewardQty(itemId);
					float pctDropForMission = missionDef.GetPotentialItemRewardPct(itemId);
					float expectedAmount = (qtyForMission * pctDropForMission);
					if(expectedAmount > 0)
					{
						missionCount++;
					}
				}
			}

			string returnString = string.Empty;
			if(string.IsNullOrEmpty(itemId))
			{
				returnString += "ItemID,Total,MissionCount";
			}
			else
			{
				returnString += itemId + "," + totalItemOfInterest + "," + missionCount;
			}
			// The columns cover every mission in the model, not only this campaign's missions. The
			// header and data rows iterate the same collection, so their columns line up.
			foreach(MissionDefinitionInfo missionDef in campaignService.campaignsModel.missions)
			{
				if(string.IsNullOrEmpty(itemId))
				{
					returnString += "," + missionDef.id + " qty";
					returnString += "," + missionDef.id + " rate";
					returnString += "," + missionDef.id + " avg";
				}
				else
				{
					int qty = missionDef.GetPotentialItemRewardQty(itemId);
					float drop = missionDef.GetPotentialItemRewardPct(itemId);
					float expectedAmount = (qty * drop);
					returnString += "," + qty;
					returnString += "," + drop;
					returnString += "," + expectedAmount;
				}
			}
			returnString += "\n";
			return returnString;
		}
	}

}
