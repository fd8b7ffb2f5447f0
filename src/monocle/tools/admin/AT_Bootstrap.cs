using UnityEngine;
using strange.extensions.context.impl;

#pragma warning disable 0618

namespace jalvabex.prirovex.monocle.tools.admin
{
    using jalvabex.prirovex.sharedcomponents.core;

    public class AT_Bootstrap : ContextView
    {
        [Inject]
        public StartSignal startSignal { get; set; }

        void Awake()
        {
            // Keeps the tool running when the window loses focus.
            Application.runInBackground = true;

            // Setup the main context -- the root of all UI mediation and logic.
            context = new AT_Context(this);
            // Dispatched after the context is created so the injected signal is bound.
            startSignal.Dispatch();
        }
    }
}
