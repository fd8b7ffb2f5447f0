using System;
using System.Collections;
using AssetBundles;
using UnityEngine;

namespace jalvabex.prirovex.sharedcomponents
{
    public class ManagedAssetHandler : MonoBehaviour
    {
        #region Static Variables

        protected static ManagedAssetHandler referencePrefab = null;

        #endregion

        #region Public Variables

        public ManagedAssetHandlerData data { get; set; }
        protected const string BUNDLEONLY_PREFIX = "GETBUNDLEONLY:";
        #endregion

        #region Protected Variables

        protected bool destroyOnComplete = false;

        #endregion

        #region Methods

        protected void Awake()
        {
            enabled = false;
        }

        #endregion

        #region Static Functions

        public static ManagedAssetHandler Initialize(string handlerName = "", Transform parent = null)
        {
            if (referencePrefab == null)
            {
                referencePrefab = new GameObject("ManagedAssetHandler").AddComponent<ManagedAssetHandler>();
            }

            var instance = Instantiate(referencePrefab);
            instance.name = "ManagedAssetHandler" + (string.IsNullOrEmpty(handlerName) ? string.Empty : ":" + handlerName);

            if (parent != null)
            {
                instance.transform.parent = parent;
            }

            return instance;
        }

        #endregion

        #region Public Functions

        public void RequestAsset(string assetID, 
                                    string assetBundleName, 
                                    Action<ManagedAssetHandlerData> registrationCallback = null, 
                                    Action<ManagedAssetHandlerData> unregistrationCallback = null, 
                                    Action<UnityEngine.Object> completeCallback = null, 
                                    Action<float> progressCallback = null,
                                    Action errorCallback = null,
                                    bool destroyOnComplete = true
                                )
        {
            this.data = new ManagedAssetHandlerData(assetID, assetBundleName, registrationCallback, unregistrationCallback,
                                                        completeCallback, progressCallback, errorCallback);
            this.destroyOnComplete = destroyOnComplete;
            enabled = true;
            StartCoroutine(RequestAsset());
        }

        public void RequestBundle(string assetBundleName,
                                 Action<ManagedAssetHandlerData> registrationCallback = null,
                                 Action<ManagedAssetHandlerData> unregistrationCallback = null,
                                 Action<UnityEngine.Object> completeCallback = null,
                                 Action<float> progressCallback = null,
                                 Action errorCallback = null,
                                 bool destroyOnComplete = true
                                )
        {
            RequestAsset(BUNDLEONLY_PREFIX + assetBundleName.ToUpper(), assetBundleName, registrationCallback, unregistrationCallback,
                                                        completeCallback, progressCallback, errorCallback, destroyOnComplete);
        }

        #endregion

        #region Protected Functions

        protected IEnumerator RequestAsset()
        {
            AssetBundleManager.LoadAssetBundle(data.assetBundleName);
            LoadedAssetBundle loadedAssetBundle = null;
            string loadingError = string.Empty;
            bool isLoading = true;

			UnityEngine.Profiling.Profiler.BeginSample (
				"$$$$$ OnRegistration >> " + data.assetBundleName);
			data.OnRegistration();
            UnityEngine.Profiling.Profiler.EndSample ();

			if (isLoading)
            {
                while ((loadedAssetBundle = AssetBundleManager.GetLoadedAssetBundle(data.assetBundleName, out loadingError)) == null
                       && string.IsNullOrEmpty(loadingError))
                {
                    yield return null;
                }

                loadedAssetBundle = AssetBundleManager.GetLoadedAssetBundle(data.assetBundleName, out loadingError);
				UnityEngine.Profiling.Profiler.BeginSample (
					"$$$$$ LoadedAssetBundle LoadAllAssetsAsync >> " + data.assetBundleName);
				AssetBundleRequest request = loadedAssetBundle != null ? loadedAssetBundle.m_AssetBundle.LoadAllAssetsAsync() : null;
                while (request != null && !request.isDone)
                {
                    data.OnProgress(request.progress);
                    yield return null;
                }
				UnityEngine.Profiling.Profiler.EndSample ();
			}

			if (!string.IsNullOrEmpty (loadingError)) {
				#if UNITY_EDITOR
				Debug.LogWarning ("[ManagedAssetHandler] Initial attempt to find scene failed, calling error...");
				#endif
				data.OnError ();
			} else {
				UnityEngine.Profiling.Profiler.BeginSample (
					"$$$$$ LoadAssetAsync >> " + data.assetBundleName + " => " + data.assetID);
				data.asset = data.assetID.StartsWith (BUNDLEONLY_PREFIX) ? null : loadedAssetBundle.m_AssetBundle.LoadAsset (data.assetID);
				data.OnComplete (data.asset);
				UnityEngine.Profiling.Profiler.EndSample ();
			}
 
			UnityEngine.Profiling.Profiler.BeginSample (
				"$$$$$ OnUnregistration >> " + data.assetBundleName);
			data.OnUnregistration();
            UnityEngine.Profiling.Profiler.EndSample ();
            data.isReady = true;
            data.ClearCallbacks();

            if (destroyOnComplete)
            {
                Destroy(gameObject);
            }
            else
            {
                enabled = false;
            }
        }
        #endregion

    }
}
