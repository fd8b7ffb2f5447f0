/*
 * Parses daily rewards rules from JSON and returns the loot tables for a month number, counted
 * from 1. Read must run before GetRewardsForMonth, because the model is null until then.
 */
namespace jalvabex.prirovex.monocle {

	using System;
	using jalvabex.prirovex.monocle.server.Requests;
	using UnityEngine;
	using LitJson;

	[Serializable]
	public class DailyRewardsRulesService {

		protected String version;

		private DailyRewardsRulesModel dailyRewardsRulesModel { get; set; }



		public DailyRewardsRulesService() {
		}

		public void Read(String txt, String newVersion) {

			dailyRewardsRulesModel = JsonMapper.ToObject<DailyRewardsRulesModel>(txt);

			version = newVersion;
			
			// Logs the whole model, re-serialized to JSON, after each load.
			Debug.Log("DailyRewardsRulesService Loaded"+JsonMapper.ToJson(dailyRewardsRulesModel));
		}

		public String GetVersion() {
			return version;
		}

		public System.Collections.Generic.List<LootTableInfo> GetRewardsForMonth(int month)
		{
			int monthIndex = month-1;

			// Month numbers outside 1..Count return null.
			if(monthIndex < 0 || monthIndex >= dailyRewardsRulesModel.rewardsByMonth.Count)
			{
				return null;
			}

			return dailyRewardsRulesModel.rewardsByMonth[monthIndex];
		}

	}
}
