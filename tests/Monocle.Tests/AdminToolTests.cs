using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GameServer;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.monocle.tools.admin;
using LitJson;
using strange.extensions.context.impl;
using strange.extensions.injector.api;
using TMPro;
using UnityEngine;
using Xunit;

namespace Monocle.Tests
{
    /// <summary>The admin tool against the game server stand-in: its login, searches and player and guild edits.</summary>
    public class AdminToolTests : UnityTest
    {
        /// <summary>
        /// Holds the message and stack of each Exception-type log entry received after Start
        /// subscribed; the first test asserts this is empty at its end.
        /// </summary>
        readonly List<string> exceptions = new List<string>();
        AT_MainView view;

        /// <summary>
        /// Only requests recorded after the first before entries, so an earlier answer on the same
        /// route is never mistaken for this press's answer.
        /// </summary>
        List<ReceivedRequest> Since(int before) { return TestEnvironment.Server.Received.Skip(before).ToList(); }

        // Presses a handler and runs until the stand-in has answered the admin route and the view has the answer
        // (its busy panel hidden); returns the request.
        ReceivedRequest Press(Action handler, string path)
        {
            // Taken before the handler runs, because the handler may send its request at once.
            int before = TestEnvironment.Server.Received.Count;
            handler();
            // The request alone being recorded does not show that the view has handled its answer,
            // so the wait also needs the busy panel hidden.
            GameObject busy = Field<GameObject>(view, "busyPanel");
            // The wait's result is not checked. If it runs out, FirstOrDefault below gives null,
            // and the caller's .Status then throws a NullReferenceException.
            PlayerLoop.RunUntil(() => Since(before).Any(r => r.Path == path) && !busy.activeSelf, 20);
            // One more frame lets the view finish what the answer set off before the caller reads
            // the view.
            PlayerLoop.RunFrames(1);
            // The first request on that route after the press, or null if none came.
            return Since(before).FirstOrDefault(r => r.Path == path);
        }

        // The tool started, its login answered with the admin login the stand-in's data holds.
        AT_LoginOrg Start()
        {
            // A new handler is added on every Start; only LogType.Exception entries are kept.
            Application.logMessageReceived += (message, stack, type) => { if (type == LogType.Exception) exceptions.Add(message + "\n" + stack); };
            Program.LoadScene("AdminToolScene");
            // The view is the first AT_MainView found in the loaded scene, and every later lookup
            // goes through it.
            view = UnityEngine.Object.FindObjectOfType<AT_MainView>();
            AT_LoginOrg login = Field<AT_LoginOrg>(view, "loginOrg");
            // The login is treated as shown once its private callback is set; the wrong-password
            // test checks that this stays set after a refusal.
            Assert.True(PlayerLoop.RunUntil(() => Field<object>(login, "callback") != null, 10), "no login shown");
            return login;
        }

        ReceivedRequest LogIn(AT_LoginOrg login, string name, string password)
        {
            // Fills the login's user name and password fields, then confirms through Press. The
            // admin/auth request it returns carries the status the callers assert.
            Field<TMP_InputField>(login, "userName").text = name;
            Field<TMP_InputField>(login, "password").text = password;
            return Press(login.OnConfirm, "admin/auth");
        }

        static Player Captain { get { return TestEnvironment.Server.State.Players["npc_captain"]; } }

        [Fact]
        public void Admin_logs_in_finds_a_player_edits_it_and_its_guild_and_sends_inbox_items()
        {
            AT_LoginOrg login = Start();
            JsonData admin = JsonMapper.ToObject(File.ReadAllText(Path.Combine(TestEnvironment.RepoRoot, "stubs", "GameServer", "Data", "admins.json")))[0];
            Assert.Equal(200, LogIn(login, (string)admin["adminUserName"], (string)admin["authCredentials"]).Status);
            // locToCurrency fills only after login, with the game configuration; the inventory
            // picker below maps its choices through it.
            Assert.True(PlayerLoop.RunUntil(() => view.locToCurrency.Count > 0, 20), "game configuration not loaded");
            TMP_InputField search = Field<TMP_InputField>(view, "searchInput");

            // The seed player by friend code; a right click on its row opens its details with its inbox.
            lock (TestEnvironment.Server.StateLock) search.text = Captain.friendCode;
            Assert.Equal(200, Press(view.OnSearchPlayersByFriendCode, "admin/players/friendcode").Status);
            // Single fails if the search gives no row, or more than one row, for npc_captain.
            AT_PlayerOrg row = Field<List<AT_PlayerOrg>>(view, "playerRows").Single(r => r.player.id == "npc_captain");
            // A right-button click opens the details, and opening them loads the player's inbox,
            // hence the admin/inbox/player route.
            Assert.Equal(200, Press(() => row.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null) { button = UnityEngine.EventSystems.PointerEventData.InputButton.Right }), "admin/inbox/player").Status);
            AT_PlayerDetailsOrg details = Field<AT_PlayerDetailsOrg>(view, "playerDetails");
            Assert.True(details.gameObject.activeSelf);

            // Force the first mission's three stars, through its row and the confirmation panel.
            details.OnMissionProgress();
            // The first entry exists only after OnMissionProgress; its click opens its context
            // detail, and that detail's OnClick sends the progress request.
            AT_MissionEntryOrg mission = Field<List<AT_MissionEntryOrg>>(details, "missionEntries")[0];
            mission.OnClick();
            Assert.Equal(200, Press(Field<AT_ContextActionDetailOrg>(mission, "contextDetail").OnClick, "admin/players/mission/progress").Status);
            // Matched by the entry's own missionDefID, so the test does not depend on which
            // mission comes first.
            lock (TestEnvironment.Server.StateLock) Assert.Equal(3, Captain.missions.Single(m => m.missionDefID == mission.info.missionDefID).stars);

