// Replaces StrangeIoC: the mediation binder, binding a view type to its mediator types.
namespace strange.extensions.mediation.api
{
    public interface IMediationBinder
    {
        IMediationBinding Bind<T>();
    }
}
