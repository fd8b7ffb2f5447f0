/*
 * Runs batches of asset bundle requests on a coroutine, one batch at a time, through a request
 * delegate and an unload delegate given at creation. Batches go into a queue shared by every
 * instance. The first ProcessItems call made while nothing is processing starts the drain routine
 * on that instance, and later calls only enqueue. Within a batch, requests are either issued all
 * at once and polled each frame, or issued one after another, each waiting for its data to report
 * ready. When the queue is empty, the routine clears the shared processing flag and destroys its
 * own GameObject.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AssetBundles;
using UnityEngine;

namespace jalvabex.prirovex.sharedcomponents
{
    public class AsyncBundleQueueHandler : MonoBehaviour
    {
        #region Static Variables

        /// <summary>
        /// Template GameObject created on the first Initialize call; every handler is a clone of
        /// it, and ProcessItems throws until it exists.
        /// </summary>
        protected static AsyncBundleQueueHandler referencePrefab = null;
        protected static Queue<AsyncBundlesQueueItem[]> queue = new Queue<AsyncBundlesQueueItem[]>();
        /// <summary>
        /// Static, so when a second instance calls ProcessItems during a drain it only enqueues,
        /// and the routine already running processes its batch.
        /// </summary>
        protected static bool isProcessing = false;
        /// <summary>
        /// Tracks the queue length: incremented on enqueue and decremented on dequeue; the drain
        /// loop runs while it is above zero, which includes batches added mid-drain.
        /// </summary>
        protected static int batchCount = 0;

        #endregion

        #region Protected Variables

        /// <summary>
        /// Set on every ProcessItems call and read once per batch, so the latest call's choice
        /// applies to all batches still queued.
        /// </summary>
        private bool requestInParallel = true;
        protected GetBundleAsyncDelegate requestCallback;
        protected UnloadAssetBundleDelegate unloadCallback;

        #endregion

        #region Public Functions

        public void ProcessItems(AsyncBundlesQueueItem[] queueItems, bool processInParallel = true)
        {
            if (referencePrefab == null)
            {
                throw new UnityException("Make sure to initalize this object first!");
            }

            requestInParallel = processInParallel;
            AddBatchToQueue(queueItems);

            if (!isProcessing)
            {
                StartCoroutine(GetBatchFromQueueRoutine());
            }
        }

        #endregion

        #region Static Functions

        public static AsyncBundleQueueHandler Initialize(GetBundleAsyncDelegate requestCallback, UnloadAssetBundleDelegate unloadCallback)
        {
            if (requestCallback == null || unloadCallback == null)
            {
                throw new UnityException("Request and unload delegates cannot be null.");
            }

            if (referencePrefab == null)
            {
                referencePrefab = new GameObject(typeof(AsyncBundleQueueHandler).Name).AddComponent<AsyncBundleQueueHandler>();
            }

            // Each call returns a fresh clone holding its own delegates; the template itself never
            // receives them.
            var prefab = Instantiate(referencePrefab);
            prefab.requestCallback = requestCallback;
            prefab.unloadCallback = unloadCallback;
            
            return prefab;
        }

        #endregion

        #region Protected Functions

        protected void AddBatchToQueue(AsyncBundlesQueueItem[] batch)
        {
            queue.Enqueue(batch);
            batchCount++;
        }

        protected AsyncBundlesQueueItem[] GetBatchFromQueue()
        {
            batchCount--;
            return queue.Dequeue();
        }

        protected IEnumerator GetBatchFromQueueRoutine()
        {
            // The map is cleared at the start of each batch, so a parallel batch only checks its
            // own entries.
            Dictionary<AsyncBundlesQueueItem, ManagedAssetHandlerData> batchProcessingMap = new Dictionary<AsyncBundlesQueueItem, ManagedAssetHandlerData>();
            isProcessing = true;

            while (batchCount > 0)
            {
                AsyncBundlesQueueItem[] batch = GetBatchFromQueue();
                batchProcessingMap.Clear();
                foreach (var item in batch)
                {
                    var data = requestCallback(item.assetBundleID, item.completeCallback, item.progressCallback, item.errorCallback);
                    if (requestInParallel)
                    {
                        batchProcessingMap.Add(item, data);
                    }
                    else
                    {
                        // Sequential mode: the next item is not requested until this one is ready.
                        // The handler sets isReady after both success and error, so a failed load
                        // does not stall the batch.
                        while (!data.isReady)
                        {
                            yield return null;
                        }

                        CompletedRequest(item, data);
                    }
                }
                if (requestInParallel)
                {
                    // This copy is the set of still-pending requests, so CompletedRequest runs
                    // only once per item while the original map is iterated unchanged. For
                    // example, with three items where only the second is ready on the first pass,
                    // that one completes, two stay pending, and the next check waits a frame.
                    var requestList = new Dictionary<AsyncBundlesQueueItem, ManagedAssetHandlerData>(batchProcessingMap);
                    while (requestList.Count > 0)
                    {
                        foreach (var requestPair in batchProcessingMap)
                        {
                            var item = requestPair.Key;
                            var data = requestPair.Value;

                            if (data.isReady && requestList.ContainsKey(item))
                            {
                                CompletedRequest(item, data);
                                requestList.Remove(item);
                            }
                        }
                        yield return null;
                    }
                }
            }

            isProcessing = false;
            Destroy(gameObject);
        }

        protected void CompletedRequest(AsyncBundlesQueueItem item, ManagedAssetHandlerData data)
        {
            // Unloads the bundle with unloadAllLoadedObjects set to true; the data argument is not
            // read here.
            if (item.unloadOnComplete)
            {
                unloadCallback(item.assetBundleID, true);
            }
        }

        #endregion
        #region Delegates

        /// <summary>
        /// Matches AssetsManagementService.GetBundleAsync. The routine passes no mode, so the
        /// default null is used.
        /// </summary>
        public delegate ManagedAssetHandlerData GetBundleAsyncDelegate(string assetBundleName, Action<UnityEngine.Object> completeCallback, Action<float> progressCallback, Action errorCallback, ManageAssetMode manageAssetMode = null);
        public delegate void UnloadAssetBundleDelegate(string assetBundleName, bool unloadAllLoadedObjects = false);

        #endregion
    }
}
