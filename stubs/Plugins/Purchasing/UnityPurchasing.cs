// Stand-in for Unity IAP (UnityEngine.Purchasing): initializes at once and lists the configured products;
// every purchase is answered unpaid (OnPurchaseFailed, PaymentDeclined): no store is reachable here.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            List<Product> products = new List<Product>();
            foreach (ProductDefinition definition in builder.products)
            {
                products.Add(new Product(definition, new ProductMetadata(string.Empty, 0m, string.Empty)));
            }
            listener.OnInitialized(new StoreController(listener, new ProductCollection(products)), new ExtensionProvider());
        }

        private class StoreController : IStoreController
        {
            private readonly IStoreListener listener;

            public ProductCollection products { get; private set; }

            public StoreController(IStoreListener listener, ProductCollection products)
            {
                this.listener = listener;
                this.products = products;
            }

            public void InitiatePurchase(Product product)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }

            /// <summary>No purchase is ever paid here, so none is pending.</summary>
            public void ConfirmPendingPurchase(Product product)
            {
            }
        }

        private class ExtensionProvider : IExtensionProvider
        {
            public T GetExtension<T>() where T : class
            {
                return null;
            }
        }
    }
}
