/*
 * Puts the shared game server into the state behind each start-up outcome (a banned device,
 * maintenance, a minimum client version above the game's, changed game rules, a cleared session
 * table, an unreachable server). It then starts or polls a RunningGame and checks the popup shown,
 * the request statuses, and whether the restart brings back the same player. Server state is only
 * changed under Server.StateLock and is reset in finally blocks, because TestEnvironment.Server is
 * one static instance that every test reuses. ErrorPopup and Shown wait for a popup, and
 * AssertRestartedAsTheSamePlayer runs a restart and checks that the new login used the stored
 * anonymous id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using jalvabex.prirovex.monocle;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using LitJson;
using UnityEngine;
using Xunit;

namespace Monocle.Tests
{
    /// <summary>The start-up's other outcomes (ban, maintenance, upgrades, new configuration, expired session, lost
    /// connection), pause and resume, and the restart, with the server stand-in put in the state that leads to each.</summary>
    public class StartupTests : UnityTest
    {
        [Fact]
        public void Pause_ends_the_session_with_the_current_view_and_sends_the_analytics_and_resume_resumes_it_and_syncs_time()
        {
            var game = RunningGame.AtMainMenu();
            // Requests below this count came from start-up, so Skip(before) later looks only at
            // what the pause and the resume sent.
            int before = game.Requests.Count;
            // An event queued for the next batch.
            game.Get<IServerService>().GetServerManager().RecordAnalytics("uiNavigation", DateTime.UtcNow, new List<object>(), () => { }, (h, e) => { });

            // The view name is read before pausing, because sessions/end must report it as
            // currentScreen.
            string current = game.View<GameUIManager>().GetCurrentViewName(out _);

            PlayerLoop.Pause(true);
            var end = game.Await("POST", "sessions/end");
            Assert.Equal(current, (string)JsonMapper.ToObject(end.Body)["currentScreen"]);
            // The pause must also flush the queued uiNavigation event as a bulk analytics request.
            Assert.Contains(game.Requests.Skip(before), r => r.Path == "sessions/analytics/bulk" && r.Body.Contains("uiNavigation"));

            PlayerLoop.Pause(false);
            Assert.Equal(200, game.Await("POST", "sessions/resume").Status);
            // After sessions/resume answers 200, the game must still ask server/time.
            Assert.True(game.RunUntil(() => game.Requests.Skip(before).Any(r => r.Path == "server/time")), "no time sync on resume");
            Assert.Empty(game.Exceptions);
        }

        static GameServer.Server Server => TestEnvironment.Server;
        /// <summary>
        /// The PlayerPrefs key holding the anonymous id that the game logs in with.
        /// </summary>
        const string ANONYMOUS_ID_KEY = "jalvabex.prirovex.monocle.server.AnonymousID";

        // Runs until the connection error view shows the text of the key, and returns the view.
        static ConnectionErrorView ErrorPopup(RunningGame game, string textKey)
        {
            // The label is private, so it is read by reflection. A connection error view showing
            // any other text keeps the wait going, and the wait fails after a limit of 30 unless
            // the text equals the localized string of the key.
            FieldInfo label = typeof(ConnectionErrorView).GetField("descriptionLabel", BindingFlags.Instance | BindingFlags.NonPublic);
            Assert.True(game.RunUntil(() => game.View<ConnectionErrorView>() != null &&
                ((TMPro.TMP_Text)label.GetValue(game.View<ConnectionErrorView>())).text == LocalizationManager.GetInstance().GetString(textKey), 30), "no popup saying " + textKey);
            return game.View<ConnectionErrorView>();
        }

        // Runs until the popup shows, and returns it.
        static T Shown<T>(RunningGame game) where T : UnityEngine.Object
        {
            Assert.True(game.RunUntil(() => game.View<T>() != null, 30), "no " + typeof(T).Name);
            PlayerLoop.RunFrames(1);   // started (a popup takes its manager in Start) before it is pressed, as a user's tap comes
            return game.View<T>();
        }

        // Runs the restart until the game made anew has polled its main menu, and checks that it is the same player's,
        // logged in with the same anonymous id.
        static void AssertRestartedAsTheSamePlayer(RunningGame game, int requestsBefore, string playerID)
        {
            game.RunRestart();
            // Only requests after requestsBefore are searched, and Single fails unless the restart
            // sent exactly one auth request, whose body must carry the id stored under
            // ANONYMOUS_ID_KEY.
            Assert.Contains(PlayerPrefs.GetString(ANONYMOUS_ID_KEY), game.Requests.Skip(requestsBefore).Single(r => r.Path == "auth").Body);
            // The player id after the restart must equal the one read before it, proving the login
            // reached the same account.
            Assert.Equal(playerID, game.Get<PlayerService>().GetPlayerID());
        }

        [Fact]
        public void Restart_goes_through_the_restart_and_title_scenes_back_to_the_main_menu_as_the_same_player()
        {
            var game = RunningGame.AtMainMenu();
            GameBootstrap first = game.Bootstrap;
            string player = game.Get<PlayerService>().GetPlayerID();
            var scenes = new List<string>();
            // Scene loads are seen as log lines, and Substring(24) drops the 24-character prefix
            // "SceneManager.LoadScene: " to leave only the scene name.
            Application.logMessageReceived += (message, stack, type) => { if (message.StartsWith("SceneManager.LoadScene: ")) scenes.Add(message.Substring(24)); };
            int before = game.Requests.Count;

            // The restart is started through the UI manager's handler, as when the restart message
            // finishes.
            game.View<GameUIManager>().OnRestartMessageComplete();
            PlayerLoop.RunFrames(1);
            // Unity's overloaded == makes a destroyed object compare equal to null, so this proves
            // that the first bootstrap was destroyed.
            Assert.True(first == null, "the context view was not destroyed");
            Assert.NotNull(game.View<TransitionToTitleScene>());
            AssertRestartedAsTheSamePlayer(game, before, player);
            // All three scenes must load, and in this order.
            Assert.Equal(new[] { "RestartScene", "TitleScene", "MonocleMainScene" }, scenes);
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void A_banned_player_gets_the_ban_popup_whose_close_restarts()
        {
            // A new anonymous id is stored where the game reads it, and the server registers it
            // under the lock with its player marked banned, so the game's very first login is
            // refused.
            string device = Guid.NewGuid().ToString();
            PlayerPrefs.SetString(ANONYMOUS_ID_KEY, device);
            lock (Server.StateLock)
                Server.State.Authenticate(new List<string[]> { new[] { "ANONYMOUS", device } }, "Banned", "en").banned = true;

            var game = new RunningGame();
            // Shown waits one extra frame so the popup has started before its OK button is
            // pressed, and that press restarts the game.
            Shown<PlayerBannedPopupView>(game).OnOkButton();
            // The restarted game logs in again, and is refused again.
            Assert.Equal(403, game.Await("POST", "auth", 30).Status);
            Shown<PlayerBannedPopupView>(game);
            // Both logins, before and after the restart, must get 403, and no players request may
            // follow a refused login.
            Assert.Equal(new[] { 403, 403 }, game.Requests.Where(r => r.Path == "auth").Select(r => r.Status));
            Assert.DoesNotContain(game.Requests, r => r.Path == "players");
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void Maintenance_shows_the_maintenance_popup_and_the_start_up_stops()
        {
            lock (Server.StateLock) Server.State.maintenance = true;
            try
            {
                var game = new RunningGame();
                ErrorPopup(game, "kLang_Admin.Maint");
                // Because the condition never holds, this only lets the game run on for the limit
                // of 1, to show that nothing more is sent after the popup.
                game.RunUntil(() => false, 1);
                // Single also proves that auth was tried exactly once.
                Assert.Equal(403, game.Requests.Single(r => r.Path == "auth").Status);
                // The stopped start-up must not go on to fetch the configuration or the player.
                Assert.DoesNotContain(game.Requests, r => r.Path == "configuration" || r.Path == "players");
                Assert.Empty(game.Exceptions);
            }
            finally
            {
                lock (Server.StateLock) Server.State.maintenance = false;
            }
        }

        [Fact]
        public void Client_upgrade_required_shows_the_forced_upgrade_popup_whose_button_opens_the_store_page()
        {
            var game = RunningGame.AtMainMenu();
            var logs = new List<string>();
            Application.logMessageReceived += (message, stack, type) => logs.Add(message);
            int before = game.Requests.Count;
            // The minimum version is raised only after the game reaches the main menu, so the poll
            // below is the first request to be refused.
            lock (Server.StateLock) Server.State.minimumClientVersion = "99.0";
            try
            {
                game.View<MainMenuView>().DoMainMenuPoll(false);
                // The upgrade popup's retry button opens the store page, which appears as a logged
                // OpenURL line.
                ErrorPopup(game, "kLang_Error.NewVersionRequired.Text").OnRetryButton();
                // The refusal of a too-old client comes as status 412.
                Assert.Contains(game.Requests.Skip(before), r => r.Status == 412);
                Assert.Contains(logs, l => l.StartsWith("Application.OpenURL: https://play.google.com/store/apps/details"));
                PlayerLoop.RunFrames(2);
                // Two more frames pass with no scene load, so this popup does not restart the
                // game.
                Assert.DoesNotContain(logs, l => l.StartsWith("SceneManager.LoadScene"));
                Assert.Empty(game.Exceptions);
            }
            finally
            {
                // Reset in finally so that later tests are not refused.
                lock (Server.StateLock) Server.State.minimumClientVersion = null;
            }
        }

        // Runs the action with GameRules.json (of the test root's GameData) changed, so the configuration's version changes.
        static void WithChangedGameRules(Action action)
        {
            string rules = Path.Combine(TestEnvironment.Root, "GameData", "GameRules.json");
            string text = File.ReadAllText(rules);
            // A trailing space leaves the JSON content as it was while making the file's text
            // differ.
            File.WriteAllText(rules, text + " ");
            // The finally block restores the text even if the action fails, so later tests see the
            // original rules.
            try { action(); }
            finally { File.WriteAllText(rules, text); }
        }

        [Fact]
        public void A_new_configuration_brings_the_restart_prompt_and_after_the_restart_only_the_changed_definitions_are_downloaded()
        {
            var game = RunningGame.AtMainMenu();
            string player = game.Get<PlayerService>().GetPlayerID();
            WithChangedGameRules(() =>
            {
                game.View<MainMenuView>().DoMainMenuPoll(false);
                // The poll still gets 200, so the new configuration only brings the restart
                // prompt.
                Assert.Equal(200, game.Await("GET", "mainMenu").Status);
                int before = game.Requests.Count;
                // The one-choice prompt's OK button starts the restart.
                Shown<Panel1ChoiceOrganizer>(game).OnOkButton();
                AssertRestartedAsTheSamePlayer(game, before, player);
                // After the restart only GameRules.json is fetched under gamedata/, and the copy
                // saved in persistentDataPath must match the changed file.
                Assert.Equal(new[] { "gamedata/GameRules.json" }, game.Requests.Skip(before).Where(r => r.Path.StartsWith("gamedata/")).Select(r => r.Path));
                Assert.Equal(File.ReadAllText(Path.Combine(TestEnvironment.Root, "GameData", "GameRules.json")),
                    File.ReadAllText(Path.Combine(Application.persistentDataPath, "GameRules.json")));
            });
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void Configuration_upgrade_required_shows_the_restart_popup_and_the_restarted_game_plays_on()
        {
            var game = RunningGame.AtMainMenu();
            string player = game.Get<PlayerService>().GetPlayerID();
            WithChangedGameRules(() =>
            {
                // With currentConfigurationRequired set, the server answers the poll for the old
                // configuration with 412.
                lock (Server.StateLock) Server.State.currentConfigurationRequired = true;
                try
                {
                    game.View<MainMenuView>().DoMainMenuPoll(false);
                    Assert.Equal(412, game.Await("GET", "mainMenu").Status);
                    int before = game.Requests.Count;
                    Shown<Panel1ChoiceOrganizer>(game).OnOkButton();
                    AssertRestartedAsTheSamePlayer(game, before, player);
                    // Every request after the restart gets 200, showing that the game now uses the
                    // current configuration.
                    Assert.All(game.Requests.Skip(before), r => Assert.Equal(200, r.Status));
                }
                finally
                {
                    lock (Server.StateLock) Server.State.currentConfigurationRequired = false;
                }
            });
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void Expired_session_shows_the_session_expired_popup_and_retry_restarts()
        {
            var game = RunningGame.AtMainMenu();
            string player = game.Get<PlayerService>().GetPlayerID();
            int before = game.Requests.Count;
            // Clearing the server's sessions makes the next poll answer 401.
            lock (Server.StateLock) Server.State.Sessions.Clear();
            game.View<MainMenuView>().DoMainMenuPoll(false);
            ConnectionErrorView popup = ErrorPopup(game, "kLang_Error.SessionExpired");
            Assert.Contains(game.Requests.Skip(before), r => r.Status == 401);
            // before is moved on so the restart's auth request is looked for only among the
            // requests that follow.
            before = game.Requests.Count;
            popup.OnRetryButton();
            AssertRestartedAsTheSamePlayer(game, before, player);
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void Lost_connection_shows_the_connection_error_and_retry_restarts_and_logs_in_once_the_server_is_back()
        {
            // While the server is unreachable, the start-up must fail with no request recorded at
            // all.
            Server.SetReachable(false);
            RunningGame game;
            try
            {
                game = new RunningGame();
                ErrorPopup(game, "kLang_Error.Connection");
                Assert.Empty(game.Requests);
            }
            finally
            {
                // Made reachable again in finally, even if the asserts fail, so later tests can
                // connect.
                Server.SetReachable(true);
            }
            game.View<ConnectionErrorView>().OnRetryButton();
            // RunRestart runs the restart that the retry button started, now with the server back.
            game.RunRestart();
            // The client's player id must match the id in the server's player record.
            Assert.Equal(game.ServerPlayer(p => p.id), game.Get<PlayerService>().GetPlayerID());
            Assert.Empty(game.Exceptions);
        }
    }
}
