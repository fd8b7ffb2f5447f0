using System.Collections.Generic;
using System.Linq;
using jalvabex.prirovex.monocle;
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
            return list.Cast<JsonData>().Select(d => (string)d[key]).ToList();
        }

        // The bootstrap's own SetupSignal has run by now; a second one (the tools' "Reimport") must end
        // with StartSignal, which the tool's views wait for.
        static void AssertSetupEndsWithStart(IInjectionBinder binder)
        {
            bool started = false;
            binder.GetInstance<StartSignal>().AddListener(() => started = true);
            binder.GetInstance<SetupSignal>().Dispatch();
            PlayerLoop.RunFrames(2);
            Assert.True(started, "StartSignal not dispatched after SetupSignal");
        }

        static void AssertCampaignsLoaded(IInjectionBinder binder)
        {
            JsonData defs = TestEnvironment.GameData("CampaignDefinitions.json");
            CampaignsService campaigns = binder.GetInstance<CampaignsService>();
            Assert.Equal(Ids(defs["campaigns"], "id"), campaigns.GetCampaigns().Select(c => c.id).ToList());
            foreach (JsonData mission in defs["missions"])
            {
                Assert.Equal((string)mission["sectorID"], campaigns.GetMissionInfo((string)mission["id"]).sectorID);
            }
        }

        [Fact]
        public void CampaignTool_loads_campaigns_and_cards_then_starts()
        {
            IInjectionBinder binder = TestEnvironment.Boot<CampaignToolBootstrap>();
            PlayerLoop.RunFrames(3);

            AssertCampaignsLoaded(binder);
            List<string> cards = Ids(TestEnvironment.GameData("CardDefinitions.json")["cardDefinitions"], "cardDefinitionID");
            Assert.All(cards, id => Assert.NotNull(binder.GetInstance<CardDefinitionService>().GetCardDefinition(id)));
            AssertSetupEndsWithStart(binder);
        }

        [Fact]
        public void IslandEditor_loads_island_rules_then_starts()
        {
            IInjectionBinder binder = TestEnvironment.Boot<IE_Bootstrap>();
            PlayerLoop.RunFrames(3);

            JsonData topologies = TestEnvironment.GameData("IslandPvPRules.json")["topologies"];
            IslandPvPRulesService rules = binder.GetInstance<IslandPvPRulesService>();
            Assert.Equal(Ids(topologies, "topologyID"),
                Enumerable.Range(0, rules.GetNumberOfIslandTopologies()).Select(i => rules.GetIslandTopologyDefinition(i).topologyID).ToList());
            string topology = (string)topologies[0]["topologyID"];
            Assert.Equal(Ids(topologies[0]["territoryDefinitions"], "territoryName"),
                rules.GetIslandTerritoryDefinitions(topology).Select(t => t.territoryName).ToList());
            AssertCampaignsLoaded(binder);
            AssertSetupEndsWithStart(binder);
        }

        [Fact]
        public void ScheduleTool_loads_events_then_starts()
        {
            IInjectionBinder binder = TestEnvironment.Boot<ST_Bootstrap>();
            PlayerLoop.RunFrames(3);

            Assert.Equal(Ids(TestEnvironment.GameData("EventDefinitions.json")["eventSchedule"], "eventID"),
                binder.GetInstance<EventDefinitionsService>().GetAllEvents().Select(e => e.eventID).ToList());
            AssertCampaignsLoaded(binder);
            AssertSetupEndsWithStart(binder);
        }
    }
}
