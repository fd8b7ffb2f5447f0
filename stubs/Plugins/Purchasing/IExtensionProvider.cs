// Stand-in for Unity IAP (UnityEngine.Purchasing): store-specific extensions (none exist on this machine).
namespace UnityEngine.Purchasing
{
    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : class;
    }
}
