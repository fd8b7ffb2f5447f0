/*
 * Runs simulated combats over a chosen range of one campaign's missions to find, for each mission,
 * the squad level at which it reaches a required win rate, then writes the findings to a CSV.
 * OnStartWalking saves the form's settings to PlayerPrefs, builds the ordered mission list and
 * raises combatHasBegun. Each Update then tests the current mission at the current level through
 * CountVictoriesForMission, which repeats DidBeatMission, and moves the level up or down. Progress
 * is carried between frames in level, missionIndex, hasntFailed and resultsDict. When the list is
 * exhausted or the walk is cancelled, OutputResults writes the CSV and opens it through the shell
 * on a separate thread.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Diagnostics;
using System.Threading;
using jalvabex.prirovex.monocle.combat;
using strange.extensions.mediation.impl;

namespace jalvabex.prirovex.monocle.tools
{
	/// <summary>
	/// Show must run before OnStartWalking, because the walk reads its mission range and campaign
	/// from dropdowns that only PopulateView and PopulateMissionDropdowns fill.
	/// </summary>
	public class CT_WalkCampaignView : View
	{
		/// <summary>
		/// Squad slots; each supplies a selected character ID and that character's level, and an
		/// empty ID leaves the slot out of both the combat and the CSV.
		/// </summary>
		[SerializeField]
		CT_WalkingCharacterOrg[] walkingCharacterOrgs;

		[SerializeField]
		Dropdown campaignSelectDropdown;

		[SerializeField]
		Dropdown missionStartDropdown;

		[SerializeField]
		Dropdown missionEndDropdown;

		[SerializeField]
		InputField winRateInput;

		[SerializeField]
		InputField numTimesPerMissionInput;

		[SerializeField]
		InputField startUsingEquipmentLevel;

		[SerializeField]
		InputField startUsingSkillsLevel;

		[SerializeField]
		InputField minimumEvoInput;

		[SerializeField]
		InputField startingLevelInput;

		[SerializeField]
		Toggle outputReportsToggle;

		[SerializeField]
		Toggle checkEasyMissionsToggle;

		[SerializeField]
		GameObject walkingPanel;

		[SerializeField]
		Text walkingProgressText;

		/// <summary>
		/// Gates Update; while false, Update does nothing.
		/// </summary>
		bool combatHasBegun;

		/// <summary>
		/// Position in missionsList of the mission now being tested; it advances only after a
		/// mission is recorded.
		/// </summary>
		int missionIndex;
		int numTries;
		/// <summary>
		/// The settings below are copied from the form by OnStartWalking and stay fixed for the
		/// whole walk.
		/// </summary>
		int winPctRequirement;
		int levelToStartUsingEquipment;
		int levelToStartUsingSkills;
		int minimumEvo;

		List<MissionDefinitionInfo> missionsList;

		Stopwatch walkerStopwatch;
		private const string walkerPath = "/../../Tools/CampaignWalker/";
		/// <summary>
		/// Per-combat logs are written under Application.dataPath plus this folder, and
		/// OnStartWalking deletes every file in it before a walk.
		/// </summary>
		private const string resultsPath = "/../../Tools/CampaignWalker/MissionResults/";

		/// <summary>
		/// Set by the cancel button and read by Update at its next frame.
		/// </summary>
		bool walkingCancelled;
		/// <summary>
		/// Current squad level under test; it rises after a failed mission and can fall when easy
		/// missions are checked.
		/// </summary>
		int level = 1;
		/// <summary>
		/// True only when the mission under test has not yet failed at any level, so it tells
		/// Update whether stepping the level down is still worth trying.
		/// </summary>
		bool hasntFailed;

		[Inject]
		public PlayerService playerService { get; set; }

		[Inject]
		public CampaignsService campaignsService { get; set; }

		[Inject]
		public CardDefinitionService cardDefinitionService { get; set; }

		[Inject]
		public TagRulesService tagRulesService { get; set; }

		[Inject]
		public CardRulesService cardRulesService { get; set; }

		[Inject]
		public EquipmentRulesService equipmentRulesService { get; set; }

		[Inject]
		public PlayerRulesService playerRulesService { get; set; }

		/// <summary>
		/// Holds one result per recorded mission; Dictionary.Add throws on a repeat key, which is
		/// why the mission list is built without duplicates.
		/// </summary>
		Dictionary<MissionDefinitionInfo, MissionResultStruct> resultsDict = new Dictionary<MissionDefinitionInfo, MissionResultStruct>();

		/// <summary>
		/// Outcome of one mission's batch of tries; equipmentLevel and avgSkillLevel come from the
		/// last try only.
		/// </summary>
		struct MissionResultStruct
		{
			public int winAtLevel;
			public int numWins;
			public int winPct;
			public int num3Stars;
			public int equipmentLevel;
			public float avgSkillLevel;
		}

		/// <summary>
		/// Hands each slot its index and this view, then hides the progress panel until a walk
		/// starts.
		/// </summary>
		public virtual void Init()
		{
			for (int walkingCharOrgIndex = 0; walkingCharOrgIndex < walkingCharacterOrgs.Length; ++walkingCharOrgIndex)
			{
				walkingCharacterOrgs[walkingCharOrgIndex].Initialize(this, walkingCharOrgIndex);
			}

			combatHasBegun = false;
			walkingPanel.gameObject.SetActive(false);
		}

		/// <summary>
		/// These keys name the PlayerPrefs entries that OnStartWalking writes and that PopulateView
		/// and PopulateMissionDropdowns read back.
		/// </summary>
		private string GetCheckEasyMissionsKey()
		{
			return "COMBATWALKER_CHECKEASYMISSIONS";
		}

		private string GetOutputReportKey()
		{
			return "COMBATWALKER_OUTPUT";
		}

		private string GetWinRateWalkKey()
		{
			return "COMBATWALKER_WINRATE";
		}

		private string GetNumTimesKey()
		{
			return "COMBATWALKER_NUMTIMES";
		}

		private string GetStartUsingEquipmentKey()
		{
			return "COMBATWALKER_STARTUSINGEQUIPMENT";
		}

		private string GetStartUsingSkillsKey()
		{
			return "COMBATWALKER_STARTUSINGSKILLS";
		}

		private string GetMinimumEvoKey()
		{
			return "COMBATWALKER_MINIMUMEVO";
		}

		private string GetStartingLevelKey()
		{
			return "COMBATWALKER_STARTINGLEVEL";
		}

		private string GetStartMissionKey()
		{
			return "COMBATWALKER_STARTMISSION";
		}

		private string GetEndMissionKey()
		{
			return "COMBATWALKER_ENDMISSION";
		}

		private string GetCampaignToWalkKey()
		{
			return "COMBATWALKER_CAMPAIGNINDEX";
		}

		public void Show()
		{
			gameObject.SetActive(true);
			PopulateView();
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		/// <summary>
		/// Each campaign option reads as the campaign id, a space, then the localized name in
		/// brackets; later code splits on the first space to get the id back, so an id containing a
		/// space would break the lookup.
		/// </summary>
		void PopulateView()
		{
			IEnumerable<CampaignDefinitionInfo> campaignsDefsEnum = campaignsService.GetCampaigns();
			List<string> campaignIDsList = new List<string>();
			foreach (CampaignDefinitionInfo campaignDef in campaignsDefsEnum)
			{
				campaignIDsList.Add(campaignDef.id + " (" + jalvabex.prirovex.sharedcomponents.core.LocalizationManager.GetInstance().GetString(CampaignsService.GetLocKeyForCampaign(campaignDef)) + ")");
			}
			campaignSelectDropdown.ClearOptions();
			campaignSelectDropdown.AddOptions(campaignIDsList);

			//now load prefs.
			if (PlayerPrefs.HasKey(GetCampaignToWalkKey()))
			{
				campaignSelectDropdown.value = PlayerPrefs.GetInt(GetCampaignToWalkKey());
			}

			PopulateMissionDropdowns();

			// Defaults are written first so that any field with no saved preference still shows a
			// value.
			winRateInput.text = "50";
			numTimesPerMissionInput.text = "10";
			startUsingEquipmentLevel.text  = "1";
			startUsingSkillsLevel.text = "1";
			minimumEvoInput.text = "1";
			startingLevelInput.text = "1";

			if (PlayerPrefs.HasKey(GetWinRateWalkKey()))
			{
				winRateInput.text = PlayerPrefs.GetInt(GetWinRateWalkKey()).ToString();
			}
			if (PlayerPrefs.HasKey(GetNumTimesKey()))
			{
				numTimesPerMissionInput.text = PlayerPrefs.GetInt(GetNumTimesKey()).ToString();
			}
			if (PlayerPrefs.HasKey(GetStartUsingEquipmentKey()))
			{
				startUsingEquipmentLevel.text = PlayerPrefs.GetInt(GetStartUsingEquipmentKey()).ToString();
			}
			if (PlayerPrefs.HasKey(GetStartUsingSkillsKey()))
			{
				startUsingSkillsLevel.text = PlayerPrefs.GetInt(GetStartUsingSkillsKey()).ToString();
			}
			if (PlayerPrefs.HasKey(GetMinimumEvoKey()))
			{
				minimumEvoInput.text = PlayerPrefs.GetInt(GetMinimumEvoKey()).ToString();
			}

			if (PlayerPrefs.HasKey(GetOutputReportKey()))
			{
				outputReportsToggle.isOn = PlayerPrefs.GetInt(GetOutputReportKey()) == 1;
			}	

			// Starting level falls back to 1, and the easy-missions toggle stays off unless a
			// stored 1 is found.
			startingLevelInput.text = TryPlayerPrefGetInt(GetStartingLevelKey(), 1).ToString();
			checkEasyMissionsToggle.isOn = TryPlayerPrefGetInt(GetCheckEasyMissionsKey()) == 1;
		}

		public void OnCampaignDropdownChanged()
		{
			PopulateMissionDropdowns();
		}

		public void PopulateMissionDropdowns()
		{

			// Recovers the campaign id from the option text; for example, the text "c1 (Name)"
			// gives "c1".
			string[] campaignIndexArray = campaignSelectDropdown.options[campaignSelectDropdown.value].text.Split(new char[] { ' ' });
			string campaignName = campaignIndexArray[0];

			IEnumerable<MissionDefinitionInfo> missionsEnum = campaignsService.GetAllMissions(campaignName);
			List<string> missionsIDsList = new List<string>();
			foreach (MissionDefinitionInfo missionDefinitionInfo in missionsEnum)
			{
                missionsIDsList.Add(missionDefinitionInfo.id);
			}
			missionStartDropdown.ClearOptions();
			missionStartDropdown.AddOptions(missionsIDsList);
			missionEndDropdown.ClearOptions();
			missionEndDropdown.AddOptions(missionsIDsList);

			// The saved end index is capped at the last mission, so a campaign with 12 missions
			// and a stored end of 20 selects index 11, while the start index is not capped.
			int min = 0;
			int max = missionsIDsList.Count - 1;
			missionStartDropdown.value = TryPlayerPrefGetInt(GetStartMissionKey(), min);
			missionEndDropdown.value = TryPlayerPrefGetInt(GetEndMissionKey(), max, max);
		}

		/// <summary>
		/// Returns the stored int capped at maxValue, or defaultValue when the key is absent; for
		/// example, a stored 7 with maxValue 5 gives 5.
		/// </summary>
		private int TryPlayerPrefGetInt(string key, int defaultValue = 0, int maxValue = int.MaxValue)
		{
			if (PlayerPrefs.HasKey(key))
			{
				var value = PlayerPrefs.GetInt(key);
				return value <= maxValue ? value : maxValue;
			}
			
			return defaultValue;
		}

		/// <summary>
		/// Simulates one full mission on a fresh CombatManager object and returns the player's
		/// stars on a win or 0 on a loss. Slot gates use the field level, while stats use
		/// squadLevel; Update passes level as squadLevel, so the two match.
		/// </summary>
		private int DidBeatMission(MissionDefinitionInfo mdi, int squadLevel, int attemptNum, out int equipmentLevel, out float avgSkillsLevels)
		{
			GameObject combatManagerObj = new GameObject("CombatManager");
			CombatManager currentCombatManager = combatManagerObj.AddComponent<CombatManager>();

			// Stays 1 unless a character qualifies for equipment, and is then overwritten by each
			// qualifying character, so the out value reflects the last one processed.
			equipmentLevel = 1;

			// A new seed for each try makes the repeated attempts in CountVictoriesForMission
			// differ from one another.
			long randomSeed = (long)(UnityEngine.Random.Range(0, int.MaxValue));
			currentCombatManager.Initialize(cardRulesService, cardDefinitionService, 100, randomSeed, outputReportsToggle.isOn);
			currentCombatManager.InitializeCombatResultsLogData(null, null, null, mdi.id);
			currentCombatManager.Reset();

			bool shouldUseMaxAllowedSkills = false;
			// Skills switch on for the whole squad once the tested level reaches the configured
			// threshold.
			if (level >= levelToStartUsingSkills)
			{
				shouldUseMaxAllowedSkills = true;
			}
			
			//characters we own
			for (int walkingCharOrgIndex = 0; walkingCharOrgIndex < walkingCharacterOrgs.Length; ++walkingCharOrgIndex)
			{
				string characterID = walkingCharacterOrgs[walkingCharOrgIndex].GetSelectedCharacter();
				if (!string.IsNullOrEmpty(characterID))
				{
					int characterLevel = walkingCharacterOrgs[walkingCharOrgIndex].GetSelectedCharacterLevel();

					// A character joins only when the tested level has reached the level chosen
					// for it in its slot, so the squad can grow as the level rises.
					if (level >= characterLevel)
					{
						CardDefinitionInfo cachedCardDefinition = cardDefinitionService.GetCardDefinition(characterID);

						if (level >= levelToStartUsingEquipment)
						{
							// Players get one below the maximum equipment level allowed, but never
							// less than 1; for example, a maximum of 5 gives 4, and a maximum of 1
							// gives 0, which becomes 1.
							equipmentLevel = equipmentRulesService.GetMaxAllowedEquipmentLevelForCharLevel(squadLevel, cachedCardDefinition.equipmentProgressionDefID) - 1;
							equipmentLevel = Mathf.Max(equipmentLevel, 1);
						}

						// Evo is the higher of the card's first evo level and the configured
						// minimum.
						int evoForCombat = Mathf.Max(cachedCardDefinition.firstEvoLevel, minimumEvo);

						CardStateInfo newCharState = new CardStateInfo();
						// The first slot is flagged differently from the others in AddCombatant
						// through the walkingCharOrgIndex == 0 argument.
						newCharState.Populate(cachedCardDefinition, 
							cardRulesService.GetXPForLevel(squadLevel), 
							squadLevel,
							evoForCombat,
							equipmentLevel,
							equipmentRulesService.GetAllBoostsFromPreviousEquipmentLevels(cachedCardDefinition.equipmentProgressionDefID, equipmentLevel),
							string.Empty, 
							null);
						currentCombatManager.AddCombatant(CombatCardState.CardOwnerTypes.Player, newCharState, shouldUseMaxAllowedSkills, walkingCharOrgIndex == 0, false);
					}
					
				}
			}

			// Taken after the squad is added and before any wave starts, so it describes the
			// starting squad.
			avgSkillsLevels = currentCombatManager.GetPlayerAverageSkillLevel();

			int missionWave = 0;
			SetupMissionCombatWave(currentCombatManager, mdi, missionWave, shouldUseMaxAllowedSkills);
			
			List<string> cardsToDisableSkills = new List<string>();

			currentCombatManager.BeginCombat(cardsToDisableSkills);

			bool battleIsDone = false;
			// Drives the combat state machine to completion inside this one call, with no
			// yielding, so the whole mission runs within a single frame.
			while (!battleIsDone)
			{
				if (currentCombatManager.IsBattleFinished())
				{
					if (currentCombatManager.DidPlayerWin())
					{
						// For a mission with three waves, a win at wave index 0 or 1 clears those
						// enemies and sets up the next wave, and only a win at index 2 ends the
						// battle.
						if (missionWave >= mdi.enemiesPerWave.Count-1)
						{
							battleIsDone = true;
						}
						else
						{
							ClearCurrentMissionCombatWave(currentCombatManager, mdi, missionWave);
							missionWave++;
							SetupMissionCombatWave(currentCombatManager, mdi, missionWave, shouldUseMaxAllowedSkills);
						}
					}
					else
					{
						battleIsDone = true;
					}
				}

				if (!battleIsDone)
				{
					switch (currentCombatManager.GetActiveCombatantState())
					{
						case CombatManager.ActiveCombatantStates.NoActiveCombatant:
							{
								// When no combatant is ready to act, time is advanced until one
								// is.
								CombatCardState card = currentCombatManager.PickActiveCombatant();
								if (card == null)
								{
									currentCombatManager.IterateTime();
								}
								else
								{
									currentCombatManager.NextActiveCombatantState();
								}
							}
							break;

						case CombatManager.ActiveCombatantStates.ProcessOngoingEffects:
							{
								if (currentCombatManager.ProcessOngoingEffectForActiveCombatant())
								{
									//if process ongoing returned true, the dude can act. go to next state. 
									currentCombatManager.NextActiveCombatantState();
								}
								else
								{
									//need to skip a bunch of states be effectively ending the dude's turn.
									currentCombatManager.NextActiveCombatantStateForStun();
								}
							}
							break;

						case CombatManager.ActiveCombatantStates.PrepareForSelectSkillAndTarget:
							{
								currentCombatManager.NextActiveCombatantState();
							}
							break;

						case CombatManager.ActiveCombatantStates.WaitForSelectSkillAndTarget:
							{
								currentCombatManager.NextActiveCombatantState();
							}
							break;

						case CombatManager.ActiveCombatantStates.UseSkill:
							// Moves are chosen at random, so results depend on the seed and on the
							// number of tries.
							currentCombatManager.ActiveCombatantUseRandomSkill(true);
							currentCombatManager.NextActiveCombatantState();
							break;

						case CombatManager.ActiveCombatantStates.ProcessSkillAction:
							currentCombatManager.NextActiveCombatantState();
							break;

						case CombatManager.ActiveCombatantStates.DecrementOngoingEffectsDuration:
							currentCombatManager.ClearExpiredOngoingEffectsForActiveCombatant();
							currentCombatManager.NextActiveCombatantState();
							break;

						case CombatManager.ActiveCombatantStates.EndActiveCombatantTurn:
							currentCombatManager.NextActiveCombatantState();
							break;
					}
				}
			} // end while loop

			// Win and stars are read before EndCombat, which comes next.
			bool playerWins = currentCombatManager.DidPlayerWin();
		    int numStars = currentCombatManager.GetNumberOfPlayerStars();
            currentCombatManager.EndCombat(0);

			if (outputReportsToggle.isOn)
			{
				string outputPath = Application.dataPath + resultsPath;
				// Colons in the mission id are replaced; for example, mission "a:b" at level 5,
				// try 2, won, gives "a_b_Lvl5_2_win.txt".
				string missionFileName = mdi.id.Replace(":", "_") + "_Lvl" + level + "_" + attemptNum;
				if (playerWins)
				{
					missionFileName += "_win";
				}
				else
				{
					missionFileName += "_loss";
				}
				missionFileName += ".txt";
				currentCombatManager.OutputCombatLogsToFile(outputPath + missionFileName);
			}

			// Unity's Destroy is deferred to the end of the frame, so all the managers created
			// during one Update stay alive until that frame ends.
			GameObject.Destroy(combatManagerObj);
			currentCombatManager = null;

            if (playerWins)
			    return numStars;
            else
                return 0;
		}

		/// <summary>
		/// Runs numTries simulations; winPct is truncated to an int, so 7 wins of 10 gives 70 and 2
		/// of 3 gives 66.
		/// </summary>
		MissionResultStruct CountVictoriesForMission(int numTries, MissionDefinitionInfo mdi, int squadLevel)
		{
			MissionResultStruct mrs = new MissionResultStruct();
			UnityEngine.Debug.Log("CountVictoriesForMission: " + mdi.id);
			mrs.numWins = 0;
			mrs.num3Stars = 0;
			mrs.equipmentLevel = 1;
			mrs.winAtLevel = 0;
			for (int i = 0; i < numTries; i++)
			{
				int stars = DidBeatMission(mdi, squadLevel, i, out mrs.equipmentLevel, out mrs.avgSkillLevel);
                if (stars > 0)
				{
					mrs.numWins++;
					// Records the field level, which equals squadLevel when called from Update.
					mrs.winAtLevel = level;
                    if (stars >= 3)
					    mrs.num3Stars++;
                }
			}
			float winPct = ((float)mrs.numWins / (float)numTries) * 100;
			mrs.winPct = (int)winPct;
			return mrs;
		}

		/// <summary>
		/// Enemies get the full maximum equipment level and maximum boosts for their level, unlike
		/// players, who get one level below the maximum.
		/// </summary>
		private void SetupMissionCombatWave(CombatManager currentCombatManager, MissionDefinitionInfo activeMissionInfo, int activeMissionWave, bool useMaxAllowedSkillsIfNotSet)
		{
		    for (int i = 0; i < activeMissionInfo.enemiesPerWave[activeMissionWave].Count; i++)
		    {
		        MissionEnemyInfo missionEnemy = activeMissionInfo.enemiesPerWave[activeMissionWave][i];

		        CardDefinitionInfo cachedCardDefinition = cardDefinitionService.GetCardDefinition(missionEnemy.cardDefinitionID);
		        CardStateInfo newCharState = new CardStateInfo();

		        int equipmentLevelForCombat = equipmentRulesService.GetMaxAllowedEquipmentLevelForCharLevel(
		                                      missionEnemy.cardLevel,
		                                      cachedCardDefinition.equipmentProgressionDefID);

		        Dictionary<SkillAction.Stats, float> enemyBoosts = 
		            equipmentRulesService.GetMaximumBoostsForCharacterLevel(
		                cachedCardDefinition.equipmentProgressionDefID,
		                missionEnemy.cardLevel);

		        newCharState.Populate(
		            cachedCardDefinition,
		            cardRulesService.GetXPForLevel(missionEnemy.cardLevel),
		            missionEnemy.cardLevel,
		            missionEnemy.evoLevel,
		            equipmentLevelForCombat,
		            enemyBoosts,
		            missionEnemy.enemyType,
		            null);

		        currentCombatManager.AddCombatant(
		            CombatCardState.CardOwnerTypes.Enemy,
		            newCharState,
		            useMaxAllowedSkillsIfNotSet,
		            false,
		            false);
		    }
		}

		/// <summary>
		/// Removes each enemy entry of the finished wave by its card definition, once per entry,
		/// before the next wave is added.
		/// </summary>
		private void ClearCurrentMissionCombatWave(CombatManager currentCombatManager, MissionDefinitionInfo activeMissionInfo, int activeMissionWave)
		{
		    for (int i = 0; i < activeMissionInfo.enemiesPerWave[activeMissionWave].Count; i++)
		    {
		        MissionEnemyInfo missionEnemy = activeMissionInfo.enemiesPerWave[activeMissionWave][i];

		        CardDefinitionInfo cachedCardDefinition = cardDefinitionService.GetCardDefinition(missionEnemy.cardDefinitionID);
		        currentCombatManager.RemoveCombatant(cachedCardDefinition, CombatCardState.CardOwnerTypes.Enemy);
		    }
		}

		/// <summary>
		/// Tests one mission per frame and blocks until all of its tries finish. On a failure, the
		/// same mission is retried one level higher. On a pass with easy-mission checking on, a
		/// mission that has not yet failed is retried one level lower. Otherwise the result is
		/// recorded and the walk moves on. For example, with checking on: a pass at 4 tries 3, a
		/// pass at 3 tries 2, a failure at 2 retries at 3, and a pass at 3 records 3 and starts the
		/// next mission at 2.
		/// </summary>
		public void Update()
		{
			if (combatHasBegun)
			{
				if (missionIndex >= missionsList.Count || walkingCancelled)
				{
					// Elapsed milliseconds are cast to int to build the TimeSpan.
					TimeSpan ts = new TimeSpan(0,0,0,0, (int) walkerStopwatch.ElapsedMilliseconds);
					UnityEngine.Debug.Log("Campaign Walked - Elapsed Time:" + ts);
					combatHasBegun = false;
					walkingPanel.gameObject.SetActive(false);
					OutputResults();
				}
				else
				{
					MissionDefinitionInfo mdi = missionsList[missionIndex];
					walkingProgressText.text = "Walking mission " + (missionIndex + 1) + "/" + missionsList.Count;
					walkingProgressText.text += "\n" + mdi.id + " at level " + level;

					MissionResultStruct mrs = CountVictoriesForMission(numTries, mdi, level);
					// A mission that falls short of the required rate marks itself as failed, so
					// later passes record it instead of stepping the level down again.
					if (mrs.winPct < winPctRequirement)
					{
						hasntFailed = false;
						level++;
					}
					else
					{
						//if we are checking easy missions (level back down) and this mission was not killed on the way up
						if (checkEasyMissionsToggle.isOn && level > 1 && hasntFailed)
						{
							level--;
						}
						else
						{
							resultsDict.Add(mdi, mrs);
							missionIndex++;
							// With checking on, each new mission starts one level below the
							// previous mission's recorded level.
							if (checkEasyMissionsToggle.isOn)
							{
								level--;
							}
							// The next mission starts as not yet failed.
							hasntFailed = true;
						}
					}
				}
			}
		}

		/// <summary>
		/// Cancelling takes effect on the next Update, after the mission in progress finishes, and
		/// the results gathered so far are still written.
		/// </summary>
		public void OnCancelButtonPressed()
		{
			walkingCancelled = true;
		}

		/// <summary>
		/// Writes the squad's slot characters with their levels, then one row per recorded mission,
		/// into a CSV named with the campaign id and a timestamp, and then opens it.
		/// </summary>
		void OutputResults()
		{
			string outPath = string.Empty;
			string[] campaignIndexArray = campaignSelectDropdown.options[campaignSelectDropdown.value].text.Split(new char[] { ' ' });
			string campaignName = campaignIndexArray[0];

			string missionFileName = outPath + "WalkerResults_" + campaignName + "_" + System.DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".csv";
			if (File.Exists(missionFileName))
			{
				File.Delete(missionFileName);
			}

			StreamWriter sw = new StreamWriter(missionFileName, true);
			sw.WriteLine("combatantID,levelToUseAt");
			for (int walkingCharOrgIndex = 0; walkingCharOrgIndex < walkingCharacterOrgs.Length; ++walkingCharOrgIndex)
			{
				string characterID = walkingCharacterOrgs[walkingCharOrgIndex].GetSelectedCharacter();
				if (!string.IsNullOrEmpty(characterID))
				{
					int characterLevel = walkingCharacterOrgs[walkingCharOrgIndex].GetSelectedCharacterLevel();
					sw.WriteLine(characterID + "," + characterLevel);
				}
			}

		    sw.WriteLine("\n\nMissionID,Mission Name,Character Level,Win Pct,3 Star Pct,Equipment Level, Average Skill Level");
			foreach (KeyValuePair<MissionDefinitionInfo, MissionResultStruct> resultPair in resultsDict)
			{
				// Uses numTries as the divisor; for example, 3 three-star wins in 10 tries gives
				// 30.
				float threeStarPct = ((float)resultPair.Value.num3Stars / (float)numTries) * 100;
				int threeStarPctInt = (int)threeStarPct;

				sw.WriteLine(resultPair.Key.id + "," + jalvabex.prirovex.sharedcomponents.core.LocalizationManager.GetInstance().GetString(CampaignsService.GetLocKeyForMission(resultPair.Key)) + "," + resultPair.Value.winAtLevel + "," + resultPair.Value.winPct + "," + threeStarPctInt + "," + resultPair.Value.equipmentLevel + "," + resultPair.Value.avgSkillLevel);
			}
			sw.Flush();
			sw.Close();

			OpenResultsFile(missionFileName);
		}

		/// <summary>
		/// The shell launch runs on its own thread so that the main thread does not wait on it.
		/// </summary>
		public void OpenResultsFile(string filePathAndName)
		{
			Thread t = new Thread(() => Command(filePathAndName));
			t.Start();
		}

		static void Command(string input)
		{
			// With UseShellExecute, the file opens in the application associated with its
			// extension.
			ProcessStartInfo info = new ProcessStartInfo(input);
			info.UseShellExecute = true;
			info.ErrorDialog = true;
			// With no application to open it, the failure is reported instead of ending the process.
			try
			{
				Process.Start(info);
			}
			catch (System.ComponentModel.Win32Exception e)
			{
				UnityEngine.Debug.LogError("Cannot open " + input + ": " + e.Message);
			}
		}

		/// <summary>
		/// Saves the form to PlayerPrefs, clears old combat logs and sets up the walk state; Update
		/// then does the work. A non-numeric entry makes int.Parse throw before combatHasBegun is
		/// set, so the walk does not start.
		/// </summary>
		public void OnStartWalking()
		{
			PlayerPrefs.SetInt(GetCampaignToWalkKey(), campaignSelectDropdown.value);
			PlayerPrefs.SetInt(GetStartMissionKey(), missionStartDropdown.value);
			PlayerPrefs.SetInt(GetEndMissionKey(), missionEndDropdown.value);

			PlayerPrefs.SetInt(GetWinRateWalkKey(), int.Parse(winRateInput.text));
			PlayerPrefs.SetInt(GetNumTimesKey(), int.Parse(numTimesPerMissionInput.text));
			PlayerPrefs.SetInt(GetStartUsingEquipmentKey(), int.Parse(startUsingEquipmentLevel.text));
			PlayerPrefs.SetInt(GetStartUsingSkillsKey(), int.Parse(startUsingSkillsLevel.text));
			PlayerPrefs.SetInt(GetMinimumEvoKey(), int.Parse(minimumEvoInput.text));
			// TryParse sets level to 0 on a failed parse, and it is set again further down.
			if (int.TryParse(startingLevelInput.text, out level))
				PlayerPrefs.SetInt(GetStartingLevelKey(), level);

			PlayerPrefs.SetInt(GetCheckEasyMissionsKey(), checkEasyMissionsToggle.isOn ? 1 : 0);

			if (outputReportsToggle.isOn)
			{
				PlayerPrefs.SetInt(GetOutputReportKey(), 1);
			}
			else
			{
				PlayerPrefs.SetInt(GetOutputReportKey(), 0);
			}

			string outputPath = Application.dataPath + resultsPath;
			// Directory.GetFiles throws if the results folder does not exist.
			string[] errorReportFiles = Directory.GetFiles(outputPath);
			foreach (string errorReportFile in errorReportFiles)
			{
				File.Delete(errorReportFile);
			}

			UnityEngine.Debug.Log("OnStartWalking");
			combatHasBegun = true;
			walkingCancelled = false;
			hasntFailed = false;
			walkingPanel.gameObject.SetActive(true);
			walkerStopwatch = Stopwatch.StartNew();
			// Results from any earlier walk are discarded.
			resultsDict.Clear();

			string[] campaignIndexArray = campaignSelectDropdown.options[campaignSelectDropdown.value].text.Split(new char[] { ' ' });
			string campaignName = campaignIndexArray[0];

			IEnumerable<MissionDefinitionInfo> missionsEnum = campaignsService.GetAllMissions(campaignName);

			numTries = int.Parse(numTimesPerMissionInput.text);
			winPctRequirement = int.Parse(winRateInput.text);
			levelToStartUsingEquipment = int.Parse(startUsingEquipmentLevel.text);
			levelToStartUsingSkills = int.Parse(startUsingSkillsLevel.text);
			minimumEvo = int.Parse(minimumEvoInput.text);
			// An unreadable starting level falls back to 1.
			if (!int.TryParse(startingLevelInput.text, out level))
			    level = 1;
			missionIndex = 0;
			missionsList = new List<MissionDefinitionInfo>();

			// The mission list runs from the start mission through the end mission in campaign
			// order. If the end comes before the start, the list runs to the campaign's end; if
			// the start is not found, the list is empty and the next Update finishes at once.
			bool foundStart = false;
			string startMissionString = missionStartDropdown.options[missionStartDropdown.value].text;
			string endMissionString = missionEndDropdown.options[missionEndDropdown.value].text;
			foreach (MissionDefinitionInfo missionDefinitionInfo in missionsEnum)
			{
				if (!foundStart && startMissionString.Equals(missionDefinitionInfo.id))
				{
					foundStart = true;
				}
				
				if(foundStart)
				{
					// Skipping repeats keeps resultsDict.Add from meeting a duplicate key.
					if (!missionsList.Contains(missionDefinitionInfo))
					{
						missionsList.Add(missionDefinitionInfo);
					}
					if (endMissionString.Equals(missionDefinitionInfo.id))
					{
						break;
					}
				}
			}
		}
	}
}
