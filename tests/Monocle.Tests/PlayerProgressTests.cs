using System;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using jalvabex.prirovex.monocle;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using UnityEngine;
using Xunit;

namespace Monocle.Tests
{
    /// <summary>The player's level-up, quests, daily rewards and inbox, from the main menu.</summary>
    public class PlayerProgressTests : UnityTest
    {
        // A player the stand-in knows from earlier sessions, past the tutorial, as `before` leaves it, comes back with
        // its anonymous id.
        internal static RunningGame Returning(Action<Player> before)
        {
            string anonID = Guid.NewGuid().ToString();
            PlayerPrefs.SetString("jalvabex.prirovex.monocle.server.AnonymousID", anonID);
            lock (TestEnvironment.Server.StateLock)
            {
                Player p = TestEnvironment.Server.State.Authenticate(new List<string[]> { new[] { "ANONYMOUS", anonID } }, null, null);
                // Single throws unless the player has exactly one "intro" phase entry.
                p.ftueProgress.Single(f => f.phaseID == "intro").lastCompletedStep = "intro_first_battle";
                before(p);
            }
            // The game starts only after the lock is released and every edit is in place, so its
            // login sees the prepared player.
            return RunningGame.AtMainMenu();
        }

        static void SetXP(Player p, int level, int xp)
        {
            p.level = level;
            // Single requires exactly one XP item. For example, SetXP(p, 1, 50) leaves a level-1
            // player with 50 XP, which the first test expects to become level 2.
            p.inventory.Single(i => i.itemName == "XP").itemQuantity = xp;
        }

        // The row of the view (QuestsView, InboxView) that `which` picks.
        static T Row<T>(Component view, Func<T, bool> which) where T : Component
        {
            // Passing true includes rows under inactive objects. Single throws if no row matches
            // or if several do.
            return view.GetComponentsInChildren<T>(true).Single(which);
        }

        // Presses, then runs until the stand-in has answered the request on the path, and returns it.
        static ReceivedRequest Press(RunningGame game, Action press, string method, string path)
        {
            return game.Press(press, method, path);
        }

        // Once the main menu's poll has filled the inbox.
        static InboxView OpenInbox(RunningGame game)
        {
            // Opening the view before the main menu's poll has filled the inbox would show no
            // items.
            game.RunUntil(() => game.Get<InboxService>().GetInboxItems() != null);
            game.View<MainMenuView>().OnShowInboxButton();
            // The view appears on a later frame, not when the button handler returns.
            game.RunUntil(() => game.View<InboxView>() != null);
            return game.View<InboxView>();
        }

        static List<Panel1ChoiceInfo> Popups(RunningGame game)
        {
            var shown = new List<Panel1ChoiceInfo>();
            // Only popups dispatched after this call are recorded, so tests call it just before
            // the press whose popup they expect.
            game.Get<ShowPopup1ChoiceSignal<Panel1ChoiceInfo>>().AddListener(shown.Add);
            return shown;
        }

        // A player of the guilds' level, in none, invited `invites` times (items invite0, invite1...) to a guild of its
        // own id (no other player joins it).
        static RunningGame Invited(int invites)
        {
            return Returning(p =>
            {
                p.level = 3;
                // Removing the player from its current guild and clearing guildID leaves it
                // guildless, so accepting an invite has something to change.
                TestEnvironment.Server.State.GuildOf(p).memberIDs.Remove(p.id);
                p.guildID = null;
                // The guild is keyed by the player's own id, so the tests find the guild's id
                // through ServerPlayer(p => p.id).
                TestEnvironment.Server.State.Guilds[p.id] = new Guild
                {
                    id = p.id, name = "Inviters", accessType = "INVITE_ONLY", ownerID = "npc_captain",
                    adminIDs = new List<string>(), memberIDs = new List<string> { "npc_captain" },
                    invitations = { new GuildInvite { playerID = p.id, date = GameState.Now() } },
                };
                // Each invite item carries a GUILD_INVITE action whose guildID parameter is that
                // same guild.
                for (int n = 0; n < invites; n++)
                    p.inbox.Add(new InboxItem
                    {
                        itemID = "invite" + n, titleTextLocKey = "kLang_Inbox.GuildInvite.Title", bodyTextLocKey = "kLang_Inbox.GuildInvite.Body",
                        attachments = new List<InventoryItem>(), cardAttachments = new List<string>(), datePosted = GameState.Now(),
                        actionAttachments = { new InboxActionAttachment { actionType = "GUILD_INVITE", actionParams = new Dictionary<string, string> { { "guildID", p.id } } } },
                    });
            });
        }

