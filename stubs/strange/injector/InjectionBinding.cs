// Replaces StrangeIoC: an injection binding. Without ToSingleton every request makes a new instance;
// a singleton is made on its first request and injected then; a value is injected once when bound.
using System;
using strange.extensions.injector.api;

namespace strange.extensions.injector.impl
{
    internal class InjectionBinding : IInjectionBinding
    {
        internal readonly Type key;
        internal object name;
        internal Type concrete;
        internal bool singleton;
        internal bool hasValue;
        internal object value;
        private readonly InjectionBinder binder;

        internal InjectionBinding(InjectionBinder binder, Type key)
        {
            this.binder = binder;
            this.key = key;
            concrete = key;
        }

        public IInjectionBinding To<T>()
        {
            concrete = typeof(T);
            return this;
        }

        public IInjectionBinding ToSingleton()
        {
            singleton = true;
            return this;
        }

        public IInjectionBinding CrossContext()
        {
            binder.MoveToCrossContext(this);
            return this;
        }

        internal InjectionBinding ToValue(object instance)
        {
            singleton = true;
            hasValue = true;
            value = instance;
            binder.InjectInto(instance, null);
            return this;
        }

        internal InjectionBinding ToName(object newName)
        {
            binder.Rename(this, newName);
            return this;
        }

        internal object GetInstance(InjectionBinder requester)
        {
            if (hasValue)
            {
                return value;
            }
            if (!singleton)
            {
                return requester.CreateInjected(concrete, null);
            }
            // Stored before injection, so singletons that inject each other resolve.
            value = InjectionBinder.Create(concrete);
            hasValue = true;
            requester.InjectInto(value, null);
            return value;
        }
    }
}
