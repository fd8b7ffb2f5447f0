// Stand-in for Unity IAP (UnityEngine.Purchasing): initializes at once and lists the configured products;
// every purchase is answered unpaid (OnPurchaseFailed, PaymentDeclined). Only a test's own call to
// AnswerNextPurchasePaid makes the next purchase answer paid (ProcessPurchase with that receipt).
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public static class UnityPurchasing
    {
        private static string nextPaidReceipt;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            List<Product> products = new List<Product>();
            foreach (ProductDefinition definition in builder.products)
            {
                products.Add(new Product(definition, new ProductMetadata(string.Empty, 0m, string.Empty)));
            }
            listener.OnInitialized(new StoreController(listener, new ProductCollection(products)), new ExtensionProvider());
        }

        /// <summary>
        /// Test hook: the next purchase is answered paid, with this receipt (the JSON the listener reads, e.g.
        /// {"Store":...,"TransactionID":...,"Payload":...}). Used once.
        /// </summary>
        public static void AnswerNextPurchasePaid(string receipt)
        {
            nextPaidReceipt = receipt;
        }

        private class StoreController : IStoreController
        {
            private readonly IStoreListener listener;
            private readonly HashSet<Product> pending = new HashSet<Product>();

            public ProductCollection products { get; private set; }

            public StoreController(IStoreListener listener, ProductCollection products)
            {
                this.listener = listener;
                this.products = products;
            }

            public void InitiatePurchase(Product product)
            {
                string receipt = nextPaidReceipt;
                nextPaidReceipt = null;
                if (receipt == null)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                product.receipt = receipt;
                if (listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Pending)
                {
                    pending.Add(product);
                }
            }

            public void ConfirmPendingPurchase(Product product)
            {
                pending.Remove(product);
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
