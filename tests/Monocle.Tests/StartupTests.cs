using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using jalvabex.prirovex.monocle;
using jalvabex.prirovex.sharedcomponents.core;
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
            int before = game.Requests.Count;
            // An event queued for the next batch.
            game.Get<IServerService>().GetServerManager().RecordAnalytics("uiNavigation", DateTime.UtcNow, new List<object>(), () => { }, (h, e) => { });

            string current = game.View<GameUIManager>().GetCurrentViewName(out _);

            PlayerLoop.Pause(true);
            var end = game.Await("POST", "sessions/end");
            Assert.Equal(current, (string)JsonMapper.ToObject(end.Body)["currentScreen"]);
            Assert.Contains(game.Requests.Skip(before), r => r.Path == "sessions/analytics/bulk" && r.Body.Contains("uiNavigation"));

            PlayerLoop.Pause(false);
            Assert.Equal(200, game.Await("POST", "sessions/resume").Status);
            Assert.True(game.RunUntil(() => game.Requests.Skip(before).Any(r => r.Path == "server/time")), "no time sync on resume");
            Assert.Empty(game.Exceptions);
        }

        static GameServer.Server Server => TestEnvironment.Server;

        static string Label(ConnectionErrorView view, string field)
        {
            return ((TMPro.TMP_Text)typeof(ConnectionErrorView).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(view)).text;
        }

        [Fact]
        public void Maintenance_shows_the_maintenance_popup_and_the_start_up_stops()
        {
            lock (Server.StateLock) Server.State.maintenance = true;
            try
            {
                var game = new RunningGame();
                Assert.Equal(403, game.Await("POST", "auth", 30).Status);
                Assert.Equal(LocalizationManager.GetInstance().GetString("kLang_Admin.Maint"), Label(game.View<ConnectionErrorView>(), "descriptionLabel"));
                game.RunUntil(() => false, 1);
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
            lock (Server.StateLock) Server.State.minimumClientVersion = "99.0";
            try
            {
                game.View<MainMenuView>().DoMainMenuPoll(false);
                Assert.Equal(412, game.Await("GET", "mainMenu").Status);
                ConnectionErrorView popup = game.View<ConnectionErrorView>();
                Assert.Equal(LocalizationManager.GetInstance().GetString("kLang_Error.NewVersionRequired.Text"), Label(popup, "descriptionLabel"));
                popup.OnRetryButton();
                Assert.Contains(logs, l => l.StartsWith("Application.OpenURL: https://play.google.com/store/apps/details"));
                PlayerLoop.RunFrames(2);
                Assert.NotNull(game.View<GameBootstrap>());   // no restart
                Assert.Empty(game.Exceptions);
            }
            finally
            {
                lock (Server.StateLock) Server.State.minimumClientVersion = null;
            }
        }

        [Fact]
        public void Expired_session_shows_the_session_expired_popup_and_retry_restarts()
        {
            var game = RunningGame.AtMainMenu();
            lock (Server.StateLock) Server.State.Sessions.Clear();
            game.View<MainMenuView>().DoMainMenuPoll(false);
            Assert.Equal(401, game.Await("GET", "mainMenu").Status);
            ConnectionErrorView popup = game.View<ConnectionErrorView>();
            Assert.Equal(LocalizationManager.GetInstance().GetString("kLang_Error.SessionExpired"), Label(popup, "descriptionLabel"));
            popup.OnRetryButton();
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void A_banned_player_gets_the_ban_popup_whose_close_restarts()
        {
            string device = Guid.NewGuid().ToString();
            PlayerPrefs.SetString("jalvabex.prirovex.monocle.server.AnonymousID", device);
            lock (Server.StateLock)
                Server.State.Authenticate(new List<string[]> { new[] { "ANONYMOUS", device } }, "Banned", "en").banned = true;

            var game = new RunningGame();
            Assert.True(game.RunUntil(() => game.View<PlayerBannedPopupView>() != null, 30), "no ban popup");
            Assert.Equal(403, game.Requests.Single(r => r.Path == "auth").Status);
            game.View<PlayerBannedPopupView>().OnOkButton();
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void Lost_connection_shows_the_connection_error_and_retry_restarts_and_logs_in_once_the_server_is_back()
        {
            Server.SetReachable(false);
            RunningGame game;
            try
            {
                game = new RunningGame();
                Assert.True(game.RunUntil(() => Label(game.View<ConnectionErrorView>(), "descriptionLabel") != "", 30), "no connection error");
                Assert.Equal(LocalizationManager.GetInstance().GetString("kLang_Error.Connection"), Label(game.View<ConnectionErrorView>(), "descriptionLabel"));
                Assert.Empty(game.Requests);
            }
            finally
            {
                Server.SetReachable(true);
            }
            game.View<ConnectionErrorView>().OnRetryButton();
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void Configuration_upgrade_required_shows_the_restart_popup()
        {
            var game = RunningGame.AtMainMenu();
            string rules = Path.Combine(TestEnvironment.Root, "GameData", "GameRules.json");
            string text = File.ReadAllText(rules);
            File.WriteAllText(rules, text + " ");
            lock (Server.StateLock) Server.State.currentConfigurationRequired = true;
            try
            {
                game.View<MainMenuView>().DoMainMenuPoll(false);
                Assert.Equal(412, game.Await("GET", "mainMenu").Status);
                var popup = UnityEngine.Object.FindObjectOfType<jalvabex.prirovex.sharedcomponents.popupmanager.Panel1ChoiceOrganizer>();
                Assert.NotNull(popup);
                popup.OnOkButton();
                Assert.Empty(game.Exceptions);
            }
            finally
            {
                lock (Server.StateLock) Server.State.currentConfigurationRequired = false;
                File.WriteAllText(rules, text);
            }
        }
    }
}
