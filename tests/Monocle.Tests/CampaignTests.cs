using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GameServer;
using jalvabex.prirovex.monocle;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using LitJson;
using UnityEngine;
using Xunit;

namespace Monocle.Tests
{
    /// <summary>Campaign missions from the main menu: browse, squad and borrow, start, end, resume, simulate, attempts, events.</summary>
    public class CampaignTests : UnityTest
    {

        // The player changed on the server (as by play elsewhere), then the client started again on the same account.
        static RunningGame Restart(RunningGame game, Action<Player> change)
        {
            // ServerPlayer takes a function that returns a value, so the change is wrapped to
            // return 0.
            game.ServerPlayer(p => { change(p); return 0; });
            // The engine reset drops the running client. From here on, only the returned game is
            // live, and the passed one must not be used.
            TestEnvironment.ResetEngine();
            return RunningGame.AtMainMenu();
        }

        static void Item(Player p, string name, int quantity, long? lastRecharge = null)
        {
            // Every stack of the item is replaced by one stack. For example, Item(p, "Energy", 2)
            // leaves exactly 2 Energy whatever was held before.
            p.inventory.RemoveAll(i => i.itemName == name);
            // lastRecharge is null unless given. Callers pass GameState.Now() or an earlier value
            // on the same scale.
            p.inventory.Add(new GameServer.InventoryItem { itemName = name, itemQuantity = quantity, lastRechargeTime = lastRecharge });
        }

        // The view of that type once it is shown.
        static T Shown<T>(RunningGame game) where T : UnityEngine.Object
        {
            // RunUntil waits up to 5 seconds. On timeout the message names the view type and lists
            // every exception the game logged.
            if (!game.RunUntil(() => game.View<T>() != null, 5)) throw new TimeoutException(typeof(T).Name + " not shown\n" + string.Join("\n", game.Exceptions));
            return game.View<T>();
        }

        static SectorItemOrg OpenCampaign(RunningGame game)
        {
            // Opening the campaign leads to its sector item, which tests use to reach the missions
            // and the battle button.
            Shown<MainMenuView>(game).OnShowCampaignButton();
            return Shown<SectorItemOrg>(game);
        }

        static EventMissionItemOrg OpenDailyEvent(RunningGame game)
        {
            Shown<MainMenuView>(game).OnShowDailyEventsButton();
            // Selects the first event item the game finds, so the tests rely on the daily event
            // being the one listed.
            Shown<EventItemOrg>(game).selectButton.onClick.Invoke();
            return Shown<EventMissionItemOrg>(game);
        }

        // The campaign's battle button on the selected mission, then the squad's battle button.
        static ReceivedRequest StartFirstMission(RunningGame game)
        {
            OpenCampaign(game).OnBattleButton();
            // Two frames let the squad selection view set itself up before its battle button is
            // pressed.
            PlayerLoop.RunFrames(2);
            ReceivedRequest start = game.Press(Shown<SquadSelectionView>(game).OnBattle, "POST", "battles/start");
            // If no start request came, the failure lists every path requested and every logged
            // exception.
            if (start == null) throw new TimeoutException("no battles/start\n" + string.Join("\n", game.Requests.Select(r => r.Path)) + string.Join("\n", game.Exceptions));
            return start;
        }

        // Presses, then answers the two-choice popup that the press asked for with its option 2 button.
        static void PressAndConfirm(RunningGame game, Action press)
        {
            // Records the info this press asked to show. The wait then requires the shown popup's
            // option 2 callback to be that info's, so an older popup still on screen is never
            // answered.
            Panel2ChoiceInfo asked = null;
            game.Get<ShowPopup2ChoiceSignal<Panel2ChoiceInfo>>().AddListener(i => asked = i);
            press();
            // Gives null until the ask has been seen, so the wait cannot pick up a popup shown
            // before the press.
            Func<Panel2ChoiceOrganizer> shown = () => asked == null ? null : game.View<Panel2ChoiceOrganizer>();
            if (!game.RunUntil(() => shown() != null && Field<Action>(shown(), "option2Callback") == asked.option2ButtonCallback, 5))
                throw new TimeoutException("popup not shown\n" + string.Join("\n", game.Exceptions));
            shown().OnOption2Button();
        }

