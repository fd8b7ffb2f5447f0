// Stand-in for Unity: UnityEngine.AudioClip (a sound asset; no samples are kept).
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }
}
