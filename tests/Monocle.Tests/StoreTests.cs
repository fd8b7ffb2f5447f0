/*
 * Buys from the store at the main menu through the handlers a player's taps call. It then checks
 * the answered request, the popups and reward room shown, and that the client's PlayerService and
 * the server's player record (read with ServerPlayer) agree on gems, gold, cards and purchase
 * counts. The numbers follow the starting account the tests rely on, 100 gems and 1000 gold, from
 * which pack_basic takes all 100 gems and the default gold_small takes 20 gems for 1000 gold. Cash
 * purchases go through UnityPurchasing, which declines unless a test sets testPaidReceipt. Helpers
 * open the store, find an answered request, press an item and its buy button, total both gem
 * kinds, and build a paid receipt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using jalvabex.prirovex.monocle;
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.core;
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
            // The store view is looked up straight after the press, so the button must bring it up
            // within the same call.
            game.RunUntil(() => game.View<MainMenuView>() != null);
            game.View<MainMenuView>().OnShowStoreButton();
            return game.View<StoreView>();
        }

        // The request the server answered, once it has (it may be answered before the press returns).
        static GameServer.ReceivedRequest Answered(RunningGame game, string method, string path)
        {
            // If the route was hit more than once, Last returns the most recent request.
            game.RunUntil(() => game.Requests.Any(r => r.Method == method && r.Path == path));
            return game.Requests.Last(r => r.Method == method && r.Path == path);
        }

        // The item's button in the store's open tab, then the buy button of its details.
        static void Buy(RunningGame game, StoreView store, string productID)
        {
            // Two frames let the store lay out its items first, and Single fails if the product
            // has no button, or more than one, in the open tab.
            PlayerLoop.RunFrames(2);
            store.GetComponentsInChildren<LargeStoreItemOrg>().Single(i => i.sdi.productID == productID).OnButton();
            // The item button opens the pack details, whose purchase button sends the buy.
            game.View<PackDetailsOrg>().OnPurchase();
        }

        static int Gems(GameServer.Player p)
        {
            // Gems are held as two inventory items, earned and paid, and this adds both: 40 earned
            // and 0 paid give 40.
            return p.inventory.Where(i => i.itemName == "GemEarned" || i.itemName == "GemPaid").Sum(i => i.itemQuantity);
        }

        [Fact]
        public void Buying_a_pack_with_gems_pays_the_price_adds_its_contents_and_shows_the_reward_room()
        {
            var game = RunningGame.AtMainMenu();
            var player = game.Get<PlayerService>();
            StoreView store = OpenStore(game);
            // The pack's definition is read so that its purchase counts can be asked about after
            // the buy.
            StoreDefinitionInfo pack = game.Get<StoreDefinitionService>().GetStoreDefinitionInfoForProductID("pack_basic");
            RewardRoomViewParams shown = null;
            // The listener is added before buying so that the reward room's parameters are caught.
            game.Get<ShowRewardRoomViewSignal<RewardRoomViewParams>>().AddListener(p => shown = p);

            Buy(game, store, "pack_basic");

            Assert.Equal(200, Answered(game, "POST", "store/purchases").Status);
            Assert.True(game.RunUntil(() => shown != null), "no reward room");
            Assert.True(game.View<RewardRoomView>().gameObject.activeSelf);
            // The awarded items come in this order: the card, then the shards, then gold.
            Assert.Equal(new[] { "CARD:card_Magus", "SHARDS:card_Knight", "Gold" }, shown.itemsAwarded.Select(i => i.itemName));
            Assert.Equal("card_Magus", shown.cardsAwarded.Single().cardID);
            // From 100 gems and 1000 gold, the pack takes all 100 gems and adds 500 gold, giving 0
            // and 1500.
            Assert.Equal(0, player.GetGems());
            Assert.Equal(1500, player.GetGold());
            Assert.Equal(5, player.GetAmount("SHARDS:card_Knight"));
            Assert.Equal(1, player.GetAmountPurchasedToday(pack));
            Assert.Equal(1, player.GetNumberOfLifetimePurchases(pack));
            // The same state as the server records it: gems, gold, ownership of card_Magus, and
            // the lifetime count under storeItem:pack_basic.
            Assert.Equal(Tuple.Create(0, 1500, true, 1), game.ServerPlayer(p => Tuple.Create(Gems(p),
                p.inventory.Single(i => i.itemName == "Gold").itemQuantity, p.cards.Any(c => c.cardID == "card_Magus"), p.lifetimePurchaseCounts["storeItem:pack_basic"])));

            // The client's own check: with no gems left, the same buy shows the not-enough-gems popup and asks nothing.
            Panel1ChoiceInfo popup = null;
            game.Get<ShowPopup1ChoiceSignal<Panel1ChoiceInfo>>().AddListener(p => popup = p);
            int requests = game.Requests.Count;
            // Closing the reward room returns to the store before the second buy.
            game.View<RewardRoomView>().OnFinishedButton();
            Buy(game, store, "pack_basic");
            // Gives a purchase request time to appear, and none may appear.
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

            // The client still shows 100 gems, so its own check passes and the request is sent.
            Buy(game, store, "pack_basic");

            var refused = Answered(game, "POST", "store/purchases");
            Assert.Equal(400, refused.Status);
            Assert.True(game.RunUntil(() => popup != null), "no failure popup");
            Assert.Equal("Not enough gems", popup.titleText);
            Assert.Equal(100, game.Get<PlayerService>().GetGems());
            Assert.Equal(0, game.Get<PlayerService>().GetNumberOfLifetimePurchases(pack));
            // The refusal changes nothing: the client keeps 100 gems and no purchase, and the
            // server keeps 40 gems and no card.
            Assert.Equal(Tuple.Create(40, false), game.ServerPlayer(p => Tuple.Create(Gems(p), p.cards.Any(c => c.cardID == "card_Magus"))));
            Assert.Empty(game.Exceptions);
        }

        // The receipt of a paid purchase as the store gives it: the payload carries the purchase data (product, order).
        static string PaidReceipt(string productID, string orderID)
        {
            // Three JSON layers: the purchase data, then a payload with that data as a string
            // under json and an empty signature, then the receipt naming the store, the order id
            // as TransactionID and the payload as a string.
            string purchase = LitJson.JsonMapper.ToJson(new Dictionary<string, string> { { "productId", productID }, { "orderId", orderID } });
            string payload = LitJson.JsonMapper.ToJson(new Dictionary<string, string> { { "json", purchase }, { "signature", "" } });
            return LitJson.JsonMapper.ToJson(new Dictionary<string, string> { { "Store", "MOCK" }, { "TransactionID", orderID }, { "Payload", payload } });
        }

        // The store's gems tab, then the gem pack's button.
        static void BuyGems(StoreView store)
        {
            PlayerLoop.RunFrames(2);
            store.storeOrg.OnTabSelected(1);
            // The IAP item is pressed through its Button's onClick, as a tap would fire it.
            store.GetComponentsInChildren<LargeStoreIAPItemOrg>().Single(i => i.sdi.productID == "gems_small").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        }

        [Fact]
        public void A_cash_purchase_the_billing_store_answers_unpaid_shows_the_failure_and_grants_nothing()
        {
            var game = RunningGame.AtMainMenu();
            StoreView store = OpenStore(game);
            Panel1ChoiceInfo popup = null;
            game.Get<ShowPopup1ChoiceSignal<Panel1ChoiceInfo>>().AddListener(p => popup = p);

            BuyGems(store);

            Assert.True(game.RunUntil(() => popup != null), "no failure popup");
            Assert.Equal("Purchase failed", popup.titleText);
            Assert.Equal("The payment was declined.", popup.descriptionText);
            // After the popup the game runs on a little, so a late iaps request would show up.
            game.RunUntil(() => false, 0.5);
            Assert.DoesNotContain(game.Requests, r => r.Path == "iaps");
            Assert.Equal(100, game.Get<PlayerService>().GetGems());
            // With the payment declined, nothing reaches the server: the gems stay at 100 on both
            // sides.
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
            // Set before the press, so that the billing answers paid with this receipt for
            // gems_small and order-1.
            UnityEngine.Purchasing.UnityPurchasing.testPaidReceipt = PaidReceipt("gems_small", "order-1");

            BuyGems(store);

            // The paid receipt is posted to iaps and answered 200.
            Assert.Equal(200, Answered(game, "POST", "iaps").Status);
            Assert.True(game.RunUntil(() => shown != null), "no reward room");
            // Only GemPaid is awarded, and 100 more gems make 200 on both sides, counted as one
            // lifetime purchase.
            Assert.Equal("GemPaid", shown.itemsAwarded.Single().itemName);
            Assert.Equal(200, game.Get<PlayerService>().GetGems());
            Assert.Equal(1, game.Get<PlayerService>().GetNumberOfLifetimePurchases(game.Get<StoreDefinitionService>().GetStoreDefinitionInfoForProductID("gems_small")));
            Assert.Equal(Tuple.Create(200, 1), game.ServerPlayer(p => Tuple.Create(Gems(p), p.lifetimePurchaseCounts["storeItem:gems_small"])));
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void The_video_offer_with_no_ad_to_show_runs_the_no_ad_path_and_buys_nothing()
        {
            var game = RunningGame.AtMainMenu();
            StoreView store = OpenStore(game);
            var waits = new List<bool>();
            // Each dispatch of the sync popup signal is recorded: true when the wait shows, false
            // when it ends.
            game.Get<ShowServerSyncPopupSignal<bool>>().AddListener(waits.Add);

            Buy(game, store, "video_gold");
            game.RunUntil(() => false, 0.5);

            // The wait for the ad is shown, then the ad stand-in's no-fill ends it: nothing is bought, nothing recorded.
            Assert.Equal(new[] { true, false }, waits.Take(2));
            // Neither a purchase nor a rewardedVideoStart event may be sent.
            Assert.DoesNotContain(game.Requests, r => r.Path == "store/purchases" || r.Body.Contains("rewardedVideoStart"));
            // The analytics queue is private to ServerManager and is read by reflection, to show
            // the event was not even held back for a later batch.
            var queued = (IEnumerable<AnalyticsRequest>)typeof(ServerManager).GetField("analyticsQueue", BindingFlags.Instance | BindingFlags.NonPublic)
                .GetValue(game.Get<IServerService>().GetServerManager());
            Assert.DoesNotContain(queued, a => a.eventName == "rewardedVideoStart");
            Assert.Equal(1000, game.Get<PlayerService>().GetGold());
            // Gold stays at 1000, and the offer's availability count stays at 1, so it can still
            // be taken.
            Assert.Equal(1, game.Get<PlayerService>().GetAmount("AVAILABILITY:video_gold"));
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void The_HUD_gold_button_opens_the_quick_purchase_of_the_gold_product_and_buys_it()
        {
            var game = RunningGame.AtMainMenu();
            game.RunUntil(() => game.View<HUDView>() != null);

            game.View<HUDView>().OnGetMoreGold();
            // The gold button opens the quick purchase popup, which is waited for before its buy
            // button is pressed.
            game.RunUntil(() => game.View<QuickPurchasePopupView>() != null);
            game.View<QuickPurchasePopupView>().OnPurchaseButton();

            Assert.Equal(200, Answered(game, "POST", "store/purchases").Status);
            // The request must name gold_small as its itemID.
            Assert.Contains("\"itemID\":\"gold_small\"", game.Requests.Last(r => r.Path == "store/purchases").Body);
            Assert.True(game.RunUntil(() => game.Get<PlayerService>().GetGold() == 2000), "gold not added");
            // 20 gems buy 1000 gold: gems go from 100 to 80 and gold from 1000 to 2000, on both
            // sides.
            Assert.Equal(80, game.Get<PlayerService>().GetGems());
            Assert.Equal(Tuple.Create(80, 2000), game.ServerPlayer(p => Tuple.Create(Gems(p), p.inventory.Single(i => i.itemName == "Gold").itemQuantity)));
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void The_store_variant_chosen_in_the_debug_panel_is_registered_at_the_next_start_and_sets_the_store()
        {
            var first = RunningGame.AtMainMenu();
            // The debug panel of the first game is opened by DebugTests.OpenDebugPanel.
            DebugCommandsView debug = DebugTests.OpenDebugPanel(first);
            debug.OnDebugSetVariantButton();
            first.RunUntil(() => first.View<DebugSetVariantPanelOrg>() != null);
            DebugSetVariantPanelOrg panel = first.View<DebugSetVariantPanelOrg>();
            panel.storeVariantDropdown.value = panel.storeVariantDropdown.options.FindIndex(o => o.text == "storeSale");
            panel.OnConfirmButton();
            // Confirming only stores the override in PlayerPrefs, so it takes effect at the next
            // start.
            Assert.Equal("storeSale", PlayerPrefs.GetString("STORE_VARIANT_OVERRIDE_KEY"));
            // The restart the panel asks for.
            first.Get<RestartClientSignal>().Dispatch();
            first.RunRestart();

            // The same RunningGame carries on after the restart and now holds the restarted game.
            var game = first;
            // At start the restarted game registers the override at players/variants/store with
            // variantID storeSale, and the server keeps it as the player's store variant.
            Assert.Contains(game.Requests, r => r.Path == "players/variants/store" && r.Query["variantID"] == "storeSale");
            Assert.Equal("storeSale", game.ServerPlayer(p => p.storeVariant));
            StoreView store = OpenStore(game);
            StoreDefinitionService stores = game.Get<StoreDefinitionService>();
            // Under storeSale the specialItems store is visible and gold_small costs 10 gems.
            Assert.True(stores.GetStoreDefinitionListInfoForStoreID("specialItems").storeVisible);
            StoreDefinitionInfo gold = stores.GetStoreDefinitionInfoForProductID("gold_small");
            Assert.Equal(10, gold.costOptions.Single().quantity);

            // Tab 2 is the one holding gold_small.
            store.storeOrg.OnTabSelected(2);
            Buy(game, store, "gold_small");

            Assert.Equal(200, Answered(game, "POST", "store/purchases").Status);
            // 10 gems leave 90, and gold rises from 1000 to 2500.
            Assert.Equal(Tuple.Create(90, 2500), game.ServerPlayer(p => Tuple.Create(Gems(p), p.inventory.Single(i => i.itemName == "Gold").itemQuantity)));
            Assert.True(game.RunUntil(() => game.Get<PlayerService>().GetGold() == 2500), "gold not added");
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void Shipments_are_fetched_by_the_main_menu_and_their_view_refreshed_for_their_cost_and_bought()
        {
            // The shipment store's id, and its route with the colon percent-encoded as %3A.
            const string id = "store:shipmentsMain", route = "store/shipments/store%3AshipmentsMain";
            var game = RunningGame.AtMainMenu();
            StoreDefinitionService stores = game.Get<StoreDefinitionService>();
            // The main menu fetches the shipments at start, and the wait lasts until none needs a
            // refresh.
            Assert.Equal(200, Answered(game, "GET", "store/shipments").Status);
            Assert.True(game.RunUntil(() => !stores.AnyShipmentsNeedRefresh()), "shipments not updated");
            Assert.Equal(new[] { "SHARDS:card_Knight", "TRAINING:1" }, stores.GetShipments(id).itemsList.Select(i => i.itemName));

            // The reset time comes (set back on both sides): the shipments view's store fetches the new goods.
            stores.GetShipments(id).nextResetTimestamp = DateTime.UtcNow.AddSeconds(-1);
            // The reset time is moved back on the server too, so that the refetch brings new goods
            // there as well.
            game.ServerPlayer(p => p.shipmentStores[id].nextResetTimestamp = 0);
            game.View<MainMenuView>().OnShowMainShipments();
            Assert.Equal(200, Answered(game, "GET", route).Status);
            // The store version counts batches of goods: 1 at start, 2 after the reset, 3 after
            // the paid refresh.
            Assert.True(game.RunUntil(() => stores.GetShipments(id).GetStoreVersion() == 2), "no new goods");

            // The refresh button, answered yes in its popup: paid, the next goods.
            game.View<RefreshTimerOrg>().OnRefreshButton();
            PlayerLoop.RunFrames(2);
            // Option 2 of the two-choice popup accepts the paid refresh.
            game.View<Panel2ChoiceOrganizer>().OnOption2Button();
            Assert.Equal(200, Answered(game, "POST", route + "/refreshes").Status);
            Assert.True(game.RunUntil(() => stores.GetShipments(id).GetStoreVersion() == 3), "not refreshed");
            Assert.Equal(new[] { "SHARDS:card_Cleric", "TRAINING:1" }, stores.GetShipments(id).itemsList.Select(i => i.itemName));
            // The refresh costs 10 gems, taking them from 100 to 90.
            Assert.Equal(90, game.Get<PlayerService>().GetGems());

            // The training item's button, then the confirm panel's buy.
            PlayerLoop.RunFrames(2);
            game.View<ShipmentsView>().GetComponentsInChildren<HalfStoreItemOrg>().Single(i => i.sdi.itemName == "TRAINING:1").OnButton();
            game.View<ConfirmInGamePurchaseOrg>().OnPurchase();
            Assert.Equal(200, Answered(game, "POST", route + "/purchases").Status);
            // The training item is second in the list, at index 1.
            Assert.True(game.RunUntil(() => stores.GetShipments(id).itemsList[1].isAlreadyPurchased == true), "not marked bought");
            Assert.Equal(3, game.Get<PlayerService>().GetAmount("TRAINING:1"));
            // The training item costs 15 gems, taking them from 90 to 75 on both sides.
            Assert.Equal(75, game.Get<PlayerService>().GetGems());
            Assert.Equal(Tuple.Create(75, 3), game.ServerPlayer(p => Tuple.Create(Gems(p), p.inventory.Single(i => i.itemName == "TRAINING:1").itemQuantity)));
            // The server records the bought shipment item under the store's purchased list.
            Assert.Contains("shipment_training", game.ServerPlayer(p => p.shipmentStores[id].purchased));
            Assert.Empty(game.Exceptions);
        }

        [Fact]
        public void A_shipment_of_shards_and_one_of_a_card_are_shown_in_the_confirm_panel_and_bought()
        {
            const string id = "store:shipmentsMain", route = "store/shipments/store%3AshipmentsMain";
            var game = RunningGame.AtMainMenu();
            StoreDefinitionService stores = game.Get<StoreDefinitionService>();
            PlayerService player = game.Get<PlayerService>();
            Assert.True(game.RunUntil(() => stores.GetShipments(id) != null && !stores.AnyShipmentsNeedRefresh()), "shipments not updated");
            // Two rounds: version 1 offers 10 Knight shards and version 4 a Wolf card, and both
            // show a price of 300 in the confirm panel.
            foreach (var (version, item, name, quantity) in new[] { (1, "SHARDS:card_Knight", "Knight", "10"), (4, "CARD:card_Wolf", "Wolf", "1") })
            {
                // The server's version is set one below the wanted one and its reset time to 0, so
                // the refetch brings goods of exactly that version. The block returns 0 so the
                // lambda has a result, like the other ServerPlayer calls.
                game.ServerPlayer(p => { p.shipmentStores[id].version = version - 1; p.shipmentStores[id].nextResetTimestamp = 0; return 0; });
                // The client copy is also made due, so the shipments view's store fetches again.
                stores.GetShipments(id).nextResetTimestamp = DateTime.UtcNow.AddSeconds(-1);
                game.View<MainMenuView>().OnShowMainShipments();
                Assert.True(game.RunUntil(() => stores.GetShipments(id).GetStoreVersion() == version), "no goods of version " + version);
                PlayerLoop.RunFrames(2);
                game.View<ShipmentsView>().GetComponentsInChildren<HalfStoreItemOrg>().Single(i => i.sdi.itemName == item).OnButton();
                ConfirmInGamePurchaseOrg confirm = game.View<ConfirmInGamePurchaseOrg>();
                Assert.Equal((name, "Quantity: " + quantity, "300"), (confirm.itemName.text, confirm.itemQuantity.text, confirm.purchaseButtonText.text));
                confirm.OnPurchase();
                // In each round the bought item is the first in the list, at index 0.
                Assert.True(game.RunUntil(() => stores.GetShipments(id).itemsList[0].isAlreadyPurchased == true), item + " not bought");
                // Going back to the main menu lets the next round open the shipments afresh.
                game.View<ShipmentsView>().OnNavBackButton();
                Assert.True(game.RunUntil(() => game.View<MainMenuView>() != null), "main menu not back");
            }
            // By the end the player holds both rounds' goods: 10 Knight shards and the Wolf card.
            Assert.Equal((10, true), (player.GetNumShardsForCard("card_Knight"), player.PlayerHasCard("card_Wolf")));
            Assert.True(game.ServerPlayer(p => p.cards.Any(c => c.cardID == "card_Wolf")));
            Assert.Empty(game.Exceptions);
        }
    }
}
