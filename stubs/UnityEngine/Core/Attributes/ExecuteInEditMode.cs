// Stand-in for Unity: UnityEngine.ExecuteInEditMode (editor metadata; nothing reads it here).
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }
}