        List<object> Popups(RunningGame game)
        {
            // The returned list keeps filling with every one- and two-choice popup asked for after
            // this call; its listeners are never removed here.
            List<object> shown = new List<object>();
            game.Get<ShowPopup1ChoiceSignal<Panel1ChoiceInfo>>().AddListener(i => shown.Add(i));
            game.Get<ShowPopup2ChoiceSignal<Panel2ChoiceInfo>>().AddListener(i => shown.Add(i));
            return shown;
        }

        [Fact]
        public void Campaign_view_shows_the_sector_missions_their_cost_and_prerequisites()
        {
            var game = RunningGame.AtMainMenu();
            // c1s1m1 is won with 3 stars on the server, and the restart makes the client load that
            // player.
            game = Restart(game, p => p.missions.Add(new MissionState { missionDefID = "c1s1m1", stars = 3 }));

            SectorItemOrg sector = OpenCampaign(game);

            // The last mission whose prerequisites are met is selected; the one after it is locked.
            Assert.Equal("c1s1m2", sector.selectedMissionId);
            // missionItemOrgs follow the sector's order: c1s1m1 won, the second available because
            // its prerequisite is met, the third locked.
            var items = Field<List<MissionItemOrg>>(sector, "missionItemOrgs");
            Assert.True(items[0].IsAvailable() && items[1].IsAvailable());
            Assert.False(items[2].IsAvailable());
            // The battle costs 6 energy, matching the drop from 30 to 24 in the start test below.
            Assert.Equal("6", Field<TMPro.TMP_Text>(sector, "battleButtonCost").text);
            Assert.True(sector.battleButton.interactable);
            Assert.Equal(3, game.Get<PlayerService>().GetMission("c1s1m1").stars);
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void Tapping_a_locked_mission_clears_the_selection_and_disables_battle()
        {
            // A returning player with no missions won, so the second mission's prerequisite is
            // unmet.
            var game = PlayerProgressTests.Returning(p => { });
            SectorItemOrg sector = OpenCampaign(game);
            var items = Field<List<MissionItemOrg>>(sector, "missionItemOrgs");
            Assert.False(items[1].IsAvailable());

            // Tapping a locked item clears the selection, disables battle and clears c1's last
            // visited mission, instead of selecting the item.
            items[1].OnItemButton();

            Assert.Null(sector.selectedMissionId);
            Assert.False(sector.battleButton.interactable);
            Assert.Null(game.Get<CampaignsService>().GetLastVisitedMissionId("c1"));
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void Selecting_a_mission_shows_its_enemies_and_rewards()
        {
            // c1s1m1 counts as won before, so its rewards are the repeat ones.
            var game = PlayerProgressTests.Returning(p => p.missions.Add(new MissionState { missionDefID = "c1s1m1", stars = 3 }));
            SectorItemOrg sector = OpenCampaign(game);
            // The quick lookup by mission id gives the same item the sector holds in its list.
            MissionItemOrg mission = Field<Dictionary<string, MissionItemOrg>>(sector, "missionItemOrgQuickRef")["c1s1m1"];

            sector.OnMissionSelectedButton(mission);

            var details = Field<MissionDetailsOrg>(sector, "missionDetailsOrg");
            // Only active children count, so inactive items left in a container are ignored.
            Func<string, Transform[]> shown = f => Field<Transform>(details, f).Cast<Transform>().Where(t => t.gameObject.activeSelf).ToArray();
            // Each enemy of its waves once; the rewards of a mission won before (no first-time gems): its shard, Gold, XP.
            Assert.Equal(mission.myMissionDefinitionInfo.enemiesPerWave.SelectMany(w => w).Select(e => e.cardDefinitionID).Distinct(),
                shown("enemiesItemsContainer").Select(t => t.GetComponent<CharacterCarouselItem>().cardDefinitionID));
            Transform[] rewards = shown("rewardsItemsContainer");
            Assert.Equal("card_Wolf", rewards[0].GetComponent<CharacterCarouselItem>().cardDefinitionID);
            Assert.Equal(new[] { "100", "20" }, rewards.Skip(1).Select(t => t.GetComponent<EquipmentThumbnailOrg>().badgeTxt.text));
            Assert.Equal("c1s1m1", sector.selectedMissionId);
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void Squad_selection_shows_the_last_squad_then_the_other_cards_in_the_party_slots()
        {
            List<string> last = null;
            // last is set inside the change, so it holds the squad the server stores: card 2, then
            // card 0.
            var game = PlayerProgressTests.Returning(p => p.priorSquads["c1"] = last = new List<string> { p.cards[2].cardID, p.cards[0].cardID });
            OpenCampaign(game).OnBattleButton();
            SquadSelectionView squad = Shown<SquadSelectionView>(game);
            PlayerLoop.RunFrames(2);

            var slots = Field<SelectedCardItemOrg[]>(squad.selectedPartyPanelOrg, "partyOrganizers");
            // The expected order is the last squad, then the player's other cards in card list
            // order. For example, cards [A, B, C] with last [C, A] give [C, A, B].
            List<string> chosen = last.Concat(game.Get<PlayerService>().GetCardList().Select(c => c.cardDefinitionID).Except(last)).ToList();
            // Five slots: the three chosen cards, then two empty ones, whose card state is null.
            Assert.Equal(chosen.Concat(new string[] { null, null }), slots.Select(s => s.GetCardStateInfo()?.cardDefinitionID));
            Assert.Equal(chosen.Select(id => LocalizationManager.GetInstance().GetString(game.Get<CardDefinitionService>().GetCardDefinition(id).GetLocKeyForName())),
                slots.Take(3).Select(s => Field<TMPro.TMP_Text>(s, "titleText").text));
            game.Press(squad.OnBattle, "POST", "battles/start");
            // After the start, the server's stored squad for c1 must be the order the slots
            // showed.
            Assert.Equal(chosen, game.ServerPlayer(p => p.priorSquads["c1"]));
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void Starting_a_mission_takes_its_energy_and_opens_the_battle_with_the_served_seed()
        {
            var game = RunningGame.AtMainMenu();

            ReceivedRequest start = StartFirstMission(game);

            Assert.Equal(200, start.Status);
            // The first mission of the campaign is c1s1m1, the one selected on a new player's
            // campaign view.
            Assert.Equal("c1s1m1", (string)JsonMapper.ToObject(start.Body)["missionID"]);
            // 30 energy minus the battle's 6 leaves 24, on the client and on the server.
            Assert.Equal(24, game.Get<PlayerService>().GetEnergy());
            long seed = game.ServerPlayer(p => { Assert.Equal(24, Amount(p, "Energy")); Assert.Equal(3, p.priorSquads["c1"].Count); return p.currentBattle.seed; });
            BattleStageView view = game.View<BattleStageView>();
            Assert.NotNull(view);
            var battle = Field<BattleStageViewStateData>(view, "battleStateData");
            Assert.Equal(seed, battle.combatSeed);
            // The battle loads: the squad's three characters join the combat.
            Assert.True(game.RunUntil(() => battle.playerCombatantsList.Count == 3, 10));
            Assert.Empty(game.Exceptions);
        }

        // The player's turns in the running battle: the skill panel's last skill that is ready (the special once it is
        // unlocked and cooled down, else the basic), pressed each time the battle waits for the player's choice, until
        // the condition holds.
        internal static bool Fight(RunningGame game, Func<bool> until, double seconds = 120)
        {
            // Waits for the battle view before reading its state data; if the view never comes,
            // the next line fails.
            game.RunUntil(() => game.View<BattleStageView>() != null, 10);
            BattleStageView view = game.View<BattleStageView>();
            var battle = Field<BattleStageViewStateData>(view, "battleStateData");
            return game.RunUntil(() =>
            {
                // Acts only when combat waits for a player's skill and target, and no skill is
                // already chosen, so no skill is pressed twice in one turn.
                if (view.combatManager != null && view.combatManager.GetActiveCombatantState() == jalvabex.prirovex.monocle.combat.CombatManager.ActiveCombatantStates.WaitForSelectSkillAndTarget
                    && battle.activeCombatant != null && battle.activeCombatant.cardOwner == jalvabex.prirovex.monocle.combat.CombatCardState.CardOwnerTypes.Player && battle.manuallySelectedSkill == null)
                    view.OnUseManualSkillButton(battle.activeCombatant.GetManualSkills().Last(k => k.IsSkillUnlocked() && battle.activeCombatant.GetCooldownTime(k) <= 0));
                // The condition is checked on every loop step, whether or not a skill was pressed.
                // RunUntil returns false if it still fails after the given seconds.
                return until();
            }, seconds);
        }

        [Fact]
        public void A_mission_battle_is_fought_to_a_win_and_ends_with_its_stars_and_rewards()
        {
            var game = PlayerProgressTests.Returning(p => { });
            StartFirstMission(game);
            var rewards = new List<MissionRewardsPopupViewParams>();
            // Collects every rewards popup asked for, so the test can check that exactly one was
            // shown.
            game.Get<ShowMissionRewardsPopupViewSignal<MissionRewardsPopupViewParams>>().AddListener(r => rewards.Add(r));

            // Fights until the client has sent battles/end, the sign that the battle is over.
            Assert.True(Fight(game, () => game.Requests.Any(r => r.Path == "battles/end")), "no battles/end\n" + string.Join("\n", game.Exceptions));
            ReceivedRequest end = game.Requests.Single(r => r.Path == "battles/end");
            BattleStageView view = game.View<BattleStageView>();
            Assert.True(game.RunUntil(() => view.battleResultsPanel.gameObject.activeSelf, 5), "no results");
            // The mouse button is held while the results panel is up, so the game reads a press
            // and moves on to the rewards popup.
            Input.HoldMouseButton(0, true);
            game.RunUntil(() => rewards.Count > 0, 5);
            Input.HoldMouseButton(0, false);

            Assert.Equal(200, end.Status);
            JsonData sent = JsonMapper.ToObject(end.Body);
            Assert.True((bool)sent["battleLog"]["combatResultsLogEndInfo"]["didPlayerWin"]);
            int stars = (int)sent["stars"];
            Assert.InRange(stars, 1, 3);
            // Parsed through its text so the check holds whether the JSON number is an int or a
            // long.
            Assert.InRange(long.Parse(sent["battleTimeSeconds"].ToString()), 1, 120);   // from the combat's start
            // The stars sent must be stored on the server and in the client's PlayerService alike.
            Assert.Equal(stars, game.ServerPlayer(p => p.missions.Single(m => m.missionDefID == "c1s1m1").stars));
            Assert.Equal(stars, game.Get<PlayerService>().GetMission("c1s1m1").stars);
            Assert.Single(rewards);
            Assert.Empty(game.Exceptions);
        }

        // The first win of c1s1m1 gives gems and completes quest_win_first_mission, a guild task whose claim gives gems and
        // the guild points that complete the guild task reward; gems are held as the stand-in credits them (GemEarned).
        [Fact]
        public void A_mission_win_counts_for_its_quests_which_are_claimed_with_the_guild_task_reward_and_gems_held_as_credited()
        {
            // A returning player at level 3.
            var game = PlayerProgressTests.Returning(p => p.level = 3);
            var errors = new List<string>();
            // Error-type log entries are collected so the test can check that none mentions
            // localChangesList.
            Application.logMessageReceived += (message, stack, type) => { if (type == LogType.Error) errors.Add(message); };
            PlayerService players = game.Get<PlayerService>();
            StartFirstMission(game);

            Assert.True(Fight(game, () => game.Requests.Any(r => r.Path == "battles/end")), "no battles/end\n" + string.Join("\n", game.Exceptions));
            Assert.True(game.RunUntil(() => players.CanClaimQuest("quest_win_first_mission")), "the win did not complete its quest");
            // quest_daily_battles also counts the win, reaching progress 1 on both client and
            // server.
            Assert.Equal(1, players.GetQuestProgressInfo("quest_daily_battles").progress);
            // The client keeps no plain Gem item; GetGems must equal GemEarned plus GemPaid on the
            // server.
            Assert.Null(players.GetInventoryStateInfo("Gem"));
            Assert.Equal(game.ServerPlayer(p => Amount(p, "GemEarned") + Amount(p, "GemPaid")), players.GetGems());
            Assert.Equal((true, 1), game.ServerPlayer(p => (p.quests.Single(q => q.questID == "quest_win_first_mission").isCompleted, p.quests.Single(q => q.questID == "quest_daily_battles").progress)));

            // The results, then the rewards popup's OK button, leave the battle; the campaign's home button opens the main menu.
            Assert.True(game.RunUntil(() => game.View<BattleStageView>().battleResultsPanel.gameObject.activeSelf, 5), "no results");
            // The mouse button is held across the rewards popup's OK button, as it is held across
            // the rewards popup in the win test.
            Input.HoldMouseButton(0, true);
            Shown<MissionRewardsPopupView>(game).OnOkButton();
            Input.HoldMouseButton(0, false);
            game.RunUntil(() => game.View<BattleStageView>() == null, 10);
            Shown<CampaignView>(game).OnNavHomeButton();
            Shown<QuestsView>(game);
            PlayerLoop.RunFrames(2);
            // Gems before the claim; the quest's claim must add 20.
            int gems = players.GetGems();
            QuestItemOrg row = game.View<QuestsView>().GetComponentsInChildren<QuestItemOrg>(true).Single(q => q.GetQuestInfo().id == "quest_win_first_mission");
            Assert.Equal(200, game.Press(row.OnClaimButton, "POST", "quests/quest_win_first_mission/claim").Status);
            // The claim's guild points must make guild_task_reward claimable on the client.
            Assert.True(game.RunUntil(() => players.CanClaimQuest("guild_task_reward")), "the task's guild points did not complete the guild task reward");
            Assert.Equal(gems + 20, players.GetGems());
            Assert.Null(players.GetInventoryStateInfo("Gem"));
            Assert.DoesNotContain(errors, e => e.Contains("localChangesList"));
            // The guild is opened through GuildTests' helper; its in-guild panel must then show
            // the tasks tab.
            InGuildPanelOrg guild = Field<InGuildPanelOrg>(GuildTests.OpenGuild(game), "inGuildPanel");
            Assert.True(game.RunUntil(() => Field<GuildTasksPanelOrg>(guild, "guildTasksPanelOrg").gameObject.activeInHierarchy), "no tasks tab");
            Assert.Equal(200, game.Press(guild.OnTaskClaimButton, "POST", "quests/guild_task_reward/claim").Status);
            // Claiming the guild task reward must leave 50 GuildCurrency on the client and the
            // server.
            Assert.True(game.RunUntil(() => players.HasClaimedQuest("guild_task_reward") && players.GetAmount("GuildCurrency") == 50), "guild task reward not claimed");
            game.ServerPlayer(p => { Assert.Equal(gems + 20, Amount(p, "GemEarned") + Amount(p, "GemPaid")); Assert.Equal(50, Amount(p, "GuildCurrency")); return 0; });
            Assert.True(game.ServerPlayer(p => p.quests.Single(q => q.questID == "quest_win_first_mission").isClaimed));
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void Exiting_a_battle_in_combat_ends_it_as_exited_and_unloads_its_set()
        {
            var game = PlayerProgressTests.Returning(p => { });
            StartFirstMission(game);
            BattleStageView view = game.View<BattleStageView>();
            // Up to 30 seconds for the battle to reach combat, so the exit happens mid-fight.
            Assert.True(game.RunUntil(() => view.currentBattleState is InCombatBattleState, 30), "not in combat");
            // The environment parent tag is present while the battle's set is loaded.
            Assert.NotNull(GameObject.FindGameObjectWithTag(MonocleGameConstants.TAG_ENVIRONMENT_PARENT));

            // The exit asks for confirmation, answered with option 2.
            PressAndConfirm(game, view.OnExitButton);
            ReceivedRequest end = game.Await("POST", "battles/end");
            // The exit shows the defeat panel; its back button leaves the battle.
            Assert.True(game.RunUntil(() => view.battleResultsFailurePanelOrg.gameObject.activeSelf, 5), "no defeat panel");
            view.battleResultsFailurePanelOrg.OnBackButton();
            game.RunUntil(() => GameObject.FindGameObjectWithTag(MonocleGameConstants.TAG_ENVIRONMENT_PARENT) == null, 5);

            // stars carries the outcome: -1 for this exit, where the interrupted battle below
            // sends -2.
            Assert.Equal(-1, (int)JsonMapper.ToObject(end.Body)["stars"]);
            Assert.Null(game.ServerPlayer(p => p.currentBattle));
            Assert.Null(GameObject.FindGameObjectWithTag(MonocleGameConstants.TAG_ENVIRONMENT_PARENT));
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void A_start_without_the_energy_on_the_server_reaches_the_failure_popup()
        {
            var game = RunningGame.AtMainMenu();
            // The server holds only 2 Energy while the client, not restarted, still shows its
            // earlier count. The client therefore allows the start, and the server refuses it.
            game.ServerPlayer(p => { Item(p, "Energy", 2); return 0; });
            ErrorResponse failed = null;
            // The failure signal carries the server's error body.
            game.Get<ServerCommandFailedSignal<string, ErrorResponse>>().AddListener((http, e) => failed = e);

            ReceivedRequest start = StartFirstMission(game);

            Assert.Equal(400, start.Status);
            Assert.Equal("ERR_NOT_ENOUGH_CURRENCY", failed.err);
            Assert.Equal(2, game.ServerPlayer(p => Amount(p, "Energy")));
            Assert.Null(game.ServerPlayer(p => p.currentBattle));
            Assert.Null(game.View<BattleStageView>());
        }

        [Fact]
        public void A_start_during_the_battle_cooldown_shows_its_popup()
        {
            var game = RunningGame.AtMainMenu();
            // A battle started just now on the server puts the next start in its cooldown,
            // answered with 429.
            game.ServerPlayer(p => p.lastBattleStart = GameState.Now());
            // Every popup asked for from here on is collected; the cooldown must ask for exactly
            // one one-choice popup.
            var popups = Popups(game);

            ReceivedRequest start = StartFirstMission(game);

            Assert.Equal(429, start.Status);
            var popup = Assert.IsType<Panel1ChoiceInfo>(popups.Single());
            Assert.Equal(LocalizationManager.GetInstance().GetString("kLang_Battle.ErrBattleCooldownTitle"), popup.titleText);
            // The refused start leaves the 30 energy a new player holds.
            Assert.Equal(30, game.Get<PlayerService>().GetEnergy());
            Assert.Null(game.View<BattleStageView>());
        }

        [Fact]
        public void An_interrupted_battle_is_ended_as_abandoned_at_the_next_start()
        {
            var game = RunningGame.AtMainMenu();
            StartFirstMission(game);
            Assert.NotNull(game.ServerPlayer(p => p.currentBattle));

            // The restart, changing nothing, drops the client mid-battle. At its next start the
            // client finds the unfinished battle and ends it.
            game = Restart(game, p => { });
            game.RunUntil(() => game.Get<PlayerService>().GetPlayerPreviousBattleInfo() == null, 10);
            ReceivedRequest end = game.Requests.Single(r => r.Path == "battles/end");

            Assert.Equal(200, end.Status);
            Assert.Equal(-2, (int)JsonMapper.ToObject(end.Body)["stars"]);
            Assert.Null(game.ServerPlayer(p => p.currentBattle));
            Assert.Null(game.Get<PlayerService>().GetPlayerPreviousBattleInfo());
            // An abandoned battle leaves the mission unwon: 0 stars.
            Assert.Equal(0, game.Get<PlayerService>().GetMission("c1s1m1").stars);
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void EndMission_is_sent_again_after_a_server_error()
        {
            var game = RunningGame.AtMainMenu();
            StartFirstMission(game);
            TestEnvironment.ResetEngine();
            // A new RunningGame rather than AtMainMenu, so the test can act while the client is
            // still starting and ending the unfinished battle.
            game = new RunningGame();
            // Once the client has the player, the server's record of its missions is lost: its next battles/end fails.
            game.RunUntil(() => game.Get<PlayerService>().GetPlayerID() != null, 30);
            List<MissionState> missions = game.ServerPlayer(p => { var m = p.missions; p.missions = null; return m; });
            game.RunUntil(() => game.Requests.Any(r => r.Path == "battles/end"), 10);
            game.ServerPlayer(p => p.missions = missions);
            game.RunUntil(() => game.Get<PlayerService>().GetPlayerPreviousBattleInfo() == null, 5);

            // Exactly one failure, then one success, in that order.
            Assert.Equal(new[] { 500, 200 }, game.Requests.Where(r => r.Path == "battles/end").Select(r => r.Status));
            Assert.Null(game.ServerPlayer(p => p.currentBattle));
            Assert.Null(game.Get<PlayerService>().GetPlayerPreviousBattleInfo());
        }

        [Fact]
        public void Simulating_a_mastered_mission_pays_energy_and_sim_tickets_and_shows_the_rewards()
        {
            var game = RunningGame.AtMainMenu();
            // Three stars make the mission mastered, and the server holds 5 SimTickets.
            game = Restart(game, p => { p.missions.Add(new MissionState { missionDefID = "c1s1m1", stars = 3 }); Item(p, "SimTicket", 5); });
            SectorItemOrg sector = OpenCampaign(game);
            sector.SelectMission("c1s1m1");

            sector.OnSimulateButton();
            SimulateMissionPopupView popup = game.View<SimulateMissionPopupView>();
            // One press of the plus button raises the times from 1 to 2.
            popup.OnPlusButton();
            popup.OnAcceptButton();
            ReceivedRequest auto = game.Await("POST", "battles/auto");

            Assert.Equal("2", auto.Query["times"]);
            PlayerService player = game.Get<PlayerService>();
            // Two runs cost 2 x 6 = 12 of 30 energy, leaving 18, and 2 of the 5 tickets, leaving
            // 3; server and client must agree.
            Assert.Equal(18, player.GetEnergy());
            Assert.Equal(3, player.GetSimTickets());
            Assert.Equal(1200, player.GetGold());
            game.ServerPlayer(p => { Assert.Equal(18, Amount(p, "Energy")); Assert.Equal(3, Amount(p, "SimTicket")); Assert.Equal(1200, Amount(p, "Gold")); return 0; });
            Assert.NotNull(game.View<MissionRewardsPopupView>());
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void Resetting_an_event_missions_attempts_pays_the_reset_and_fills_them()
        {
            var game = RunningGame.AtMainMenu();
            // 0 attempts, recharged just now, so the battle button offers a paid reset instead of
            // a battle.
            game = Restart(game, p => Item(p, "MISSION_ATTEMPT:e1s1m1", 0, GameState.Now()));
            EventMissionItemOrg mission = OpenDailyEvent(game);

            PressAndConfirm(game, mission.OnBattleButton);
            ReceivedRequest reset = game.Await("POST", "players/mission/reset");

            Assert.Equal(200, reset.Status);
            PlayerService player = game.Get<PlayerService>();
            // The reset fills the attempts to 2, leaves 90 gems and counts one purchase today.
            Assert.Equal(2, player.GetAttemptTicketsForMission("e1s1m1"));
            Assert.Equal(90, player.GetGems());
            Assert.Equal(1, player.GetAttemptTicketAmountPurchasedToday("e1s1m1"));
            game.ServerPlayer(p => { Assert.Equal(2, Amount(p, "MISSION_ATTEMPT:e1s1m1")); Assert.Equal(90, Amount(p, "GemEarned")); return 0; });
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void A_daily_event_mission_refilled_by_its_reset_hour_offers_its_battle()
        {
            var game = RunningGame.AtMainMenu();
            // 0 attempts, last recharged 2 x 24 x 3600 x 1000 earlier, that is two days on
            // GameState.Now()'s scale, so the reset hour has passed since.
            game = Restart(game, p => Item(p, "MISSION_ATTEMPT:e1s1m1", 0, GameState.Now() - 2 * 24 * 3600 * 1000L));
            EventMissionItemOrg mission = OpenDailyEvent(game);

            // The condition is never true, so this only runs the loop for 1.5 seconds, giving the
            // item time to refresh.
            game.RunUntil(() => false, 1.5);
            Assert.Empty(game.Exceptions);
            Assert.True(Field<UnityEngine.UI.Button>(mission, "battleButton").interactable);
        }

        [Fact]
        public void Events_view_lists_the_daily_event_and_starts_its_mission()
        {
            var game = RunningGame.AtMainMenu();

            EventMissionItemOrg mission = OpenDailyEvent(game);
            mission.OnBattleButton();
            // The event mission's battle button first asks for borrowable heroes before the squad
            // view.
            game.Await("GET", "battles/borrow");
            ReceivedRequest start = game.Press(Shown<SquadSelectionView>(game).OnBattle, "POST", "battles/start");

            Assert.Equal("e1s1m1", (string)JsonMapper.ToObject(start.Body)["missionID"]);
            // This start leaves 22 of the 30 energy a new player holds.
            Assert.Equal(22, game.Get<PlayerService>().GetEnergy());
            Assert.Equal("e1s1m1", game.ServerPlayer(p => p.currentBattle.missionID));
            Assert.NotNull(game.View<BattleStageView>());
        }

        [Fact]
        public void Borrowing_a_guildmates_hero_after_buying_back_the_guild_borrows()
        {
            var game = RunningGame.AtMainMenu();
            // Three guild borrows already used today, so no guildmate is offered; the lambda
            // returns the date it sets.
            game.ServerPlayer(p => { p.guildBorrowsToday = 3; return p.guildBorrowsDate = GameState.Now(); });
            EventMissionItemOrg mission = OpenDailyEvent(game);

            mission.OnBattleButton();
            game.Await("GET", "battles/borrow");
            BorrowHeroPanelOrg panel = game.View<BorrowHeroPanelOrg>();
            BorrowHeroInfoPanelOrg[] rows = Field<Transform>(panel, "contentParent").GetComponentsInChildren<BorrowHeroInfoPanelOrg>();
            Assert.Equal(2, rows.Length);   // the reset offer, the featured hero; no guildmate left today
            // The reset offer's button asks for confirmation, then buys back the guild borrows.
            PressAndConfirm(game, rows[0].buyGuildRefreshButton.onClick.Invoke);
            Assert.Equal(200, game.Await("POST", "battles/borrow/reset").Status);
            game.Await("GET", "battles/borrow");
            rows = Field<Transform>(panel, "contentParent").GetComponentsInChildren<BorrowHeroInfoPanelOrg>();
            // After the reset the guildmate's row is offered again; it is npc_captain's, as the
            // start body shows.
            BorrowHeroInfoPanelOrg guildmate = rows.Single(r => r.guildPlayerNameLabel.text == "Captain Vell");
            guildmate.selectButton.onClick.Invoke();
            PlayerLoop.RunFrames(2);   // the squad with the borrowed hero is shown before the start
            ReceivedRequest start = game.Press(Shown<SquadSelectionView>(game).OnBattle, "POST", "battles/start");

            // The buy-back leaves 80 gems, and the borrow count restarts at 1 with this borrow.
            Assert.Equal(80, game.Get<PlayerService>().GetGems());
            Assert.Equal("npc_captain", (string)JsonMapper.ToObject(start.Body)["borrowedCardPlayerID"]);
            game.ServerPlayer(p => { Assert.Equal(80, Amount(p, "GemEarned")); Assert.Equal(1, p.guildBorrowsToday); return 0; });
            // The borrowed hero joins the squad in the battle.
            var battle = Field<BattleStageViewStateData>(game.View<BattleStageView>(), "battleStateData");
            // Four combatants: the three cards of the squad plus the borrowed hero.
            Assert.True(game.RunUntil(() => battle.playerCombatantsList.Count == 4, 20), "the borrowed hero is not in the battle");
            Assert.Empty(game.Exceptions);
        }
    }
}
