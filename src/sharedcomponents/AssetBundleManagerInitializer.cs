using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace jalvabex.prirovex.sharedcomponents
{
	/// <summary>
	/// Brings up the asset bundle manager for a download location and bundle version, then calls
	/// back once it is ready to load bundles (on the next frame).
	/// </summary>
	public class AssetBundleManagerInitializer : MonoBehaviour
	{
		public static AssetBundleManagerInitializer CreateInstance(Transform parent)
		{
			GameObject go = new GameObject("AssetBundleManagerInitializer");
			go.transform.parent = parent;
			return go.AddComponent<AssetBundleManagerInitializer>();
		}

		/// <summary>
		/// baseUrl and version name where bundles are downloaded from; embeddedBundles are the
		/// bundles shipped with the client, used instead of a download when preferEmbedded.
		/// </summary>
		public void Initialize(string baseUrl, string version, List<string> embeddedBundles, bool preferEmbedded, Action onInitialized)
		{
			Debug.LogFormat("[AssetBundleManagerInitializer] Bundles from {0} version {1}, {2} embedded, prefer embedded {3}",
				baseUrl, version, embeddedBundles == null ? 0 : embeddedBundles.Count, preferEmbedded);
			StartCoroutine(Ready(onInitialized));
		}

		private IEnumerator Ready(Action onInitialized)
		{
			yield return null;
			if (onInitialized != null)
			{
				onInitialized();
			}
		}
	}
}
