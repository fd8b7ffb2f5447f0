// Replaces StrangeIoC: one injection binding (key type -> concrete type, singleton, cross-context).
namespace strange.extensions.injector.api
{
    public interface IInjectionBinding
    {
        IInjectionBinding To<T>();
        IInjectionBinding ToSingleton();
        IInjectionBinding CrossContext();
    }
}
