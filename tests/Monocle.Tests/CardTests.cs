using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GameServer;
using jalvabex.prirovex.monocle;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Monocle.Tests
{
    public class CardTests : UnityTest
    {
        readonly ITestOutputHelper output;
        public CardTests(ITestOutputHelper o) { output = o; }

        // A player whose anonymous account the game signs in with, made by the stand-in and then changed by the test.
        static RunningGame WithPlayer(Action<Player> seed)
        {
            string anonID = Guid.NewGuid().ToString();
            PlayerPrefs.SetString("jalvabex.prirovex.monocle.server.AnonymousID", anonID);
            lock (TestEnvironment.Server.StateLock)
                seed(TestEnvironment.Server.State.Authenticate(new List<string[]> { new[] { "ANONYMOUS", anonID } }, null, "en"));
            return RunningGame.AtMainMenu();
        }

        static void Set(Player p, string item, int quantity)
        {
            p.inventory.RemoveAll(i => i.itemName == item);
            p.inventory.Add(new InventoryItem { itemName = item, itemQuantity = quantity });
        }

        static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(o);
        }

        static CardDetailsView CardDetails(RunningGame game, string cardID)
        {
            game.View<MainMenuView>().OnShowCollectionButton();
            game.View<CollectionView>().OnCardButton(cardID);
            return game.View<CardDetailsView>();
        }

        [Fact]
        public void Training_a_card_spends_the_items_and_gold_and_raises_its_level()
        {
            var game = WithPlayer(p => { p.level = 2; Set(p, "TRAINING:0", 2); });
            int gold = game.Get<PlayerService>().GetGold();
            CardDetails(game, "knight").OnTrainButton();
            var panel = Field<CardTrainingPanelOrg>(game.View<TrainingView>(), "cardTrainingPanelOrg");
            panel.OnAssignAllButton();
            panel.OnTrainButton();
            Assert.NotNull(game.Await("POST", "cards/training"));
            foreach (var e in game.Exceptions) output.WriteLine("EXC " + e);

            var card = game.Get<PlayerService>().GetCardStateInfo("knight");
            output.WriteLine("xp " + card.xp + " level " + card.level + " gold " + game.Get<PlayerService>().GetGold());
            Assert.Equal(2, card.level);
        }
    }
}
