// Stand-in for Unity IAP (UnityEngine.Purchasing): initializes at once and lists the configured products;
// every purchase is answered unpaid (OnPurchaseFailed, PaymentDeclined): no store is reachable here. Only a test's
// own call may set testPaidReceipt (internal, visible to the test assembly alone): the next purchase is then
// answered paid with that receipt (ProcessPurchase), once.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public static class UnityPurchasing
    {
        internal static string testPaidReceipt;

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
                string receipt = testPaidReceipt;
                testPaidReceipt = null;
                if (receipt == null)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                product.receipt = receipt;
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            }

            /// <summary>Nothing is kept pending here.</summary>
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
