// Stand-in for Unity IAP (UnityEngine.Purchasing): the Apple store extension (not present on this machine).
using System;

namespace UnityEngine.Purchasing
{
    public interface IAppleExtensions
    {
        void RestoreTransactions(Action<bool> callback);
    }
}
