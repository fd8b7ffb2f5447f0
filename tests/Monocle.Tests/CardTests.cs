/*
 * Tests the card jobs end to end: each test first seeds a fresh anonymous player on the test
 * server, then starts the client at the main menu signed in as that player. It then drives the
 * views' button handlers directly and waits for the matching request or state. Each test checks
 * the same outcome three ways: the client's PlayerService, the server's copy of the player, and
 * that no unexpected exception or local-change error was logged. Start must run first, since it
 * creates the game that every other helper reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GameServer;
using jalvabex.prirovex.monocle;
using jalvabex.prirovex.monocle.combat;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using UnityEngine;
using Xunit;

namespace Monocle.Tests
{
    /// <summary>The card jobs from the collection: train, unlock, upgrade a skill, craft and equip, raise the equipment level.</summary>
    public class CardTests : UnityTest
    {
        /// <summary>
        /// Error-level log messages gathered by Start's handler; AssertClean searches them for
        /// local-change mismatches.
        /// </summary>
        readonly List<string> errors = new List<string>();
        /// <summary>
        /// Every one-choice popup the game raised, in order, so a test can assert that exactly one
        /// appeared and read its text or callback.
        /// </summary>
        readonly List<Panel1ChoiceInfo> popups = new List<Panel1ChoiceInfo>();
        /// <summary>
        /// Set only by Start; every helper and test reads the running client from here.
        /// </summary>
        RunningGame game;

        // The game signed in with the anonymous account of a new player that the test has changed first.
        void Start(Action<Player> seed)
        {
            // A new GUID per test gives each test its own player, so purchases in one test never
            // change another test's gold or cards.
            string anonID = Guid.NewGuid().ToString();
            // The ID is stored before the game starts so the client signs in as the same anonymous
            // account the server creates just below.
            PlayerPrefs.SetString("jalvabex.prirovex.monocle.server.AnonymousID", anonID);
            // Server state is only touched under its StateLock; seeding happens before the client
            // loads, so the client sees the seeded player.
            lock (TestEnvironment.Server.StateLock)
                seed(TestEnvironment.Server.State.Authenticate(new List<string[]> { new[] { "ANONYMOUS", anonID } }, null, "en"));
            Application.logMessageReceived += (message, stack, type) => { if (type == LogType.Error) errors.Add(message); };
            // Starting the game only after seeding means the client's first load already holds the
            // seeded items, gold and cards.
            game = RunningGame.AtMainMenu();
            // Subscribed before any button is pressed, so no popup raised during the test is
            // missed.
            game.Get<ShowPopup1ChoiceSignal<Panel1ChoiceInfo>>().AddListener(popups.Add);
        }

        static void Set(Player p, string item, int quantity)
        {
            // Replaces every stack of the item with one stack of exactly this quantity; a quantity
            // of 0 still leaves an entry, but it adds nothing to Count.
            p.inventory.RemoveAll(i => i.itemName == item);
            p.inventory.Add(new InventoryItem { itemName = item, itemQuantity = quantity });
        }

        // The collection from the main menu, then the card's details.
        CardDetailsView Details(string cardID)
        {
            // Each call starts from the main menu, so Details must be called while that view is
            // showing.
            game.View<MainMenuView>().OnShowCollectionButton();
            game.View<CollectionView>().OnCardButton(cardID);
            return game.View<CardDetailsView>();
        }

        /// <summary>
        /// Sums every stack of the item, so a player holding none gives 0 rather than an error.
        /// </summary>
        int Count(Player p, string item) { return p.inventory.Where(i => i.itemName == item).Sum(i => i.itemQuantity); }

        /// <summary>
        /// Read through the game each time, so it always returns the running client's
        /// PlayerService.
        /// </summary>
        PlayerService Client { get { return game.Get<PlayerService>(); } }

        // Runs until the game has had the stand-in's answer to its optimistic change (PlayerService validated it).
        void Validated()
        {
            // The client keeps one entry per change it has applied before the server answered; an
            // empty localChangesList means every change was answered. The test fails if that takes
            // longer than the 30 limit.
            Assert.True(game.RunUntil(() => Field<System.Collections.IDictionary>(Client, "localChangesList").Count == 0, 30));
        }

        // The path logged no exception but the character render's, whose art (an asset bundle) is not here, and the
        // client's local change matched the stand-in's answer.
        void AssertClean()
        {
            // Any exception other than the missing character art fails the test.
            Assert.Empty(game.Exceptions.Where(e => !e.Contains("Asset definition returned null")));
            Assert.Empty(errors.Where(e => e.Contains("localChangesList")));
        }

        [Fact]
        public void Training_a_card_spends_the_items_and_gold_and_raises_its_level()
        {
            // Two TRAINING:0 items: assigning all uses only one, because 100 XP already reaches
            // the level 2 player's cap, so one item is left.
            Start(p => { p.level = 2; Set(p, "TRAINING:0", 2); });
            Details("card_Knight").OnTrainButton();
            Assert.Equal(Client.GetCardList().Count, Field<List<string>>(game.View<TrainingView>(), "filteredCardList").Count);   // each owned card once in the carousel
            var panel = Field<CardTrainingPanelOrg>(game.View<TrainingView>(), "cardTrainingPanelOrg");
            panel.OnAssignAllButton();   // one item: 100 XP, the cap of a level 2 player's cards
            panel.OnTrainButton();
            // The request must reach the server before Validated can wait for its answer.
            Assert.NotNull(game.Await("POST", "cards/training", 30));
            Validated();

            Assert.Equal(2, Client.GetCardStateInfo("card_Knight").level);
            Assert.Equal(950, Client.GetGold());
            Assert.Equal(1, Client.GetNumTrainingItemsForTier(0));
            Assert.True(game.View<CardLevelUpPopupView>().gameObject.activeSelf);
            // On the server: 100 XP, 1000 gold less 50 leaves 950, and 2 items less 1 leaves 1.
            Assert.Equal((100, 950, 1), game.ServerPlayer(p => (p.cards.Single(c => c.cardID == "card_Knight").xp, Count(p, "Gold"), Count(p, "TRAINING:0"))));
            AssertClean();
        }

        [Fact]
        public void Training_with_too_little_gold_shows_the_missing_gold_popup_and_sends_nothing()
        {
            Start(p => { p.level = 2; Set(p, "TRAINING:0", 2); Set(p, "Gold", 10); });
            Details("card_Knight").OnTrainButton();
            var panel = Field<CardTrainingPanelOrg>(game.View<TrainingView>(), "cardTrainingPanelOrg");
            panel.OnAssignAllButton();
            panel.OnTrainButton();
            // The condition is never true, so this only runs the game for half a second, long
            // enough for any request to have been sent.
            game.RunUntil(() => false, 0.5);

            Assert.Equal("You don't have enough gold.", Assert.Single(popups).descriptionText);
            // Only 10 gold, so the client stops at the popup and the training request never leaves
            // it.
            Assert.DoesNotContain(game.Requests, r => r.Path == "cards/training");
            // Nothing was spent on the client: still 0 XP, the seeded 10 gold and both items.
            Assert.Equal((0, 10, 2), (Client.GetCardStateInfo("card_Knight").xp, Client.GetGold(), Client.GetNumTrainingItemsForTier(0)));
            AssertClean();
        }

        [Fact]
        public void Unlocking_and_evolving_cards_pay_their_shards_and_gold()
        {
            // 2000 gold covers both steps: the unlock costs 500 (2000 to 1500) and the evolution
            // 1000 (1500 to 500). Magus shards go 35 to 5, Knight shards 20 to 0.
            Start(p => { Set(p, "SHARDS:card_Magus", 35); Set(p, "SHARDS:card_Knight", 20); Set(p, "Gold", 2000); });
            Details("card_Magus").OnShardButton();
            Assert.True(game.RunUntil(() => Client.PlayerHasCard("card_Magus"), 30));

            Assert.Equal(2, Client.GetCardStateInfo("card_Magus").evoLevel);   // the mage's first evolution level: 30 shards, 500 gold
            // Five shards are left and 1500 gold.
            Assert.Equal((5, 1500), (Client.GetNumShardsForCard("card_Magus"), Client.GetGold()));
            Assert.True(game.View<CardInfoView>().gameObject.activeSelf);

            Field<CardInfoPanelOrg>(game.View<CardInfoView>(), "cardInfoPanelOrg").OnCloseButton();
            game.View<CardDetailsView>().OnScrollCharButton("card_Knight");
            game.View<CardDetailsView>().OnShardButton();   // evolution 1 to 2: 20 shards, 1000 gold
            Assert.True(game.RunUntil(() => Client.GetCardStateInfo("card_Knight").evoLevel == 2, 30));
            Assert.Equal((2, 0, 500), (Client.GetCardStateInfo("card_Knight").evoLevel, Client.GetNumShardsForCard("card_Knight"), Client.GetGold()));
            Assert.True(game.View<CardLevelUpPopupView>().gameObject.activeSelf);

            // The server agrees with the client on both cards' evolution levels, both shard counts
            // and the gold.
            Assert.Equal((2, 2, 5, 0, 500), game.ServerPlayer(p => (p.cards.Single(c => c.cardID == "card_Magus").evoLevel, p.cards.Single(c => c.cardID == "card_Knight").evoLevel,
                Count(p, "SHARDS:card_Magus"), Count(p, "SHARDS:card_Knight"), Count(p, "Gold"))));
            AssertClean();
        }

        [Fact]
        public void An_unlock_the_stand_in_refuses_for_too_few_shards_changes_nothing_and_asks_to_restart()
        {
            // The client loads 30 shards, enough for the 30-shard unlock, and the default 1000
            // gold.
            Start(p => Set(p, "SHARDS:card_Magus", 30));
            // Runs after the client has loaded, so the client still holds 30 shards while the
            // server holds only 10.
            game.ServerPlayer(p => { Set(p, "SHARDS:card_Magus", 10); return 0; });   // spent on another device
            bool restart = false;
            game.Get<RestartClientSignal>().AddListener(() => restart = true);
            Details("card_Magus").OnShardButton();
            // The server refuses the unlock with status 400, because 10 shards are too few.
            Assert.Equal(400, game.Await("POST", "store/unlocks", 30).Status);
            Assert.True(game.RunUntil(() => popups.Count > 0, 30));

            Assert.False(Client.PlayerHasCard("card_Magus"));
            // The client kept its loaded 30 shards and 1000 gold, so the refused unlock leaves no
            // trace on either side.
            Assert.Equal((30, 1000), (Client.GetNumShardsForCard("card_Magus"), Client.GetGold()));
            Assert.Equal((false, 10, 1000), game.ServerPlayer(p => (p.cards.Any(c => c.cardID == "card_Magus"), Count(p, "SHARDS:card_Magus"), Count(p, "Gold"))));
            // Exactly one popup is raised, and its callback raises RestartClientSignal, which sets
            // restart.
            Assert.Single(popups).callback();   // the client reloads the player from the stand-in
            Assert.True(restart);
        }

        [Fact]
        public void Upgrading_a_skill_pays_its_costs_and_raises_its_level()
        {
            Start(p => Set(p, "SKILL:1", 1));
            Details("card_Knight");
            // The first skill list item whose definition is knight_basic; the null-conditional
            // skips items with no definition.
            var item = game.View<CardSkillDetailsPanelOrg>().GetComponentsInChildren<CardSkillListItemOrg>().First(i => i.GetSkillDefinitionInfo()?.skillId == "knight_basic");
            item.OnSkillButton();
            var popup = game.View<SkillUpgradePopupView>();
            Assert.True(popup.gameObject.activeSelf);
            Field<CardSkillUpgradePanelOrg>(popup, "cardSkillUpgradePanelOrg").OnUpgradeButton();
            Assert.NotNull(game.Await("POST", "cards/skills", 30));
            Validated();

            Assert.Equal(2, Client.GetCardStateInfo("card_Knight").skillLevels["knight_basic"]);
            // 1000 gold less the upgrade's 200 leaves 800, and the single SKILL:1 item is spent.
            Assert.Equal((800, 0), (Client.GetGold(), Client.GetNumSkillItems("SKILL:1")));
            Assert.Equal((2, 800, 0), game.ServerPlayer(p => (p.cards.Single(c => c.cardID == "card_Knight").skillLevels["knight_basic"], Count(p, "Gold"), Count(p, "SKILL:1"))));
            AssertClean();
        }

        [Fact]
        public void Crafting_and_equipping_pays_the_recipe_fills_the_slot_and_adds_its_stats()
        {
            Start(p =>
            {
                Card knight = p.cards.Single(c => c.cardID == "card_Knight");
                // The XP is seeded directly; the client works out the level from it.
                knight.xp = 1900;   // level 8, which eq_blade2 requires
                knight.equipmentLevel = 2;
                Set(p, "EQUIPMENT:eq_blade1", 2);
            });
            Details("card_Knight");
            // Read before crafting, so the check below compares against this value plus the
            // blade's 25 instead of a fixed total.
            float attack = Client.GetCardStateInfo("card_Knight").statModifiersFromEquipment[(int)SkillAction.Stats.NormAttack];
            Field<CardDetailsPanelOrg>(game.View<CardDetailsView>(), "cardDetailsPanelOrg").OnApplyEquipmentButton(0);
            game.View<EquipmentDetailsView>().OnCraftButton();   // eq_blade2: two eq_blade1
            Assert.NotNull(game.Await("POST", "store/equipment", 30));
            Validated();

            var knight = Client.GetCardStateInfo("card_Knight");
            Assert.True(knight.HasEquipmentAtSlot(0));
            // Exactly the crafted item's 25 attack on top of the bonus the knight already had.
            Assert.Equal(attack + 25, knight.statModifiersFromEquipment[(int)SkillAction.Stats.NormAttack]);
            Assert.Equal(0, Client.GetEquipmentItemAmount("eq_blade1"));
            Assert.Equal((true, 0), game.ServerPlayer(p => (p.cards.Single(c => c.cardID == "card_Knight").equipmentAtSlots[0], Count(p, "EQUIPMENT:eq_blade1"))));
            AssertClean();
        }

        [Fact]
        public void Raising_the_equipment_level_of_a_fully_equipped_card_empties_its_slots()
        {
            // All six slots are filled, so the level raise has equipment to clear.
            Start(p => p.cards.Single(c => c.cardID == "card_Knight").equipmentAtSlots = Enumerable.Repeat(true, 6).ToList());
            Details("card_Knight");
            Field<CardDetailsPanelOrg>(game.View<CardDetailsView>(), "cardDetailsPanelOrg").OnIncreaseEquipmentLevelButton();
            // The request must succeed (200) before the client's state is read.
            Assert.Equal(200, game.Await("POST", "cards/card_Knight/equipmentLevel", 30).Status);

            var knight = Client.GetCardStateInfo("card_Knight");
            // The equipment level is 2, and none of slots 0 to 5 still holds equipment.
            Assert.Equal((2, false), (knight.equipmentLevel, Enumerable.Range(0, 6).Any(knight.HasEquipmentAtSlot)));
            Assert.True(game.View<CardEquipmentLevelUpPopupView>().gameObject.activeSelf);
            Assert.Equal((2, false), game.ServerPlayer(p => (p.cards.Single(c => c.cardID == "card_Knight").equipmentLevel, p.cards.Single(c => c.cardID == "card_Knight").equipmentAtSlots.Contains(true))));
            AssertClean();
        }

        [Fact]
        public void The_collection_shows_the_cards_their_details_and_where_a_shard_is_found()
        {
            // An unchanged new player, so the collection shows the starting cards.
            Start(p => { });
            game.View<MainMenuView>().OnShowCollectionButton();
            var shown = game.View<CollectionView>().GetComponentsInChildren<CollectionItemOrg>().Select(i => i.currentCardDefinitionID).ToList();
            // Both sides become sets, so the order and duplicates of shown cards are ignored, and
            // extra cards may appear beyond these four.
            Assert.Subset(new HashSet<string>(shown), new HashSet<string> { "card_Knight", "card_Archer", "card_Cleric", "card_Wolf" });

            game.View<CollectionView>().OnCardButton("card_Wolf");
            // The player holds no wolf shards, so the shard button opens InventoryItemFindView
            // instead of unlocking the card.
            game.View<CardDetailsView>().OnShardButton();   // no wolf shards: where they are found, a mission's reward
            var find = game.View<InventoryItemFindView>();
            // The view lists the locations once the shipment stores are fetched (when they need it).
            Assert.True(game.RunUntil(() => Field<Transform>(find, "contentParent").GetComponentsInChildren<ItemLocationOrg>().Any()), "no location listed");

            // Back navigation returns to the wolf's details, where the info button opens
            // CardInfoView.
            game.View<HUDView>().OnNavBackButton();
            game.View<CardDetailsView>().OnInfoButton();
            Assert.True(game.View<CardInfoView>().gameObject.activeSelf);
            AssertClean();
        }
    }
}
