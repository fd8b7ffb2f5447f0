/*
 * Drives the campaign, schedule and island editing tools end to end. Each test loads a tool's
 * scene, lets a few frames run, and then calls the views' button and value-changed handlers
 * directly instead of clicking them. Private view members are reached through Field. Results are
 * read back from the services in the scene's injection binder or from the JSON files the tools
 * export under TestEnvironment.Root. Each Boot call adds a log listener that fills the shared
 * exceptions list, and each test checks that list is empty. Tests that export put the overwritten
 * GameData file back, and the walker test restores PATH and the working directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using jalvabex.prirovex.monocle;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.monocle.tools;
using LitJson;
using strange.extensions.context.impl;
using strange.extensions.injector.api;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Monocle.Tests
{
    /// <summary>The tools' editing jobs, pressed through their views' handlers on the booted tool scene.</summary>
    public class ToolsEditTests : UnityTest
    {
        /// <summary>
        /// Exceptions Unity logged during the test, each stored as the message, a newline, then its
        /// stack trace.
        /// </summary>
        readonly List<string> exceptions = new List<string>();

        /// <summary>
        /// Needs the scene's root to be a ContextView whose context is an MVCSContext, or the casts
        /// throw. The returned binder hands out the same service instances the scene's views were
        /// given.
        /// </summary>
        IInjectionBinder Boot(string scene)
        {
            // Only LogType.Exception is captured, so errors and warnings logged under other types
            // do not fail a test. The handler is added on each Boot and never removed.
            Application.logMessageReceived += (message, stack, type) => { if (type == LogType.Exception) exceptions.Add(message + "\n" + stack); };
            Component root = Program.LoadScene(scene);
            PlayerLoop.RunFrames(3);
            return ((MVCSContext)((ContextView)root).context).injectionBinder;
        }

        [Fact]
        public void CampaignTool_adds_a_sector_two_missions_loot_and_requirements_and_renames_the_campaign()
        {
            IInjectionBinder binder = Boot("CampaignToolScene");
            CampaignsService campaigns = binder.GetInstance<CampaignsService>();
            CT_TopMenuView menu = UnityEngine.Object.FindObjectOfType<CT_TopMenuView>();
            menu.OnEditButton();
            CT_EditCampaignView edit = Field<CT_EditCampaignView>(menu, "editCampaignView");
            string campaign = campaigns.GetCampaigns().First().id;
            int sectors = campaigns.GetSectors(campaign).Count();

            // "Add New..." in the sector dropdown (which adds its first mission), then in the mission dropdown.
            Dropdown sectorDropdown = Field<Dropdown>(edit, "sectorSelectDropdown");
            // The sectors are listed first, so index `sectors` is the entry after them, "Add
            // New...". With 3 sectors, value 3 picks it.
            sectorDropdown.value = sectors;
            edit.OnSectorChanged(true);
            // The new id is the campaign id, "s", and the 1-based sector position: campaign "c1"
            // with 3 sectors gives "c1s4".
            string sector = campaign + "s" + (sectors + 1);
            // Single throws unless the new sector has exactly one cost entry, and that entry must
            // have quantity 10.
            Assert.Equal(10, campaigns.GetSectors(campaign).Single(s => s.id == sector).cost.Single().quantity);
            Dropdown missionDropdown = Field<Dropdown>(edit, "missionSelectDropdown");
            // Index 1 comes after the one mission the new sector was created with, so it is "Add
            // New..." and produces m2.
            missionDropdown.value = 1;
            edit.OnMissionChanged(true);
            Assert.Equal(new[] { sector + "m1", sector + "m2" }, campaigns.GetMissions(sector).Select(m => m.id));

            CT_MissionDetailsPanelOrg missionPanel = Field<CT_MissionDetailsPanelOrg>(edit, "missionDetailsPanelOrg");
            // Requirements are only checked for opening their panel. The loot edits below then go
            // to the current mission, m2.
            missionPanel.OnEditMissionRequirements();
            Assert.True(Field<CT_EditMissionRequirementsPanelOrg>(edit, "editMissionRequirementsPanelOrg").gameObject.activeSelf);
            missionPanel.OnEditMissionLoot();
            CT_EditMissionLootPanel loot = Field<CT_EditMissionLootPanel>(edit, "editMissionLootPanel");
            loot.OnAddLootGroupButton();
            loot.OnAddFirstTimeLootGroupButton();
            MissionDefinitionInfo mission = campaigns.GetMissionInfo(sector + "m2");
            // Single().Single() demands one loot group holding one entry, so each add button must
            // have added exactly one "None" entry.
            Assert.Equal("None", mission.rewardsLootTable.entries.Single().Single().itemName);
            Assert.Equal("None", mission.firstTimeRewardsLootTable.entries.Single().Single().itemName);

            // Renaming the campaign moves its sectors; editing a sector then keeps the new id.
            // Ids typed on the way, an empty one and one that another campaign holds, take nothing from it.
            CT_CampaignDetailsPanelOrg campaignPanel = Field<CT_CampaignDetailsPanelOrg>(edit, "campaignDetailsPanelOrg");
            // The campaign this one names as its next difficulty; its id serves as the clashing
            // id.
            CampaignDefinitionInfo other = campaigns.GetCampaign(campaigns.GetCampaign(campaign).nextDifficulty);
            int otherSectors = campaigns.GetSectors(other.id).Count();
            // The ids are set in order, each followed by the change handler, the way typing would
            // apply them. Only the last one, "renamed", should stick.
            foreach (string id in new[] { "", other.id, "renamed" })
            {
                Field<TMPro.TMP_InputField>(campaignPanel, "idInputField").text = id;
                campaignPanel.OnAnyValueChanged();
            }
            // Setting the clashing id must not have moved this campaign's sectors into the other
            // campaign.
            Assert.Equal(otherSectors, campaigns.GetSectors(other.id).Count());
            Assert.Equal(other.id, campaigns.GetCampaign("renamed").nextDifficulty);
            // Firing the sector panel's handler after the rename must store the sector under
            // "renamed". The count is the original sectors plus the one added above.
            Field<CT_SectorDetailsPanelOrg>(edit, "sectorDetailsPanelOrg").OnAnyValueChanged();
            Assert.Equal(sectors + 1, campaigns.GetSectors("renamed").Count());
            Assert.Empty(exceptions);
        }

        [Fact]
        public void CampaignTool_enemy_dropdown_jumps_to_the_card_of_the_typed_letter()
        {
            IInjectionBinder binder = Boot("CampaignToolScene");
            CT_TopMenuView menu = UnityEngine.Object.FindObjectOfType<CT_TopMenuView>();
            menu.OnEditButton();
            CT_EditCampaignView edit = Field<CT_EditCampaignView>(menu, "editCampaignView");
            Field<CT_MissionDetailsPanelOrg>(edit, "missionDetailsPanelOrg").OnEditMissionEnemies();
            // Two frames let the enemy panel's contents appear before FindObjectOfType searches
            // for a dropdown.
            PlayerLoop.RunFrames(2);

            CT_EnemyDropdown enemy = UnityEngine.Object.FindObjectOfType<CT_EnemyDropdown>();
            Dropdown dropdown = enemy.GetComponent<Dropdown>();
            // The pointer enters with null event data, and the key is pressed while it is over the
            // dropdown. One frame is then run so the key is handled.
            enemy.OnPointerEnter(null);
            Event.KeyDown('g');
            PlayerLoop.RunFrames(1);
            Assert.Equal("card_Golem", dropdown.options[dropdown.value].text);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void CampaignWalker_with_an_empty_starting_level_walks_from_level_1_and_opens_its_results()
        {
            // The machine's opener (xdg-open) is a script here that notes the file it is asked to open.
            string dir = Path.Combine(TestEnvironment.Root, "walker-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string opened = Path.Combine(dir, "opened.txt");
            // The script writes its first argument to opened.txt, so the file appearing means the
            // tool asked for the results to be opened.
            File.WriteAllText(Path.Combine(dir, "xdg-open"), "#!/bin/sh\necho \"$1\" > " + opened + "\n");
            // Owner read, write and execute; without execute the shell could not run the script.
            File.SetUnixFileMode(Path.Combine(dir, "xdg-open"), UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            string path = Environment.GetEnvironmentVariable("PATH"), cwd = Directory.GetCurrentDirectory();
            // Putting dir first on PATH makes this script win over any system xdg-open.
            Environment.SetEnvironmentVariable("PATH", dir + Path.PathSeparator + path);
            // The results file is read from dir below, so the working directory is switched to
            // dir.
            Directory.SetCurrentDirectory(dir);
            try
            {
                IInjectionBinder binder = Boot("CampaignToolScene");
                CT_TopMenuView menu = UnityEngine.Object.FindObjectOfType<CT_TopMenuView>();
                menu.OnWalkButton();
                CT_WalkCampaignView walk = Field<CT_WalkCampaignView>(menu, "walkCampaignView");
                // One walk per mission. The empty starting level is the case under test, and each
                // row must later report a level of at least 1.
                Field<InputField>(walk, "numTimesPerMissionInput").text = "1";
                Field<InputField>(walk, "startingLevelInput").text = "";
                string campaign = binder.GetInstance<CampaignsService>().GetCampaigns().First().id;
                Field<Dropdown>(walk, "missionEndDropdown").value = 1;   // the campaign's first two missions
                walk.OnStartWalking();
                // Runs the player loop until the opener has written its file, with 30 as
                // RunUntil's limit. A false result fails with the message.
                Assert.True(PlayerLoop.RunUntil(() => File.Exists(opened), 30), "results not opened");
                // Trim removes the newline that echo appends.
                string results = File.ReadAllText(opened).Trim();
                Assert.StartsWith("WalkerResults_", results);
                // The squad, then one row per mission walked with the level it was won at.
                List<string> rows = File.ReadAllLines(Path.Combine(dir, results)).ToList();
                // Rows after the header that starts with "MissionID" are the mission rows. Without
                // that header, FindIndex gives -1, Skip(0) keeps the squad rows, and the id
                // comparison fails.
                List<string> missions = rows.Skip(rows.FindIndex(r => r.StartsWith("MissionID")) + 1).ToList();
                Assert.Equal(binder.GetInstance<CampaignsService>().GetAllMissions(campaign).Take(2).Select(m => m.id), missions.Select(r => r.Split(',')[0]));
                // Column 2 holds the level each mission was won at.
                Assert.All(missions, r => Assert.True(int.Parse(r.Split(',')[2]) >= 1));
                Assert.Empty(exceptions);
            }
            finally
            {
                // This runs even when an assertion throws, so later tests see the usual PATH and
                // directory.
                Environment.SetEnvironmentVariable("PATH", path);
                Directory.SetCurrentDirectory(cwd);
            }
        }

        [Fact]
        public void ScheduleTool_edits_an_events_weekdays_and_exports_them()
        {
            IInjectionBinder binder = Boot("ScheduleToolScene");
            ST_MainView view = UnityEngine.Object.FindObjectOfType<ST_MainView>();
            ST_EventDetailsPanelOrg details = Field<ST_EventDetailsPanelOrg>(view, "eventDetailsPanelOrg");
            Toggle[] days = Field<Toggle[]>(details, "dayToggles");
            // Before any edit, the event is active on all seven days.
            Assert.All(days, d => Assert.True(d.isOn));

            // Monday and Sunday off, then export: the file holds the days left, and the tool reads it back.
            string file = Path.Combine(TestEnvironment.Root, "GameData", "EventDefinitions.json"), before = File.ReadAllText(file);
            // Toggle i exports as weekday i + 1. Turning off 0 and 6 removes 1 and 7, leaving 2
            // through 6.
            days[0].isOn = false;
            days[6].isOn = false;
            details.OnAnyValueChanged();
            view.OnExportButton();
            // Two frames let the export be written before the file is read.
            PlayerLoop.RunFrames(2);

            JsonData written = TestEnvironment.GameData("EventDefinitions.json")["eventSchedule"][0];
            Assert.Equal(new[] { 2, 3, 4, 5, 6 }, written["activeOnWeekdays"].Cast<JsonData>().Select(d => (int)d));
            Assert.Equal(new[] { 2, 3, 4, 5, 6 }, binder.GetInstance<EventDefinitionsService>().GetEventDefinition((string)written["eventID"]).activeOnWeekdays);
            Assert.Empty(exceptions);
            // This restore is reached only if every assertion above passed.
            File.WriteAllText(file, before);   // the event stays daily for the game's tests
        }

        [Fact]
        public void IslandEditor_paints_a_territory_walls_it_adds_a_tier_version_and_exports_the_rules()
        {
            IInjectionBinder binder = Boot("IslandEditorScene");
            IE_MainView view = UnityEngine.Object.FindObjectOfType<IE_MainView>();
            IE_TerritoryMap map = Field<IE_TerritoryMap>(view, "territoryMap");
            // Single throws if no hex, or more than one, has the given q and r.
            Func<int, int, PvPIslandHexOrg> hexAt = (q, r) => map.GetIslandHexList().Single(h => h.axialCoordinates.q == q && h.axialCoordinates.r == r);
            string file = Path.Combine(TestEnvironment.Root, "GameData", "IslandPvPRules.json"), before = File.ReadAllText(file);

            // Difficulty 2 painted at (1,1): a territory beside (1,0) and (0,1); then a wall to the one above it.
            view.OnChangeDifficultyToPaint(2);
            // In paint mode, selecting a hex gives it the chosen difficulty, here 2.
            hexAt(1, 1).OnHexSelected();
            view.OnChangeToWallEditMode();
            // Picks the wall buttons belonging to hex (1,1) and walls its top side. The export
            // must then list a single adjacent territory.
            map.GetComponentsInChildren<PvPIslandWallButtonsOrg>().Single(w => w.myHexOrg == hexAt(1, 1)).OnTopButton();

            // A new version of tier 1, editable, with 25 for its first difficulty's reward currency.
            view.OnEditTiersButton();
            // Index 1 creates version v2 of tier 1, placed after v1 in the export.
            Field<Dropdown>(view, "selectTierVersionDropdown").value = 1;
            view.OnTierVersionDropdownChanged();
            Field<InputField>(view, "rewardCurrencyInput").text = "25";
            // The handler stores the typed 25 in v2 only, while v1 keeps its 10.
            view.OnAnyValueChanged();
            view.OnExportButton();
            PlayerLoop.RunFrames(2);

            JsonData written = TestEnvironment.GameData("IslandPvPRules.json");
            // The file is restored before the assertions run, so a failing assertion still leaves
            // GameData's island unchanged.
            File.WriteAllText(file, before);   // the game's tests keep GameData's island
            JsonData painted = written["topologies"][0]["territoryDefinitions"].Cast<JsonData>().Single(t => (int)t["axialCoordinate"]["q"] == 1 && (int)t["axialCoordinate"]["r"] == 1);
            Assert.Equal(2, (int)painted["difficulty"]);
            Assert.Equal(new[] { "t_ruins" }, painted["adjacentTerritories"].Cast<JsonData>().Select(a => (string)a));
            JsonData versions = written["islandTiers"][0]["tierVersions"];
            Assert.Equal(new[] { "v1", "v2" }, versions.Cast<JsonData>().Select(v => (string)v["id"]));
            Assert.Equal(25, (int)versions[1]["difficultyDailyRewards"][0]["rewardCurrencyPerPeriod"]);
            Assert.Equal(10, (int)versions[0]["difficultyDailyRewards"][0]["rewardCurrencyPerPeriod"]);
            // Passes the first logged exception as the failure message.
            Assert.True(exceptions.Count == 0, exceptions.FirstOrDefault());
        }
    }
}
