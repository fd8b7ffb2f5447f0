// Stand-in for Unity: UnityEngine.DisallowMultipleComponent (editor metadata; nothing reads it here).
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute
    {
    }
}
