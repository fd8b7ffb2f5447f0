/*
 * Parses card definition JSON into a model and builds lookups from it: playable cards go into an
 * ordered list and a dictionary keyed by ID, and skill growth curves go into a dictionary from
 * curve name to values. Read must run before any getter, because the model is null until then, and
 * each later Read clears and rebuilds the lookups. Tag-filtered queries reuse one shared list, so
 * a filtered view changes on the next filtered call. ID lookups check playable cards first and
 * then scan all definitions.
 */
namespace jalvabex.prirovex.monocle {

	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using UnityEngine;
	using LitJson;

	using combat = jalvabex.prirovex.monocle.combat;


	public class CardDefinitionService {

		protected String version;

		List<CardDefinitionInfo> playableCardList = new List<CardDefinitionInfo>();
		/// <summary>
		/// Shared buffer for filtered results. The read-only views handed out wrap this list, so
		/// they show whatever the latest filtered query left in it.
		/// </summary>
		List<CardDefinitionInfo> filteredPlayableCardList = new List<CardDefinitionInfo>();
		Dictionary<String, CardDefinitionInfo> playableCardDictionary = new Dictionary<String, CardDefinitionInfo>();

		Dictionary<String, List<double>> skillCurvesDictionary = new Dictionary<string, List<double>>();

		private CardDefinitionModel cardDefinitionModel { get; set; }

		public CardDefinitionService() {
			
		}

		public void Read(String json, String newVersion) {

			cardDefinitionModel = JsonMapper.ToObject<CardDefinitionModel>(json);

			playableCardList.Clear();
			playableCardDictionary.Clear();

			// Only playable definitions are initialized and indexed. A duplicate playable ID makes
			// Dictionary.Add throw, which stops the rebuild partway and leaves the old version
			// string in place.
			for(int i = 0 ; i < cardDefinitionModel.cardDefinitions.Count ; i++) {
				if (cardDefinitionModel.cardDefinitions[i].isPlayable) {
					cardDefinitionModel.cardDefinitions[i].Initialize();
					playableCardList.Add(cardDefinitionModel.cardDefinitions[i]);
					playableCardDictionary.Add(cardDefinitionModel.cardDefinitions[i].cardDefinitionID, cardDefinitionModel.cardDefinitions[i] );
				}
			}

			skillCurvesDictionary.Clear();

			for(int i = 0 ; i < cardDefinitionModel.skillGrowthCurves.Count ; i++) {
				CardDefinitionSkillGrowthCurve skillGrowthCurve = cardDefinitionModel.skillGrowthCurves[i];
				// Curve names must also be unique, or Add throws here.
				skillCurvesDictionary.Add(skillGrowthCurve.curveName, skillGrowthCurve.curveValueAtSkillLevel );
			}

			version = newVersion;
		}

		public String GetVersion() {
			return version;
		}


		public ReadOnlyCollection<CardDefinitionInfo> GetCardDefinitions() {
			// AsReadOnly wraps the live list, so a later Read changes what earlier views show.
			return playableCardList.AsReadOnly();
		}

		public ReadOnlyCollection<CardDefinitionInfo> GetCardDefinitions(
				List<string> filters, 
				MonocleGameConstants.FILTERING_OPTIONS filtersOptions
			) {

			// A null or empty filter list returns every playable card, not an empty result.
			if (filters == null || filters.Count <= 0) {
				return GetCardDefinitions();
			}
			
			filteredPlayableCardList.Clear();
			for (int i = 0; i <  playableCardList.Count; i++) {
				// Any option other than AND or OR matches nothing, which gives an empty result.
				switch(filtersOptions) {
					case MonocleGameConstants.FILTERING_OPTIONS.AND: 
						if(playableCardList[i].DoesCardHaveAllTags(filters)) {
							filteredPlayableCardList.Add(playableCardList[i]);
						}
					break;
					case MonocleGameConstants.FILTERING_OPTIONS.OR: 
						if(playableCardList[i].DoesCardHaveAnyTags(filters)) {
							filteredPlayableCardList.Add(playableCardList[i]);
						}
					break;
				}
			}
			return filteredPlayableCardList.AsReadOnly();
		}

		public ReadOnlyCollection<CardDefinitionInfo> GetCardDefinitionsIncludingNonPlayable() {
			// Returns every definition in JSON order; Read calls Initialize only on the playable
			// ones.
			return cardDefinitionModel.cardDefinitions.AsReadOnly();
		}

		public CardDefinitionInfo GetCardDefinition(String cardDefinitionID) {

			if(playableCardDictionary.ContainsKey(cardDefinitionID)) {
				return playableCardDictionary[cardDefinitionID];
			}
			
			// Non-playable definitions are not indexed, so they are found only by this linear
			// scan. Null is returned when no ID matches.
			for(int i = 0 ; i < cardDefinitionModel.cardDefinitions.Count ; i++) {
				if (cardDefinitionID.Equals(cardDefinitionModel.cardDefinitions[i].cardDefinitionID)) {
					return cardDefinitionModel.cardDefinitions[i];
				}
			}			
			return null;
		}

		public double GetCurveValueForSkillLevel(String curveName, int skillLevel)
		{
			// These checks only log; they do not stop the lookups that follow.
			if(!skillCurvesDictionary.ContainsKey(curveName))
			{
				Debug.LogError("GetCurveValueForSkillLevel failed to find curve named:"+curveName);
			}

			if(skillLevel < 1)
			{
				Debug.LogError("GetCurveValueForSkillLevel got an invalid skill level:"+skillLevel);
			}

			// Skill levels are 1-based, so level 3 reads index 2. Levels past the end of the curve
			// clamp to its last value: level 7 on a 5-entry curve returns the entry at index 4.
			int curveIndex = skillLevel - 1;

			if(curveIndex < skillCurvesDictionary[curveName].Count)
			{

				List<double> curveCast = skillCurvesDictionary[curveName];
				
				return curveCast[curveIndex];
			}

			return skillCurvesDictionary[curveName][skillCurvesDictionary[curveName].Count-1];
		}
	}
}
