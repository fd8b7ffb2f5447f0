/*
 * View parameters for the chat bar; isVisible starts true.
 */
using jalvabex.prirovex.sharedcomponents.core;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
    public class ChatBarViewParams : IViewParams
    {
        public bool isVisible = true;
    }

}
