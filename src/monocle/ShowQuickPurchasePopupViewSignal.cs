using strange.extensions.signal.impl;

namespace jalvabex.prirovex.monocle
{
	/// <summary>
	/// Bound as ShowQuickPurchasePopupViewSignal&lt;QuickPurchasePopupViewParams&gt;: opens the
	/// quick purchase popup for the product in the parameters.
	/// </summary>
	public class ShowQuickPurchasePopupViewSignal<T> : Signal<T> {}
}