        [Fact]
        public void Main_menu_levels_up_the_player_whose_XP_reaches_the_next_level()
        {
            var game = Returning(p => SetXP(p, 1, 50));
            Assert.True(game.RunUntil(() => game.View<PlayerLevelUpPopupView>() != null), "no level-up popup");
            var players = game.Get<PlayerService>();

            // The level-up is checked on both sides: client and server both report level 2, and
            // the server player's Energy is 60.
            Assert.Equal(2, players.GetPlayerLevel());
            Assert.Equal(2, game.ServerPlayer(p => p.level));
            Assert.Equal(60, game.ServerPlayer(p => p.inventory.Single(i => i.itemName == "Energy").itemQuantity));
            // With the player now at level 2, the level-3 quest shows progress 2.
            Assert.Equal(2, players.GetQuestProgressInfo("quest_reach_level_3").progress);
            game.View<PlayerLevelUpPopupView>().OnOkButton();

            // A level-up the server refuses (XP that only the client holds) takes the sync popup down again.
            var waits = new List<bool>();
            // Each dispatch is recorded: true when the sync popup is shown, false when it is taken
            // down.
            game.Get<ShowServerSyncPopupSignal<bool>>().AddListener(waits.Add);
            // The 1000 XP is added to the client's inventory only, so the server has no XP to back
            // a level-up.
            players.AddInventoryItemsToPlayerInventory(new List<jalvabex.prirovex.monocle.server.Requests.InventoryInfo> { new jalvabex.prirovex.monocle.server.Requests.InventoryInfo { itemName = "XP", itemQuantity = 1000 } });
            Assert.Equal(400, Press(game, game.Get<PlayerModelUpdatedSignal>().Dispatch, "POST", "players/levels").Status);
            // The popup must be shown and then hidden, in that order and with no other calls.
            Assert.Equal(new[] { true, false }, waits);
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void A_quest_completed_by_a_level_up_is_claimed_from_the_quests_view_and_a_quest_links_to_the_campaign()
        {
            // 120 XP at level 2 is enough for level 3, which completes quest_reach_level_3 without
            // any press.
            var game = Returning(p => SetXP(p, 2, 120));
            var players = game.Get<PlayerService>();
            Assert.True(game.RunUntil(() => players.CanClaimQuest("quest_reach_level_3")), "quest not completed");
            // Gold is read once the quest is complete, so the reward can be checked as an exact
            // 500 difference.
            int gold = players.GetGold();
            var row = Row<QuestItemOrg>(game.View<QuestsView>(), q => q.GetQuestInfo().id == "quest_reach_level_3");
            Assert.True(row.claimButton.gameObject.activeSelf);   // the view was rebuilt on QuestsUpdatedSignal

            Assert.Equal(200, Press(game, row.OnClaimButton, "POST", "quests/quest_reach_level_3/claim").Status);
            Assert.Equal(gold + 500, players.GetGold());
            Assert.True(players.HasClaimedQuest("quest_reach_level_3"));
            Assert.True(game.ServerPlayer(p => p.quests.Single(q => q.questID == "quest_reach_level_3").isClaimed));
            Assert.Equal(gold + 500, game.ServerPlayer(p => p.inventory.Single(i => i.itemName == "Gold").itemQuantity));

            // Pressing Go on a quest that is not yet done opens the campaign instead of claiming
            // the quest.
            Row<QuestItemOrg>(game.View<QuestsView>(), q => q.GetQuestInfo().id == "quest_win_first_mission").OnGoButton();
            Assert.True(game.RunUntil(() => game.View<CampaignView>() != null), "the deep link opened no campaign");
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void Claiming_an_incomplete_quest_is_refused_and_the_error_popup_shows()
        {
            // At level 2 quest_win_first_mission is still incomplete, so its claim must fail.
            var game = Returning(p => p.level = 2);
            var popups = Popups(game);

            Assert.Equal(400, Press(game, Row<QuestItemOrg>(game.View<QuestsView>(), q => q.GetQuestInfo().id == "quest_win_first_mission").OnClaimButton, "POST", "quests/quest_win_first_mission/claim").Status);
            // The refusal is shown as a popup with the title "Server error", and the quest stays
            // unclaimed on the server.
            Assert.Contains(popups, p => p.titleText == "Server error");
            Assert.False(game.ServerPlayer(p => p.quests.Single(q => q.questID == "quest_win_first_mission").isClaimed));
        }

        [Fact]
        public void Progress_in_a_tutorial_phase_no_longer_in_the_rules_counts_as_done()
        {
            // The phase id here is not part of the tutorial rules; reaching the main menu's daily
            // rewards popup shows that the game still starts with it.
            var game = Returning(p => p.ftueProgress.Add(new FtueProgress { phaseID = "retired_phase", lastCompletedStep = "retired_step" }));
            Assert.True(game.RunUntil(() => game.View<DailyRewardsPopupView>() != null), "no main menu\n" + string.Join("\n", game.Exceptions));
            Assert.False(game.Get<FtueManagerService>().IsInAnyPhase());
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void The_daily_reward_is_claimed_once_a_day_from_its_popup()
        {
            // With no changes to the player, the first daily reward is available.
            var game = Returning(p => { });
            var players = game.Get<PlayerService>();
            Assert.True(game.RunUntil(() => game.View<DailyRewardsPopupView>() != null), "no daily rewards popup");
            var popup = game.View<DailyRewardsPopupView>();
            int gold = players.GetGold();

            Assert.Equal(200, Press(game, popup.OnClaimButton, "POST", "players/dailyRewards").Status);
            Assert.Equal(gold + 500, players.GetGold());
            Assert.Equal(1, players.GetNumberOfDailyRewardsClaimed());
            Assert.False(players.HasDailyRewardToClaim());
            // A successful claim hides the popup, and the server's count goes to 1.
            Assert.False(popup.gameObject.activeSelf);
            Assert.Equal(1, game.ServerPlayer(p => p.numDailyRewardsClaimed));

            var popups = Popups(game);
            // A second claim on the same day is refused with 400, and the server's gold stays at
            // its value after the first claim.
            Assert.Equal(400, Press(game, popup.OnClaimButton, "POST", "players/dailyRewards").Status);
            // The error popup may only appear on a later frame, hence the wait.
            Assert.True(game.RunUntil(() => popups.Count > 0), "no error popup");
            Assert.Equal(gold + 500, game.ServerPlayer(p => p.inventory.Single(i => i.itemName == "Gold").itemQuantity));
        }

        [Fact]
        public void Inbox_items_are_claimed_and_a_guild_invite_accepted_joins_the_guild_and_discards_the_others()
        {
            var game = Invited(3);
            var players = game.Get<PlayerService>();
            var inbox = game.Get<InboxService>();
            var view = OpenInbox(game);
            Assert.True(view.gameObject.activeSelf);
            // The only item without action attachments is the claimable one, worth 50 gems here.
            string welcome = inbox.GetInboxItems().First(i => i.actionAttachments.Count == 0).itemID;
            int gems = players.GetAmount("Gem");

            view.OnItemSelected(Row<InboxItemOrg>(view, o => o.GetInboxItemInfo().itemID == welcome));
            Assert.Equal(200, Press(game, view.OnClaimButton, "POST", "inboxItems/claim").Status);
            Assert.Equal(gems + 50, players.GetAmount("Gem"));

            view.OnItemSelected(Row<InboxItemOrg>(view, o => o.GetInboxItemInfo().itemID == "invite0"));
            // Declining invite0 discards it on the server.
            Assert.Equal(200, Press(game, view.OnDeclineInviteButton, "POST", "inboxItems/discard").Status);
            view.OnItemSelected(Row<InboxItemOrg>(view, o => o.GetInboxItemInfo().itemID == "invite1"));
            string guild = game.ServerPlayer(p => p.id);
            // Accepting invite1 fetches the guild by its id, which is the player's id.
            Assert.Equal(200, Press(game, view.OnAcceptInviteButton, "GET", "guilds/" + guild).Status);
            // After the join, the remaining invite2 is discarded too, leaving the inbox empty on
            // both sides.
            Assert.True(game.RunUntil(() => inbox.GetInboxItems().Count == 0), "invites left in the inbox");

            Assert.True(players.HasGuild());
            Assert.Equal(guild, game.ServerPlayer(p => p.guildID));
            Assert.Empty(game.ServerPlayer(p => p.inbox));
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void Accepting_an_invite_that_is_gone_reports_the_error_and_removes_it()
        {
            var game = Invited(1);
            var view = OpenInbox(game);
            view.OnItemSelected(Row<InboxItemOrg>(view, o => o.GetInboxItemInfo().itemID == "invite0"));
            // The invite is deleted on the server after the client has listed it, so the accept no
            // longer finds it.
            game.ServerPlayer(p => p.inbox.RemoveAll(i => i.itemID == "invite0"));
            var popups = Popups(game);

            // The claim still answers 200; the failure arrives as the code INBOX_ITEM_NOT_FOUND,
            // which the popup shows as its description.
            Assert.Equal(200, Press(game, view.OnAcceptInviteButton, "POST", "inboxItems/claim").Status);
            Assert.Contains(popups, p => p.descriptionText == "INBOX_ITEM_NOT_FOUND");
            // The client drops the stale invite, and the player joins no guild on either side.
            Assert.DoesNotContain(game.Get<InboxService>().GetInboxItems(), i => i.itemID == "invite0");
            Assert.False(game.Get<PlayerService>().HasGuild());
            Assert.Null(game.ServerPlayer(p => p.guildID));
        }
    }
}
