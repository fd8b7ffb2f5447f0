/*
 * Checks the game's rule services against the shipped GameData files and small inline inputs. Each
 * test boots the campaign tool's injection context through TestEnvironment, takes a service from
 * it, and feeds it text the way the live loaders do. It then compares the answers with values
 * worked out independently from the same files or inputs. Localization parses CSV text,
 * TimeService answers reset questions against a clock moved by its debug offset, SharedLootService
 * expands named table references, and CampaignsService scales mission rewards once
 * GameRulesService has read the rules. The localization singleton is the one piece of state shared
 * across boots, so its test destroys it before and after.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using jalvabex.prirovex.monocle;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.monocle.tools;
using jalvabex.prirovex.sharedcomponents.core;
using LitJson;
using strange.extensions.injector.api;
using Xunit;

namespace Monocle.Tests
{
    /// <summary>The rules the jobs rest on (strings, resets, loot tables, reward scales), with the services the campaign tool builds.</summary>
    public class RulesTests : UnityTest
    {
        /// <summary>
        /// Reads one file from the GameData folder under the test root as a single string; a
        /// missing file throws and fails the calling test.
        /// </summary>
        static string GameDataText(string file)
        {
            return File.ReadAllText(Path.Combine(TestEnvironment.Root, "GameData", file));
        }

        [Fact]
        public void Strings_load_from_csv_with_quoted_fields_and_take_parameters_and_a_missing_key_answers_itself()
        {
            // The localization singleton outlives a single boot. It is torn down first so strings
            // from other tests cannot leak in, and again in the finally block so this test's keys
            // do not reach later tests.
            LocalizationManager.Destroy();
            try
            {
                TestEnvironment.Boot<CampaignToolBootstrap>();
                LocalizationManager loc = LocalizationManager.GetInstance();

                // The tool's English file: header skipped, every plain row "key,text", the quoted row whole.
                string[] lines = File.ReadAllLines(Path.Combine(TestEnvironment.Root, "GameData", "localization", "strings_en.csv"));
                // KEY is answered with itself, as any key with no loaded string is.
                Assert.Equal("KEY", loc.GetString("KEY"));
                // Only rows with a comma and no quote suit this simple split at the first comma;
                // quoted rows need the parser's quote rules and are checked one by one below.
                // Everything after the first comma is the text, so a row a,b,c must map key a to
                // b,c.
                foreach (string line in lines.Skip(1).Where(l => l.Contains(',') && !l.Contains('"')))
                {
                    int comma = line.IndexOf(',');
                    Assert.Equal(line.Substring(comma + 1), loc.GetString(line.Substring(0, comma)));
                }
                Assert.Equal("A new hero, shards and gold.", loc.GetString("kLang_Store.PackBasicDesc"));
                // The overload taking one string argument substitutes 3 into the stored text's
                // parameter.
                Assert.Equal("PvP (rank 3)", loc.GetString("kLang_Button.PvPWithRank", "3"));

                // Inline CSV covering parser edge cases: a quoted key, a quoted field whose
                // doubled quotes stand for one, a quoted field spanning a CRLF break with a comma
                // inside, an empty line, mixed CRLF and LF endings, a key given twice, and a last
                // row with no newline. Both flags are false here; the second one is set true
                // further down.
                loc.LoadStringsFromCsvText(
                    "\"kTest.Quoted\",\"One, \"\"two\"\", and \"\"three\"\"\"\r\n" +
                    "kTest.Lines,\"first line\r\nsecond, line\"\n" +
                    "\n" +
                    "kTest.Params,{1} beats {0} ({1} wins)\n" +
                    "kTest.Kept,first\n" +
                    "kTest.Kept,second\n" +
                    "kTest.Last,no newline at the end", false, false);
                // Doubled quotes inside a quoted field collapse to one and the outer quotes are
                // dropped, so the commas stay part of the text.
                Assert.Equal("One, \"two\", and \"three\"", loc.GetString("kTest.Quoted"));
                // A line break inside quotes is kept exactly, CR included, instead of ending the
                // row.
                Assert.Equal("first line\r\nsecond, line", loc.GetString("kTest.Lines"));
                // Placeholders are filled by list position, {0} from the first item and {1} from
                // the second. A placeholder used twice is filled at each place.
                Assert.Equal("Bob beats Ann (Bob wins)", loc.GetString("kTest.Params", new List<string> { "Ann", "Bob" }));
                // An argument whose own text looks like a placeholder is not expanded again. With
                // the literal {1} passed as item 0, the output keeps {1} where {0} stood, so each
                // slot is filled once rather than in repeated passes.
                Assert.Equal("Bob beats {1} (Bob wins)", loc.GetString("kTest.Params", new List<string> { "{1}", "Bob" }));
                // With the second flag false, a key's first value wins and its later duplicate row
                // is ignored.
                Assert.Equal("first", loc.GetString("kTest.Kept"));
                Assert.Equal("no newline at the end", loc.GetString("kTest.Last"));
                // Loading again with the second flag true lets the new row replace the existing
                // value for that key.
                loc.LoadStringsFromCsvText("kTest.Kept,second", false, true);
                Assert.Equal("second", loc.GetString("kTest.Kept"));

                Assert.Equal("kTest.Missing", loc.GetString("kTest.Missing"));
                // Arguments given for a missing key are not applied; the bare key comes back
                // unchanged.
                Assert.Equal("kTest.Missing", loc.GetString("kTest.Missing", new List<string> { "x" }));
            }
            finally
            {
                LocalizationManager.Destroy();
            }
        }

        // The clock runs on while the test asks, so an answer may fall a little short of the exact one.
        static void Near(TimeSpan expected, TimeSpan actual)
        {
            // The bounds are lopsided on purpose. Time passing between setting the clock and
            // asking can leave an answer up to two seconds short of the expected span, but an
            // answer more than half a second longer fails.
            Assert.InRange((expected - actual).TotalSeconds, -0.5, 2);
        }

        static DateTime Utc(int year, int month, int day, int hour, int minute)
        {
            // Every instant the test passes to HasReset is marked UTC, matching the server clock
            // it is compared with.
            return new DateTime(year, month, day, hour, minute, 0, DateTimeKind.Utc);
        }

        [Fact]
        public void Resets_count_on_the_server_clock_daily_every_n_hours_and_weekly()
        {
            // The debug offset passed is the wanted instant minus the current core time, in
            // milliseconds. Core time then reads the wanted instant and keeps running from there.
            TimeService time = TestEnvironment.Boot<CampaignToolBootstrap>().GetInstance<TimeService>();
            // As the debug time panel sets it: the server clock at Wednesday 3 January 2024, 10:30 UTC.
            time.s.SetDebugTime((Utc(2024, 1, 3, 10, 30) - time.s.coreTime).TotalMilliseconds);

            // A daily reset at a time of day counts to its next occurrence: at 10:30 the 4:00
            // reset is 17h30 away, tomorrow, and the noon reset 1h30 away, today.
            Near(new TimeSpan(17, 30, 0), time.GetTimeLeftTillNextReset("4:00:00"));
            Near(new TimeSpan(1, 30, 0), time.GetTimeLeftTillNextReset("12:00:00"));
            // An every-n-hours reset falls on multiples of n counted from midnight. With 7 the
            // slots are 0, 7, 14 and 21, so at 10:30 the next one is 14:00, 3h30 ahead.
            Near(new TimeSpan(5, 30, 0), time.GetTimeLeftTillNextReset(8));    // 00, 08, 16
            Near(new TimeSpan(3, 30, 0), time.GetTimeLeftTillNextReset(7));    // 00, 07, 14, 21
            // The two-argument form takes an hour and a weekday, numbered here Monday 1 through
            // Sunday 7.
            Near(new TimeSpan(13, 30, 0), time.GetTimeLeftTillNextReset(0, 4));        // Thursday
            Near(new TimeSpan(4, 13, 30, 0), time.GetTimeLeftTillNextReset(0, 1));     // Monday
            Near(new TimeSpan(6, 13, 30, 0), time.GetTimeLeftTillNextReset(0, 3));     // Wednesday: today's was at midnight

            // HasReset says whether a reset has fallen between the given instant and now: 3:59 is
            // before today's 4:00 reset, 4:01 after it.
            Assert.True(time.HasReset(Utc(2024, 1, 3, 3, 59), "4:00:00"));
            Assert.False(time.HasReset(Utc(2024, 1, 3, 4, 1), "4:00:00"));
            Assert.True(time.HasReset(Utc(2024, 1, 2, 11, 59), "12:00:00"));   // the last noon reset was yesterday's
            // From just after yesterday's noon, the next noon reset is still ahead of 10:30 today,
            // so none has happened.
            Assert.False(time.HasReset(Utc(2024, 1, 2, 12, 1), "12:00:00"));
            Assert.True(time.HasReset(Utc(2024, 1, 3, 7, 59), 8));
            Assert.False(time.HasReset(Utc(2024, 1, 3, 8, 1), 8));
            // With a list of days, the reset fires at the hour on each listed day. From Sunday
            // 23:00 the Monday midnight reset has passed; from Monday 6:00 the next listed one,
            // Friday, is still ahead.
            Assert.True(time.HasReset(Utc(2023, 12, 31, 23, 0), 0, new List<int> { 1, 5 }));   // Monday's midnight
            Assert.False(time.HasReset(Utc(2024, 1, 1, 6, 0), 0, new List<int> { 1, 5 }));

            // Sunday 7 January, 22:30: a period that would run past midnight ends there.
            time.s.SetDebugTime((Utc(2024, 1, 7, 22, 30) - time.s.coreTime).TotalMilliseconds);
            // Every five hours gives slots 0, 5, 10, 15 and 20, and counting restarts each day. At
            // 22:30 the answer is therefore 1h30 to midnight, not 2h30 to a 25:00 slot.
            Near(new TimeSpan(1, 30, 0), time.GetTimeLeftTillNextReset(5));
            Near(new TimeSpan(1, 30, 0), time.GetTimeLeftTillNextReset(0, 1));
            // Weekday 7 is Sunday: from Sunday 22:30, the next Sunday midnight is 6 days 1h30
            // away.
            Near(new TimeSpan(6, 1, 30, 0), time.GetTimeLeftTillNextReset(0, 7));
            // Sunday's last five-hour slot is 20:00, so 19:59 has seen a reset and 20:01 has not.
            Assert.True(time.HasReset(Utc(2024, 1, 7, 19, 59), 5));
            Assert.False(time.HasReset(Utc(2024, 1, 7, 20, 1), 5));
            Assert.True(time.HasReset(Utc(2024, 1, 6, 23, 59), 0, new List<int> { 7 }));
        }

        static LootTableEntryInfo Entry(string name, int quantity)
        {
            return new LootTableEntryInfo { itemName = name, itemQuantity = quantity };
        }

        [Fact]
        public void Shared_loot_references_expand_depth_first_in_order_and_amounts_span_the_expansion()
        {
            IInjectionBinder binder = TestEnvironment.Boot<CampaignToolBootstrap>();
            SharedLootService loot = binder.GetInstance<SharedLootService>();
            StoreDefinitionService stores = binder.GetInstance<StoreDefinitionService>();

            // GameData: the basic pack holds the mage's shards only through the shared shard table.
            loot.Read(GameDataText("SharedLootDefinitions.json"), "1");
            stores.Read(GameDataText("StoreDefinitions.json"), "1");
            // The comparison is ordered, so the store service's result order is part of what is
            // checked.
            Assert.Equal(new[] { "pack_basic" }, stores.GetStoreItemsContainingItem("SHARDS:card_Magus").Select(i => i.productID));
            Assert.Equal(new[] { "pack_basic", "pack_gold" }, stores.GetStoreItemsContainingItem("SHARDS:card_Knight").Select(i => i.productID));

            // A mission table naming a shared table that names another.
            loot.Read(@"{""version"":""2"",""tables"":[
                {""name"":""inner"",""entries"":[[{""itemName"":""Gold"",""itemQuantity"":5,""weight"":1},{""itemName"":""None"",""itemQuantity"":0,""weight"":1}]]},
                {""name"":""middle"",""entries"":[[{""itemName"":""SHARDS:card_Wolf"",""itemQuantity"":2,""weight"":1}],
                    [{""itemName"":""inner"",""namedTableReference"":""inner"",""weight"":1},{""itemName"":""Gold"",""itemQuantity"":40,""weight"":1}]]}]}", "2");
            // In the shared tables read above, inner holds one group (Gold 5 or None 0). Middle
            // holds a group of Wolf shards 2 and a group offering inner or Gold 40; the mission
            // table below names middle and inner.
            LootTableInfo mission = JsonMapper.ToObject<LootTableInfo>(@"{""entries"":[
                [{""itemName"":""Gold"",""itemQuantity"":20,""weight"":1},{""itemName"":""middle"",""namedTableReference"":""middle"",""weight"":1}],
                [{""itemName"":""inner"",""namedTableReference"":""inner"",""weight"":1},{""itemName"":""SHARDS:card_Wolf"",""itemQuantity"":7,""weight"":1}]]}");

            // Depth-first trace: the mission's first group gives Gold 20, then middle. Middle's
            // first group adds Wolf 2, and its second group expands inner (Gold 5, None 0) before
            // its own Gold 40. The mission's second group expands inner again, then adds Wolf 7.
            // Alternatives within a weighted group stay side by side in the flat list.
            var expected = new[]
            {
                Entry("Gold", 20), Entry("SHARDS:card_Wolf", 2), Entry("Gold", 5), Entry("None", 0), Entry("Gold", 40),
                Entry("Gold", 5), Entry("None", 0), Entry("SHARDS:card_Wolf", 7),
            };
            // Entries are turned into name-x-quantity strings, so only those two fields are
            // compared and a mismatch shows the whole sequence.
            Func<IEnumerable<LootTableEntryInfo>, string> show = list => string.Join(" ", list.Select(e => e.itemName + "x" + e.itemQuantity));
            Assert.Equal(show(expected), show(loot.ParseTable(mission)));

            // Min and max run over every quantity an item has anywhere in the expansion. Gold
            // appears as 20, 5, 40 and 5, giving 5 and 40; the Wolf shards appear as 2 and 7. None
            // does not appear among the keys.
            Dictionary<string, MinMaxAmounts> amounts = loot.GetMinAndMaxAmounts(mission);
            Assert.Equal(new[] { "Gold", "SHARDS:card_Wolf" }, amounts.Keys.OrderBy(k => k, StringComparer.Ordinal));
            Assert.Equal((5, 40), (amounts["Gold"].minAmount, amounts["Gold"].maxAmount));
            Assert.Equal((2, 7), (amounts["SHARDS:card_Wolf"].minAmount, amounts["SHARDS:card_Wolf"].maxAmount));
        }

        [Fact]
        public void Mission_rewards_scale_gold_and_xp_by_their_campaigns_scale()
        {
            IInjectionBinder binder = TestEnvironment.Boot<CampaignToolBootstrap>();
            // As the configuration download loads it.
            binder.GetInstance<GameRulesService>().Read(GameDataText("GameRules.json"), "1");
            CampaignsService campaigns = binder.GetInstance<CampaignsService>();

            JsonData rules = TestEnvironment.GameData("GameRules.json");
            JsonData defs = TestEnvironment.GameData("CampaignDefinitions.json");
            // The expected factor comes straight from the rules file: the scales entry for the
            // campaign that carries the field, or 1 when none does. Single throws, failing the
            // test, if two entries match.
            Func<string, string, double> scale = (campaign, field) => rules["scales"].Cast<JsonData>()
                .Where(s => (string)s["campaign"] == campaign && s.ContainsKey(field)).Select(s => (double)s[field]).DefaultIfEmpty(1).Single();
            // Flattens a loot table's weighted groups into its entries, treating an absent table
            // as empty.
            Func<JsonData, IEnumerable<JsonData>> flat = table => table == null ? Enumerable.Empty<JsonData>() : table["entries"].Cast<JsonData>().SelectMany(g => g.Cast<JsonData>());

            foreach (JsonData mission in defs["missions"])
            {
                // A mission's campaign is found through its sector's campaignID.
                string campaign = (string)defs["sectors"].Cast<JsonData>().Single(s => (string)s["id"] == (string)mission["sectorID"])["campaignID"];
                // First-time rewards come before regular rewards, the order the service is
                // expected to return.
                var expected = flat(mission.ContainsKey("firstTimeRewardsLootTable") ? mission["firstTimeRewardsLootTable"] : null)
                    .Concat(flat(mission.ContainsKey("rewardsLootTable") ? mission["rewardsLootTable"] : null))
                    .Select(e =>
                    {
                        string name = (string)e["itemName"];
                        double factor = name == "Gold" ? scale(campaign, "gold") : name == "XP" ? scale(campaign, "xp") : 1;
                        // The int cast truncates the scaled quantity toward zero; a factor of 1.5
                        // on a quantity of 5 gives 7.
                        return name + "x" + (int)((int)e["itemQuantity"] * factor);
                    });
                Assert.Equal(expected, campaigns.GetAllEntriesForMission((string)mission["id"]).Select(e => e.itemName + "x" + e.itemQuantity));
            }
            // One fixed value anchors the check, so it does not rest only on the file-derived
            // expectation.
            Assert.Contains(campaigns.GetRewardLootEntriesForMission("e1s1m1"), e => e.itemName == "Gold" && e.itemQuantity == 1000);
        }
    }
}
