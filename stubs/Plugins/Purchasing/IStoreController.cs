// Stand-in for Unity IAP (UnityEngine.Purchasing): the initialized store as the app holds it.
namespace UnityEngine.Purchasing
{
    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }
}
