using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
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

        [Fact]
        public void A_purchase_the_player_can_no_longer_afford_is_refused_by_the_server_and_the_failure_popup_shows()
        {
            var game = RunningGame.AtMainMenu();
            StoreView store = OpenStore(game);
            StoreDefinitionInfo pack = game.Get<StoreDefinitionService>().GetStoreDefinitionInfoForProductID("pack_basic");
            Panel1ChoiceInfo popup = null;
            game.Get<ShowPopup1ChoiceSignal<Panel1ChoiceInfo>>().AddListener(p => popup = p);
            // Spent elsewhere (another device): the server holds 40 of the 100 gems the client still shows.
            game.ServerPlayer(p => p.inventory.Single(i => i.itemName == "GemEarned").itemQuantity = 40);

            store.OnConfirmPurchaseOption(pack, pack.costOptions[0]);

            var refused = game.Await("POST", "store/purchases");
            Assert.Equal(400, refused.Status);
            Assert.True(game.RunUntil(() => popup != null), "no failure popup");
            Assert.Equal("Not enough gems", popup.titleText);
            Assert.Equal(100, game.Get<PlayerService>().GetGems());
            Assert.Equal(0, game.Get<PlayerService>().GetNumberOfLifetimePurchases(pack));
            Assert.Equal(Tuple.Create(40, false), game.ServerPlayer(p => Tuple.Create(Gems(p), p.cards.Any(c => c.cardID == "mage"))));
            Assert.Empty(game.Exceptions);
        }

        // The receipt of a paid purchase as the store gives it: the payload carries the purchase data (product, order).
        static string PaidReceipt(string productID, string orderID)
        {
            string purchase = LitJson.JsonMapper.ToJson(new Dictionary<string, string> { { "productId", productID }, { "orderId", orderID } });
            string payload = LitJson.JsonMapper.ToJson(new Dictionary<string, string> { { "json", purchase }, { "signature", "" } });
            return LitJson.JsonMapper.ToJson(new Dictionary<string, string> { { "Store", "MOCK" }, { "TransactionID", orderID }, { "Payload", payload } });
        }

        // The gem pack's buy button in the store (StoreView.OnPurchaseItem, which its item organizer calls).
        static void BuyGems(RunningGame game, StoreView store)
        {
            var gems = new StoreItemDetailsOrgParams { storeInfo = game.Get<StoreDefinitionService>().GetStoreDefinitionInfoForProductID("gems_small") };
            typeof(StoreView).GetMethod("OnPurchaseItem", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(store, new object[] { gems });
        }

        [Fact]
        public void A_cash_purchase_the_billing_store_answers_unpaid_shows_the_failure_and_grants_nothing()
        {
            var game = RunningGame.AtMainMenu();
            StoreView store = OpenStore(game);
            Panel1ChoiceInfo popup = null;
            game.Get<ShowPopup1ChoiceSignal<Panel1ChoiceInfo>>().AddListener(p => popup = p);

            BuyGems(game, store);

            Assert.True(game.RunUntil(() => popup != null), "no failure popup");
            Assert.Equal("Purchase failed", popup.titleText);
            Assert.Equal("The payment was declined.", popup.descriptionText);
            game.RunUntil(() => false, 0.5);
            Assert.DoesNotContain(game.Requests, r => r.Path == "iaps");
            Assert.Equal(100, game.Get<PlayerService>().GetGems());
            Assert.Equal(100, game.ServerPlayer(Gems));
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void A_cash_purchase_a_test_has_the_billing_store_answer_paid_is_granted_by_the_server()
        {
            var game = RunningGame.AtMainMenu();
            StoreView store = OpenStore(game);
            RewardRoomViewParams shown = null;
            game.Get<ShowRewardRoomViewSignal<RewardRoomViewParams>>().AddListener(p => shown = p);
            UnityEngine.Purchasing.UnityPurchasing.testPaidReceipt = PaidReceipt("gems_small", "order-1");

            BuyGems(game, store);

            Assert.Equal(200, game.Await("POST", "iaps").Status);
            Assert.True(game.RunUntil(() => shown != null), "no reward room");
            Assert.Equal("GemPaid", shown.itemsAwarded.Single().itemName);
            Assert.Equal(200, game.Get<PlayerService>().GetGems());
            Assert.Equal(1, game.Get<PlayerService>().GetNumberOfLifetimePurchases(game.Get<StoreDefinitionService>().GetStoreDefinitionInfoForProductID("gems_small")));
            Assert.Equal(Tuple.Create(200, 1), game.ServerPlayer(p => Tuple.Create(Gems(p), p.lifetimePurchaseCounts["storeItem:gems_small"])));
            Assert.Empty(game.Exceptions);
        }
    }
}
