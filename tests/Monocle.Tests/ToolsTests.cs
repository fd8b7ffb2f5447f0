/*
 * Boots the campaign tool, island editor and schedule tool bootstraps through TestEnvironment,
 * runs three frames, and compares their services' contents against the GameData JSON read with
 * TestEnvironment.GameData. The shared helpers check that campaigns are loaded and that a further
 * SetupSignal ends with StartSignal. The export test edits the campaigns model, exports with loot
 * tables, and checks the rewritten definitions, the re-imported model and the loot report CSV,
 * then restores the definitions file. A sandbox test waits for the camera locator's animation to
 * reach its end state.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using jalvabex.prirovex.monocle;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.monocle.tools;
using jalvabex.prirovex.sharedcomponents.core;
using LitJson;
using strange.extensions.injector.api;
using UnityEngine;
using Xunit;

namespace Monocle.Tests
{
    /// <summary>The campaign tool, the island editor and the schedule tool: their setup command reads GameData/.</summary>
    public class ToolsTests : UnityTest
    {
        static List<string> Ids(JsonData list, string key)
        {
            // Returns the string under key from each element of a JSON array, in array order, so
            // the list comparisons below check order as well as content.
            return list.Cast<JsonData>().Select(d => (string)d[key]).ToList();
        }

        // The bootstrap's own SetupSignal has run by now; a second one (the tools' "Reimport") must end
        // with StartSignal, which the tool's views wait for.
        static void AssertSetupEndsWithStart(IInjectionBinder binder)
        {
            bool started = false;
            // The listener is added before the dispatch, so a StartSignal sent during the dispatch
            // itself is still seen.
            binder.GetInstance<StartSignal>().AddListener(() => started = true);
            binder.GetInstance<SetupSignal>().Dispatch();
            // Two frames allow for a StartSignal that is sent from a later update.
            PlayerLoop.RunFrames(2);
            Assert.True(started, "StartSignal not dispatched after SetupSignal");
        }

        static void AssertCampaignsLoaded(IInjectionBinder binder)
        {
            JsonData defs = TestEnvironment.GameData("CampaignDefinitions.json");
            CampaignsService campaigns = binder.GetInstance<CampaignsService>();
            // Campaign ids must match the JSON in the same order.
            Assert.Equal(Ids(defs["campaigns"], "id"), campaigns.GetCampaigns().Select(c => c.id).ToList());
            foreach (JsonData mission in defs["missions"])
            {
                // Every mission in the JSON must resolve to the sector it names.
                Assert.Equal((string)mission["sectorID"], campaigns.GetMissionInfo((string)mission["id"]).sectorID);
            }
        }

        [Fact]
        public void Sandbox_scene_moves_its_camera_from_the_start_locator_to_the_end()
        {
            Program.LoadScene("SandboxScene");
            var locator = Object.FindObjectOfType<jalvabex.prirovex.monoclesandbox.CameraLocatorOrg>();
            PlayerLoop.RunFrames(2);
            // The position after two frames is taken as the start; it must lie within 0.5 of the
            // start locator.
            Vector3 start = locator.battleSetCamera.transform.position;

            // Polls, bounded by 5, until the locator reports SetEnd.
            Assert.True(PlayerLoop.RunUntil(() => locator.cameraState == jalvabex.prirovex.monoclesandbox.CameraLocatorOrg.CameraLocatorState.SetEnd, 5), "the camera's animation did not end");
            Assert.True(Vector3.Distance(start, locator.startLocator.position) < 0.5f);
            Assert.Equal(locator.endLocator.position, locator.battleSetCamera.transform.position);
            // Ensures the start and end differ, so the equality above shows real movement.
            Assert.NotEqual(start, locator.endLocator.position);
        }

        [Fact]
        public void CampaignTool_loads_campaigns_and_cards_then_starts()
        {
            IInjectionBinder binder = TestEnvironment.Boot<CampaignToolBootstrap>();
            PlayerLoop.RunFrames(3);

            AssertCampaignsLoaded(binder);
            List<string> cards = Ids(TestEnvironment.GameData("CardDefinitions.json")["cardDefinitions"], "cardDefinitionID");
            // Every card id in CardDefinitions.json must resolve to a definition.
            Assert.All(cards, id => Assert.NotNull(binder.GetInstance<CardDefinitionService>().GetCardDefinition(id)));
            AssertSetupEndsWithStart(binder);
        }

        [Fact]
        public void CampaignTool_export_rewrites_the_definitions_writes_loot_reports_and_reimports()
        {
            IInjectionBinder binder = TestEnvironment.Boot<CampaignToolBootstrap>();
            PlayerLoop.RunFrames(3);
            CampaignsService campaigns = binder.GetInstance<CampaignsService>();
            // Keeps the model from before the export; the re-import must replace it.
            CampaignsModel edited = campaigns.campaignsModel;
            CampaignDefinitionInfo campaign = campaigns.GetCampaigns().First();
            SectorDefinitionInfo sector = campaigns.GetSectors(campaign.id).First();
            // A mission added as CT_EditCampaignView.AddNewMission adds it, with one sure reward of 7 Gold.
            var added = new MissionDefinitionInfo { id = sector.id + "m" + (campaigns.GetMissions(sector.id).Count() + 1), sectorID = sector.id, missionSetPiece = "nostromo1" };
            added.rewardsLootTable = new LootTableInfo { entries = new List<List<LootTableEntryInfo>> { new List<LootTableEntryInfo> { new LootTableEntryInfo { itemName = "Gold", itemQuantity = 7, weight = 1 } } } };
            edited.missions.Add(added);
            string reports = Path.Combine(TestEnvironment.Root, "Tools", "CampaignReports");
            string file = Path.Combine(TestEnvironment.Root, "GameData", "CampaignDefinitions.json"), before = File.ReadAllText(file);
            bool exported = false;

            // As CT_ExportView.OnExportWithLootTableButton: its callback re-dispatches SetupSignal (re-import).
            binder.GetInstance<CT_ExportCampaignJsonSignal<CT_ExportCampaignJsonParams>>().Dispatch(new CT_ExportCampaignJsonParams
            {
                exportLootTables = true,
                callback = () => { exported = true; binder.GetInstance<SetupSignal>().Dispatch(); },
            });
            // Two frames let the export and the re-import run.
            PlayerLoop.RunFrames(2);

            Assert.True(exported, "export callback not called");
            JsonData written = TestEnvironment.GameData("CampaignDefinitions.json");
            Assert.Contains(added.id, Ids(written["missions"], "id"));
            Assert.NotSame(edited, campaigns.campaignsModel);
            Assert.Equal(sector.id, campaigns.GetMissionInfo(added.id).sectorID);
            // The re-imported mission keeps its single Gold reward of 7.
            Assert.Equal(7, campaigns.GetMissionInfo(added.id).GetPotentialItemRewardQty("Gold"));

            // Exactly one loot report for this campaign must exist in Tools/CampaignReports.
            string report = Directory.GetFiles(reports, "LootReport_" + campaign.id + "_*.csv").Single();
            List<string[]> rows = File.ReadAllLines(report).Select(l => l.Split(',')).ToList();
            string[] gold = rows.Single(r => r[0] == "Gold");
            List<MissionDefinitionInfo> missions = campaigns.GetAllMissions(campaign.id).ToList();
            // The Gold row's second cell holds the total Gold across the campaign's missions, and
            // its third cell holds the number of missions that can give Gold.
            Assert.Equal(missions.Sum(m => m.GetPotentialItemRewardQty("Gold")).ToString(), gold[1]);
            Assert.Equal(missions.Count(m => m.GetPotentialItemRewardQty("Gold") > 0).ToString(), gold[2]);
            int column = System.Array.IndexOf(rows[0], added.id + " qty");
            // The three cells starting at the added mission's "qty" column must read 7, 1, 7,
            // matching its one entry of 7 Gold at weight 1.
            Assert.Equal(new[] { "7", "1", "7" }, gold.Skip(column).Take(3));
            // Runs only once every assertion has passed.
            File.WriteAllText(file, before);   // the other tests' campaigns stay as GameData holds them
        }

        [Fact]
        public void IslandEditor_loads_island_rules_then_starts()
        {
            IInjectionBinder binder = TestEnvironment.Boot<IE_Bootstrap>();
            PlayerLoop.RunFrames(3);

            JsonData topologies = TestEnvironment.GameData("IslandPvPRules.json")["topologies"];
            IslandPvPRulesService rules = binder.GetInstance<IslandPvPRulesService>();
            // Topologies are read by index from 0 to the count, and their ids must match the JSON
            // order.
            Assert.Equal(Ids(topologies, "topologyID"),
                Enumerable.Range(0, rules.GetNumberOfIslandTopologies()).Select(i => rules.GetIslandTopologyDefinition(i).topologyID).ToList());
            string topology = (string)topologies[0]["topologyID"];
            // Territory names of the first topology must match the JSON in order.
            Assert.Equal(Ids(topologies[0]["territoryDefinitions"], "territoryName"),
                rules.GetIslandTerritoryDefinitions(topology).Select(t => t.territoryName).ToList());
            // The island editor also loads the campaign definitions.
            AssertCampaignsLoaded(binder);
            AssertSetupEndsWithStart(binder);
        }

        [Fact]
        public void ScheduleTool_loads_events_then_starts()
        {
            IInjectionBinder binder = TestEnvironment.Boot<ST_Bootstrap>();
            PlayerLoop.RunFrames(3);

            // Events must come back in the same order as eventSchedule.
            Assert.Equal(Ids(TestEnvironment.GameData("EventDefinitions.json")["eventSchedule"], "eventID"),
                binder.GetInstance<EventDefinitionsService>().GetAllEvents().Select(e => e.eventID).ToList());
            AssertCampaignsLoaded(binder);
            AssertSetupEndsWithStart(binder);
        }
    }
}
