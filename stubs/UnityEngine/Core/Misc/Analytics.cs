// Stand-in for Unity: UnityEngine.Analytics.Analytics (no analytics service: events are logged only).
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData) =>
            Debug.Log("Analytics.CustomEvent: " + customEventName);
    }
}
