// Replaces StrangeIoC: the injection binder as the context initializers and commands use it.
using strange.framework.api;

namespace strange.extensions.injector.api
{
    public interface IInjectionBinder : IInstanceProvider
    {
        IInjectionBinding Bind<T>();
        void Unbind<T>();
    }
}
