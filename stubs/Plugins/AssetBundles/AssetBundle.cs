// Stand-in for Unity: UnityEngine.AssetBundle, written here beside the AssetBundleManager stand-in (the Unity
// stand-in has no asset bundles). A bundle is empty: each asset asked for is a blank placeholder of the asked
// type, made once per name and type and kept (a GameObject or component is an inactive prefab-like asset,
// made as Resources makes a prefab that is not written; a Sprite, Texture2D, TextAsset, ... a new blank one;
// a .asset named after a ScriptableObject class, a blank one of it whose prefab fields are such assets).
// The data assets a bundle holds are written in Resources/AssetBundles/<bundle>.json (see LoadWrittenAssets).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private readonly List<Object> assets = new List<Object>();
        private readonly Dictionary<(string, Type), Object> assetsByKey = new Dictionary<(string, Type), Object>();
        // The component that every other prefab of the bundle holds (its "*" entry: the effects bundle's effects).
        private Type prefabsHold;

        internal AssetBundle(string bundleName)
        {
            name = bundleName;
            LoadWrittenAssets();
        }

        /// <summary>
        /// The bundle's data assets, from Resources/AssetBundles/<bundle>.json when there is one: an object whose
        /// keys are the assets' names and whose values are ScriptableObjects, "class" naming the class and the other
        /// keys its serialized fields (enums by name; a field holding an asset names another asset of the file).
        /// A "class" that is a component makes the asset a prefab holding it; the entry "*" gives that component to
        /// every other prefab asked for.
        /// </summary>
        private void LoadWrittenAssets()
        {
            string file = Path.Combine(Application.dataPath, "Resources", "AssetBundles", name + ".json");
            if (!File.Exists(file)) return;
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
            {
                Dictionary<string, Object> written = new Dictionary<string, Object>();
                foreach (JsonProperty asset in doc.RootElement.EnumerateObject())
                {
                    Type type = AssetType(asset.Value.GetProperty("class").GetString());
                    if (asset.Name == "*")
                    {
                        prefabsHold = type;
                        continue;
                    }
                    Object made = typeof(Component).IsAssignableFrom(type) ? Placeholder(asset.Name, type) : (Object)Activator.CreateInstance(type, true);
                    made.name = asset.Name;
                    written[asset.Name] = made;
                    assetsByKey[(asset.Name, made.GetType())] = made;
                    assets.Add(made);
                }
                foreach (JsonProperty asset in doc.RootElement.EnumerateObject())
                    if (written.ContainsKey(asset.Name)) Fill(written[asset.Name], asset.Value, written);
            }
        }

        private static void Fill(object target, JsonElement json, Dictionary<string, Object> written)
        {
            foreach (JsonProperty value in json.EnumerateObject())
            {
                FieldInfo field = target.GetType().GetField(value.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                PropertyInfo property = field == null ? target.GetType().GetProperty(value.Name) : null;
                Type type = field?.FieldType ?? property?.PropertyType;
                if (type == null) continue;
                object made = Value(type, value.Value, written, target);
                if (field != null) field.SetValue(target, made);
                else property.SetValue(target, made);
            }
        }

        // A component field written as an object is a component of its own on the prefab that holds the field.
        private static object Value(Type type, JsonElement json, Dictionary<string, Object> written, object owner = null)
        {
            if (typeof(Component).IsAssignableFrom(type) && json.ValueKind == JsonValueKind.Object && owner is Component holder)
            {
                Component part = holder.gameObject.AddComponent(type);
                Fill(part, json, written);
                return part;
            }
            if (typeof(Object).IsAssignableFrom(type)) return written.TryGetValue(json.GetString(), out Object asset) ? asset : null;
            if (type == typeof(string)) return json.GetString();
            if (type.IsEnum) return Enum.Parse(type, json.GetString());
            if (type == typeof(bool)) return json.GetBoolean();
            if (type.IsPrimitive) return Convert.ChangeType(json.GetDouble(), type);
            if (type.IsArray)
            {
                Array items = Array.CreateInstance(type.GetElementType(), json.GetArrayLength());
                int i = 0;
                foreach (JsonElement item in json.EnumerateArray()) items.SetValue(Value(type.GetElementType(), item, written), i++);
                return items;
            }
            object made = Activator.CreateInstance(type);
            Fill(made, json, written);
            return made;
        }

        /// <summary>
        /// With no type asked, the file extension tells it (.prefab or none: GameObject, .png/.jpg: Texture2D,
        /// .txt/.json/.bytes: TextAsset, .controller: RuntimeAnimatorController, .mat: Material); a .asset is a
        /// ScriptableObject of the class it is named after (CharacterAssetDefinition.asset), else not found (null),
        /// nor is any other kind.
        /// </summary>
        public Object LoadAsset(string assetName)
        {
            if (assetName == null) return null;
            switch (System.IO.Path.GetExtension(assetName).ToLowerInvariant())
            {
                case "":
                case ".prefab": return LoadAsset(assetName, typeof(GameObject));
                case ".png":
                case ".jpg": return LoadAsset(assetName, typeof(Texture2D));
                case ".txt":
                case ".json":
                case ".bytes": return LoadAsset(assetName, typeof(TextAsset));
                case ".controller": return LoadAsset(assetName, typeof(RuntimeAnimatorController));
                case ".mat": return LoadAsset(assetName, typeof(Material));
                case ".asset":
                    Type type = AssetType(System.IO.Path.GetFileNameWithoutExtension(assetName));
                    return type == null ? null : LoadAsset(assetName, type);
                default: return null;
            }
        }

        public T LoadAsset<T>(string assetName) where T : Object
        {
            return LoadAsset(assetName, typeof(T)) as T;
        }

        public Object LoadAsset(string assetName, Type type)
        {
            if (assetName == null) return null;
            Object asset;
            if (assetsByKey.TryGetValue((assetName, type), out asset) && asset && !HasDestroyedPrefab(asset)) return asset;
            asset = Placeholder(assetName, type);
            if (asset == null) return null;
            assetsByKey[(assetName, type)] = asset;
            assets.Add(asset);
            return asset;
        }

        /// <summary>The placeholders handed out so far (an empty bundle holds nothing else).</summary>
        public Object[] LoadAllAssets()
        {
            assets.RemoveAll(a => !a);
            return assets.ToArray();
        }

        public T[] LoadAllAssets<T>() where T : Object
        {
            List<T> result = new List<T>();
            foreach (Object asset in LoadAllAssets())
            {
                if (asset is T t) result.Add(t);
            }
            return result.ToArray();
        }

        /// <summary>Done at once: the placeholders are made when asked for.</summary>
        public AssetBundleRequest LoadAllAssetsAsync()
        {
            return new DoneAssetBundleRequest();
        }

        public string[] GetAllAssetNames()
        {
            List<string> names = new List<string>();
            foreach ((string assetName, Type type) in assetsByKey.Keys)
            {
                if (!names.Contains(assetName)) names.Add(assetName);
            }
            return names.ToArray();
        }

        internal void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (Object asset in assets)
                {
                    Destroy(asset is Component c ? c.gameObject : asset);
                }
            }
            assets.Clear();
            assetsByKey.Clear();
        }

        private Object Placeholder(string assetName, Type type)
        {
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                // Resources hands out a prefab that is not written as an inactive asset GameObject (holding the
                // component asked for); the path names a folder that holds no file.
                Object prefab = Resources.Load("AssetBundles/" + name + "/" + assetName.Replace('/', '_'), type == typeof(Object) ? typeof(GameObject) : type);
                GameObject go = prefab is Component c ? c.gameObject : (GameObject)prefab;
                if (prefabsHold != null && go.GetComponent(prefabsHold) == null) go.AddComponent(prefabsHold);
                return prefab;
            }
            if (type == typeof(TextAsset))
            {
                // A text asset with empty text (its constructor is the engine's own).
                return (Object)Activator.CreateInstance(typeof(TextAsset), BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public,
                    null, new object[] { assetName, new byte[0] }, null);
            }
            if (type.IsAbstract || type.GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, Type.EmptyTypes, null) == null)
            {
                return null;
            }
            // A new blank Sprite, Texture2D, Material, RuntimeAnimatorController, ... made as the engine makes one.
            Object asset = (Object)Activator.CreateInstance(type, true);
            asset.name = assetName;
            if (asset is ScriptableObject)
            {
                // Its prefab fields (a component or GameObject it instantiates) hold blank prefab assets; its strings are
                // empty, as Unity serializes them.
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
                {
                    if (field.FieldType == typeof(string) && field.GetValue(asset) == null) field.SetValue(asset, "");
                    bool prefab = field.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(field.FieldType);
                    if (prefab && !field.FieldType.IsAbstract && field.GetValue(asset) == null)
                        field.SetValue(asset, Placeholder(assetName.Replace('.', '_') + "_" + field.Name, field.FieldType));
                }
            }
            return asset;
        }

        // A kept ScriptableObject whose prefab asset was destroyed (the engine reset between runs in one process) is
        // made again.
        private static bool HasDestroyedPrefab(Object asset)
        {
            if (!(asset is ScriptableObject)) return false;
            foreach (FieldInfo field in asset.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                if (field.GetValue(asset) is Object prefab && !prefab) return true;
            return false;
        }

        private static Type AssetType(string typeName)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (Type t in types)
                {
                    if (t != null && t.Name == typeName && typeof(Object).IsAssignableFrom(t) && !t.IsAbstract) return t;
                }
            }
            return null;
        }

        private class DoneAssetBundleRequest : AssetBundleRequest
        {
            public override bool isDone
            {
                get { return true; }
            }
        }
    }
}
