// Stand-in for Unity: UnityEngine.Object (names, Instantiate, Destroy, FindObjectOfType, null semantics of destroyed objects).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        string _name = "";
        internal bool destroyed;
        internal bool destroyPending;

        public string name
        {
            get => this is Component c && c.go != null ? c.go.name : _name;
            set { if (this is Component c && c.go != null) c.go.name = value; else _name = value ?? ""; }
        }

        /// <summary>
        /// Only stored here and copied by Instantiate; nothing reads it to hide an object or skip
        /// saving it, as Unity does.
        /// </summary>
        public HideFlags hideFlags { get; set; }

        internal Object ShallowClone() => (Object)MemberwiseClone();

        // Called by Instantiate on each copy it makes: ShallowClone shares the original's lists and events, and a
        // class that keeps some gives the copy its own here.
        internal virtual void OnCloned() { }

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false, null, null);
        public static Object Instantiate(Object original) => Cloner.Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Cloner.Clone(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)Cloner.Clone(original, parent, true, position, rotation);

        // Destroyed at the end of the current frame.
        public static void Destroy(Object obj)
        {
            if (obj is null || obj.destroyed || obj.destroyPending) return;
            obj.destroyPending = true;
            Engine.pendingDestroys.Add(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            Engine.DestroyNow(obj);
        }

        // Only objects active in the hierarchy are found, as in Unity.
        public static T FindObjectOfType<T>() where T : Object
        {
            // The first live matching component is returned, in GameObject creation order and then
            // component order. Unity promises no order, and it can also return GameObjects, which
            // this search of components never yields.
            foreach (GameObject go in Engine.gameObjects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                    if (c is T t && !c.destroyed) return t;
            }
            return null;
        }

        static bool IsNull(Object o) => o is null || o.destroyed;

        public static implicit operator bool(Object o) => !IsNull(o);

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other)
        {
            if (other == null) return destroyed;
            return other is Object o && this == o;
        }

        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        public override string ToString() => name + " (" + GetType().FullName + ")";
    }
}
