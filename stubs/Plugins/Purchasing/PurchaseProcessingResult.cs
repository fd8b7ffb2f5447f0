// Stand-in for Unity IAP (UnityEngine.Purchasing): the listener's answer to a paid purchase.
namespace UnityEngine.Purchasing
{
    public enum PurchaseProcessingResult
    {
        Pending
    }
}
