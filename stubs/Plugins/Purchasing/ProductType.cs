// Stand-in for Unity IAP (UnityEngine.Purchasing): product kinds.
namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable
    }
}
