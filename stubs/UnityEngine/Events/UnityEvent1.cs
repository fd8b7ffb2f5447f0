// Stand-in for Unity: UnityEngine.Events.UnityEvent<T0> (an event with one argument whose listeners Invoke calls in order).
namespace UnityEngine.Events
{
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Snapshot()) call(arg0);
        }
    }
}
