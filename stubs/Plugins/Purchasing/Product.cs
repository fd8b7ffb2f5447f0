// Stand-in for Unity IAP (UnityEngine.Purchasing): a listed product; it has a receipt only once a test's own
// call has had a purchase of it answered paid (UnityPurchasing.testPaidReceipt).
namespace UnityEngine.Purchasing
{
    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; private set; }
        public string receipt { get; internal set; }

        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
            availableToPurchase = true;
        }
    }
}
