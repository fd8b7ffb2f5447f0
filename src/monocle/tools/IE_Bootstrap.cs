/*
 * Unity entry point that keeps running when unfocused, builds IE_Context around this view, then
 * dispatches the setup signal.
 */
using UnityEngine;
using strange.extensions.context.impl;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.tools
{
    public class IE_Bootstrap : ContextView
    {
        [Inject]
        public SetupSignal setupSignal { get; set; }

        void Awake()
        {
            Application.runInBackground = true;
            context = new IE_Context(this);
            setupSignal.Dispatch();
        }
    }

}
