/*
 * Loads shared loot tables from JSON and flattens loot tables whose entries name other tables,
 * splicing in the referenced entries recursively. GetMinAndMaxAmounts then reduces a flat entry
 * list to the lowest and highest quantity of each item. ParseTable and the min/max pass keep state
 * in instance fields, a nesting counter and a result dictionary, so calls on one instance must not
 * overlap.
 */
using System;
using jalvabex.prirovex.monocle.server.Requests;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LitJson;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
    /// <summary>
    /// The lowest and highest quantity seen for one item name across loot entries.
    /// </summary>
    public class MinMaxAmounts
    {
        public int minAmount;
        public int maxAmount;
    }
    public class SharedLootService
    {
        private SharedLootDefinitionModel sharedLootModel;
        protected string version;
        /// <summary>
        /// Reused on every GetMinAndMaxAmounts call and returned directly, so a later call clears
        /// and refills a dictionary an earlier caller still holds.
        /// </summary>
        protected Dictionary<string, MinMaxAmounts> itemsAmountsList = new Dictionary<string, MinMaxAmounts>();
        private const int RECURSE_LIMIT = 100;
        private int recurseCount;

        public SharedLootService()
        {

        }

        public void Read(string json, string newVersion)
        {
            sharedLootModel = JsonMapper.ToObject<SharedLootDefinitionModel>(json);
            version = newVersion;
        }

        public string GetVersion()
        {
            return this.version;
        }
        public LootTableInfo DereferenceSharedTable(string name)
        {
            // A null or empty name gives null without searching.
            if (name == null || name.Length < 1)
            {
                return null;
            }
            Debug.Log("Attempting to dereference table: " + name);
            // The first table whose name matches exactly is returned, or null when none does.
            return this.sharedLootModel.tables.FirstOrDefault(t => (t.name != null && t.name.Equals(name)));
        }
        public Dictionary<string, MinMaxAmounts> GetMinAndMaxAmounts(LootTableInfo lootTable)
        {
            return GetMinAndMaxAmounts(ParseTable(lootTable));
        }
        public Dictionary<string, MinMaxAmounts> GetMinAndMaxAmounts(List<LootTableEntryInfo> entriesList)
        {
            itemsAmountsList.Clear();
            for (int i = 0; i < entriesList.Count; i++)
            {
                LootTableEntryInfo tableEntry = entriesList[i];

                // Entries named "None" are left out of the results.
                if (!tableEntry.itemName.Equals("None"))
                {
                    if (itemsAmountsList.ContainsKey(tableEntry.itemName))
                    {
                        MinMaxAmounts currentAmount = itemsAmountsList[tableEntry.itemName];
                        // Example: Gold entries with quantities 5, 20 and 10 leave Gold at min 5
                        // and max 20.
                        if (tableEntry.itemQuantity < currentAmount.minAmount)
                            currentAmount.minAmount = tableEntry.itemQuantity;
                        if (tableEntry.itemQuantity > currentAmount.maxAmount)
                            currentAmount.maxAmount = tableEntry.itemQuantity;
                        itemsAmountsList.Remove(tableEntry.itemName);
                        itemsAmountsList.Add(tableEntry.itemName, currentAmount);
                    }
                    else
                    {
                        MinMaxAmounts amount = new MinMaxAmounts();
                        amount.minAmount = tableEntry.itemQuantity;
                        amount.maxAmount = tableEntry.itemQuantity;
                        itemsAmountsList.Add(tableEntry.itemName, amount);
                    }
                }
            }
            return itemsAmountsList;
        }
        public List<LootTableEntryInfo> ParseTable(LootTableInfo table)
        {
            if (!table.FlatEntriesHasReferencedTable())
            {
                // A table with no references is returned as flattened, without caching and before
                // the nesting check, so it is never cut off.
                return table.FlatEntries();
            }

            // recurseCount counts nesting depth, bounding reference chains and cycles; past the
            // limit an empty list is returned.
            if (this.recurseCount > RECURSE_LIMIT)
            {
                Debug.LogWarning("Too many recursions for table: "+table.name);
                return new List<LootTableEntryInfo>();
            }

            this.recurseCount++;

            List<LootTableEntryInfo> rawEntries = table.FlatEntries();
            List<LootTableEntryInfo> dereferencedEntries = new List<LootTableEntryInfo>();
            for (int i = 0; i < rawEntries.Count; ++i)
            {
                if (rawEntries[i].IsNamedReference())
                {
                    LootTableInfo referencedTable = this.DereferenceSharedTable(rawEntries[i].namedTableReference);
                    if (referencedTable != null)
                    {
                        // Referenced entries are spliced in at the position of the reference, so
                        // entry order follows the table layout.
                        dereferencedEntries.AddRange(this.ParseTable(referencedTable));
                    }
                    else
                    {
                        // A missing shared table is logged and skipped, and the rest of the table
                        // is still expanded.
                        Debug.LogWarning("Shared table not found: " + rawEntries[i].namedTableReference);
                    }
                }
                else
                {
                    dereferencedEntries.Add(rawEntries[i]);
                }
            }
            // Decrementing on the way out makes the counter track the current nesting depth
            // instead of a running total.
            this.recurseCount--;

            // The expanded list is handed to the table to keep, and the same list is returned.
            table.CacheDereferencedEntries(dereferencedEntries);

            return dereferencedEntries;
        }
    }
}
