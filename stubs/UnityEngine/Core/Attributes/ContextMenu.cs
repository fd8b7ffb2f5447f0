// Stand-in for Unity: UnityEngine.ContextMenu (editor metadata; nothing reads it here).
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) { }
        public ContextMenu(string itemName, bool isValidateFunction) { }
        public ContextMenu(string itemName, bool isValidateFunction, int priority) { }
    }
}
