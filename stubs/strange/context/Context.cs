// Replaces StrangeIoC: a context. Creating it on a view runs addCoreComponents, mapBindings,
// postBindings and Launch, in that order.
using System.Collections.Generic;
using UnityEngine;

namespace strange.extensions.context.impl
{
    public class Context
    {
        /// <summary>The contexts made so far, first made first.</summary>
        internal static readonly List<Context> contexts = new List<Context>();

        internal readonly MonoBehaviour contextView;

        public Context(MonoBehaviour view)
        {
            contextView = view;
            ContextView holder = view as ContextView;
            if (holder != null)
            {
                holder.context = this;
            }
            contexts.Add(this);
            addCoreComponents();
            mapBindings();
            postBindings();
            Launch();
        }

        protected virtual void addCoreComponents()
        {
        }

        protected virtual void mapBindings()
        {
        }

        protected virtual void postBindings()
        {
        }

        public virtual void Launch()
        {
        }
    }
}
