using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GameServer;
using jalvabex.prirovex.monocle;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using UnityEngine;
using Xunit;

namespace Monocle.Tests
{
    /// <summary>The guild jobs, from the main menu's guild button, with guilds kept in the server stand-in.</summary>
    public class GuildTests : UnityTest
    {
        // The game run to its main menu as a returning level 3 player with 150 gems, in no guild, then setup.
        static RunningGame Returning(Action<Player> setup = null)
        {
            string anonID = Guid.NewGuid().ToString();
            PlayerPrefs.SetString(MonocleGameConstants.ANONYMOUS_ID_KEY, anonID);
            lock (TestEnvironment.Server.StateLock)
            {
                GameState state = TestEnvironment.Server.State;
                Player p = state.Authenticate(new List<string[]> { new[] { "ANONYMOUS", anonID } }, "Tester", "en");
                p.level = 3;
                p.inventory.Add(new InventoryItem { itemName = "GemEarned", itemQuantity = 150 });
                p.inventory.Add(new InventoryItem { itemName = "PvPAttempt", itemQuantity = 5 });
                state.RemoveMember(state.GuildOf(p), p);
                setup?.Invoke(p);
            }
            return RunningGame.AtMainMenu();
        }

        // Opens the guild screen from the main menu's guild button.
        static GuildView OpenGuild(RunningGame game)
        {
            GuildView view = game.View<GameUIManager>().GuildView;
            game.View<GameUIManager>().mainMenuView.OnShowGuildButton();
            Assert.NotNull(game.Await("GET", "guilds"));
            return view;
        }

        // The guild items the panel lists, by name.
        static GuildSelectItemOrg Listed(Component panel, string name)
        {
            return panel.GetComponentsInChildren<GuildSelectItemOrg>(true).Single(i => F<GuildInfo>(i, "guildInfo").name == name);
        }

        // Answers the two-choice popup shown with its confirm button.
        static void Confirm(RunningGame game)
        {
            game.View<Panel2ChoiceOrganizer>().OnOption2Button();
        }

        static string Popup1(RunningGame game)
        {
            return game.View<Panel1ChoiceOrganizer>().descriptionLabel.text;
        }

        static string Text(string key)
        {
            return LocalizationManager.GetInstance().GetString(key);
        }

        static T F<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
        }

        static R Server<R>(Func<GameState, R> read)
        {
            lock (TestEnvironment.Server.StateLock) return read(TestEnvironment.Server.State);
        }

        [Fact]
        public void Browse_search_and_details_of_guilds()
        {
            var game = Returning();
            GuildView view = OpenGuild(game);
            Assert.NotNull(game.Await("GET", "guilds/available"));
            NoGuildPanelOrg noGuild = F<NoGuildPanelOrg>(view, "noGuildPanel");
            Assert.True(noGuild.gameObject.activeSelf);
            Listed(F<JoinGuildPanelOrg>(noGuild, "guildsJoinPanel"), "Silent Keel");

            noGuild.OnSearchPanelButton();
            SearchGuildPanelOrg search = F<SearchGuildPanelOrg>(noGuild, "searchGuildPanelOrg");
            F<TMPro.TMP_InputField>(search, "searchInputField").text = "tide";
            search.OnSearchButton();
            Assert.Equal("tide", game.Await("GET", "guilds/search").Query["partialName"]);
            Listed(search, "Iron Tide").OnInfoButton();
            Assert.NotNull(game.Await("GET", "guilds/guild_tide"));
            GuildDetailsPopupView details = game.View<GuildDetailsPopupView>();
            Assert.Equal("Iron Tide", F<TMPro.TMP_Text>(details, "nameLabel").text);
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void Create_a_guild_pays_its_cost_then_modify_it()
        {
            var game = Returning();
            GuildView view = OpenGuild(game);
            NoGuildPanelOrg noGuild = F<NoGuildPanelOrg>(view, "noGuildPanel");
            noGuild.OnCreatePanelButton();
            CreateGuildPanelOrg create = F<CreateGuildPanelOrg>(noGuild, "createGuildPanel");
            string name = "Crew " + Guid.NewGuid().ToString("N").Substring(0, 8);
            F<TMPro.TMP_InputField>(create, "guildNameInput").text = name;
            create.OnConfirmCreateGuildButton();
            Assert.Equal(200, game.Await("POST", "guilds").Status);

            PlayerService player = game.Get<PlayerService>();
            Assert.Equal(name, player.GetPlayerGuildInfo().name);
            Assert.Equal(50, player.GetGems());
            Assert.Equal(50, game.ServerPlayer(p => p.inventory.Single(i => i.itemName == "GemEarned").itemQuantity));
            Assert.Equal(name, Server(s => s.GuildOf(s.Players[player.GetPlayerID()]).name));
            Assert.True(F<InGuildPanelOrg>(view, "inGuildPanel").gameObject.activeSelf);

            view.OnManageGuildPanelButton();
            ManageGuildPanelOrg manage = F<ManageGuildPanelOrg>(game.View<ManageGuildPopupView>(), "manageGuildPanelOrg");
            F<TMPro.TMP_InputField>(manage, "guildMottoInput").text = "All hands";
            manage.OnAcceptButton();
            Assert.Equal(200, game.Await("POST", "guilds/updates").Status);
            Assert.Equal("All hands", player.GetPlayerGuildInfo().motto);
            Assert.Equal("All hands", Server(s => s.GuildOf(s.Players[player.GetPlayerID()]).motto));
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void Create_with_a_taken_name_shows_GUILD_NAME_TAKEN()
        {
            var game = Returning();
            NoGuildPanelOrg noGuild = F<NoGuildPanelOrg>(OpenGuild(game), "noGuildPanel");
            noGuild.OnCreatePanelButton();
            CreateGuildPanelOrg create = F<CreateGuildPanelOrg>(noGuild, "createGuildPanel");
            F<TMPro.TMP_InputField>(create, "guildNameInput").text = "iron tide";
            create.OnConfirmCreateGuildButton();

            Assert.Equal(400, game.Await("POST", "guilds").Status);
            Assert.Equal(Text("kLang_Guild.GuildNameTaken"), Popup1(game));
            Assert.False(game.Get<PlayerService>().HasGuild());
            Assert.Equal(150, game.Get<PlayerService>().GetGems());
        }
    }
}
