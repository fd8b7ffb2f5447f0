using System;
using System.Collections.Generic;
using AssetBundles;
using UnityEngine;

namespace jalvabex.prirovex.sharedcomponents
{
    /// <summary>
    /// Keeps the most recently used bundles first. Past the limit, the oldest ones are unloaded.
    /// </summary>
    [Serializable]
    public class LoadedAssetDaemon
    {
        #region Static Variables

        public static LoadedAssetDaemon instance = null;

        #endregion

        #region Private Variables

        protected ManageAssetMode manageAssetMode;
        protected List<ManagedAssetHandlerData> subscribedAssets = new List<ManagedAssetHandlerData>();
        /// <summary>
        /// Default of 5, replaced by the constructor unless the mode is null.
        /// </summary>
        protected int maximumSubscriberCount = 5;
        #endregion

        #region Constructor

        public LoadedAssetDaemon(ManageAssetMode manageAssetMode, int maximumSubscriberCount)
        {
            if (manageAssetMode == null)
            {
                Debug.LogFormat("{0} does not support null constructor arguments.", typeof(LoadedAssetDaemon).Name);
                // Returns early, so the mode stays null and the limit stays at the default of 5.
                return;
            }

            Debug.LogFormat("[{0}] <color=lime>Initialized {1} daemon</color> with a subscription limit of {2}. (You can set this value from Assetbundles.json.)", typeof(LoadedAssetDaemon).Name, 
                                                                                                                                    manageAssetMode.ToString(), maximumSubscriberCount);

            this.manageAssetMode = manageAssetMode;
            this.maximumSubscriberCount = maximumSubscriberCount;
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// Subscribe a new asset to the loaded assets daemon
        /// </summary>
        /// <param name="data">The ManagedAssetHandlerData (or other) object to subscribe.</param>
        public void SubscribeAsset(ManagedAssetHandlerData data)
        {
            // A re-subscription only reorders the list. It never triggers trimming.
            bool previouslySubscribed = false;

            //remove and add the subscribed asset reference at the index 0 (find inside the list)
            if (subscribedAssets.Contains(data))
            {
				UnityEngine.Profiling.Profiler.BeginSample ("!!!! subscribedAssets.Remove");
				subscribedAssets.Remove(data);
                previouslySubscribed = true;
				UnityEngine.Profiling.Profiler.EndSample ();
			}
            else
            {
				ManagedAssetHandlerData matchingData = null;
                // Matches by bundle name, so a new request for the same bundle replaces the old
                // entry instead of adding a duplicate.
                foreach (var sub in subscribedAssets)
                {
                    if (sub.assetBundleName == data.assetBundleName)
                    {
                        matchingData = sub;
                        break;
                    }
                }
				UnityEngine.Profiling.Profiler.BeginSample ("!!!! subscribedAssets.Remove");
				if (matchingData != null)
                {
                    subscribedAssets.Remove(matchingData);
                    previouslySubscribed = true;
                }
				UnityEngine.Profiling.Profiler.EndSample ();

			}

			UnityEngine.Profiling.Profiler.BeginSample ("!!!! subscribedAssets insert");
			// Index 0 is the most recent, so trimming removes entries from the end.
			subscribedAssets.Insert(0, data);
			UnityEngine.Profiling.Profiler.EndSample ();

            //if we exceed the count, trim the excess subscribers
            if (!previouslySubscribed && subscribedAssets.Count > maximumSubscriberCount)
            {
                TrimSubscribers();
            }
        }

        /// <summary>
        /// Unsubscribe an asset from the loaded assets daemon
        /// </summary>
        /// <param name="data">The ManagedAssetHandlerData (or other) object to subscribe. If it doesn't exist within the subscriptions, no actions taken.</param>
        public void UnsubscribeAsset(ManagedAssetHandlerData data)
        {
            if (subscribedAssets.Contains(data))
            {
                subscribedAssets.Remove(data);
            }
        }

        #endregion

        #region Protected Functions

        /// <summary>
        /// Trimms the least recently used assets to match the maximum allowed subscription count. 
        /// Any subscriptions removed may be unloaded from memory.
        /// </summary>
        protected void TrimSubscribers()
        {
            // Unloading also destroys objects already loaded from the bundle, so references held
            // elsewhere go missing.
            const bool DESTROY_LOADED_OBJECTS = true;
            int trimCount = subscribedAssets.Count - maximumSubscriberCount;
            // GetRange runs before the check, and a negative trimCount would throw here.
            var assetsToUnsubscribe = subscribedAssets.GetRange(maximumSubscriberCount, trimCount);

            if (trimCount > 0)
            {
                foreach (var sub in assetsToUnsubscribe)
                {
                    // Skips bundles that are no longer loaded, so an unload is not requested
                    // twice.
                    if (AssetBundleManager.IsAssetBundleLoaded(sub.assetBundleName))
                    {
                        AssetBundleManager.UnloadAssetBundle(sub.assetBundleName, DESTROY_LOADED_OBJECTS);
                    }
                    UnsubscribeAsset(sub);
                }
            }
        }

        #endregion
    }
}
