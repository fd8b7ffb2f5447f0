// Stand-in for Unity: UnityEngine.AudioSource (plays nothing).
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
    }
}
