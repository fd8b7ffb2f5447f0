// Replaces StrangeIoC: the command binder, binding a signal (by type) to the commands it runs.
namespace strange.extensions.command.api
{
    public interface ICommandBinder
    {
        ICommandBinding Bind<T>();
        ICommandBinding Bind(object key);
    }
}
