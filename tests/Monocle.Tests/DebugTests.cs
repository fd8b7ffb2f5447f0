/*
 * Drives the debug commands panel of a game run to its main menu and checks each command's effect
 * in the client's services and in the server's player state. OpenDebugPanel walks from the HUD's
 * settings button through the settings popup to the debug panel, and both tests start from it.
 * Most commands only act once a request completes, so each check waits with RunUntil, or with
 * Press and Await on the named request, before asserting.
 */
using System;
using System.Linq;
using System.Reflection;
using jalvabex.prirovex.monocle;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using UnityEngine;
using Xunit;

namespace Monocle.Tests
{
    /// <summary>The debug panel, opened from the HUD's settings: each button's route applied to the stand-in's state.</summary>
    public class DebugTests : UnityTest
    {
        internal static DebugCommandsView OpenDebugPanel(RunningGame game)
        {
            // Two frames after each press give the opened popup time to appear before it is looked
            // up.
            game.View<HUDView>().OnSettingsButton();
            PlayerLoop.RunFrames(2);
            game.View<SettingsPopupView>().OnDebugButton();
            PlayerLoop.RunFrames(2);
            return game.View<DebugCommandsView>();
        }

        [Fact]
        public void Debug_panel_adds_currency_and_cards_creates_mail_and_sends_the_debug_time()
        {
            RunningGame game = RunningGame.AtMainMenu();
            DebugCommandsView debug = OpenDebugPanel(game);
            PlayerService player = game.Get<PlayerService>();

            // Gold is read first so the 1000 the button adds can be checked as a difference.
            int gold = player.GetGold();
            debug.OnPlayerGoldButton();
            Assert.True(game.RunUntil(() => player.GetGold() == gold + 1000), "gold not added");
            // The server's Gold item must show the same new total.
            Assert.Equal(gold + 1000, game.ServerPlayer(p => p.inventory.Single(i => i.itemName == "Gold").itemQuantity));

            // The characters panel: the first card not owned added, then one evolution up.
            debug.OnCharactersDebugButton();
            debug.OnEditCardsButton();
            DebugCharactersOrg characters = game.View<DebugCharactersOrg>();
            // The first definition the player does not own, so adding it is a visible change.
            string cardID = game.Get<CardDefinitionService>().GetCardDefinitions().First(c => !player.PlayerHasCard(c.cardDefinitionID)).cardDefinitionID;
            // Steps the panel forward until its private current definition is the chosen card, so
            // the add button acts on that card.
            while (((CardDefinitionInfo)typeof(DebugCharactersOrg).GetField("currentCardDefinitionInfo", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(characters)).cardDefinitionID != cardID)
                characters.OnNextButton();
            characters.OnAddCharacterButton();
            Assert.True(game.RunUntil(() => player.PlayerHasCard(cardID)), "card not added");
            // The evolution level is saved so the server's copy can be checked for exactly one
            // more.
            int evo = player.GetCardStateInfo(cardID).evoLevel;
            characters.OnAddEvoLevelButton();
            Assert.True(game.RunUntil(() => game.ServerPlayer(p => p.cards.Single(c => c.cardID == cardID).evoLevel) == evo + 1), "card state not set");

            // A personal mail, seen in the next main-menu poll.
            int mails = game.Get<InboxService>().GetInboxItems().Count;
            // Press runs the button and waits for the POST; the mail is created on the server
            // only.
            game.Press(debug.OnAddIndividualInboxItemButton, "POST", "debug/inboxItems");
            // The client learns of the new mail only from a main-menu poll.
            game.Press(() => game.View<GameUIManager>().mainMenuView.DoMainMenuPoll(false), "GET", "mainMenu");
            Assert.Equal(200, game.Requests.Last(r => r.Path == "debug/inboxItems").Status);
            Assert.True(game.RunUntil(() => game.Get<InboxService>().GetInboxItems().Count == mails + 1), "mail not seen");

            // The time panel's offset goes with the next request.
            debug.OnEventTimeDebugButton();
            DebugTimePanelOrg timePanel = game.View<DebugTimePanelOrg>();
            // The panel's day calendar is private and is moved one day ahead through reflection.
            var dayCalendar = (Paroxe.SuperCalendar.Calendar)typeof(DebugTimePanelOrg).GetField("dayCalendar", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(timePanel);
            dayCalendar.DateTime = dayCalendar.DateTime.AddDays(1);
            // One frame lets the panel pick up the new date before the set button reads it.
            PlayerLoop.RunFrames(1);
            timePanel.OnSetDebugEventTimeButton();
            debug.OnPlayerGemButton();
            // The offset travels as a header on the next request; one day is 86,400,000 ms, and
            // 2,000 ms either way allows for time passing between setting and sending.
            long sent = long.Parse(game.Await("POST", "debug/currency").Headers["X-PRIROVEX-Event-Debug"]);
            Assert.InRange(sent, 86400000 - 2000, 86400000 + 2000);
            // Cleared so the offset is not sent with later requests.
            timePanel.OnClearDebugEventTimeButton();
            Assert.Empty(game.Exceptions);
        }
    
        [Fact]
        public void Debug_panel_completes_missions_fills_the_guild_checks_the_RNG_lists_variants_and_causes_an_error()
        {
            RunningGame game = RunningGame.AtMainMenu();
            DebugCommandsView debug = OpenDebugPanel(game);
            string popup = null;
            // Records the next one-choice popup as "title: description".
            game.Get<ShowPopup1ChoiceSignal<Panel1ChoiceInfo>>().AddListener(info => popup = info.titleText + ": " + info.descriptionText);

            debug.DebugUnlockAllMissions();
            Assert.True(game.RunUntil(() => popup != null), "no popup");
            Assert.Equal("Unlocked!: All Missions Unlocked!", popup);
            // Unlocking all missions also gives c1s1m1 full stars.
            Assert.Equal(3, game.Get<PlayerService>().GetMission("c1s1m1").stars);

            popup = null;
            debug.DebugTestRNG();
            Assert.True(game.RunUntil(() => popup != null), "no RNG popup");
            Assert.Equal("RNG Check Result: Everything's nominal.", popup);

            Assert.Equal(200, game.Press(debug.OnDebugFillGuildButton, "POST", "debug/guilds/fillUp").Status);
            // The guild member limit comes from GuildRules.json.
            int max = (int)TestEnvironment.GameData("GuildRules.json")["maxMemberCount"];
            // The starter guild every new player joins may already be past the limit when many tests ran before.
            Assert.True(game.RunUntil(() => game.Get<PlayerService>().GetPlayerGuildInfo().members.Count >= max), "guild not filled");

            debug.OnDebugSetVariantButton();
            game.Await("GET", "debug/variants");
            // The variant list fetched from debug/variants must reach the dropdown.
            Assert.Contains(game.View<DebugSetVariantPanelOrg>().configVariantDropdown.options, o => o.text == "variant_b");

            // The server answers with 500 and the client must survive it without an exception.
            Assert.Equal(500, game.Press(debug.TestCauseServerError, "GET", "debug/error").Status);
            Assert.Empty(game.Exceptions);
        }
    }
}
