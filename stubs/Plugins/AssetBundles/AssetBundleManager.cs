// Stand-in for the AssetBundleManager package (AssetBundles): the game's art bundles are not in the
// repository, so LoadAssetBundle marks a bundle loaded at once with an empty bundle whose assets are blank
// placeholders of the asked type (see UnityEngine.AssetBundle here). Lookups, unloads and Destroy keep that
// state.
using System.Collections.Generic;
using UnityEngine;

namespace AssetBundles
{
    public static class AssetBundleManager
    {
        private static readonly Dictionary<string, LoadedAssetBundle> loadedBundles = new Dictionary<string, LoadedAssetBundle>();

        public static void LoadAssetBundle(string assetBundleName)
        {
            if (assetBundleName == null || loadedBundles.ContainsKey(assetBundleName)) return;
            loadedBundles[assetBundleName] = new LoadedAssetBundle(new AssetBundle(assetBundleName));
        }

        /// <summary>Null (and no error) while the bundle is not loaded.</summary>
        public static LoadedAssetBundle GetLoadedAssetBundle(string assetBundleName, out string error)
        {
            error = null;
            LoadedAssetBundle bundle;
            return assetBundleName != null && loadedBundles.TryGetValue(assetBundleName, out bundle) ? bundle : null;
        }

        public static bool IsAssetBundleLoaded(string assetBundleName)
        {
            return assetBundleName != null && loadedBundles.ContainsKey(assetBundleName);
        }

        public static void UnloadAssetBundle(string assetBundleName, bool unloadAllLoadedObjects = false)
        {
            LoadedAssetBundle bundle;
            if (assetBundleName == null || !loadedBundles.TryGetValue(assetBundleName, out bundle)) return;
            loadedBundles.Remove(assetBundleName);
            bundle.m_AssetBundle.Unload(unloadAllLoadedObjects);
        }

        public static void Destroy()
        {
            foreach (LoadedAssetBundle bundle in loadedBundles.Values)
            {
                bundle.m_AssetBundle.Unload(false);
            }
            loadedBundles.Clear();
        }
    }
}
