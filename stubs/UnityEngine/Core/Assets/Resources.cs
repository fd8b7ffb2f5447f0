// Stand-in for Unity: UnityEngine.Resources. Reads src/Assets/Resources: a file is a TextAsset; a prefab
// asked for by GameObject or a component type (prefabs are not written) is a new inactive GameObject.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();

        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (loaded.TryGetValue((path, systemTypeInstance), out Object cached) && cached) return cached;
            Object result = Find(path, systemTypeInstance);
            if (result != null) loaded[(path, systemTypeInstance)] = result;
            return result;
        }

        static Object Find(string path, Type type)
        {
            string file = FindFile(path);
            if (file != null && type.IsAssignableFrom(typeof(TextAsset)))
                return new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
            string name = Path.GetFileName(path);
            // Any path asked for as a GameObject gives a new empty object even when no such asset
            // exists, where Unity returns null.
            if (type == typeof(GameObject))
                return new GameObject(name, false) { isAsset = true };
            if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
            {
                GameObject go = new GameObject(name, false) { isAsset = true };
                return go.AddComponent(type);
            }
            return null;
        }

        static string FindFile(string path)
        {
            string full = Path.Combine(Application.dataPath, "Resources", path);
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            if (File.Exists(full)) return full;
            foreach (string m in Directory.GetFiles(dir, Path.GetFileName(full) + ".*"))
                if (!m.EndsWith(".meta", StringComparison.Ordinal)) return m;
            return null;
        }

        internal static void Reset() => loaded.Clear();
    }
}
