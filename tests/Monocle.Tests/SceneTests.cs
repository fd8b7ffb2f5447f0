/*
 * Drives the running game from its main menu by calling view button handlers directly, then lets
 * the frame loop run so the opened screens can build. It reads private fields of the new views
 * through reflection and checks them against the services and the server's copy of the player. Any
 * exception caught during the run fails the test.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using jalvabex.prirovex.monocle;
using UnityEngine;
using Xunit;

namespace Monocle.Tests
{
    /// <summary>The main scene's screens opened from the main menu by their views' own handlers.</summary>
    public class SceneTests : UnityTest
    {
        [Fact]
        public void Campaign_missions_card_details_and_inbox_open_from_the_main_menu()
        {
            RunningGame game = RunningGame.AtMainMenu();
            MainMenuView menu = game.View<MainMenuView>();

            menu.OnShowCampaignButton();
            // Two frames give the campaign screen time to build its sector and mission maps before
            // they are read.
            PlayerLoop.RunFrames(2);
            var sectors = Field<IDictionary>(game.View<CampaignView>(), "sectorItemsQuickRef");
            var missions = Field<IDictionary>(sectors["c1s1"], "missionItemOrgQuickRef");
            // Mission ids must match the service's list for the sector, in the same order.
            Assert.Equal(game.Get<CampaignsService>().GetMissions("c1s1").Select(m => m.id), missions.Keys.Cast<string>());
            Assert.NotEmpty(missions);

            menu.OnShowCollectionButton();
            PlayerLoop.RunFrames(2);
            string card = game.Get<PlayerService>().GetCardList()[1].cardDefinitionID;
            game.View<CollectionView>().OnCardButton(card);
            PlayerLoop.RunFrames(2);
            CardDetailsView details = game.View<CardDetailsView>();
            // The details view must open on the chosen card: its filtered list at its current
            // index names that card.
            Assert.Equal(card, Field<List<string>>(details, "filteredCardList")[Field<int>(details, "filteredCardListIndex")]);

            menu.OnShowInboxButton();
            // The inbox fills only after a server reply, so frames run until its map has entries
            // rather than for a fixed count.
            game.RunUntil(() => Field<IDictionary>(game.View<InboxView>(), "inboxItemOrgList").Count > 0);
            Assert.Equal(game.ServerPlayer(p => p.inbox.Select(i => i.itemID).ToList()),
                Field<IDictionary>(game.View<InboxView>(), "inboxItemOrgList").Keys.Cast<string>());
            Assert.Empty(game.Exceptions);
        }

    }
}
