using System;
using System.Collections.Generic;
using AssetBundles;
using UnityEngine;

namespace jalvabex.prirovex.sharedcomponents
{
    /// <summary>
    /// Holds one daemon per unloading mode and one shared batch queue handler, both created lazily
    /// on first use.
    /// </summary>
    [Serializable]
    public class AssetsManagementService : IAssetsManagable
    {        
        #region Protected Variables

        protected AsyncBundleQueueHandler asyncBundleQueueHandler;
        protected Dictionary<ManageAssetMode, LoadedAssetDaemon> loadedAssetDaemons;

        #endregion

        #region Injections

        [Inject]
        public AssetBundleRulesService assetBundleRulesService { get; set; }

        #endregion

        #region Asset Loading


        /// <summary>
        /// Synchronous. Tries to find the asset within loaded assetbundle, else tries to load it.
        /// </summary>
        /// <param name="assetID">The name of the asset to load.</param>
        /// <param name="assetsBundleID">AssetBundle name that holds the asset to load.</param>
        public T GetAsset<T>(string assetID, string assetsBundleID) where T : UnityEngine.Object
        {
            if (!string.IsNullOrEmpty(assetID))
            {
                // The out parameter overwrites this, so the initial value only matters if the
                // lookup is skipped.
                string loadingError = string.Empty;

                // A bundle that is already loaded is used as is, with no second load request.
                LoadedAssetBundle loadedBundle = AssetBundleManager.GetLoadedAssetBundle(assetsBundleID, out loadingError);
                if (loadedBundle != null)
                {
                    return GetAssetFromBundle<T>(assetID, loadedBundle);
                }

                // The bundle is requested here and then looked up again straight away, so this
                // path returns an asset only if that lookup already finds the bundle loaded.
                AssetBundleManager.LoadAssetBundle(assetsBundleID);
                loadedBundle = AssetBundleManager.GetLoadedAssetBundle(assetsBundleID, out loadingError);
				if (loadedBundle != null)
                {
					return GetAssetFromBundle<T>(assetID, loadedBundle);
                }

                // Substitutes a placeholder so the log line never shows an empty error field.
                loadingError = string.IsNullOrEmpty(loadingError) ? "EMPTY/NULLERR" : loadingError;
                Debug.LogErrorFormat("[{0}] Missing Asset Bundle: {1}    Found error: {2}", GetType().Name, assetsBundleID, loadingError);
                // Callers get null both for a missing bundle and for an empty asset name, so they
                // must check the result.
                return null;
            }
            else
            {
                Debug.LogErrorFormat("[{0}] Asset name cannot be null or empty!", GetType().Name);
                return null;
            }
        }


        /// <summary>
        /// Synchronous. Tries to find the assets within loaded assetbundle, else tries to load it.
        /// </summary>
        /// <param name="assetsBundleID">AssetBundle name that holds the assets to load.</param>
        public UnityEngine.Object[] GetAllAssets(string assetsBundleID)
        {
            // Same lookup, load and look up again sequence as GetAsset, but it returns every asset
            // in the bundle.
            string loadingError = string.Empty;

            LoadedAssetBundle loadedBundle = AssetBundleManager.GetLoadedAssetBundle(assetsBundleID, out loadingError);
            if (loadedBundle != null)
            {
                return GetAllAssetsFromBundle(loadedBundle);
            }

            AssetBundleManager.LoadAssetBundle(assetsBundleID);
            loadedBundle = AssetBundleManager.GetLoadedAssetBundle(assetsBundleID, out loadingError);
            if (loadedBundle != null)
            {
                return GetAllAssetsFromBundle(loadedBundle);
            }

            loadingError = string.IsNullOrEmpty(loadingError) ? "EMPTY/NULLERR" : loadingError;
            Debug.LogErrorFormat("[{0}] Missing Asset Bundle: {1}    Found error: {2}", GetType().Name, assetsBundleID, loadingError);
            return null;
        }

