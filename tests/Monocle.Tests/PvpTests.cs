using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GameServer;
using jalvabex.prirovex.monocle;
using jalvabex.prirovex.monocle.server.Requests;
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
            PlayerPrefs.SetString(MonocleGameConstants.ANONYMOUS_ID_KEY, anonID);
            lock (TestEnvironment.Server.StateLock)
            {
                Player p = TestEnvironment.Server.State.Authenticate(new List<string[]> { new[] { "ANONYMOUS", anonID } }, "Tester", "en");
                p.level = 3;
                setup?.Invoke(p, TestEnvironment.Server);
            }
            return RunningGame.AtMainMenu();
        }

        // Presses the main menu's PvP button and runs until the view's server calls are done and its island panel shows.
        static PvPView EnterPvP(RunningGame game)
        {
            game.View<GameUIManager>().mainMenuView.OnShowPvPButton();
            PvPView view = game.View<GameUIManager>().PvPView;
            Assert.True(game.RunUntil(() => F<PvPIslandOpponentsPanelOrg>(view, "islandOpponentsPanelOrg").gameObject.activeSelf), "island panel shown");
            return view;
        }

        // A registered player with a rival ranked first on a new island of their own; returns the rival's id.
        static string WithRival(Player p, Server server)
        {
            long shard = DateTime.UtcNow.Ticks;
            server.JoinIsland(p, 1, shard);
            Player rival = server.State.Players[server.JoinIsland(server.State.NewPlayer("Rival", "en"), 1, shard)];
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
            island.OnTerritorySelected(rules.GetTerritory(rules.GetActiveIslandTopologyID(ps.GetPlayerIslandPvPTierVersion(), ps.GetPlayerIslandPvPTier()), "t_ruins"));
            PlayerLoop.RunFrames(2);
            game.View<PvPViewPopups>().GetComponentsInChildren<PvP3DViewTerritoryOpponentItem>().Single(i => F<PvpLeaderboardEntryInfo>(i, "playerEntryInfo").playerInfo.id == rivalID).OnButton();
            PlayerLoop.RunFrames(2);
            return game.Press(game.View<SquadSelectionView>().OnBattle, "POST", "islands/battles/start");
        }

        static T F<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
        }

        [Fact]
        public void EnterPvPRegistersAndListsTheIsland()
        {
            RunningGame game = Returning();
            PvPView view = EnterPvP(game);
            PlayerService ps = game.Get<PlayerService>();
            Assert.True(ps.IsPlayerRegisteredForIslandPvP());
            Assert.Equal(new[] { "islands/registrations", "islands/opponents", "islands/rewards" },
                game.Requests.Where(r => r.Path.StartsWith("islands/")).Select(r => r.Path));
            Assert.Equal(game.ServerPlayer(p => p.islandPvpTerritory), ps.GetPlayerIslandPvPTerritoryName());
            Assert.Equal(game.ServerPlayer(p => p.islandPvpRank), ps.GetPlayerIslandPvPRank());
            Assert.True(game.Exceptions.Count == 0, string.Join("\n", game.Exceptions));
        }
        [Fact]
        public void AttackingARivalStartsThePvPBattleAgainstTheirSquad()
        {
            string rivalID = null;
            RunningGame game = Returning((p, server) => rivalID = WithRival(p, server));
            EnterPvP(game);

            Assert.Equal(200, Attack(game, rivalID).Status);
            BattleStageViewStateData battle = F<BattleStageViewStateData>(game.View<BattleStageView>(), "battleStateData");
            Assert.Equal(rivalID, battle.pvpOpponentID);
            Assert.Equal(new[] { "knight", "archer", "cleric" }, battle.viewParams.pvpEnemyList.Select(c => c.cardDefinitionID));
            Assert.Equal(4, game.Get<PlayerService>().GetAmount("PvPAttempt"));
            Assert.Equal(rivalID, game.ServerPlayer(p => p.pvpBattleOpponentID));
            Assert.DoesNotContain(game.Exceptions, e => e.Contains("PvP"));
        }
    }
}
