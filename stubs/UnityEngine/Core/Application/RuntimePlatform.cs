// Stand-in for Unity: UnityEngine.RuntimePlatform (this player runs as LinuxPlayer).
namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        IPhonePlayer = 8,
        LinuxPlayer = 13
    }
}
