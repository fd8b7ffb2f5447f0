using System;
using System.Collections;
using UnityEngine;
using AssetBundles;

namespace jalvabex.prirovex.sharedcomponents
{
	/// <summary>
	/// Prefab component ("LoadAllAssetsForAssetBundle" in Resources): once started, loads the
	/// named bundle and all of its assets, reports progress, calls completeCallback (also after a
	/// failed load, which is logged) and removes itself.
	/// </summary>
	public class LoadAllAssetsForAssetBundle : MonoBehaviour
	{
		public string assetBundleName;
		public Action completeCallback;
		public Action<float> progressCallback;

		private void Start()
		{
			StartCoroutine(LoadAll());
		}

		private IEnumerator LoadAll()
		{
			AssetBundleManager.LoadAssetBundle(assetBundleName);

			LoadedAssetBundle loadedBundle;
			string error;
			while ((loadedBundle = AssetBundleManager.GetLoadedAssetBundle(assetBundleName, out error)) == null && string.IsNullOrEmpty(error))
			{
				yield return null;
			}

			if (loadedBundle == null)
			{
				Debug.LogWarningFormat("[LoadAllAssetsForAssetBundle] Failed to load {0}: {1}", assetBundleName, error);
			}
			else
			{
				AssetBundleRequest request = loadedBundle.m_AssetBundle.LoadAllAssetsAsync();
				while (!request.isDone)
				{
					if (progressCallback != null)
					{
						progressCallback(request.progress);
					}
					yield return null;
				}
				if (progressCallback != null)
				{
					progressCallback(1f);
				}
			}

			if (completeCallback != null)
			{
				completeCallback();
			}
			Destroy(gameObject);
		}
	}
}
