// Stand-in for Unity IAP (UnityEngine.Purchasing): the products the store lists.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Unlike Unity IAP, this collection offers only WithID, with no all, set or
    /// WithStoreSpecificID.
    /// </summary>
    public class ProductCollection
    {
        private readonly Dictionary<string, Product> byId = new Dictionary<string, Product>();

        internal ProductCollection(IEnumerable<Product> products)
        {
            foreach (Product product in products)
            {
                byId[product.definition.id] = product;
            }
        }

        public Product WithID(string id)
        {
            Product product;
            return id != null && byId.TryGetValue(id, out product) ? product : null;
        }
    }
}
