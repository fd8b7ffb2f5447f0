// Stand-in for Unity IAP (UnityEngine.Purchasing): a product's id in each named store.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public class IDs
    {
        internal readonly Dictionary<string, string> idsByStore = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores)
            {
                idsByStore[store] = id;
            }
        }
    }
}
