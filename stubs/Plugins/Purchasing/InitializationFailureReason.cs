// Stand-in for Unity IAP (UnityEngine.Purchasing): why initialization failed (it never does here).
namespace UnityEngine.Purchasing
{
    public enum InitializationFailureReason
    {
        PurchasingUnavailable
    }
}