            // 50 of the first item picked, to the checked player; then the ban, the name reset.
            row = Field<List<AT_PlayerOrg>>(view, "playerRows").Single();
            row.check.isOn = true;
            view.OnAdjustInventory();
            AT_InventoryPickerOrg picker = Field<AT_InventoryPickerOrg>(view, "inventoryPicker");
            // The picker's first choice must be a key of locToCurrency, which gives the inventory
            // item name the server uses.
            string item = view.locToCurrency[picker.choices.First()];
            int held;
            // Sums every stack of that item. For example, stacks of 10 and 5 give held 15; after
            // adding 50, the check below expects exactly one stack holding 65.
            lock (TestEnvironment.Server.StateLock) held = Captain.inventory.Where(i => i.itemName == item).Sum(i => i.itemQuantity);
            Field<TMP_InputField>(picker, "quantity").text = "50";
            Assert.Equal(200, Press(picker.OnConfirm, "admin/currency").Status);
            lock (TestEnvironment.Server.StateLock) Assert.Equal(held + 50, Captain.inventory.Single(i => i.itemName == item).itemQuantity);
            row = Field<List<AT_PlayerOrg>>(view, "playerRows").Single();
            row.check.isOn = true;
            // The first toggle must leave the row banned; the second lifts the ban, which the
            // tuple check below confirms (banned false).
            Assert.Equal(200, Press(view.OnToggleBan, "admin/players/ban").Status);
            row = Field<List<AT_PlayerOrg>>(view, "playerRows").Single();
            Assert.True(row.player.banned);
            row.check.isOn = true;
            Assert.Equal(200, Press(view.OnToggleBan, "admin/players/ban").Status);
            // Saved before the reset so the name can be put back at the end.
            string name = Captain.name;
            Assert.Equal(200, Press(details.OnResetName, "admin/players/resetname").Status);
            lock (TestEnvironment.Server.StateLock) Assert.Equal((false, "Commander"), (Captain.banned, Captain.name));

            // A personal message with the checked player, then a global one with none checked.
            foreach (bool global in new[] { false, true })
            {
                // !global checks every row for the personal message and clears every row for the
                // global one.
                Field<List<AT_PlayerOrg>>(view, "playerRows").ToList().ForEach(r => r.check.isOn = !global);
                view.OnSendInbox();
                AT_InboxOrg inbox = Field<AT_InboxOrg>(view, "inboxOrg");
                Field<TMP_InputField>(inbox, "input").text = global ? "kLang_Global" : "kLang_Personal";
                inbox.OnSend();
                // OnSend only asks for confirmation; the second warning's OnConfirm is what sends
                // admin/inbox/create.
                Assert.Equal(200, Press(view.secondWarning.OnConfirm, "admin/inbox/create").Status);
            }
            lock (TestEnvironment.Server.StateLock)
            {
                // The captain's last two entries must be the personal message, then the global
                // one, in sending order.
                Assert.Equal(new[] { "kLang_Personal", "kLang_Global" }, Captain.inbox.Skip(Captain.inbox.Count - 2).Select(i => i.bodyTextLocKey));
                Assert.All(TestEnvironment.Server.State.Players.Values, p => Assert.Contains(p.inbox, i => i.bodyTextLocKey == "kLang_Global"));
            }

            // The seed guild by name; its motto reset (then put back, with the player's name, for the other tests).
            search.text = "harbor";
            Assert.Equal(200, Press(view.OnSearchGuilds, "admin/guilds/name").Status);
            AT_GuildOrg guild = Field<List<AT_GuildOrg>>(view, "guildRows").Single();
            // A right-button click on the guild row opens its details, as it does for players.
            guild.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null) { button = UnityEngine.EventSystems.PointerEventData.InputButton.Right });
            Assert.Equal(200, Press(Field<AT_GuildDetailsOrg>(view, "guildDetails").OnResetMotto, "admin/guilds/resetmotto").Status);
            lock (TestEnvironment.Server.StateLock)
            {
                // The reset must leave an empty motto. guild.guild still holds the motto from the
                // search answer, taken before the reset, which is used to restore it.
                Assert.Equal("", TestEnvironment.Server.State.Guilds[guild.guild.id].motto);
                TestEnvironment.Server.State.Guilds[guild.guild.id].motto = guild.guild.motto;
                Captain.name = name;
            }
            AT_GuildDetailsOrg guildDetails = Field<AT_GuildDetailsOrg>(view, "guildDetails");
            guildDetails.OnClose();
            Assert.False(Field<AT_Screen>(guildDetails, "screen").gameObject.activeSelf);   // shown again by the reset, closed at once
            // The collected exceptions are joined into the failure message, so a failure shows
            // every one of them.
            Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
        }

        [Fact]
        public void Admin_login_with_a_wrong_password_is_refused_and_asked_again()
        {
            AT_LoginOrg login = Start();
            // A name with a wrong password must get 403, while the login stays active with its
            // callback set, ready for another try.
            ReceivedRequest refused = LogIn(login, "support", "wrong");
            Assert.Equal(403, refused.Status);
            Assert.True(login.gameObject.activeSelf);
            Assert.NotNull(Field<object>(login, "callback"));
        }
    }
}
