/*
 * Holds the PvP rules parsed from JSON by Read and answers queries about attempt tickets, battle
 * expiry, scoring reset, required level, the store product and leaderboard dummies. Every getter
 * reads the model stored by Read, so Read must run first, and a later Read replaces the model and
 * version wholesale.
 */
using System.Collections.Generic;
using jalvabex.prirovex.monocle.server.Requests;
using System.Collections.ObjectModel;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.monocle;
using UnityEngine;

namespace jalvabex.prirovex.monocle {
    public class PvPRulesService {
		/** FIELDS */
		protected string version;

		/** CONSTRUCTORS */
		public PvPRulesService() {

		}

		/** PROPERTIES */
		protected PvPRulesModel pvpRulesModel { get; set; }

		/** FUNCTIONS */
		public void Read(string json, string newVersion) {
			// The whole model is replaced, not merged, so values missing from the new JSON are not
			// kept from an earlier read.
			this.pvpRulesModel = LitJson.JsonMapper.ToObject<PvPRulesModel>(json);
			this.version = newVersion;
		}

		public ReadOnlyCollection<CostOptionInfo> GetHurryRegenCost(int numTimesUsedToday) {
			// Both cost lookups hand the player's daily use count to the attempt ticket, which
			// chooses the cost options for that count.
			FreeTicket freeTicket = this.pvpRulesModel.attemptTicket;
			return freeTicket.GetHurryRegenCost(numTimesUsedToday);
		}

		public ReadOnlyCollection<CostOptionInfo> GetResetCost(int numTimesUsedToday) {
			FreeTicket freeTicket = this.pvpRulesModel.attemptTicket;
			return freeTicket.GetResetCost(numTimesUsedToday);
		}

		public int GetRegenIntervalInSeconds() {
			if (this.pvpRulesModel.attemptTicket.regenIntervalSeconds.HasValue) {
				return this.pvpRulesModel.attemptTicket.regenIntervalSeconds.Value;
			}
			// With no interval configured the maximum int is returned, so code that waits this
			// many seconds effectively never sees a regeneration.
			return int.MaxValue;
		}

		public string GetAttemptTicketResetHour() {
			return this.pvpRulesModel.attemptTicket.resetHour;
		}

		public int GetMaxDailyPvPAttempts() {
			return this.pvpRulesModel.attemptTicket.maxDaily;
		}

		public int GetBattleExpirationTimeSeconds() {
			return this.pvpRulesModel.pvpBattleExpiryTimeSeconds;
		}

		public int GetBattleExpiryGracePeriodSeconds() {
			return this.pvpRulesModel.pvpBattleExpiryGracePeriodSeconds;
		}

		public int GetPVPScoringResetHour() {
			return this.pvpRulesModel.pvpScoringResetHour;
		}

		public int GetPvPActivityLogPollFrequencyInSeconds() {
			return this.pvpRulesModel.pvpActivityLogPollFrequencyInSeconds;
		}

		public int GetRequiredPlayerLevel() {
			return this.pvpRulesModel.pvpRequiredPlayerLevel;
		}

		public string GetPvPStoreProductID() {
			return this.pvpRulesModel.pvpStoreProductID;
		}

		public List<string> GetDummyPlayersList(){
			// A new list is built on each call, holding the dummy IDs in the order the definitions
			// appear.
			List<string> dummyPlayers = new List<string> ();

			foreach (LeaderboardDummyDefinition dummy in this.pvpRulesModel.leaderboardDummyDefinitions) {
				dummyPlayers.Add (dummy.id);
			}

			return dummyPlayers;
		}
    }
}
