/*
 * Drives the running game through its service features (chat relay, the settings popup, the terms
 * of service gate, push registration and deep links) by calling view handlers directly, then
 * checks the results in signals, PlayerPrefs, Unity log lines and the requests the game server
 * recorded. Each test starts its own RunningGame at the main menu. The terms test first rewrites
 * config.json and restores it once start-up is over. Most tests end by asserting that the game
 * logged no exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using jalvabex.prirovex.monocle;
using jalvabex.prirovex.monocle.server.chat.protocol;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using jalvabex.prirovex.sharedcomponents.core;
using LitJson;
using TMPro;
using UnityEngine;
using Xunit;

namespace Monocle.Tests
{
    /// <summary>Chat, settings, terms of service and push registration, from the running game.</summary>
    public class ServicesTests : UnityTest
    {

        [Fact]
        public void A_chat_message_typed_in_the_chat_view_comes_back_from_the_chat_server_on_its_channel()
        {
            RunningGame game = RunningGame.AtMainMenu();
            var chat = game.Get<IServerService>().GetChatServerManager();
            // The chat manager is captured once, so the predicate guards against null; without
            // that guard the wait would throw instead of failing with its message.
            Assert.True(game.RunUntil(() => chat != null && chat.IsConnected), "chat not connected");
            ChatServerMessage received = null;
            // The listener is added before sending so the echo cannot arrive unheard, and it
            // filters on the text so that other traffic on the channel is ignored.
            game.Get<ChatMessageReceivedSignal>().AddListener(m => { if (m.message == "hello squad") received = m; });

            game.View<ChatBarView>().OnChatBarButton();
            // Two frames let the chat view opened by the bar button come up before it is looked
            // up.
            PlayerLoop.RunFrames(2);
            ChatView view = game.View<ChatView>();
            // The private input field is reached through Field and filled as if typed, so the send
            // handler reads this text.
            Field<TMP_InputField>(view, "messageInput").text = "hello squad";
            view.OnSendButton();

            Assert.True(game.RunUntil(() => received != null), "message not relayed");
            // The relayed message must name the global channel and give the PlayerService's own id
            // as the sender.
            Assert.Equal("global", received.channel);
            Assert.Equal(game.Get<PlayerService>().GetPlayerID(), received.senderPlayerID);
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void Settings_show_the_version_keep_the_music_choice_open_the_EULA_and_FAQ_and_restart_on_a_new_language()
        {
            var logs = new List<string>();
            // The OpenURL call and the FAQ request are checked as Unity log lines, so every
            // message is collected from before the game starts.
            Application.logMessageReceived += (message, stack, type) => logs.Add(message);
            RunningGame game = RunningGame.AtMainMenu();
            bool restarted = false;
            game.Get<RestartClientSignal>().AddListener(() => restarted = true);

            game.View<HUDView>().OnSettingsButton();
            PlayerLoop.RunFrames(2);
            SettingsPopupView settings = game.View<SettingsPopupView>();
            // The version label only has to contain Application.version, so any surrounding text
            // is allowed.
            Assert.Contains(Application.version, Field<TMP_Text>(settings, "gameVersionLabel").text);

            bool music = AudioManager.GetInstance().IsMusicEnabled();
            settings.OnToggleMusicButton();
            // PlayerPrefs holds 1 for music on and 0 for off, defaulting to 1 when unset, and the
            // toggle must store the opposite of the state read before it: enabled (true) gives 0.
            Assert.Equal(music ? 0 : 1, PlayerPrefs.GetInt("AUDIO_MUSIC_ENABLED", 1));

            settings.OnEulaButton();
            // The expected URL is the Android EULA entry of the GameRules.json game data,
            // appearing as the logged OpenURL line.
            Assert.Contains("Application.OpenURL: " + TestEnvironment.GameData("GameRules.json")["urlForEulaAndroid"], logs);

            settings.OnHelpButton();   // the customer service's FAQ
            Assert.Contains("HelpShift FAQ requested", logs);

            TMP_Dropdown languages = Field<TMP_Dropdown>(settings, "languageDropdown");
            languages.value = languages.options.FindIndex(o => o.text == "NONE");   // the debug language, listed with the debug panel
            settings.OnNewLanguageSelected();
            Assert.True(restarted, "no restart after a new language");
            // The desired language code must equal the chosen option's text in lower case.
            Assert.Equal(languages.options[languages.value].text.ToLower(), LocalizationManager.GetInstance().GetDesiredLanguageCode());
        }

        [Fact]
        public void Terms_of_service_show_at_start_when_enabled_and_agreeing_is_kept_and_recorded()
        {
            // The terms panel shows at start only when enableTOSPanel in this config.json is true,
            // so the file is rewritten with it set before the game starts.
            string file = Path.Combine(TestEnvironment.Root, "src", "Assets", "StreamingAssets", "config.json");
            string config = File.ReadAllText(file);
            JsonData tos = JsonMapper.ToObject(config);
            tos["enableTOSPanel"] = true;
            File.WriteAllText(file, tos.ToJson());
            RunningGame game;
            // The finally block puts the original text back even if start-up throws, so later
            // tests read the unchanged config.
            try { game = RunningGame.AtMainMenu(); }
            finally { File.WriteAllText(file, config); }

            TermsOfServicePopupView terms = game.View<TermsOfServicePopupView>();
            Assert.NotNull(terms);
            terms.OnAcceptButton();
            // Accepting stores 1 under TOS_AGREEMENT_KEY.
            Assert.Equal(1, PlayerPrefs.GetInt("TOS_AGREEMENT_KEY"));
            // The agreement reaches the server as an eulaCompliance event inside a bulk analytics
            // request, and the wait allows a limit of 20 for the batch to go out.
            Assert.True(game.RunUntil(() => game.Requests.Any(r => r.Path == "sessions/analytics/bulk" && r.Body.Contains("eulaCompliance")), 20),
                "agreement not recorded");
        }

        [Fact]
        public void Push_registration_on_a_platform_without_push_resolves_with_no_token_sent()
        {
            RunningGame game = RunningGame.AtMainMenu();
            game.View<MainMenuView>().RegisterForNotifications();
            PlayerLoop.RunFrames(3);
            // Registration resolves at once on this platform: within three frames the resolved
            // flag is 1, and no token is posted to players/gcmTokens.
            Assert.Equal(1, PlayerPrefs.GetInt("PLAYER_NATIVE_NOTIFICATIONS_RESOLVED"));
            Assert.DoesNotContain(game.Requests, r => r.Path == "players/gcmTokens");
        }
    
        [Fact]
        public void Deep_links_open_their_views()
        {
            RunningGame game = RunningGame.AtMainMenu();
            var deepLink = game.Get<NavigateDeepLinkSignal<string, IViewParams>>();
            string card = game.Get<PlayerService>().GetCardList()[0].cardDefinitionID;
            // Each entry pairs a link target and its view parameters with a check that the
            // expected view is up. Campaign and card details take parameters, and the card is the
            // first one in the player's list.
            var links = new List<(string, IViewParams, Func<bool>)>
            {
                ("campaign", new CampaignViewParams { campaignID = "c1" }, () => game.View<CampaignView>()), ("guild", null, () => game.View<GuildView>()),
                ("collection", null, () => game.View<CollectionView>()), ("events.daily", null, () => game.View<EventsView>()),
                ("cardDetails", new CardDetailsViewParams { filteredCardList = new List<string> { card } }, () => game.View<CardDetailsView>()),
                ("store", null, () => game.View<StoreView>()), ("store:shipmentsMain", null, () => game.View<ShipmentsView>()),
            };
            foreach ((string target, IViewParams viewParams, Func<bool> opened) in links)
            {
                // Links are dispatched one after another, each waited on for up to 5 before the
                // next, so every view is opened from whatever the previous link left on screen.
                deepLink.Dispatch(target, viewParams);
                Assert.True(game.RunUntil(opened, 5), target + " did not open");
            }
            Assert.Empty(game.Exceptions);
        }
    }
}
