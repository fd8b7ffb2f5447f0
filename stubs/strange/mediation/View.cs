// Replaces StrangeIoC: a view. Its Awake (or its Start, when Awake did not) registers it with the
// context of the nearest ContextView above it, else with the first live context; that injects it and
// gives it its mediators. Its OnDestroy removes the mediators.
using System.Collections.Generic;
using strange.extensions.context.impl;
using UnityEngine;

namespace strange.extensions.mediation.impl
{
    public class View : MonoBehaviour
    {
        internal bool registeredWithContext;
        internal readonly List<Mediator> mediators = new List<Mediator>();

        protected virtual void Awake()
        {
            if (!registeredWithContext)
            {
                MVCSContext.Register(this);
            }
        }

        protected virtual void Start()
        {
            if (!registeredWithContext)
            {
                MVCSContext.Register(this);
            }
        }

        protected virtual void OnDestroy()
        {
            MediationBinder.Unmediate(this);
        }
    }
}