        /// <summary>
        /// Synchronous. Tries to find the assets within loaded assetbundle, else tries to load it.
        /// </summary>
        /// <param name="assetsBundleID">AssetBundle name that holds the assets to load.</param>
        public T[] GetAllAssets<T>(string assetsBundleID) where T : UnityEngine.Object
        {
            // Typed variant that returns only the assets of type T.
            string loadingError = string.Empty;

            LoadedAssetBundle loadedBundle = AssetBundleManager.GetLoadedAssetBundle(assetsBundleID, out loadingError);
            if (loadedBundle != null)
            {
                return GetAllAssetsFromBundle<T>(loadedBundle);
            }

            AssetBundleManager.LoadAssetBundle(assetsBundleID);
            loadedBundle = AssetBundleManager.GetLoadedAssetBundle(assetsBundleID, out loadingError);
            if (loadedBundle != null)
            {
                return GetAllAssetsFromBundle<T>(loadedBundle);
            }

            loadingError = string.IsNullOrEmpty(loadingError) ? "EMPTY/NULLERR" : loadingError;
            Debug.LogErrorFormat("[{0}] Missing Asset Bundle: {1}    Found error: {2}", GetType().Name, assetsBundleID, loadingError);
            return null;
        }

        /// <summary>
        /// Asynchronously load a batch of assets.
        /// </summary>
        /// <param name="queueItems">Array of items to load.</param>
        public void AsyncBundleQueue(params AsyncBundlesQueueItem[] queueItems)
        {
            // The handler is created once, and GetBundleAsync is passed without a mode, so queued
            // loads never register with a daemon.
            if (asyncBundleQueueHandler == null)
            {
                asyncBundleQueueHandler = AsyncBundleQueueHandler.Initialize(GetBundleAsync, AssetBundleManager.UnloadAssetBundle);
            }

            asyncBundleQueueHandler.ProcessItems(queueItems);
        }

        /// <summary>
        /// Asynchronously loads an asset using a ManagedAssetHandler object.
        /// </summary>
        /// <param name="assetID">The requested asset name.</param>
        /// <param name="assetsBundleName">AssetBundle name that holds the asset to load.</param>
        /// <param name="completeCallback">Callback triggered when the asset is loaded.</param>
        /// <param name="progressCallback">Callback triggered when the progress of the loading changes.</param>
        /// <param name="errorCallback">Callback triggered when there is an error loading.</param>
        /// <param name="manageAssetMode">The unloading mode of the asset.</param>
        public ManagedAssetHandlerData GetAssetAsync(string assetID, string assetsBundleName, Action<UnityEngine.Object> completeCallback = null, Action<float> progressCallback = null, Action errorCallback = null, ManageAssetMode manageAssetMode = null)
        {
            // Every request gets its own handler object, named after the bundle.
            var assetHandler = ManagedAssetHandler.Initialize(assetsBundleName);
            assetHandler.RequestAsset(assetID, assetsBundleName, RegistrationDelegate(manageAssetMode), UnregistrationDelegate(manageAssetMode),
                                            completeCallback, progressCallback, errorCallback);
            // Returns the handler's data object, which callers can poll through isReady.
            return assetHandler.data;
        }

        /// <summary>
        /// Asynchronously loads an asset bundle using an ManagedAssetHandler object.
        /// </summary>
        /// <param name="assetBundleName">AssetBundle name.</param>
        /// <param name="completeCallback">Callback triggered when the asset is loaded.</param>
        /// <param name="progressCallback">Callback triggered when the progress of the loading changes.</param>
        /// <param name="errorCallback">Callback triggered when there is an error loading.</param>
        /// <param name="manageAssetMode">The unloading mode of the asset.</param>
        public ManagedAssetHandlerData GetBundleAsync(string assetBundleName, Action<UnityEngine.Object> completeCallback = null, Action<float> progressCallback = null, Action errorCallback = null, ManageAssetMode manageAssetMode = null)
        {
            var assetHandler = ManagedAssetHandler.Initialize(assetBundleName);
            // Bundle-only requests go through the same handler path, and the returned data carries
            // a null asset.
            assetHandler.RequestBundle(assetBundleName, RegistrationDelegate(manageAssetMode), UnregistrationDelegate(manageAssetMode),
											completeCallback, progressCallback, errorCallback);
            return assetHandler.data;
        }

        #endregion

        #region Protected Functions

