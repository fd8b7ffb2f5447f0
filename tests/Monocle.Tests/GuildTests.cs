/*
 * Exercises the guild screens end to end. Each test creates a fresh anonymous player in the
 * server's game state and runs the game to its main menu. It then opens the guild view and presses
 * the buttons a player would. Results are checked in three places: the request's path and status,
 * the client's PlayerService and views, and the server's guilds, players and chat channels.
 * Helpers read private fields through Field, wait on conditions with RunUntil and answer the
 * confirm popups. Server state is only touched inside StateLock. Guilds the server already holds,
 * such as guild_tide, guild_keel and guild_wind, are used by their fixed ids and names.
 */
using System;
using System.Collections;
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
            // A new GUID per test makes a new player; storing it under the anonymous ID key lets
            // the client log in as the player made here.
            string anonID = Guid.NewGuid().ToString();
            PlayerPrefs.SetString(MonocleGameConstants.ANONYMOUS_ID_KEY, anonID);
            lock (TestEnvironment.Server.StateLock)
            {
                GameState state = TestEnvironment.Server.State;
                // The ANONYMOUS credential with that id creates the server's player for it.
                Player p = state.Authenticate(new List<string[]> { new[] { "ANONYMOUS", anonID } }, "Tester", "en");
                p.level = 3;
                // Every Gem item is removed before 150 GemEarned is added, so the player holds
                // exactly 150 gems; the create test relies on 150 − 100 = 50.
                p.inventory.RemoveAll(i => i.itemName.StartsWith("Gem"));
                GameState.Add(p, "GemEarned", 150);
                GameState.Add(p, "PvPAttempt", 5);
                // Takes the player out of whatever guild it was put in, so every test starts
                // guildless.
                state.RemoveMember(state.GuildOf(p), p);
                // setup runs inside the lock and may change server state directly.
                setup?.Invoke(p);
            }
            return RunningGame.AtMainMenu();
        }

        // Opens the guild screen from the main menu's guild button.
        internal static GuildView OpenGuild(RunningGame game)
        {
            // The view is taken before the press so it can be returned once the guilds request is
            // seen.
            GuildView view = game.View<GameUIManager>().GuildView;
            // The assertion requires that the button sent GET guilds.
            Assert.NotNull(game.Press(game.View<GameUIManager>().mainMenuView.OnShowGuildButton, "GET", "guilds"));
            return view;
        }

        // The guild items the panel lists, by name.
        static GuildSelectItemOrg Listed(RunningGame game, Component panel, string name)
        {
            // Inactive items count too, and among several matches the last is used; null entries
            // are skipped.
            Func<GuildSelectItemOrg> item = () => panel.GetComponentsInChildren<GuildSelectItemOrg>(true).LastOrDefault(i => i != null && Field<GuildInfo>(i, "guildInfo")?.name == name);
            Sees(game, () => item() != null, name + " listed");
            return item();
        }

        static void Sees(RunningGame game, Func<bool> condition, string what)
        {
            Assert.True(game.RunUntil(condition), what);
        }

        // Answers the two-choice popup shown with its confirm button.
        static void Confirm(RunningGame game)
        {
            // Option 2 is the confirm choice of the two-choice popup.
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

        /// <summary>
        /// Runs the read inside StateLock and returns its result.
        /// </summary>
        static R Server<R>(Func<GameState, R> read)
        {
            lock (TestEnvironment.Server.StateLock) return read(TestEnvironment.Server.State);
        }

        // Makes the player the owner of a new open guild with that many other new members; returns them.
        internal static List<Player> Own(Player p, int others)
        {
            // Takes no lock itself; it is called from Returning's setup, which already holds
            // StateLock.
            GameState state = TestEnvironment.Server.State;
            // Named "Own " plus the first 8 characters of the player's id; OPEN access, no admins.
            Guild g = new Guild { id = Guid.NewGuid().ToString(), name = "Own " + p.id.Substring(0, 8), accessType = "OPEN", ownerID = p.id, adminIDs = new List<string>(), memberIDs = new List<string>() };
            state.Guilds[g.id] = g;
            state.AddMember(g, p);
            // Other members are new players named "Mate 1" to "Mate n"; with others 0 the list is
            // empty and the player is alone.
            List<Player> mates = Enumerable.Range(1, others).Select(i => state.NewPlayer("Mate " + i, "en")).ToList();
            mates.ForEach(m => state.AddMember(g, m));
            return mates;
        }

        static Guild GuildOf(RunningGame game)
        {
            // Null when the player is in no guild, which the leave test asserts.
            return Server(s => s.GuildOf(s.Players[game.Get<PlayerService>().GetPlayerID()]));
        }

        // The members tab, shown and loaded.
        internal static GuildMembersPanelOrg MembersTab(RunningGame game, GuildView view)
        {
            // Opening the members tab loads the guild's leaderboard; the request must be sent.
            Assert.NotNull(game.Press(Field<InGuildPanelOrg>(view, "inGuildPanel").OnGuildMembersButton, "GET", "guilds/" + GuildOf(game).id + "/leaderboard"));
            return Field<GuildMembersPanelOrg>(Field<InGuildPanelOrg>(view, "inGuildPanel"), "guildMembersPanelOrg");
        }

        // The live row of the panel that shows the player.
        internal static T Row<T>(RunningGame game, Component panel, string playerID) where T : Component
        {
            // Rows are matched by the id in their private playerInfo, taking the last match among
            // active and inactive rows.
            Func<T> row = () => panel.GetComponentsInChildren<T>(true).LastOrDefault(i => i != null && Field<PlayerInfo>(i, "playerInfo")?.id == playerID);
            Sees(game, () => row() != null, playerID + " shown");
            return row();
        }

        // The chat channels the player's connections to the chat server stand-in have joined.
        static List<string> Chat(RunningGame game)
        {
            string id = game.Get<PlayerService>().GetPlayerID();
            // The chat server's private clients are read through reflection; each client's player
            // and channel set is read the same way.
            FieldInfo clients = typeof(ChatServer).GetField("clients", BindingFlags.Instance | BindingFlags.NonPublic);
            lock (TestEnvironment.Server.StateLock)
                return ((IEnumerable)clients.GetValue(TestEnvironment.Server.Chat)).Cast<object>().Where(c => Field<Player>(c, "player")?.id == id)
                    .SelectMany(c => Field<HashSet<string>>(c, "channels")).ToList();
        }

        // The guild of that name in the open guilds the no-guild page lists.
        static GuildSelectItemOrg Available(RunningGame game, GuildView view, string name)
        {
            // The join panel on the no-guild page lists the open guilds from guilds/available.
            return Listed(game, Field<JoinGuildPanelOrg>(Field<NoGuildPanelOrg>(view, "noGuildPanel"), "guildsJoinPanel"), name);
        }

        // The guild of that name in the results of a search for the text, on the no-guild page's search tab.
        static GuildSelectItemOrg Search(RunningGame game, GuildView view, string text, string name)
        {
            NoGuildPanelOrg noGuild = Field<NoGuildPanelOrg>(view, "noGuildPanel");
            noGuild.OnSearchPanelButton();
            SearchGuildPanelOrg search = Field<SearchGuildPanelOrg>(noGuild, "searchGuildPanelOrg");
            // The text is set on the input field before the search button reads it.
            Field<TMPro.TMP_InputField>(search, "searchInputField").text = text;
            search.OnSearchButton();
            return Listed(game, search, name);
        }

        // Confirms the no-guild page's create tab with that name.
        static void Create(GuildView view, string name)
        {
            NoGuildPanelOrg noGuild = Field<NoGuildPanelOrg>(view, "noGuildPanel");
            noGuild.OnCreatePanelButton();
            CreateGuildPanelOrg create = Field<CreateGuildPanelOrg>(noGuild, "createGuildPanel");
            // The name is typed into the create tab before it is confirmed.
            Field<TMPro.TMP_InputField>(create, "guildNameInput").text = name;
            create.OnConfirmCreateGuildButton();
        }

        [Fact]
        public void Browse_search_and_details_of_guilds()
        {
            var game = Returning();
            GuildView view = OpenGuild(game);
            Available(game, view, "Silent Keel");
            // Listing the open guilds must have come from guilds/available.
            Assert.Contains(game.Requests, r => r.Path == "guilds/available");

            // Searching "tide" must find Iron Tide, and its info button fetches guilds/guild_tide.
            Assert.NotNull(game.Press(Search(game, view, "tide", "Iron Tide").OnInfoButton, "GET", "guilds/guild_tide"));
            // The typed text is sent as the partialName query.
            Assert.Equal("tide", game.Requests.Last(r => r.Path == "guilds/search").Query["partialName"]);
            GuildDetailsPopupView details = game.View<GuildDetailsPopupView>();
            Sees(game, () => Field<TMPro.TMP_Text>(details, "nameLabel").text == "Iron Tide", "details");
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void Create_a_guild_pays_its_cost_then_modify_it()
        {
            var game = Returning();
            GuildView view = OpenGuild(game);
            // A random suffix keeps the name free on every run, since a taken name is refused.
            string name = "Crew " + Guid.NewGuid().ToString("N").Substring(0, 8);
            Assert.Equal(200, game.Press(() => Create(view, name), "POST", "guilds").Status);

            PlayerService player = game.Get<PlayerService>();
            // Creating costs 100 of the 150 gems, leaving 50.
            Sees(game, () => player.HasGuild() && player.GetPlayerGuildInfo().name == name && player.GetGems() == 50, "guild made, 100 gems paid");
            Assert.Equal(50, game.ServerPlayer(p => p.inventory.Single(i => i.itemName == "GemEarned").itemQuantity));
            string guildID = GuildOf(game).id;
            Assert.Equal(name, Server(s => s.Guilds[guildID].name));
            // The creator, as owner, joins both the members and the admins chat channels of the
            // new guild.
            Sees(game, () => Chat(game).Contains("guildMembers_" + guildID) && Chat(game).Contains("guildAdmins_" + guildID), "guild chats joined");
            Sees(game, () => Field<InGuildPanelOrg>(view, "inGuildPanel").gameObject.activeSelf, "in-guild page");

            view.OnManageGuildPanelButton();
            ManageGuildPanelOrg manage = Field<ManageGuildPanelOrg>(game.View<ManageGuildPopupView>(), "manageGuildPanelOrg");
            Field<TMPro.TMP_InputField>(manage, "guildMottoInput").text = "All hands";
            // Accepting the manage popup sends the new motto with guilds/updates.
            Assert.Equal(200, game.Press(manage.OnAcceptButton, "POST", "guilds/updates").Status);
            Sees(game, () => player.GetPlayerGuildInfo().motto == "All hands", "motto");
            Assert.Equal("All hands", Server(s => s.Guilds[guildID].motto));
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void Create_with_a_taken_name_shows_GUILD_NAME_TAKEN()
        {
            var game = Returning();

            // "iron tide" differs from the taken "Iron Tide" only in case and is still refused
            // with 400.
            Assert.Equal(400, game.Press(() => Create(OpenGuild(game), "iron tide"), "POST", "guilds").Status);
            Sees(game, () => Popup1(game) == Text("kLang_Guild.GuildNameTaken"), "name taken popup");
            Assert.False(game.Get<PlayerService>().HasGuild());
            // A refused create keeps all 150 gems.
            Assert.Equal(150, game.Get<PlayerService>().GetGems());
        }
        [Fact]
        public void Join_an_open_guild_then_leave_it()
        {
            var game = Returning();
            GuildView view = OpenGuild(game);
            Available(game, view, "Windward Company").OnItemButton();
            // Confirming the join popup on an open guild sends POST guilds/guild_wind/members.
            Assert.Equal(200, game.Press(() => Confirm(game), "POST", "guilds/guild_wind/members").Status);
            Sees(game, () => game.Get<PlayerService>().GetPlayerGuildInfo()?.id == "guild_wind", "joined");
            Assert.Equal("guild_wind", GuildOf(game).id);
            Sees(game, () => Chat(game).Contains("guildMembers_guild_wind"), "guild chat joined");
            Sees(game, () => Field<InGuildPanelOrg>(view, "inGuildPanel").gameObject.activeSelf, "in-guild page");

            // For a plain member the members tab's leave-or-disband button leaves.
            MembersTab(game, view).OnLeaveOrDisbandButton();
            Assert.Equal(200, game.Press(() => Confirm(game), "POST", "guilds/members/leave").Status);
            Sees(game, () => !game.Get<PlayerService>().HasGuild() && Field<NoGuildPanelOrg>(view, "noGuildPanel").gameObject.activeSelf, "left");
            Assert.Null(GuildOf(game));
            // Leaving drops every channel that starts with "guild".
            Sees(game, () => !Chat(game).Any(c => c.StartsWith("guild")), "guild chat left");
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void Request_to_join_a_closed_guild()
        {
            var game = Returning();
            // Silent Keel is closed, so picking it leads to a join request, not membership.
            Search(game, OpenGuild(game), "Silent", "Silent Keel").OnItemButton();

            Assert.Equal(200, game.Press(() => Confirm(game), "POST", "guilds/guild_keel/requests").Status);
            Sees(game, () => Popup1(game) == Text("kLang_Guild.InviteRequestedBody"), "requested popup");
            string id = game.Get<PlayerService>().GetPlayerID();
            // The request is stored on the server under the player's id.
            Assert.Contains(Server(s => s.Guilds["guild_keel"].requests), i => i.playerID == id);
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void Disband_the_guild_one_owns_alone()
        {
            // The player owns a guild with no other members, which is the case where disbanding is
            // allowed.
            var game = Returning(p => Own(p, 0));
            GuildView view = OpenGuild(game);
            string guildID = GuildOf(game).id;
            MembersTab(game, view).OnLeaveOrDisbandButton();

            Assert.Equal(200, game.Press(() => Confirm(game), "POST", "guilds/disband").Status);
            Sees(game, () => !game.Get<PlayerService>().HasGuild() && Field<NoGuildPanelOrg>(view, "noGuildPanel").gameObject.activeSelf, "disbanded");
            Assert.False(Server(s => s.Guilds.ContainsKey(guildID)));
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void Join_a_full_guild_shows_GUILD_FULL()
        {
            var game = Returning();
            Search(game, OpenGuild(game), "Iron", "Iron Tide").OnItemButton();

            // Iron Tide is full at 20 members, so joining is refused with 400 and its count stays
            // 20.
            Assert.Equal(400, game.Press(() => Confirm(game), "POST", "guilds/guild_tide/members").Status);
            Sees(game, () => Popup1(game) == Text("kLang_Guild.GuildIsFull"), "full popup");
            Assert.False(game.Get<PlayerService>().HasGuild());
            Assert.Equal(20, Server(s => s.Guilds["guild_tide"].memberIDs.Count));
        }

        [Fact]
        public void Disband_after_someone_joined_shows_GUILD_NOT_EMPTY()
        {
            var game = Returning(p => Own(p, 0));
            GuildView view = OpenGuild(game);
            lock (TestEnvironment.Server.StateLock)
                TestEnvironment.Server.State.AddMember(GuildOf(game), TestEnvironment.Server.State.NewPlayer("Latecomer", "en"));
            MembersTab(game, view).OnLeaveOrDisbandButton();

            Assert.Equal(400, game.Press(() => Confirm(game), "POST", "guilds/disband").Status);
            Sees(game, () => Popup1(game) == Text("kLang_Guild.GuildNotEmpty"), "not empty popup");
            Assert.True(game.Get<PlayerService>().HasGuild());
            // The owner and the latecomer remain.
            Assert.Equal(2, GuildOf(game).memberIDs.Count);
        }

        [Fact]
        public void Promote_demote_kick_and_hand_over_the_guild()
        {
            List<Player> mates = null;
            // The player owns a guild with two mates: mates[0] is promoted, demoted and finally
            // handed the guild, and mates[1] is kicked.
            var game = Returning(p => mates = Own(p, 2));
            GuildView view = OpenGuild(game);
            PlayerService player = game.Get<PlayerService>();
            GuildMembersPanelOrg members = MembersTab(game, view);

            Row<GuildMemberItemOrg>(game, members, mates[0].id).OnPromoteButton();
            Assert.Equal(200, game.Press(() => Confirm(game), "POST", "guilds/members/" + mates[0].id + "/promote").Status);
            Sees(game, () => player.GetPlayerGuildInfo().admins.Any(a => a.id == mates[0].id), "promoted");
            Assert.Contains(mates[0].id, GuildOf(game).adminIDs);

            Row<GuildMemberItemOrg>(game, members, mates[0].id).OnDemoteButton();
            Assert.Equal(200, game.Press(() => Confirm(game), "POST", "guilds/members/" + mates[0].id + "/demote").Status);
            // Demoting the only admin leaves no admins.
            Assert.Empty(GuildOf(game).adminIDs);

            Row<GuildMemberItemOrg>(game, members, mates[1].id).OnRemoveButton();
            Assert.Equal(200, game.Press(() => Confirm(game), "POST", "guilds/members/" + mates[1].id + "/kick").Status);
            Assert.DoesNotContain(mates[1].id, GuildOf(game).memberIDs);
            // After the kick the guild holds the owner and mates[0].
            Sees(game, () => player.GetNumPlayersInGuild() == 2, "kicked");

            // With other members present, the owner presses leave or disband first and then picks
            // the new owner on mates[0]'s row.
            members.OnLeaveOrDisbandButton();
            Row<GuildMemberItemOrg>(game, members, mates[0].id).OnAssignNewOwnerButton();
            Assert.Equal(200, game.Press(() => Confirm(game), "POST", "guilds/members/" + mates[0].id + "/transferGuild").Status);
            Assert.Equal(mates[0].id, GuildOf(game).ownerID);
            // Handing over ends the player's ownership in the client too.
            Sees(game, () => !player.IsGuildOwner(), "handed over");
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void Invite_revoke_approve_and_deny()
        {
            List<Player> askers = new List<Player>();
            var game = Returning(p =>
            {
                // The owned guild starts with two pending join requests, from Asker A and Asker B.
                Own(p, 0);
                GameState state = TestEnvironment.Server.State;
                askers = new List<Player> { state.NewPlayer("Asker A", "en"), state.NewPlayer("Asker B", "en") };
                askers.ForEach(a => state.GuildOf(p).requests.Add(new GuildInvite { playerID = a.id, date = GameState.Now() }));
            });
            GuildView view = OpenGuild(game);
            InGuildPanelOrg inGuild = Field<InGuildPanelOrg>(view, "inGuildPanel");
            inGuild.OnGuildInvitesButton();
            GuildInvitesPanelOrg invites = Field<GuildInvitesPanelOrg>(inGuild, "guildInvitesPanelOrg");

            Field<TMPro.TMP_InputField>(invites, "searchInputField").text = "Mara";
            // The typed name is sent as the partialName query of the player search.
            Assert.Equal("Mara", game.Press(invites.OnPlayerSearchRequested, "GET", "players/search/names").Query["partialName"]);
            SearchResultsPanelOrg results = Field<SearchResultsPanelOrg>(view, "playerSearchPanel");
            Sees(game, () => results.GetComponentsInChildren<GuildPlayerSearchItem>(true).Any(i => i.playerInfo?.id == "npc_mara"), "Mara found");
            results.GetComponentsInChildren<GuildPlayerSearchItem>(true).Last(i => i.playerInfo?.id == "npc_mara").OnInviteButton();
            Assert.Equal(200, game.Press(() => Confirm(game), "POST", "guilds/members/npc_mara/invite").Status);
            string guildID = GuildOf(game).id;
            Sees(game, () => game.Get<PlayerService>().GetPlayerGuildInfo().invitations.Any(i => i.invitee.id == "npc_mara"), "invited");
            // Inviting puts a mail in npc_mara's server inbox carrying a GUILD_INVITE action with
            // this guild's id.
            Assert.Contains(Server(s => s.Players["npc_mara"].inbox), m => m.actionAttachments?.Any(a => a.actionType == "GUILD_INVITE" && a.actionParams["guildID"] == guildID) == true);

            // The results panel is closed so the invites tab rows can be used.
            results.OnCloseButton();
            Row<GuildInvitesItemOrg>(game, invites, "npc_mara").OnUninviteButton();
            Assert.Equal(200, game.Press(() => Confirm(game), "POST", "guilds/members/npc_mara/disinvite").Status);
            // Revoking removes the only invitation.
            Assert.Empty(GuildOf(game).invitations);

            Row<GuildInviteRequestItemOrg>(game, invites, askers[0].id).OnAcceptButton();
            Assert.Equal(200, game.Press(() => Confirm(game), "POST", "guilds/members/" + askers[0].id + "/approve").Status);
            Assert.Contains(askers[0].id, GuildOf(game).memberIDs);

            Row<GuildInviteRequestItemOrg>(game, invites, askers[1].id).OnDenyButton();
            Assert.Equal(200, game.Press(() => Confirm(game), "POST", "guilds/members/" + askers[1].id + "/reject").Status);
            // Approving one request and rejecting the other leaves no requests.
            Assert.Empty(GuildOf(game).requests);
            // The approved asker makes two members with the owner.
            Sees(game, () => game.Get<PlayerService>().GetNumPlayersInGuild() == 2, "approved");
            Assert.Empty(game.Exceptions);
        }
    
        [Fact]
        public void Guild_tasks_list_the_task_quests_and_the_completed_guild_reward_is_claimed()
        {
            var game = Returning(p =>
            {
                Own(p, 0);
                // A completed, unclaimed guild_task_reward quest with progress 10 lets the claim
                // button pay out.
                p.quests.Add(new QuestProgress { questID = "guild_task_reward", progress = 10, isCompleted = true, lastUpdatedDate = GameState.Now() });
            });
            GuildView view = OpenGuild(game);
            GuildTasksPanelOrg tasks = Field<GuildTasksPanelOrg>(Field<InGuildPanelOrg>(view, "inGuildPanel"), "guildTasksPanelOrg");
            Sees(game, () => tasks.gameObject.activeInHierarchy, "tasks tab");
            QuestDefinitionService quests = game.Get<QuestDefinitionService>();
            string description = quests.GetLocalizedDescription(quests.GetQuestDefinition("quest_win_first_mission"));
            // The task for quest_win_first_mission is listed with its localized description and a
            // points label of 10.
            Assert.Contains(Field<List<GuildTaskItemOrg>>(tasks, "tasks"), t => Field<TMPro.TMP_Text>(t, "descriptionLabel").text == description
                && Field<TMPro.TMP_Text>(t, "pointLabel").text == LocalizationManager.GetInstance().GetString("kLang_Guild.Points", "10"));
            // quest_reach_level_3 must not appear among the guild tasks.
            Assert.DoesNotContain(Field<List<GuildTaskItemOrg>>(tasks, "tasks"), t => Field<TMPro.TMP_Text>(t, "descriptionLabel").text == quests.GetLocalizedDescription(quests.GetQuestDefinition("quest_reach_level_3")));

            Assert.Equal(200, game.Press(Field<InGuildPanelOrg>(view, "inGuildPanel").OnTaskClaimButton, "POST", "quests/guild_task_reward/claim").Status);
            // Claiming marks the quest claimed and gives 50 GuildCurrency, matching the server's
            // inventory.
            Sees(game, () => game.Get<PlayerService>().HasClaimedQuest("guild_task_reward") && game.Get<PlayerService>().GetAmount("GuildCurrency") == 50, "guild reward claimed");
            Assert.Equal(50, game.ServerPlayer(p => p.inventory.Single(i => i.itemName == "GuildCurrency").itemQuantity));
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void A_guild_tasks_go_opens_the_campaign_on_its_sectors()
        {
            var game = Returning(p => Own(p, 0));
            GuildView view = OpenGuild(game);
            GuildTasksPanelOrg tasks = Field<GuildTasksPanelOrg>(Field<InGuildPanelOrg>(view, "inGuildPanel"), "guildTasksPanelOrg");
            QuestDefinitionService quests = game.Get<QuestDefinitionService>();
            string description = quests.GetLocalizedDescription(quests.GetQuestDefinition("quest_win_first_mission"));
            Sees(game, () => Field<List<GuildTaskItemOrg>>(tasks, "tasks").Any(t => Field<TMPro.TMP_Text>(t, "descriptionLabel").text == description), "the task listed");

            // Go on the first-mission task leaves the guild screen for the campaign.
            Field<List<GuildTaskItemOrg>>(tasks, "tasks").First(t => Field<TMPro.TMP_Text>(t, "descriptionLabel").text == description).OnGoButton();

            Sees(game, () => game.View<SectorItemOrg>() != null, "the campaign's sectors");
            // The campaign opens on c1 with mission c1s1m1 selected, and the guild view is hidden.
            Assert.Equal("c1s1m1", game.View<SectorItemOrg>().selectedMissionId);
            Assert.Equal("c1", game.View<GameUIManager>().CampaignView.currentCampaignViewParams.campaignID);
            Assert.False(view.gameObject.activeSelf);
            Assert.Empty(game.Exceptions);
        }
}
}
