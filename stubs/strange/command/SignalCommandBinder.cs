// Replaces StrangeIoC: the command binder of a context. Binding a signal type makes the signal
// injectable as a singleton (when nothing binds it yet) and runs the bound commands on its dispatches.
using System;
using System.Collections.Generic;
using strange.extensions.command.api;
using strange.extensions.injector.api;
using strange.extensions.injector.impl;
using strange.extensions.signal.impl;

namespace strange.extensions.command.impl
{
    public class SignalCommandBinder : ICommandBinder
    {
        [Inject]
        internal IInjectionBinder injectionBinder { get; set; }

        private readonly Dictionary<Type, CommandBinding> bindings = new Dictionary<Type, CommandBinding>();
        private readonly HashSet<Command> retainedCommands = new HashSet<Command>();

        public ICommandBinding Bind<T>()
        {
            return Bind(typeof(T));
        }

        public ICommandBinding Bind(object key)
        {
            Type signalType = (Type)key;
            InjectionBinder injector = (InjectionBinder)injectionBinder;
            if (injector.GetBinding(signalType, null) == null)
            {
                injector.Bind(signalType).ToSingleton();
            }
            BaseSignal signal = (BaseSignal)injector.GetInstance(signalType, null);
            CommandBinding binding;
            // A binding on the instance now bound is added to; one left on a replaced instance is not.
            if (bindings.TryGetValue(signalType, out binding) && binding.signal == signal)
            {
                return binding;
            }
            binding = new CommandBinding(this, signalType, signal);
            bindings[signalType] = binding;
            return binding;
        }

        internal void Remove(Type signalType, CommandBinding binding)
        {
            CommandBinding current;
            if (bindings.TryGetValue(signalType, out current) && current == binding)
            {
                bindings.Remove(signalType);
            }
        }

        internal void RetainCommand(Command command)
        {
            retainedCommands.Add(command);
        }

        internal void ReleaseCommand(Command command)
        {
            retainedCommands.Remove(command);
        }
    }
}
