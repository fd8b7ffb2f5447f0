// Stand-in for the AssetBundleManager package (AssetBundles): a bundle the manager holds as loaded.
using UnityEngine;

namespace AssetBundles
{
    public class LoadedAssetBundle
    {
        public AssetBundle m_AssetBundle;

        public LoadedAssetBundle(AssetBundle assetBundle)
        {
            m_AssetBundle = assetBundle;
        }
    }
}
