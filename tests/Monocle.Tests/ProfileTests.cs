/*
 * Checks renaming the player, rebinding a Facebook account and the new player's tutorial intro
 * through the client's views and TestEnvironment.Server. Rename goes through the HUD's player
 * button and the details popup, writes the name into the input popup's private TMP field by
 * reflection, confirms it and waits for POST players. The Facebook test puts a constructed token
 * into the static CurrentAccessToken before pressing the button, and logs out in finally so later
 * tests don't start signed in. The tutorial test plays the intro conversation, fights the first
 * battle with CampaignTests.Fight and passes the results screens back to the main menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using jalvabex.prirovex.monocle;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using TMPro;
using UnityEngine;
using Xunit;

namespace Monocle.Tests
{
    /// <summary>The player's name and profile, and binding a platform account.</summary>
    public class ProfileTests : UnityTest
    {
        // The HUD's player button, the name button of the details popup, the text typed into the input popup, confirmed.
        static void Rename(RunningGame game, string typed)
        {
            game.View<PlayerHudOrganizer>().OnPlayerInfoButton();
            game.View<PlayerDetailsPopupView>().OnPlayerNameButton();
            // One frame lets the input popup opened by the name button become a view that
            // game.View can find.
            PlayerLoop.RunFrames(1);
            PanelTextInputOrg input = game.View<PanelTextInputOrg>();
            ((TMP_InputField)typeof(PanelTextInputOrg).GetField("input", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(input)).text = typed;
            input.OnConfirmButton();
            // Await returns once POST players has been answered, whether the name was accepted or
            // refused.
            game.Await("POST", "players");
        }

        [Fact]
        public void A_new_name_is_typed_into_the_name_popup_and_kept_by_the_server_and_the_client()
        {
            RunningGame game = RunningGame.AtMainMenu();
            Rename(game, "Renamed Commander And Some More");   // cut at the rules' maximum, 16
            // The 31-character typed name comes back as its first 16 characters, "Renamed
            // Commande", on both the client and the server.
            Assert.Equal("Renamed Commande", game.Get<PlayerService>().GetPlayerName());
            Assert.Equal("Renamed Commande", game.ServerPlayer(p => p.name));
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void An_empty_name_is_refused_and_the_failure_popup_shows()
        {
            RunningGame game = RunningGame.AtMainMenu();
            string name = game.Get<PlayerService>().GetPlayerName();
            string popup = null;
            // The listener keeps the description of the last popup shown and is added before the
            // rename, so it catches the failure popup.
            game.Get<ShowPopup1ChoiceSignal<Panel1ChoiceInfo>>().AddListener(info => popup = info.descriptionText);
            Rename(game, "");
            // Last picks the rename's own request; an empty name is refused with 400.
            Assert.Equal(400, game.Requests.Last(r => r.Path == "players" && r.Method == "POST").Status);
            // The expected text comes from the same localization lookup, so the check holds
            // whatever the current language.
            Assert.Equal(LocalizationManager.GetInstance().GetString("kLang_PlayerDetails.ChangeNameFailureBody"), popup);
            // The refused rename leaves the client's name unchanged.
            Assert.Equal(name, game.Get<PlayerService>().GetPlayerName());
        }

        [Fact]
        public void A_facebook_account_bound_to_another_player_is_rebound_to_the_chosen_one_and_the_client_restarts()
        {
            RunningGame game = RunningGame.AtMainMenu();
            string me = game.Get<PlayerService>().GetPlayerID();
            GameServer.Player other;
            lock (TestEnvironment.Server.StateLock)
            {
                // Another player already owns Facebook user fb-user-1, so binding it from this
                // player causes a conflict.
                other = TestEnvironment.Server.State.NewPlayer("Other Device", "en");
                TestEnvironment.Server.State.Accounts["FACEBOOK:fb-user-1"] = other.id;
            }
            // The test signs in to the Facebook stand-in itself.
            var token = (Facebook.Unity.AccessToken)Activator.CreateInstance(typeof(Facebook.Unity.AccessToken));
            // Reflection sets TokenString, UserId and then the static CurrentAccessToken, so the
            // Facebook button finds a signed-in user. The SetValue call with null as target writes
            // a static property.
            typeof(Facebook.Unity.AccessToken).GetProperty("TokenString").SetValue(token, "fb-token");
            typeof(Facebook.Unity.AccessToken).GetProperty("UserId").SetValue(token, "fb-user-1");
            typeof(Facebook.Unity.AccessToken).GetProperty("CurrentAccessToken").SetValue(null, token);
            bool restarted = false;
            // Subscribed before the button is pressed, so the restart that follows the rebind is
            // seen.
            game.Get<RestartClientSignal>().AddListener(() => restarted = true);
            try
            {
                game.View<MainMenuView>().OnFacebookButton();
                // The bind request ends in the account conflict popup, which the next line reads.
                game.Await("POST", "auth/bind");
                PanelAccountConflictOrg conflict = game.View<PanelAccountConflictOrg>();
                conflict.OnButton1Selected();   // the other device's account is kept
                conflict.OnConfirmButton();
                // Confirming the choice sends auth/rebind, and the client restarts after it
                // succeeds.
                Assert.Equal(200, game.Await("POST", "auth/rebind").Status);
                Assert.True(game.RunUntil(() => restarted), "no restart after changing accounts");
            }
            finally
            {
                // LogOut clears the current token even when an assertion above fails.
                Facebook.Unity.FB.LogOut();
            }

            lock (TestEnvironment.Server.StateLock)
            {
                // After the rebind, this device's player is gone and its anonymous id points at
                // the other player, which now lists ANONYMOUS among its bound accounts.
                Assert.False(TestEnvironment.Server.State.Players.ContainsKey(me));
                Assert.Equal(other.id, TestEnvironment.Server.State.Accounts["ANONYMOUS:" + game.Get<IServerService>().GetServerManager().AnonymousID]);
                Assert.Contains("ANONYMOUS", other.boundAccounts);
            }
        }
    
        [Fact]
        public void A_new_player_is_welcomed_by_the_tutorial_and_wins_its_first_battle_which_ends_the_intro_phase()
        {
            // No player is set up beforehand, so the client signs in as a new player whose intro
            // phase shows at the main menu.
            RunningGame game = RunningGame.AtMainMenu();
            var warnings = new List<string>();
            // Only warnings whose message contains "Ftue" are kept; the test ends by requiring
            // there were none.
            Application.logMessageReceived += (message, stack, type) => { if (type == LogType.Warning && message.Contains("Ftue")) warnings.Add(message); };
            bool restarted = false;
            game.Get<RestartClientSignal>().AddListener(() => restarted = true);
            // The new player's intro phase, begun with the account, shows its welcome at the main menu.
            FtuePopupView popup = null;
            // currentConversation is private. The waits treat it as non-null while a conversation
            // line is showing, which is when Continue can be pressed.
            FieldInfo conversation = typeof(FtuePopupView).GetField("currentConversation", BindingFlags.Instance | BindingFlags.NonPublic);
            // The assignment inside the condition keeps the found popup for the steps that follow.
            Assert.True(game.RunUntil(() => (popup = game.View<FtuePopupView>()) != null && conversation.GetValue(popup) != null), "no welcome");

            popup.OnConversationContinue();   // the welcome's line
            // Continuing the welcome records the intro_welcome step on the server with 200.
            Assert.True(game.RunUntil(() => game.Requests.Any(r => r.Path == "players/ftue/step" && r.Status == 200 && r.Body.Contains("intro_welcome"))), "welcome not completed");
            // The first battle's sequence opens with its own line; continued, its battle step starts the mission.
            Assert.True(game.RunUntil(() => conversation.GetValue(popup) != null), "no first battle line");
            popup.OnConversationContinue();
            // Continuing the first battle's line starts mission c1s1m1 through battles/start.
            Assert.True(game.RunUntil(() => game.Requests.Any(r => r.Path == "battles/start" && r.Body.Contains("c1s1m1"))), "no first battle");
            // Fight plays the battle until the client sends battles/end.
            Assert.True(CampaignTests.Fight(game, () => game.Requests.Any(r => r.Path == "battles/end")), "the first battle did not end");
            // The first battle must be won with three stars.
            Assert.Contains("\"stars\":3", game.Requests.Single(r => r.Path == "battles/end").Body);
            BattleStageView battle = game.View<BattleStageView>();
            Assert.True(game.RunUntil(() => battle.battleResultsPanel.gameObject.activeSelf, 5), "no results");
            // The button is held until the rewards popup shows, to move past the results panel,
            // and released afterwards so later input isn't affected.
            Input.HoldMouseButton(0, true);
            game.RunUntil(() => game.View<MissionRewardsPopupView>() != null, 5);
            Input.HoldMouseButton(0, false);
            game.View<MissionRewardsPopupView>().OnOkButton();
            Assert.True(game.RunUntil(() => game.View<MainMenuView>() != null, 10), "not back at the main menu");

            // The battle's end records intro_first_battle as the intro phase's last step. No phase
            // is current afterwards, and the client did not restart.
            Assert.Equal(200, game.Requests.Single(r => r.Path == "players/ftue/step" && r.Body.Contains("intro_first_battle")).Status);
            Assert.Equal("intro_first_battle", game.ServerPlayer(p => p.ftueProgress.Single(f => f.phaseID == "intro").lastCompletedStep));
            Assert.Null(game.Get<FtueManagerService>().GetCurrentFtuePhase());
            Assert.False(restarted);
            Assert.Empty(warnings);
            Assert.Empty(game.Exceptions);
        }
    }
}
