/*
 * Runs balance tests without a battle stage: Initialize gathers the cards that can fight and
 * builds one party per leader card, BeginCombat starts the log file, and Update then plays whole
 * battles through CombatManager until every party has fought its battles. Each battle uses a fresh
 * CombatManager whose states RunToEnd drives with random skill choices. Opponent squads and battle
 * seeds come from one System.Random seeded in Initialize, so the same seed and settings repeat the
 * same runs. Initialize must succeed before BeginCombat; Update does nothing until
 * simulationRunning is set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using jalvabex.prirovex.monocle.combat;

namespace jalvabex.prirovex.monocle.autocombat
{
	/// <summary>
	/// Batch balance runs without a battle stage. It forms one party per leader card (the leader
	/// and the cards that follow it in the catalogue), fights battlesPerParty battles for each
	/// against opponent squads drawn at random from the same cards, and writes every battle's
	/// outcome and each party's win rate to the log file. Battles run one after another with
	/// CombatManager, a batch each frame; the same seed gives the same runs.
	/// </summary>
	public class AutoCombatManager : MonoBehaviour
	{
		private CardDefinitionService cardDefinitionService;
		private CardRulesService cardRulesService;
		private EquipmentRulesService equipmentRulesService;
		private List<string> environmentTags;

		private int partySize;
		private int maxTurns;
		private int partyLevel;
		private int evoLevel;
		private int battlesPerParty;
		private int battlesPerFrame;
		private bool useCombatLogging;

		private System.Random random;
		private List<CardDefinitionInfo> cardPool = new List<CardDefinitionInfo>();
		private List<List<CardDefinitionInfo>> parties = new List<List<CardDefinitionInfo>>();

		private string logFilename = "AutoCombat.txt";
		private bool simulationRunning;
		private int partyIndex;
		private int battleIndex;
		private int partyWins;

		/// <summary>
		/// Returns false when there is nothing to run: no card definitions or card rules, or too
		/// few fighting cards (or no such leader) for two parties of partySize.
		/// </summary>
		public bool Initialize(long seed, int threadsPerProcessor, string leaderId, int partySize, int maxTurns, int partyLevel, int evoLevel, int battlesPerParty,
			CardDefinitionService cardDefinitionService, CardRulesService cardRulesService, EquipmentRulesService equipmentRulesService,
			List<string> environmentTags, bool onlyPlayable, bool useCombatLogging)
		{
			this.cardDefinitionService = cardDefinitionService;
			this.cardRulesService = cardRulesService;
			this.equipmentRulesService = equipmentRulesService;
			this.environmentTags = environmentTags;
			this.partySize = partySize;
			this.maxTurns = maxTurns;
			this.partyLevel = partyLevel;
			this.evoLevel = evoLevel;
			this.battlesPerParty = battlesPerParty;
			this.useCombatLogging = useCombatLogging;
			// Battles run one after another; the thread setting only sets how many run per frame.
			battlesPerFrame = Mathf.Max(1, threadsPerProcessor * Environment.ProcessorCount);
			// Folds the 64-bit seed into the 32-bit seed that System.Random takes, so both halves
			// of the seed count.
			random = new System.Random((int)(seed ^ (seed >> 32)));

			// Cleared first, so calling Initialize again does not keep the cards or parties of an
			// earlier call.
			cardPool.Clear();
			parties.Clear();

			if (cardDefinitionService == null || cardRulesService == null || partySize < 1 || battlesPerParty < 1)
			{
				return false;
			}

			IList<CardDefinitionInfo> definitions = onlyPlayable ? cardDefinitionService.GetCardDefinitions() : cardDefinitionService.GetCardDefinitionsIncludingNonPlayable();
			foreach (CardDefinitionInfo cdi in definitions)
			{
				// Only cards with a basic skill can fight.
				if (cdi.skillsList.Exists(sdi => Skill.SkillTypes.Basic.ToString().Equals(sdi.skillType)))
				{
					cdi.Initialize();
					cardPool.Add(cdi);
				}
			}

			if (cardPool.Count < partySize)
			{
				return false;
			}

			for (int i = 0; i < cardPool.Count; i++)
			{
				// An empty leaderId lets every card in the pool lead a party; otherwise only the
				// matching card does, and no match leaves no parties, so Initialize returns false.
				if (!string.IsNullOrEmpty(leaderId) && !leaderId.Equals(cardPool[i].cardDefinitionID))
				{
					continue;
				}

				List<CardDefinitionInfo> party = new List<CardDefinitionInfo>();
				for (int j = 0; j < partySize; j++)
				{
					// The leader and the cards after it in the pool, wrapping at the end: with 5
					// cards and partySize 3, the card at index 4 leads cards 4, 0 and 1.
					party.Add(cardPool[(i + j) % cardPool.Count]);
				}
				parties.Add(party);
			}

			Debug.LogFormat("[{0}] {1} parties of {2} from {3} cards, {4} battles each.", GetType().Name, parties.Count, partySize, cardPool.Count, battlesPerParty);
			return parties.Count > 0;
		}

		public void SetLogFilename(string filename)
		{
			logFilename = filename;
		}

		public void BeginCombat()
		{
			if (parties.Count == 0)
			{
				return;
			}

			partyIndex = 0;
			battleIndex = 0;
			partyWins = 0;
			simulationRunning = true;

			// WriteAllText replaces any earlier file with the header; every later line is
			// appended.
			File.WriteAllText(logFilename, partySize + "v" + partySize + " level " + partyLevel + " evo " + evoLevel + ", " +
				battlesPerParty + " battles per party, max turns " + maxTurns + "\n");
		}

		public bool IsSimulationRunning()
		{
			return simulationRunning;
		}

		void Update()
		{
			// Checking simulationRunning here stops the frame's batch as soon as the last party's
			// last battle ends.
			for (int i = 0; i < battlesPerFrame && simulationRunning; i++)
			{
				RunNextBattle();
			}
		}

		private void RunNextBattle()
		{
			List<CardDefinitionInfo> party = parties[partyIndex];
			List<CardDefinitionInfo> opponents = DrawOpponents();
			// Drawn after the opponents, from the same sequence; changing this order changes every
			// later squad and seed of the run.
			int battleSeed = random.Next();

			GameObject combatManagerObj = new GameObject("CombatManager");
			combatManagerObj.transform.SetParent(transform);
			CombatManager combatManager = combatManagerObj.AddComponent<CombatManager>();
			combatManager.Initialize(cardRulesService, cardDefinitionService, maxTurns, battleSeed, useCombatLogging);
			// With no time service, the results log takes its time stamps from the system UTC
			// clock.
			combatManager.InitializeCombatResultsLogData(null, null, null, null);
			combatManager.Reset();

			AddSquad(combatManager, CombatCardState.CardOwnerTypes.Player, party);
			AddSquad(combatManager, CombatCardState.CardOwnerTypes.Enemy, opponents);

			// Both sides get the same environment tags.
			if (environmentTags != null && environmentTags.Count > 0)
			{
				combatManager.ApplyEnvironmentSkills(CombatCardState.CardOwnerTypes.Player, environmentTags);
				combatManager.ApplyEnvironmentSkills(CombatCardState.CardOwnerTypes.Enemy, environmentTags);
			}

			// The empty list disables no card's skills, so both sides' leader and always-on unique
			// skills apply.
			combatManager.BeginCombat(new List<string>());
			RunToEnd(combatManager);

			// A battle cut off by the turn limit counts as a loss, since the enemy side still has
			// someone alive on the field.
			bool playerWins = combatManager.DidPlayerWin();
			int stars = combatManager.GetNumberOfPlayerStars();
			combatManager.EndCombat(0);

			if (playerWins)
			{
				partyWins++;
			}

			File.AppendAllText(logFilename, "Party " + (partyIndex + 1) + " battle " + (battleIndex + 1) + " seed " + battleSeed + ": " +
				SquadString(party) + " vs " + SquadString(opponents) + " -> " + (playerWins ? "WIN " + stars + " stars" : "LOSS") + "\n");

			if (useCombatLogging)
			{
				// The folder is named from logFilename without its directory or extension, e.g.
				// AutoCombat_Battles/Party1_Battle3.txt for the default name;
				// OutputCombatLogsToFile creates it when needed.
				combatManager.OutputCombatLogsToFile(Path.GetFileNameWithoutExtension(logFilename) + "_Battles/Party" + (partyIndex + 1) + "_Battle" + (battleIndex + 1) + ".txt");
			}

			Destroy(combatManagerObj);

			battleIndex++;
			if (battleIndex >= battlesPerParty)
			{
				File.AppendAllText(logFilename, "Party " + (partyIndex + 1) + " " + SquadString(party) + ": " + partyWins + "/" + battlesPerParty + " wins (" +
					(partyWins * 100 / battlesPerParty) + "%)\n");

				battleIndex = 0;
				partyWins = 0;
				partyIndex++;
				if (partyIndex >= parties.Count)
				{
					simulationRunning = false;
				}
			}
		}

		/// <summary>
		/// partySize different cards, drawn from the seeded sequence.
		/// </summary>
		private List<CardDefinitionInfo> DrawOpponents()
		{
			// A copy, so removing drawn cards leaves cardPool whole; opponents never repeat a card
			// among themselves but may share cards with the party. Since Initialize requires at
			// least partySize cards, remaining is never empty when drawn from.
			List<CardDefinitionInfo> remaining = new List<CardDefinitionInfo>(cardPool);
			List<CardDefinitionInfo> opponents = new List<CardDefinitionInfo>();
			for (int i = 0; i < partySize; i++)
			{
				int index = random.Next(remaining.Count);
				opponents.Add(remaining[index]);
				remaining.RemoveAt(index);
			}
			return opponents;
		}

		/// <summary>
		/// As in the game, the first card of a squad of two or more is its tag combatant and
		/// leader.
		/// </summary>
		private void AddSquad(CombatManager combatManager, CombatCardState.CardOwnerTypes owner, List<CardDefinitionInfo> squad)
		{
			for (int i = 0; i < squad.Count; i++)
			{
				CardDefinitionInfo cdi = squad[i];

				int equipmentLevel = 1;
				Dictionary<SkillAction.Stats, float> boosts = new Dictionary<SkillAction.Stats, float>();
				if (equipmentRulesService != null)
				{
					// Without equipment rules, cards fight at equipment level 1 with no boosts.
					equipmentLevel = equipmentRulesService.GetMaxAllowedEquipmentLevelForCharLevel(partyLevel, cdi.equipmentProgressionDefID);
					boosts = equipmentRulesService.GetMaximumBoostsForCharacterLevel(cdi.equipmentProgressionDefID, partyLevel);
				}

				CardStateInfo csi = new CardStateInfo();
				// The evolution level never drops below the card's first one: firstEvoLevel 2 with
				// evoLevel 1 gives 2.
				csi.Populate(cdi, cardRulesService.GetXPForLevel(partyLevel), partyLevel, Mathf.Max(cdi.firstEvoLevel, evoLevel), equipmentLevel, boosts, string.Empty, null);

				combatManager.AddCombatant(owner, csi, true, i == 0 && squad.Count > 1, false);
			}
		}

		/// <summary>
		/// Drives the combat states to the end of the battle, every combatant choosing at random.
		/// </summary>
		private static void RunToEnd(CombatManager combatManager)
		{
			// Ends when a side has nobody alive on the field or, with maxTurns above zero, a
			// combatant has taken maxTurns turns.
			while (!combatManager.IsBattleFinished())
			{
				switch (combatManager.GetActiveCombatantState())
				{
					case CombatManager.ActiveCombatantStates.NoActiveCombatant:
						// With nobody's turn meter full, one tick of time passes and the loop asks
						// again.
						if (combatManager.PickActiveCombatant() == null)
						{
							combatManager.IterateTime();
						}
						else
						{
							combatManager.NextActiveCombatantState();
						}
						break;
					case CombatManager.ActiveCombatantStates.ProcessOngoingEffects:
						if (combatManager.ProcessOngoingEffectForActiveCombatant())
						{
							combatManager.NextActiveCombatantState();
						}
						else
						{
							// A stunned or killed combatant skips straight to ProcessSkillAction,
							// so skills its effects queued still resolve.
							combatManager.NextActiveCombatantStateForStun();
						}
						break;
					case CombatManager.ActiveCombatantStates.UseSkill:
						// Resolving at once leaves the queue empty before ProcessSkillAction is
						// reached.
						combatManager.ActiveCombatantUseRandomSkill(true);
						combatManager.NextActiveCombatantState();
						break;
					case CombatManager.ActiveCombatantStates.DecrementOngoingEffectsDuration:
						combatManager.ClearExpiredOngoingEffectsForActiveCombatant();
						combatManager.NextActiveCombatantState();
						break;
					default:
						// The selection and end-of-turn states need no choice and only move on;
						// leaving EndActiveCombatantTurn spends the turn meter.
						combatManager.NextActiveCombatantState();
						break;
				}
			}
		}

		private static string SquadString(List<CardDefinitionInfo> squad)
		{
			StringBuilder sb = new StringBuilder("[");
			for (int i = 0; i < squad.Count; i++)
			{
				// Gives card IDs joined by commas, e.g. [a,b,c].
				sb.Append(i > 0 ? "," : "").Append(squad[i].cardDefinitionID);
			}
			return sb.Append("]").ToString();
		}
	}
}
