/*
 * Collects local inventory changes as a single InventoryInfo per item name, so repeated additions
 * of the same item merge into one running total. GetInventoryDeltas returns that same list, not a
 * copy.
 */
using System.Collections.Generic;
using jalvabex.prirovex.monocle.server.Requests;

namespace jalvabex.prirovex.monocle
{
    public class PlayerModelChangesLocal
    {
        private List<InventoryInfo> inventoryDeltas = new List<InventoryInfo>();

        public List<InventoryInfo> GetInventoryDeltas()
        {
            return this.inventoryDeltas;
        }

        /// <summary>
        /// "Gem" and "GemPaid" are stored as "GemEarned" before merging, so adding Gem 5 and then
        /// GemPaid 3 leaves one GemEarned entry of 8. Quantities are summed as given, including
        /// negative ones.
        /// </summary>
        public void AddItem(string itemName, int quantity)
        {
            if(itemName.Equals("Gem") || itemName.Equals("GemPaid")) // Gem anywhere but server means GemEarned
            {
                itemName = "GemEarned";
            }

            foreach(InventoryInfo ii in inventoryDeltas)
            {
                if(ii.itemName.Equals(itemName))
                {
                    ii.itemQuantity += quantity;
                    return;
                }
            }
            
            InventoryInfo newInventoryInfo = new InventoryInfo();
            newInventoryInfo.itemName = itemName;
            newInventoryInfo.itemQuantity = quantity;
            inventoryDeltas.Add(newInventoryInfo);
        }
    }
}
