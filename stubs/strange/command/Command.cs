// Replaces StrangeIoC: a command, made and injected on each dispatch of its signal, then executed.
// Retain keeps it (held by its binder) after Execute until Release.
using strange.extensions.injector.api;

namespace strange.extensions.command.impl
{
    public class Command
    {
        [Inject]
        public IInjectionBinder injectionBinder { get; set; }

        internal SignalCommandBinder commandBinder;
        internal bool retained;

        public virtual void Execute()
        {
        }

        public virtual void Retain()
        {
            retained = true;
        }

        public virtual void Release()
        {
            retained = false;
            if (commandBinder != null)
            {
                commandBinder.ReleaseCommand(this);
            }
        }
    }
}
