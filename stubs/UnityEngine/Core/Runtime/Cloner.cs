// Stand-in for Unity: what Object.Instantiate does (copy a GameObject with its children and components).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original is null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceGo = original is GameObject g ? g : (original as Component)?.go;
            if (sourceGo == null)
            {
                Object copy = original.ShallowClone();
                copy.destroyPending = false;
                copy.name = original.name + "(Clone)";
                copy.OnCloned();
                return copy;
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = CopyTree(sourceGo, map);
            root.name = sourceGo.name + "(Clone)";
            if (sourceGo.isAsset) root.activeSelfValue = true;

            // fields of the copies that point into the original tree point into the copy instead
            foreach (Object copy in map.Values)
            {
                if (!(copy is Component c) || c is Transform) continue;
                for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Only fields typed as an Object or as an array of Objects are redirected.
                        // A List of Objects, or an Object inside some other field, still points
                        // into the original, whereas Unity redirects these in serialized fields.
                        if (f.FieldType.IsArray && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType()) && f.GetValue(c) is Array a)
                        {
                            // an array of references is the copy's own, its items pointing into the copy as well
                            Array items = (Array)a.Clone();
                            for (int i = 0; i < items.Length; i++)
                                if (items.GetValue(i) is Object item && map.TryGetValue(item, out Object mappedItem)) items.SetValue(mappedItem, i);
                            f.SetValue(c, items);
                        }
                        if (!typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                        if (f.GetValue(c) is Object v && map.TryGetValue(v, out Object mapped)) f.SetValue(c, mapped);
                    }
                }
            }

            Transform rt = root.transform;
            if (position.HasValue)
            {
                rt.parentT = null;
                if (parent != null) { rt.parentT = parent; parent.children.Add(rt); }
                rt.position = position.Value;
                rt.rotation = rotation.Value;
            }
            else if (parent != null)
            {
                rt.SetParentQuiet(parent, worldPositionStays);
            }

            // lifecycle: the copy becomes live now (Awake, OnEnable) if it is active in the hierarchy
            root.liveActive = false;
            foreach (Object copy in map.Values)
                if (copy is GameObject cg) cg.liveActive = false;
            foreach (Object copy in map.Values)
                if (copy is MonoBehaviour mb) Engine.behaviours.Add(mb);
            Engine.RefreshActivation(root);

            return map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(src.name, src.activeSelfValue);
            copy.layer = src.layer;
            copy.tag = src.tag;
            copy.hideFlags = src.hideFlags;
            map[src] = copy;
            foreach (Component c in src.components)
            {
                if (c.destroyed) continue;
                if (c is Transform st)
                {
                    Transform ct = copy.transform;
                    ct.localPosition = st.localPosition;
                    ct.localRotation = st.localRotation;
                    ct.localScale = st.localScale;
                    // Only these three values are copied. Any other RectTransform setting of the
                    // copy is left as constructed, while Unity's copy has all of them.
                    if (st is RectTransform sr && ct is RectTransform cr)
                    {
                        cr.anchoredPosition = sr.anchoredPosition;
                        cr.pivot = sr.pivot;
                        cr.sizeDelta = sr.sizeDelta;
                    }
                    map[st] = ct;
                    continue;
                }
                // MemberwiseClone copies every field, private and non-serialized ones too, and
                // shares reference values such as lists. Unity's Instantiate copies serialized
                // fields only and gives the copy its own collections.
                Component componentCopy = (Component)c.ShallowClone();
                componentCopy.go = copy;
                componentCopy.destroyPending = false;
                if (componentCopy is MonoBehaviour mb) { mb.awoken = false; mb.started = false; mb.liveEnabled = false; }
                componentCopy.OnCloned();
                copy.components.Add(componentCopy);
                map[c] = componentCopy;
            }
            foreach (Transform child in src.transform.children)
            {
                if (child.go.destroyed) continue;
                GameObject childCopy = CopyTree(child.go, map);
                childCopy.transform.parentT = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }
    }
}
