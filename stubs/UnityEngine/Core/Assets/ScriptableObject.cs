// Stand-in for Unity: UnityEngine.ScriptableObject (CreateInstance runs Awake and OnEnable if declared).
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            T instance = (T)Activator.CreateInstance(typeof(T), true);
            instance.name = "";
            Engine.Call(instance, "Awake");
            Engine.Call(instance, "OnEnable");
            return instance;
        }
    }
}