        /// <summary>
        /// Retrieve single asset from bundle.
        /// </summary>
        /// <param name="assetID">The name of the asset to load.</param>
        /// <param name="loadedBundle">Loaded AssetBundle that holds the asset to load.</param>
        protected T GetAssetFromBundle<T>(string assetID, LoadedAssetBundle loadedBundle) where T : UnityEngine.Object
        {
            // LoadAsset returns null when the name or the type T does not match, so the check
            // below catches both cases.
            T retrievedAsset = loadedBundle.m_AssetBundle.LoadAsset<T>(assetID);
            if (retrievedAsset != null)
            {
                return retrievedAsset;
            }

            Debug.LogErrorFormat("[{0}] Could not find asset {1} with type {2}.", GetType().Name, assetID, typeof(T).Name);
            return null;
        }

        /// <summary>
        /// Retrieve all assets from bundle.
        /// </summary>
        /// <param name="loadedBundle">Loaded AssetBundle that holds the assets to load.</param>
        protected UnityEngine.Object[] GetAllAssetsFromBundle(LoadedAssetBundle loadedBundle)
        {
            UnityEngine.Object[] retrievedAsset = loadedBundle.m_AssetBundle.LoadAllAssets();
            if (retrievedAsset != null)
            {
                return retrievedAsset;
            }

            Debug.LogErrorFormat("[{0}] Could not find assets.",
                                    GetType().Name);
            return null;
        }

        /// <summary>
        /// Retrieve all assets of type from bundle.
        /// </summary>
        /// <param name="loadedBundle">Loaded AssetBundle that holds the assets to load.</param>
        protected T[] GetAllAssetsFromBundle<T>(LoadedAssetBundle loadedBundle) where T : UnityEngine.Object
        {
            T[] retrievedAsset = loadedBundle.m_AssetBundle.LoadAllAssets<T>();
            if (retrievedAsset != null)
            {
                return retrievedAsset;
            }

            Debug.LogErrorFormat("[{0}] Could not find assets of type {1}.",
                                    GetType().Name, typeof(T).Name);
            return null;
        }

        /// <summary>
        /// Returns null for a null mode. Otherwise it returns the single daemon for that mode,
        /// creating it on first use.
        /// </summary>
        protected LoadedAssetDaemon InitializeAssetDaemon(ManageAssetMode manageAssetMode)
        {
            if (manageAssetMode == null)
            {
                return null;
            }

            if (loadedAssetDaemons == null)
            {
                loadedAssetDaemons = new Dictionary<ManageAssetMode, LoadedAssetDaemon>();
            }

            if (!loadedAssetDaemons.ContainsKey(manageAssetMode))
            {
                // Every mode's daemon takes its limit from maxCharAssetBundlesLoaded, whatever the
                // mode is.
                var maxLoadedCount = assetBundleRulesService.GetAssetBundleRules().maxCharAssetBundlesLoaded;
                loadedAssetDaemons.Add(manageAssetMode, new LoadedAssetDaemon(manageAssetMode, maxLoadedCount));
            }

            return loadedAssetDaemons[manageAssetMode];
        }

        /// <summary>
        /// A null mode returns no delegate, so the handler skips LRU tracking for that load.
        /// </summary>
        protected Action<ManagedAssetHandlerData> RegistrationDelegate(ManageAssetMode manageAssetMode)
        {
            if (manageAssetMode == null)
            {
                return null;
            }

            // The daemon is resolved when the load starts, not when this delegate is built.
            return (data) =>
            {
                var daemon = InitializeAssetDaemon(manageAssetMode);
                if (daemon == null)
                {
                    Debug.LogFormat("[{0}] No asset daemon specified for mode {1}. Nothing done to {2}.", GetType().Name, manageAssetMode.ToString(),
                                    data != null ? data.assetBundleName : "NULL"
                                   );
                    return;
                }

                daemon.SubscribeAsset(data);
            };
        }

        /// <summary>
        /// Always returns null, so unregistration never happens here and bundles leave a daemon
        /// only by trimming.
        /// </summary>
        protected Action<ManagedAssetHandlerData> UnregistrationDelegate(ManageAssetMode manageAssetMode)
        {
            return null;
        }

        #endregion
    }
}
