using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GameServer;
using jalvabex.prirovex.monocle;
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
    }
}
