/*
 * Holds one bundle request for the queue handler. The bundle name and the three callbacks are
 * passed straight to its request delegate.
 */
using System;
using AssetBundles;
using UnityEngine;

namespace jalvabex.prirovex.sharedcomponents
{
    public class AsyncBundlesQueueItem
    {
        #region Fields

        public string assetBundleID;
        public Action<UnityEngine.Object> completeCallback;
        public Action<float> progressCallback;
        public Action errorCallback;
        /// <summary>
        /// When true, the queue handler unloads this bundle, including objects loaded from it, once
        /// the request reports ready.
        /// </summary>
        public bool unloadOnComplete;

        #endregion

        #region Constructor

        public AsyncBundlesQueueItem(string assetBundleID, 
                                    Action<UnityEngine.Object> completeCallback, 
                                    Action<float> progressCallback, 
                                    Action errorCallback,
                                    bool unloadOnComplete = false
                                    )
        {
            this.assetBundleID = assetBundleID;
            this.completeCallback = completeCallback;
            this.progressCallback = progressCallback;
            this.errorCallback = errorCallback;
            this.unloadOnComplete = unloadOnComplete;
        }
        #endregion
    }
}
