// Stand-in for Unity IAP (UnityEngine.Purchasing): why a purchase failed; this stand-in answers every purchase
// unpaid (PaymentDeclined).
namespace UnityEngine.Purchasing
{
    public enum PurchaseFailureReason
    {
        PaymentDeclined
    }
}
