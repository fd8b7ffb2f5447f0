/*
 * Carries the state of one managed load: asset and bundle names, the loaded asset, a ready flag,
 * timing figures and five optional callbacks. The handler raises OnRegistration, then OnProgress
 * while loading, then OnComplete or OnError, then OnUnregistration, and finally clears the
 * callbacks. Each On method skips a callback that is null.
 */
using System;

using UnityEngine;

namespace jalvabex.prirovex.sharedcomponents
{
    public class ManagedAssetHandlerData
    {
        #region Public Properties

        public string assetID { get; protected set; }
        public string assetBundleName { get; protected set; }
        public UnityEngine.Object asset { get; set; }
        /// <summary>
        /// Set by OnComplete, and set again by the handler after unregistration, so waiting code
        /// also sees it after an error, where OnError leaves it false.
        /// </summary>
        public bool isReady { get; set; }

        /// <summary>
        /// Times are Time.realtimeSinceStartup seconds, with the start stamped in the constructor.
        /// A load created at 10.0 that completes at 12.5 has a duration of 2.5.
        /// </summary>
        public float processingStartTime { get; protected set; }
        public float processingEndTime { get; protected set; }
        public float processingDuration { get; protected set; }

        #endregion

        #region Callbacks

        protected Action<ManagedAssetHandlerData> registrationCallback;
        protected Action<ManagedAssetHandlerData> unregistrationCallback;
        protected Action<UnityEngine.Object> completeCallback;
        protected Action<float> progressCallback;
        protected Action errorCallback;

        #endregion

        #region Constructor

        public ManagedAssetHandlerData(string assetID, string assetBundleName,
                                        Action<ManagedAssetHandlerData> registrationCallback = null,
                                        Action<ManagedAssetHandlerData> unregistrationCallback = null,
                                        Action<UnityEngine.Object> completeCallback = null,
                                        Action<float> progressCallback = null,
                                        Action errorCallback = null)
        {
            this.assetID = assetID;
            this.assetBundleName = assetBundleName;

            this.registrationCallback = registrationCallback;
            this.unregistrationCallback = unregistrationCallback;
            this.completeCallback = completeCallback;
            this.progressCallback = progressCallback;
            this.errorCallback = errorCallback;

            processingStartTime = GetCurrentTimestamp();
            processingDuration = 0;
            asset = null;
            isReady = false;
        }
        #endregion

        #region Public Functions

        /// <summary>
        /// Called once loading ends so the data no longer holds caller delegates; any later On call
        /// finds them null and does nothing.
        /// </summary>
        public void ClearCallbacks()
        {
            registrationCallback = null;
            unregistrationCallback = null;
            completeCallback = null;
            progressCallback = null;
            errorCallback = null;
        }

        /// <summary>
        /// Uses an as cast, so a wrong type or an unset asset returns null instead of throwing.
        /// </summary>
        public T RetrieveAsset<T>() where T : UnityEngine.Object
        {
            return asset as T;
        }

        #endregion

        #region Protected Functions

        protected float GetCurrentTimestamp()
        {
            return Time.realtimeSinceStartup;
        }

        #endregion

        #region Callbacks

        public void OnRegistration()
        {
            if (registrationCallback != null)
            {
                registrationCallback(this);
            }
        }

        public void OnComplete(UnityEngine.Object asset)
        {
            processingEndTime = GetCurrentTimestamp();
            processingDuration = processingEndTime - processingStartTime;

            if (completeCallback != null)
            {
                completeCallback(asset);
            }

            // Set only after the callback returns, so a callback that checks isReady still sees
            // false.
            isReady = true;
        }

        public void OnError()
        {
            processingEndTime = GetCurrentTimestamp();
            processingDuration = processingEndTime - processingStartTime;

            Debug.LogErrorFormat("[{0}] Error loading assetbundle {1}, asset {2}.", GetType().Name, assetBundleName, assetID);
            if (errorCallback != null)
            {
                errorCallback();
            }
        }

        public void OnProgress(float value)
        {
            // Updates the running duration on each report but leaves processingEndTime unset until
            // completion or error.
            processingDuration = GetCurrentTimestamp() - processingStartTime;

            if (progressCallback != null)
            {
                progressCallback(value);
            }
        }

        public void OnUnregistration()
        {
            if (unregistrationCallback != null)
            {
                unregistrationCallback(this);
            }
        }

        #endregion
    }
}
