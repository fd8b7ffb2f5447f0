/*
 * Starts the game from nothing and checks that it reaches its main-menu poll with StartSignal
 * dispatched and no exception. It then checks that the client holds the same player the server
 * assigned to the session of the players request. The server state is read inside its StateLock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using jalvabex.prirovex.monocle;
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.context.impl;
using strange.extensions.injector.api;
using UnityEngine;
using Xunit;

namespace Monocle.Tests
{
    /// <summary>The game's start, as the host loads its scene: login, configuration, player, guild, StartSignal, main menu.</summary>
    public class GameTests : UnityTest
    {
        [Fact]
        public void Game_starts_with_the_served_player_and_polls_the_main_menu()
        {
            var game = new RunningGame();
            bool started = false;
            // Subscribed before the game runs so the dispatch cannot be missed.
            game.Get<StartSignal>().AddListener(() => started = true);

            // Waits with a limit of 30 for the first mainMenu request.
            Assert.True(game.RunUntil(() => game.Requests.Any(r => r.Path == "mainMenu"), 30), "no mainMenu poll");
            Assert.True(started, "StartSignal not dispatched");
            Assert.Empty(game.Exceptions);

            var players = game.Requests.Single(r => r.Path == "players");
            GameServer.Player served;
            lock (TestEnvironment.Server.StateLock)
            {
                // The session header of the players request identifies which server player the
                // client was given.
                served = TestEnvironment.Server.State.PlayerForSession(players.Headers["X-PRIROVEX-Session"]);
            }
            PlayerService playerService = game.Get<PlayerService>();
            Assert.Equal(served.id, playerService.GetPlayerID());
            Assert.Equal(served.inventory.Single(i => i.itemName == "Gold").itemQuantity, playerService.GetGold());
        }
    }
}
