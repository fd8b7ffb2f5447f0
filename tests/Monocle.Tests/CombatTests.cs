/*
 * Runs headless battles through CombatManager with the card, card-rule and equipment services
 * taken from an injection binder, and runs the batch auto-combat runner in a scratch directory.
 * NewBattle builds and begins a four-card battle, RunToEnd drives the manager's active-combatant
 * state machine until the battle is finished, and Fight ends the battle and turns its results log
 * into JSON with every time value zeroed, so two runs can be compared as strings. The auto-combat
 * test copies its data files into a new directory and makes that the working directory for the
 * run. It then checks the written log line by line against the counts in AutoCombatParams.json.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using jalvabex.prirovex.monocle;
using jalvabex.prirovex.monocle.autocombat;
using jalvabex.prirovex.monocle.combat;
using jalvabex.prirovex.monocle.tools;
using LitJson;
using strange.extensions.injector.api;
using UnityEngine;
using Xunit;
using Owner = jalvabex.prirovex.monocle.combat.CombatCardState.CardOwnerTypes;
using States = jalvabex.prirovex.monocle.combat.CombatManager.ActiveCombatantStates;

namespace Monocle.Tests
{
    /// <summary>Headless battles through CombatManager, with the services the campaign tool loads from GameData/.</summary>
    public class CombatTests : UnityTest
    {
        /// <summary>
        /// Binder from booting CampaignToolBootstrap; NewBattle takes every service it needs from
        /// it, so battles use the game data that bootstrap loaded.
        /// </summary>
        readonly IInjectionBinder binder;

        public CombatTests()
        {
            // xUnit creates a new instance of the class for every test, so each fact boots its own
            // environment.
            binder = TestEnvironment.Boot<CampaignToolBootstrap>();
        }

        // Two squads of two level-5 cards from CardDefinitions.json; the first card of each squad is its tag combatant.
        CombatManager NewBattle(long seed, int maxTurns)
        {
            CardDefinitionService cards = binder.GetInstance<CardDefinitionService>();
            CardRulesService cardRules = binder.GetInstance<CardRulesService>();
            EquipmentRulesService equipmentRules = binder.GetInstance<EquipmentRulesService>();
            // CombatManager is a component, so it is added to a new GameObject rather than
            // constructed.
            CombatManager combat = new GameObject("CombatManager").AddComponent<CombatManager>();
            // maxTurns caps the battle and seed drives its randomness; the first fact relies on
            // equal seeds giving equal battles.
            combat.Initialize(cardRules, cards, maxTurns, seed, false);
            // Opens the results log for mission c1s1m1, which Fight and ResultsLog read back after
            // the battle.
            combat.InitializeCombatResultsLogData(null, null, null, "c1s1m1");
            combat.Reset();
            // The first four definitions fill both squads; with fewer than four, the enemy side
            // would be short.
            List<CardDefinitionInfo> pool = cards.GetCardDefinitions().Take(4).ToList();
            for (int i = 0; i < pool.Count; i++)
            {
                CardStateInfo csi = new CardStateInfo();
                // Each card is set to level 5 with the XP the card rules give for that level, its
                // first evolution level, and the boosts GetAllBoostsFromPreviousEquipmentLevels
                // returns for level 1 of its equipment progression.
                csi.Populate(pool[i], cardRules.GetXPForLevel(5), 5, pool[i].firstEvoLevel, 1,
                    equipmentRules.GetAllBoostsFromPreviousEquipmentLevels(pool[i].equipmentProgressionDefID, 1), string.Empty, null);
                // Index 0 and 1 go to the player and 2 and 3 to the enemy; i % 2 == 0 marks index
                // 0 and index 2 as the two tag combatants.
                combat.AddCombatant(i < 2 ? Owner.Player : Owner.Enemy, csi, true, i % 2 == 0, false);
            }
            combat.BeginCombat(new List<string>());
            return combat;
        }

        // The campaign walker's loop: every combatant picks a random skill.
        static void RunToEnd(CombatManager combat)
        {
            // Each pass handles one state; the step counter makes a battle that never finishes
            // fail instead of hanging.
            for (int steps = 0; !combat.IsBattleFinished(); steps++)
            {
                Assert.True(steps < 100000, "battle does not end");
                switch (combat.GetActiveCombatantState())
                {
                    case States.NoActiveCombatant:
                        // A null pick means no combatant is ready yet, so time is advanced;
                        // otherwise the picked combatant moves on to its next state.
                        if (combat.PickActiveCombatant() == null) combat.IterateTime(); else combat.NextActiveCombatantState();
                        break;
                    case States.ProcessOngoingEffects:
                        // A false result from the ongoing effects takes the stun transition
                        // instead of the normal one.
                        if (combat.ProcessOngoingEffectForActiveCombatant()) combat.NextActiveCombatantState(); else combat.NextActiveCombatantStateForStun();
                        break;
                    case States.UseSkill:
                        // The chosen combatant uses a random skill, as the campaign walker's loop
                        // does.
                        combat.ActiveCombatantUseRandomSkill(true);
                        combat.NextActiveCombatantState();
                        break;
                    case States.DecrementOngoingEffectsDuration:
                        combat.ClearExpiredOngoingEffectsForActiveCombatant();
                        combat.NextActiveCombatantState();
                        break;
                    // The remaining states need no action here and are only advanced.
                    default:
                        combat.NextActiveCombatantState();
                        break;
                }
            }
        }

        // The results log sent with battles/end, without its wall-clock times.
        static string ResultsLog(CombatManager combat)
        {
            CombatResultsLogInfo log = combat.GetCombatResultsLogInfo();
            // Timestamps and elapsed time come from the wall clock; zeroing them leaves only
            // seed-driven content, so equal seeds give equal JSON.
            log.combatActionLogStartInfo.timeStamp = 0;
            log.actionLog.ForEach(a => a.timeStamp = 0);
            log.combatResultsLogEndInfo.timeStamp = 0;
            log.combatResultsLogEndInfo.totalElapsedTime = 0;
            return JsonMapper.ToJson(log);
        }

        string Fight(long seed)
        {
            CombatManager combat = NewBattle(seed, 100);
            RunToEnd(combat);
            bool won = combat.DidPlayerWin();
            // DidPlayerWin is read before EndCombat, so the next assertion compares the manager's
            // verdict with what EndCombat wrote into the log.
            combat.EndCombat(0);
            CombatResultsLogInfo log = combat.GetCombatResultsLogInfo();
            Assert.Equal(won, log.combatResultsLogEndInfo.didPlayerWin);
            // Every finished battle must log at least one skill use and some damage.
            Assert.Contains(log.actionLog, a => a.actionInfoType == CombatResultsLogActionType.SkillUsed);
            Assert.True(log.combatResultsLogEndInfo.totalDamage > 0);
            return ResultsLog(combat);
        }

        [Fact]
        public void Battle_runs_to_its_end_and_the_same_seed_gives_the_same_results_log()
        {
            string first = Fight(12345);
            // Replaying seed 12345 must reproduce the log exactly, while seed 54321 must give a
            // different one.
            Assert.Equal(first, Fight(12345));
            Assert.NotEqual(first, Fight(54321));
        }

        [Fact]
        public void Outcome_rules_turn_limit_is_a_loss_and_each_fallen_player_card_costs_a_star()
        {
            // With maxTurns 1 the battle stops on its turn limit while both sides still have cards
            // standing.
            CombatManager timedOut = NewBattle(7, 1);
            RunToEnd(timedOut);
            // A side is standing when any of its cards other than its tag combatant is alive; the
            // cards are looked up among the children of the manager's GameObject.
            Func<Owner, bool> standing = owner => timedOut.GetComponentsInChildren<CombatCardState>()
                .Any(c => c.cardOwner == owner && c != timedOut.GetTaggedCombatant(owner) && c.IsAlive());
            Assert.True(standing(Owner.Player) && standing(Owner.Enemy), "the battle did not end on its turn limit");
            Assert.False(timedOut.DidPlayerWin());
            // A battle lost on the turn limit gives no stars.
            Assert.Equal(0, timedOut.GetNumberOfPlayerStars());

            CombatManager flawless = NewBattle(7, 100);
            // With no player card fallen, a debug win gives all 3 stars.
            flawless.DebugWinBattle();
            Assert.True(flawless.IsBattleFinished());
            Assert.Equal(3, flawless.GetNumberOfPlayerStars());

            CombatManager oneDown = NewBattle(7, 100);
            // Killing the player's tag card before the debug win leaves 3 − 1 = 2 stars.
            oneDown.GetTaggedCombatant(Owner.Player).health = 0;
            oneDown.DebugWinBattle();
            Assert.True(oneDown.DidPlayerWin());
            Assert.Equal(2, oneDown.GetNumberOfPlayerStars());
        }
    }

    /// <summary>The batch runner (LaunchAutoCombat): reads its files from the working directory, logs every battle, quits.</summary>
    public class AutoCombatTests : UnityTest
    {
        [Fact]
        public void Batch_logs_one_outcome_per_battle_and_quits()
        {
            // A new GUID-named directory under the test root keeps every run's files and log
            // apart.
            string dir = Path.Combine(TestEnvironment.Root, "autocombat-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // The runner reads these four files from its working directory.
            foreach (string file in new[] { "AutoCombatParams.json", "CardDefinitions.json", "CardRules.json", "EquipmentRules.json" })
                File.Copy(Path.Combine(TestEnvironment.Root, "GameData", file), Path.Combine(dir, file));
            JsonData config = TestEnvironment.GameData("AutoCombatParams.json");
            // The working directory is process-wide, so the old one is saved and put back in the
            // finally block even when the run fails.
            string previous = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(dir);
            try
            {
                // As the scene holds it: the manager linked on the same object before Awake.
                GameObject go = new GameObject("LaunchAutoCombat");
                // Kept inactive so Awake does not run before the private autoCombatManager field
                // is set.
                go.SetActive(false);
                LaunchAutoCombat launcher = go.AddComponent<LaunchAutoCombat>();
                typeof(LaunchAutoCombat).GetField("autoCombatManager", BindingFlags.Instance | BindingFlags.NonPublic)
                    .SetValue(launcher, go.AddComponent<AutoCombatManager>());
                // Activating the object runs Awake with the manager linked.
                go.SetActive(true);
                // The runner ends by requesting Application.Quit, which the player loop records;
                // the loop is run with a limit of 20.
                Assert.True(PlayerLoop.RunUntil(() => PlayerLoop.quitRequested, 20), "Application.Quit not called");
            }
            finally
            {
                Directory.SetCurrentDirectory(previous);
            }

            // The log file name follows the config, e.g. partySize 3 and partyLevel 10 give
            // 3v3_Lvl10_*.txt, and Single requires exactly one such file.
            string log = Directory.GetFiles(dir, config["partySize"] + "v" + config["partySize"] + "_Lvl" + config["partyLevel"] + "_*.txt").Single();
            string[] lines = File.ReadAllLines(log);
            int battles = (int)config["battlesPerParty"];
            // Each party's summary line reads "Party N [...]: W/B wins", with B being
            // battlesPerParty; group 1 is the party number and group 2 the wins.
            MatchCollection parties = Regex.Matches(File.ReadAllText(log), @"^Party (\d+) \[.*\]: (\d+)/" + battles + " wins", RegexOptions.Multiline);
            Assert.NotEmpty(parties);
            foreach (Match party in parties)
            {
                // The lines for one party's battles all start with "Party N battle ".
                string[] outcomes = lines.Where(l => l.StartsWith("Party " + party.Groups[1].Value + " battle ")).ToArray();
                Assert.Equal(battles, outcomes.Length);
                // Every battle ends with a win of 1 to 3 stars or a loss.
                Assert.All(outcomes, l => Assert.Matches(@"-> (WIN [1-3] stars|LOSS)$", l));
                // The wins in the summary must match the WIN lines counted for that party.
                Assert.Equal(int.Parse(party.Groups[2].Value), outcomes.Count(l => l.Contains("-> WIN")));
            }
        }
    }
}
