// Stand-in for Unity: UnityEngine.AddComponentMenu (editor metadata; nothing reads it here).
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }
}
