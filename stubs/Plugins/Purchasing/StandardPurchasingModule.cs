// Stand-in for Unity IAP (UnityEngine.Purchasing): the standard store module.
namespace UnityEngine.Purchasing
{
    public class StandardPurchasingModule
    {
        private static StandardPurchasingModule instance;

        public static StandardPurchasingModule Instance()
        {
            if (instance == null)
            {
                instance = new StandardPurchasingModule();
            }
            return instance;
        }
    }
}
