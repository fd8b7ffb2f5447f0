/*
 * Signal carrying one argument of type T, with no added members.
 */
namespace jalvabex.prirovex.monocle
{
    public class ShowBattleStageViewSignal<T> : strange.extensions.signal.impl.Signal<T>
    {
    }
}
