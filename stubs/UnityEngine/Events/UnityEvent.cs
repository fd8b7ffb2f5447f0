// Stand-in for Unity: UnityEngine.Events.UnityEvent (a parameterless event whose listeners Invoke calls in order).
namespace UnityEngine.Events
{
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            foreach (UnityAction call in Snapshot()) call();
        }
    }
}
