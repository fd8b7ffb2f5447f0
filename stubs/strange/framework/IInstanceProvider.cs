// Replaces StrangeIoC: something that hands out instances by type.
namespace strange.framework.api
{
    public interface IInstanceProvider
    {
        T GetInstance<T>();
    }
}
