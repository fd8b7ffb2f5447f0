using strange.extensions.signal.impl;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{

  //________________________________________________________________________________________________
  // Event to transition game views
  public class NavigateDeepLinkSignal<B, C> : Signal<B, C> where C : IViewParams
  {
  }
}
