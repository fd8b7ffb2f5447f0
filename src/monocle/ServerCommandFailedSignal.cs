using strange.extensions.signal.impl;

namespace jalvabex.prirovex.monocle
{
   //________________________________________________________________________________________________
  // Event to handle generic failures
  public class ServerCommandFailedSignal<B, C> : Signal<B, C>
  {
  }
}
