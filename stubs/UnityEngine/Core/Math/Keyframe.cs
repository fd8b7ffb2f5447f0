// Stand-in for Unity: UnityEngine.Keyframe (time and value of a curve key).
namespace UnityEngine
{
    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }
}
