using System;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
    /// <summary>
    /// Opens the quick purchase popup for one store product; callback runs when the popup closes.
    /// </summary>
    public class QuickPurchasePopupViewParams : IViewParams
    {
        public string productID;
        public Action callback;
    }
}
