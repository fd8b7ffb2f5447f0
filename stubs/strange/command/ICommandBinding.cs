// Replaces StrangeIoC: one signal -> commands binding.
namespace strange.extensions.command.api
{
    public interface ICommandBinding
    {
        ICommandBinding To<T>();
        ICommandBinding Once();
    }
}
