/*
 * Holds the set rules parsed from JSON together with a map from territory name to PvP set name
 * supplied by UpdateSetNamesForTerritories. Set names and definitions come from the rules model,
 * and territory lookups read the map. For a territory missing from the map, a lookup logs an error
 * and falls back to a random PvP set.
 */
using System;
using System.Collections.Generic;
using jalvabex.prirovex.sharedcomponents.core;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
    [Serializable]
	public class SetRulesService
    {
        /** FIELDS */
        protected string version;
       	protected Dictionary<string,string> setNameForTerrritory;
        /** CONSTRUCTORS */
        public SetRulesService() {

        }

        /** PROPERTIES */
        public SetRulesModel setRulesModel { get; set; }

        /** FUNCTIONS */
        public void Read(string txt, string newVersion) {
            setRulesModel = LitJson.JsonMapper.ToObject<SetRulesModel>(txt);
            version = newVersion;
        }

        public string GetVersion() {
            return version;
        }
		
		// update the dictionary of sets given to territories (by name)
		public void UpdateSetNamesForTerritories(Dictionary<string, string> setNames){
			// A copy of the given dictionary is stored, so later changes to the caller's
			// dictionary do not show through.
			this.setNameForTerrritory = new Dictionary<string,string>(setNames);
		}
		// get the current set name for a specific territory (by name)
		public string GetPvPSetName(string territoryName){

			if(this.setNameForTerrritory.ContainsKey(territoryName)){
				return this.setNameForTerrritory[territoryName];
			}else{
				Debug.LogError("Failed to find set name for territory :" + territoryName);
				// Random.Range with int arguments excludes the upper bound, so the index runs from
				// 0 to Count - 1. With 3 sets the index is 0, 1 or 2, and repeated calls for the
				// same unknown territory can give different sets.
				return this.setRulesModel.pvpSets[UnityEngine.Random.Range(0, this.setRulesModel.pvpSets.Count)];
			}
		}

		public List<String> GetSetNames() {
			List<String> setList = new List<string>();
			for(int i=0; i<this.setRulesModel.setDefinitions.Count; ++i) {
				SetDefinition setDef = this.setRulesModel.setDefinitions[i];
				setList.Add(setDef.setName);
			}
			return setList;
		}

		public SetDefinition GetSetDefinition(string setName){

			for (int i = 0; i < this.setRulesModel.setDefinitions.Count; i++){

				SetDefinition setDef = this.setRulesModel.setDefinitions[i];

				// Exact, case-sensitive comparison; the first matching definition is returned, and
				// no match logs an error and gives null.
				if(setDef.setName.Equals(setName)) {
					return setDef;
				}
			}

            UnityEngine.Debug.LogError("Failed to find Set Definition for setName:"+setName);
            return null;
		}
    }
}
