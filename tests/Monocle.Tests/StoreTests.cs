using System;
using System.Linq;
using jalvabex.prirovex.monocle;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using UnityEngine;
using Xunit;

namespace Monocle.Tests
{
    /// <summary>The store's jobs from the main menu: buying with game currency and with cash, shipments, store variants,
    /// the rewarded video offer and the quick purchase popup.</summary>
    public class StoreTests : UnityTest
    {
        // The main menu's store button, and the item as the store definitions give it.
        static StoreView OpenStore(RunningGame game)
        {
            game.RunUntil(() => game.View<MainMenuView>() != null);
            game.View<MainMenuView>().OnShowStoreButton();
            return game.View<StoreView>();
        }

        static int Gems(GameServer.Player p)
        {
            return p.inventory.Where(i => i.itemName == "GemEarned" || i.itemName == "GemPaid").Sum(i => i.itemQuantity);
        }

        [Fact]
        public void Buying_a_pack_with_gems_pays_the_price_adds_its_contents_and_shows_the_reward_room()
        {
            var game = RunningGame.AtMainMenu();
            var player = game.Get<PlayerService>();
            StoreView store = OpenStore(game);
            StoreDefinitionInfo pack = game.Get<StoreDefinitionService>().GetStoreDefinitionInfoForProductID("pack_basic");
            RewardRoomViewParams shown = null;
            game.Get<ShowRewardRoomViewSignal<RewardRoomViewParams>>().AddListener(p => shown = p);

            store.OnConfirmPurchaseOption(pack, pack.costOptions[0]);

            Assert.Equal(200, game.Await("POST", "store/purchases").Status);
            Assert.True(game.RunUntil(() => shown != null), "no reward room");
            var rr = UnityEngine.Object.FindObjectOfType<GameUIManager>().RewardRoomView;
            for (Transform t = rr.transform; t != null; t = t.parent) Console.WriteLine("DBG " + t.name + " " + t.gameObject.activeSelf);
            Assert.True(game.View<RewardRoomView>().gameObject.activeSelf);
            Assert.Equal(new[] { "CARD:mage", "SHARDS:knight", "Gold" }, shown.itemsAwarded.Select(i => i.itemName));
            Assert.Equal("mage", shown.cardsAwarded.Single().cardID);
            Assert.Equal(0, player.GetGems());
            Assert.Equal(1500, player.GetGold());
            Assert.Equal(5, player.GetAmount("SHARDS:knight"));
            Assert.Equal(1, player.GetAmountPurchasedToday(pack));
            Assert.Equal(1, player.GetNumberOfLifetimePurchases(pack));
            Assert.Equal(Tuple.Create(0, 1500, true, 1), game.ServerPlayer(p => Tuple.Create(Gems(p),
                p.inventory.Single(i => i.itemName == "Gold").itemQuantity, p.cards.Any(c => c.cardID == "mage"), p.lifetimePurchaseCounts["storeItem:pack_basic"])));

            // The client's own check: with no gems left, the same buy shows the not-enough-gems popup and asks nothing.
            Panel1ChoiceInfo popup = null;
            game.Get<ShowPopup1ChoiceSignal<Panel1ChoiceInfo>>().AddListener(p => popup = p);
            int requests = game.Requests.Count;
            store.OnConfirmPurchaseOption(pack, pack.costOptions[0]);
            game.RunUntil(() => false, 0.5);
            Assert.Equal("Not enough gems", popup.titleText);
            Assert.DoesNotContain(game.Requests.Skip(requests), r => r.Path == "store/purchases");
            Assert.Empty(game.Exceptions);
        }
    }
}
