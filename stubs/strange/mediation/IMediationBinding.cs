// Replaces StrangeIoC: one view -> mediators binding.
namespace strange.extensions.mediation.api
{
    public interface IMediationBinding
    {
        IMediationBinding To<T>();
    }
}
