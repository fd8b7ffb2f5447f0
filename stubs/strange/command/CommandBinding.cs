// Replaces StrangeIoC: a signal bound to commands. It listens to the signal's bound instance; each
// dispatch makes, injects (signal arguments by their types) and executes a new instance of each
// command, in the order bound. Once unbinds it at its first dispatch.
using System;
using System.Collections.Generic;
using strange.extensions.command.api;
using strange.extensions.injector.impl;
using strange.extensions.signal.impl;
using UnityEngine;

namespace strange.extensions.command.impl
{
    internal class CommandBinding : ICommandBinding
    {
        internal readonly BaseSignal signal;
        private readonly SignalCommandBinder binder;
        private readonly Type signalType;
        private readonly List<Type> commands = new List<Type>();
        private readonly Action<object[]> listener;
        private bool once;

        internal CommandBinding(SignalCommandBinder binder, Type signalType, BaseSignal signal)
        {
            this.binder = binder;
            this.signalType = signalType;
            this.signal = signal;
            listener = OnDispatch;
            signal.AddDelegate(listener, listener, false, true);
        }

        public ICommandBinding To<T>()
        {
            commands.Add(typeof(T));
            return this;
        }

        public ICommandBinding Once()
        {
            once = true;
            return this;
        }

        internal void Unbind()
        {
            signal.RemoveDelegate(listener);
            binder.Remove(signalType, this);
        }

        private void OnDispatch(object[] args)
        {
            if (once)
            {
                Unbind();
            }
            Dictionary<Type, object> arguments = new Dictionary<Type, object>();
            for (int i = 0; i < args.Length; i++)
            {
                // In this stub, a later argument of a type that is already mapped replaces the
                // earlier one. StrangeIoC throws when a signal carries two values of one type.
                arguments[signal.parameterTypes[i]] = args[i];
                if (args[i] != null && !arguments.ContainsKey(args[i].GetType()))
                {
                    arguments[args[i].GetType()] = args[i];
                }
            }
            InjectionBinder injector = (InjectionBinder)binder.injectionBinder;
            foreach (Type commandType in commands.ToArray())
            {
                Command command = null;
                try
                {
                    command = (Command)injector.CreateInjected(commandType, arguments);
                    command.commandBinder = binder;
                    command.Execute();
                }
                catch (Exception e)
                {
                    // The exception is logged and the next command still runs; StrangeIoC lets a
                    // command's exception propagate.
                    Debug.LogException(e);
                }
                if (command != null && command.retained)
                {
                    binder.RetainCommand(command);
                }
            }
        }
    }
}
