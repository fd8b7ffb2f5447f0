// Stand-in for Unity: UnityEngine.Events.UnityAction delegates (listeners of UnityEvents).
namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
}
