/*
 * Empty IViewParams implementation used as the chat view's parameters.
 */
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
    public class ChatViewParams : IViewParams
    {
    }
}
