/*
 * Declares a one-argument Strange signal type that injection can bind separately.
 */
using strange.extensions.signal.impl;
using strange.extensions.command.impl;
using jalvabex.prirovex.monocle.server.Requests;

namespace jalvabex.prirovex.monocle
{
    public class ClaimQuestCommandSignal<T> : global::strange.extensions.signal.impl.Signal<T> { };


}
