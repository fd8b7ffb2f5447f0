// Stand-in for Unity IAP (UnityEngine.Purchasing): a listed product; receipt is set only when a purchase
// is answered paid (through the test hook UnityPurchasing.AnswerNextPurchasePaid).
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
