/*
 * Exercises the island PvP screens against TestEnvironment.Server: registering, attacking a rival,
 * ending battles, buying attempts, collecting rewards, tier promotion, the leaderboard, the
 * activity log, profiles and debug routes. Each test sets up a level 3 player, often with a rival
 * on a fresh island shard, under StateLock through Returning, boots to the main menu and enters
 * PvP through EnterPvP, which waits for the island panel. Attack then picks the rival's territory,
 * its opponent item and the squad's battle button, and returns the answered battles/start request.
 * View state not exposed otherwise is read with Field. RivalSays speaks on the chat server over a
 * line-based TCP connection.
 */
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
    /// <summary>The island PvP jobs, from the main menu's PvP button, with the islands kept in the server stand-in.</summary>
    public class PvpTests : UnityTest
    {
        // The game run to its main menu as a returning level 3 player, after setup.
        static RunningGame Returning(Action<Player, Server> setup = null)
        {
            string anonID = Guid.NewGuid().ToString();
            // Storing the id under the client's anonymous id key makes the booting client sign in
            // as this player.
            PlayerPrefs.SetString(MonocleGameConstants.ANONYMOUS_ID_KEY, anonID);
            lock (TestEnvironment.Server.StateLock)
            {
                // The player is created as "Tester" with language "en" and raised to level 3
                // before setup runs.
                Player p = TestEnvironment.Server.State.Authenticate(new List<string[]> { new[] { "ANONYMOUS", anonID } }, "Tester", "en");
                p.level = 3;
                // setup runs inside the lock, so it may change the player and the server state
                // directly.
                setup?.Invoke(p, TestEnvironment.Server);
            }
            return RunningGame.AtMainMenu();
        }

        // Presses the main menu's PvP button and runs until the view's server calls are done and its island panel shows.
        static PvPView EnterPvP(RunningGame game)
        {
            game.View<GameUIManager>().mainMenuView.OnShowPvPButton();
            PvPView view = game.View<GameUIManager>().PvPView;
            // The panel becoming active shows that the view's server calls have returned.
            Sees(game, () => Field<PvPIslandOpponentsPanelOrg>(view, "islandOpponentsPanelOrg").gameObject.activeSelf, "island panel shown");
            return view;
        }

        // A registered player with a rival ranked first on a new island of their own; returns the rival's id.
        static string WithRival(Player p, Server server)
        {
            // Current ticks give a shard id no earlier test used, so only the player and the rival
            // are on this island.
            long shard = DateTime.UtcNow.Ticks;
            server.JoinIsland(p, 1, shard);
            // JoinIsland returns the joined player's id, which is used here to find the rival's
            // record.
            Player rival = server.State.Players[server.JoinIsland(server.State.NewPlayer("Rival", "en"), 1, shard)];
            // The rival holds rank 1 on t_ruins, the territory Attack selects.
            rival.islandPvpRank = 1;
            rival.islandPvpTerritory = "t_ruins";
            return rival.id;
        }

        // From the island: the rival's territory, its attack button, the squad's battle button; runs until the battle starts.
        static ReceivedRequest Attack(RunningGame game, string rivalID)
        {
            PvP3DView island = game.View<PvP3DView>();
            IslandPvPRulesService rules = game.Get<IslandPvPRulesService>();
            PlayerService ps = game.Get<PlayerService>();
            // The territory is looked up on the topology for the player's tier version and tier,
            // so it matches the island the client shows.
            island.OnTerritorySelected(rules.GetTerritory(rules.GetActiveIslandTopologyID(ps.GetPlayerIslandPvPTierVersion(), ps.GetPlayerIslandPvPTier()), "t_ruins"));
            // Two frames let the territory's opponent popup build its items.
            PlayerLoop.RunFrames(2);
            // Picks the item whose leaderboard entry is the rival's; Single fails if the rival
            // isn't listed or is listed twice.
            game.View<PvPViewPopups>().GetComponentsInChildren<PvP3DViewTerritoryOpponentItem>().Single(i => Field<PvpLeaderboardEntryInfo>(i, "playerEntryInfo").playerInfo.id == rivalID).OnButton();
            PlayerLoop.RunFrames(2);
            // Press returns the answered islands/battles/start request, whose status the callers
            // check.
            return game.Press(game.View<SquadSelectionView>().OnBattle, "POST", "islands/battles/start");
        }

        // Sets the player's PvP attempts (none held, regenerating since now) and gems.
        static void Attempts(Player p, int regenerated, int gems)
        {
            // Every PvPAttempt item and every item whose name starts with "Gem" is removed, so the
            // gems added below are the only ones.
            p.inventory.RemoveAll(i => i.itemName == "PvPAttempt" || i.itemName.StartsWith("Gem"));
            // The player holds no attempts, and the day already counts `regenerated`
            // regenerations, which the hurry and reset prices depend on.
            p.inventory.Add(new GameServer.InventoryItem { itemName = "PvPAttempt", itemQuantity = 0, lastRechargeTime = GameState.Now(), regeneratedSinceLastReset = regenerated });
            // Gems are granted as GemEarned, the item the server-side checks below read.
            GameState.Add(p, "GemEarned", gems);
        }

        static void Sees(RunningGame game, Func<bool> condition, string what)
        {
            Assert.True(game.RunUntil(condition), what);
        }

        [Fact]
        public void EnterPvPRegistersAndListsTheIsland()
        {
            RunningGame game = Returning();
            PvPView view = EnterPvP(game);
            PlayerService ps = game.Get<PlayerService>();
            Assert.True(ps.IsPlayerRegisteredForIslandPvP());
            // The exact order of the island requests is checked; islands/activity is left out of
            // the comparison.
            Assert.Equal(new[] { "islands/registrations", "islands/opponents", "islands/rewards" },
                game.Requests.Where(r => r.Path.StartsWith("islands/") && r.Path != "islands/activity").Select(r => r.Path));
            // The client shows the territory and rank that the server assigned when the player
            // registered.
            Assert.Equal(game.ServerPlayer(p => p.islandPvpTerritory), ps.GetPlayerIslandPvPTerritoryName());
            Assert.Equal(game.ServerPlayer(p => p.islandPvpRank), ps.GetPlayerIslandPvPRank());
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void AttackingARivalStartsThePvPBattleAgainstTheirSquadAndFightsItToItsEnd()
        {
            string rivalID = null;
            RunningGame game = Returning((p, server) => rivalID = WithRival(p, server));
            EnterPvP(game);

            Assert.Equal(200, Attack(game, rivalID).Status);
            Sees(game, () => game.View<BattleStageView>() != null, "battle shown");
            BattleStageViewStateData battle = Field<BattleStageViewStateData>(game.View<BattleStageView>(), "battleStateData");
            Assert.Equal(rivalID, battle.pvpOpponentID);
            // The battle is set up against the rival's three-card squad.
            Assert.Equal(new[] { "card_Knight", "card_Archer", "card_Cleric" }, battle.viewParams.pvpEnemyList.Select(c => c.cardDefinitionID));
            // Starting the battle spends one attempt, from 5 down to 4, and the server records the
            // rival as the opponent.
            Assert.Equal(4, game.Get<PlayerService>().GetAmount("PvPAttempt"));
            Assert.Equal(rivalID, game.ServerPlayer(p => p.pvpBattleOpponentID));
            // The battle runs as a campaign battle does: both squads fight it to its end, which the server records.
            InCombat(game);
            // Six combatants, three on each side.
            Assert.Equal(6, battle.allCombatantsList.Count);
            Assert.True(CampaignTests.Fight(game, () => game.Requests.Any(r => r.Path == "islands/battles/end")), "no islands/battles/end");
            ReceivedRequest end = game.Requests.Single(r => r.Path == "islands/battles/end");
            // The outcome is read from the battle log that was sent, so the win count checked
            // below matches whichever side won.
            bool won = (bool)JsonMapper.ToObject(end.Body)["battleLog"]["combatResultsLogEndInfo"]["didPlayerWin"];
            Assert.Equal(200, end.Status);
            Assert.Equal(won ? 1 : 0, game.ServerPlayer(p => p.pvpBattlesWon));
            Assert.Empty(game.Exceptions);
        }

        static void InCombat(RunningGame game)
        {
            // Waits, with a limit of 30, until the battle view exists and its state is
            // InCombatBattleState.
            Assert.True(game.RunUntil(() => game.View<BattleStageView>()?.currentBattleState is InCombatBattleState, 30), "in combat");
        }

        [Fact]
        public void WinningThePvPBattleTakesTheRivalsRankAndTerritory()
        {
            string rivalID = null;
            RunningGame game = Returning((p, server) => rivalID = WithRival(p, server));
            EnterPvP(game);
            Attack(game, rivalID);
            InCombat(game);

            // The debug win button ends the battle at once with a win.
            ReceivedRequest end = game.Press(game.View<BattleStageView>().OnDebugWinBattleButton, "POST", "islands/battles/end");
            Assert.Equal(200, end.Status);
            // The client records t_ruins in PlayerPrefs as the previous territory, under a key
            // made from the player's id.
            Sees(game, () => PlayerPrefs.GetString(MonocleGameConstants.GetPvPPrevTerritoryKey(game.Get<PlayerService>().GetPlayerID())) == "t_ruins", "territory kept");
            // The ranks are swapped: the player moves from 3 to 1 and takes t_ruins with one win,
            // and the rival drops from 1 to 3.
            Assert.Equal((1L, "t_ruins", 1), game.ServerPlayer(p => (p.islandPvpRank.Value, p.islandPvpTerritory, p.pvpBattlesWon)));
            Assert.Equal(3L, TestEnvironment.Server.State.Players[rivalID].islandPvpRank);
            Assert.DoesNotContain(game.Exceptions, e => e.Contains("PvP"));
        }

        [Fact]
        public void AnExpiredPvPBattleEndsOutOfTime()
        {
            string rivalID = null;
            RunningGame game = Returning((p, server) => rivalID = WithRival(p, server));
            EnterPvP(game);
            Attack(game, rivalID);
            // An expiry of 0 makes the battle already expired when its end is sent.
            game.ServerPlayer(p => p.pvpBattleExpiry = 0);
            InCombat(game);

            // The server refuses the late end with 400, the client marks the battle as out of
            // time, and the player keeps rank 3.
            Assert.Equal(400, game.Press(game.View<BattleStageView>().OnDebugWinBattleButton, "POST", "islands/battles/end").Status);
            Sees(game, () => Field<BattleStageViewStateData>(game.View<BattleStageView>(), "battleStateData").ranOutOfPvPTime, "out of time");
            Assert.Equal(3L, game.ServerPlayer(p => p.islandPvpRank));
        }

        [Fact]
        public void AnEngagedOpponentGivesItsPopupAtBattleStart()
        {
            string rivalID = null;
            RunningGame game = Returning((p, server) =>
            {
                rivalID = WithRival(p, server);
                // Another player is already fighting the rival until 600000 past now, so the rival
                // is engaged when this player attacks.
                Player attacker = server.State.NewPlayer("Attacker", "en");
                attacker.pvpBattleOpponentID = rivalID;
                attacker.pvpBattleExpiry = GameState.Now() + 600000;
            });
            EnterPvP(game);
            Panel1ChoiceInfo popup = null;
            game.Get<ShowPopup1ChoiceSignal<Panel1ChoiceInfo>>().AddListener(i => popup = i);

            // The start is refused with 400, the engaged popup shows, no attempt is spent (5
            // remain) and no battle view opens.
            Assert.Equal(400, Attack(game, rivalID).Status);
            Sees(game, () => popup != null, "error popup");
            Assert.Equal(LocalizationManager.GetInstance().GetString("kLang_PvP.OpponentEngaged"), popup.descriptionText);
            Assert.Equal(5, game.ServerPlayer(p => p.inventory.Single(i => i.itemName == "PvPAttempt").itemQuantity));
            Assert.Null(game.View<BattleStageView>());
        }

        [Fact]
        public void HurryingAnAttemptPaysItsGems()
        {
            // The day counts 3 regenerations, and the player has 100 gems and no attempts.
            RunningGame game = Returning((p, server) => { server.JoinIsland(p); Attempts(p, 3, 100); });
            PvPView view = EnterPvP(game);

            // The rush button opens a two-choice popup whose second option confirms the purchase.
            view.OnRushButton();
            Assert.Equal(200, game.Press(game.View<Panel2ChoiceOrganizer>().OnOption2Button, "POST", "players/pvp/hurry").Status);
            Sees(game, () => game.Get<PlayerService>().GetGems() == 90, "gems paid");
            Assert.True(game.Get<PlayerService>().HasAvailablePvPAttempt());
            // The hurry costs 10 gems (100 to 90), grants one attempt and counts one pvpHurry
            // purchase for the day.
            Assert.Equal((90, 1, 1), game.ServerPlayer(p => (Amount(p, "GemEarned"), Amount(p, "PvPAttempt"), p.dailyPurchaseCounts["pvpHurry"])));
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void ResettingTheDaysAttemptsPaysItsGems()
        {
            // The day counts 9 regenerations, and the player has 100 gems and no attempts.
            RunningGame game = Returning((p, server) => { server.JoinIsland(p); Attempts(p, 9, 100); });
            PvPView view = EnterPvP(game);

            view.OnRefreshButton();
            Assert.Equal(200, game.Press(game.View<Panel2ChoiceOrganizer>().OnOption2Button, "POST", "players/pvp/reset").Status);
            Sees(game, () => game.Get<PlayerService>().GetGems() == 50, "gems paid");
            Assert.False(game.Get<PlayerService>().HasReachedDailyPvPAttemptLimit());
            // The reset costs 50 gems (100 to 50), refills the attempts to 5 and sets the
            // regeneration count back to 0.
            Assert.Equal((50, 5, 0), game.ServerPlayer(p => (Amount(p, "GemEarned"), Amount(p, "PvPAttempt"), p.inventory.Single(i => i.itemName == "PvPAttempt").regeneratedSinceLastReset)));
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void AHurryWithTooFewGemsOffersTheStore()
        {
            // With only 5 gems the hurry can't be paid.
            RunningGame game = Returning((p, server) => { server.JoinIsland(p); Attempts(p, 3, 5); });
            PvPView view = EnterPvP(game);
            Panel2ChoiceInfo popup = null;
            game.Get<ShowPopup2ChoiceSignal<Panel2ChoiceInfo>>().AddListener(i => popup = i);

            view.OnRushButton();
            // Too few gems turns the popup's second button into a link to the gem store, and no
            // hurry request is sent.
            Assert.Equal(LocalizationManager.GetInstance().GetString("kLang_Button.Store"), popup.option2ButtonText);
            Assert.Equal("GoToGemStore", popup.option2ButtonCallback.Method.Name);
            Assert.DoesNotContain(game.Requests, r => r.Path == "players/pvp/hurry");
            Assert.Equal(5, game.ServerPlayer(p => Amount(p, "GemEarned")));
        }

        [Fact]
        public void CollectingTheIslandRewardAddsItsCurrencyAndTrophies()
        {
            // The island holds 30 reward units for the player to collect.
            RunningGame game = Returning((p, server) => { server.JoinIsland(p); p.islandRewardAmount = 30; });
            PvPView view = EnterPvP(game);
            PlayerService ps = game.Get<PlayerService>();
            int points = ps.GetPvPPoints();

            Assert.Equal(200, game.Press(view.OnCollectRewardsButton, "POST", "islands/rewards/claim").Status);
            // Collecting adds 30 PvP points and 30 trophies, and leaves the server's reward amount
            // at 0.
            Sees(game, () => ps.GetPvPPoints() == points + 30 && ps.GetPvPTrophies() == 30, "reward added");
            Assert.Equal((0, 30), game.ServerPlayer(p => (p.islandRewardAmount, Amount(p, "PvPTrophy"))));
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void EnoughTrophiesPromoteToTheNextIslandTier()
        {
            // With 100 trophies, entering PvP promotes the player to tier 2 and shows a one-choice
            // popup.
            RunningGame game = Returning((p, server) => { server.JoinIsland(p); GameState.Add(p, "PvPTrophy", 100); });
            game.View<GameUIManager>().mainMenuView.OnShowPvPButton();
            Sees(game, () => game.Get<PlayerService>().GetPlayerIslandPvPTier() == 2 && game.View<Panel1ChoiceOrganizer>() != null, "promotion popup");
            // Two frames before OK let the popup finish showing.
            PlayerLoop.RunFrames(2);
            game.View<Panel1ChoiceOrganizer>().OnOkButton();
            Sees(game, () => Field<PvPIslandOpponentsPanelOrg>(game.View<GameUIManager>().PvPView, "islandOpponentsPanelOrg").gameObject.activeSelf, "island panel shown");

            Assert.Equal(2, game.Get<PlayerService>().GetPlayerIslandPvPTier());
            Assert.Equal(2, game.ServerPlayer(p => p.islandPvpTierNumber));
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void TheTrophyLeaderboardAndTheActivityLogShowTheIsland()
        {
            string rivalID = null;
            // The rival holds 40 trophies and the player none, so the player ranks second on the
            // board.
            RunningGame game = Returning((p, server) => { rivalID = WithRival(p, server); GameState.Add(server.State.Players[rivalID], "PvPTrophy", 40); });
            PvPView view = EnterPvP(game);

            // The chat bar shown with the island polls its log.
            Sees(game, () => game.Get<PlayerService>().GetLastPvpLogEntry() != null, "activity log polled");
            // The latest log entry is the rival joining the island.
            Assert.Equal(PvpActivityLogEntryType.JOINED, game.Get<PlayerService>().GetLastPvpLogEntry().type);
            Assert.Equal(rivalID, game.Get<PlayerService>().GetLastPvpLogEntry().actorPlayer.id);

            Assert.Equal(200, game.Press(view.OnLeaderboardButton, "GET", "islands/trophies").Status);
            PvPLeaderboardPanelOrg board = game.View<PvPLeaderboardPanelOrg>();
            Sees(game, () => board.playerCurrentRank == 2 && board.playerCurrentTrophyCount == 0, "player's row on the board");
            Assert.Empty(game.Exceptions);
        }

        // Presses, then runs until the player details popup shows the rival's name and PvP squad (as the stand-in keeps
        // it); closes it.
        static void SeesRivalsProfile(RunningGame game, Action press, string rivalID)
        {
            // The rival's PvP squad is sorted so that its order doesn't matter in the comparison
            // below.
            List<string> squad = game.ServerPlayer(p => TestEnvironment.Server.State.Players[rivalID].priorSquads["islandPvpSquad"].OrderBy(c => c).ToList());
            press();
            Func<PlayerDetailsPopupView> popup = () => game.View<PlayerDetailsPopupView>();
            // Waits until the popup has loaded its data and shows the name "Rival" together with
            // the same cards as the server's squad.
            Sees(game, () => popup() != null && Field<GameObject>(popup(), "dataParent").activeSelf && Field<TMPro.TMP_Text>(popup(), "nameLabel").text == "Rival"
                && Field<Transform>(popup(), "squadContentParent").GetComponentsInChildren<CharacterCarouselItem>().Select(c => c.cardDefinitionID).OrderBy(c => c).SequenceEqual(squad), "the rival's profile and squad");
            popup().OnCancelButton();
        }

        // The rival says something on the global chat, through its own connection to the chat server stand-in.
        static void RivalSays(string rivalID, string text)
        {
            string session;
            // The session is created under StateLock, as the server state is changed.
            lock (TestEnvironment.Server.StateLock) session = TestEnvironment.Server.State.NewSession(TestEnvironment.Server.State.Players[rivalID]);
            // `using var` closes the connection when the method returns.
            using var tcp = new System.Net.Sockets.TcpClient("127.0.0.1", TestEnvironment.Server.Chat.Port);
            var reader = new System.IO.StreamReader(tcp.GetStream());
            // AutoFlush sends each line as soon as it is written, and every message ends with
            // "\n".
            var writer = new System.IO.StreamWriter(tcp.GetStream()) { AutoFlush = true, NewLine = "\n" };
            // The connection authenticates with the rival's session first, then sends the text on
            // the global channel.
            writer.WriteLine(JsonMapper.ToJson(new Dictionary<string, string> { { "type", "AUTH" }, { "sessionID", session } }));
            writer.WriteLine(JsonMapper.ToJson(new Dictionary<string, string> { { "type", "SEND" }, { "channel", "global" }, { "message", text } }));
            // Reads lines until one contains "SEND", so the message has gone out before the
            // connection closes. If the server closes the connection first, ReadLine returns null
            // and this line throws.
            while (!reader.ReadLine().Contains("\"SEND\"")) { }
        }

        [Fact]
        public void AnotherPlayersProfileShowsTheirSquadFromTheGuildMembersThePvPLeaderboardAndAChatLine()
        {
            string rivalID = null;
            RunningGame game = Returning((p, server) =>
            {
                rivalID = WithRival(p, server);
                GuildTests.Own(p, 0);
                // The rival is added to the player's guild so that it appears on the guild members
                // tab.
                server.State.AddMember(server.State.GuildOf(p), server.State.Players[rivalID]);
            });

            GuildMembersPanelOrg members = GuildTests.MembersTab(game, GuildTests.OpenGuild(game));
            // The first profile is opened from the rival's row on the guild members tab.
            SeesRivalsProfile(game, GuildTests.Row<GuildMemberItemOrg>(game, members, rivalID).OnInfoButton, rivalID);

            PvPView view = EnterPvP(game);
            Assert.Equal(200, game.Press(view.OnLeaderboardButton, "GET", "islands/trophies").Status);
            PvPPlayerItemOrg row = GuildTests.Row<PvPPlayerItemOrg>(game, game.View<PvPLeaderboardPanelOrg>(), rivalID);
            // The second profile is opened from the leaderboard row, which fetches
            // players/{rivalID}.
            SeesRivalsProfile(game, () => Assert.Equal(200, game.Press(row.OnInfoButton, "GET", "players/" + rivalID).Status), rivalID);

            // The chat is opened before the rival speaks, so the new line arrives in the open
            // view.
            game.View<ChatBarView>().OnChatBarButton();
            RivalSays(rivalID, "well fought");
            // Picks the last message whose senderId is the rival's.
            Func<MessageOrg> line = () => game.View<ChatView>()?.GetComponentsInChildren<MessageOrg>().LastOrDefault(m => Field<string>(m, "senderId") == rivalID);
            Sees(game, () => line() != null, "the rival's chat line");
            SeesRivalsProfile(game, () => Assert.Equal(200, game.Press(line().OnSenderButton, "GET", "players/" + rivalID).Status), rivalID);
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void DebugPanelFillsTheIslandCurrencyAndPopulatesTheIsland()
        {
            RunningGame game = Returning((p, server) => server.JoinIsland(p, 1, DateTime.UtcNow.Ticks));
            DebugCommandsView debug = DebugTests.OpenDebugPanel(game);

            // Fills the island currency, generates players on the island and queries the battle
            // status, each through a debug route answered with 200.
            Assert.Equal(200, game.Press(debug.OnFillPvPIslandCurrency, "POST", "debug/islands/setLog").Status);
            Assert.Equal(200, game.Press(debug.OnPopulatePvpIsland, "POST", "debug/islands/playergen").Status);
            Assert.Equal(200, game.Press(debug.OnDebugGetPvPWDStatus, "GET", "islands/battles/status").Status);
            // After these calls the reward amount is 4999 and the player's shard holds 8 players.
            Assert.Equal(4999, game.ServerPlayer(p => p.islandRewardAmount));
            Assert.Equal(8, TestEnvironment.Server.State.Players.Values.Count(o => o.islandPvpShardID == game.ServerPlayer(p => p.islandPvpShardID)));
            // A fresh main menu poll loads the reward state the debug route set.
            game.View<GameUIManager>().mainMenuView.DoMainMenuPoll(false);
            // The main menu's reward state is the one the route set: one period short of full.
            Sees(game, () => (game.Get<PlayerService>().GetPlayerIslandPvPCollectionFullAtTime().Value - DateTime.UtcNow).TotalMinutes < 61, "main menu reward state");
        }
    }
}
