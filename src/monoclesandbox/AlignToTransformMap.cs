/*
 * Moves a target transform to one of several named anchors when a button passes an id, easing it
 * there over translationTime. A new request during a move stops the running coroutine and starts
 * another that keeps the elapsed time, so the second move ends about when the first would have.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace jalvabex.prirovex.monoclesandbox
{
    public class AlignToTransformMap : MonoBehaviour
    {
        #region Public Classes

        [Serializable]
        public class TransformAnchor
        {
            #region Public Fields

            public string id;
            public Transform destinationTransform;

            #endregion

            #region Public Methods

            /// <summary>
            /// Uses an exact ordinal comparison; a null id matches only a null value.
            /// </summary>
            public bool Contains(string value)
            {
                return string.Equals(value, id);
            }

            #endregion
        }

        #endregion

        #region Private Fields

        [SerializeField]
        private Transform transformTarget;
        [SerializeField]
        [Space]
        [Header("Translation Settings")]
        private float translationTime = 0.2f;

        [SerializeField]
        private Vector3 transformOffset;
        /// <summary>
        /// When several anchors share an id, only the first one in list order is used.
        /// </summary>
        [SerializeField]
        private List<TransformAnchor> anchorList;

        /// <summary>
        /// Elapsed time of the current move, carried into the next move when one is interrupted.
        /// </summary>
        private float currentTime = 0f;
        private bool isAnimating;
        private Coroutine moveCoroutine;

        #endregion

        #region Public Methods

        public void OnButton(string id)
        {
            if(transformTarget == null)
            {
                return;
            }

            if(anchorList == null)
            {
                return;
            }

            foreach (var anchor in this.anchorList)
            {
                if (anchor.Contains(id))
                {
                    PositionTargetAtDestination(anchor.destinationTransform);
                    return;
                }
            }
        }

        #endregion

        #region Private Methods

        private void PositionTargetAtDestination(Transform destinationTransform)
        {
            if(destinationTransform == null)
            {
                return;
            }

            if(!isAnimating)
            {
                moveCoroutine = StartCoroutine(MoveToPosition(destinationTransform));
            }
            else
            {
                if(moveCoroutine != null)
                {
                    StopCoroutine(moveCoroutine);
                }
                // Example: with translationTime 0.2 and an interruption at 0.15, the new move
                // starts at 0.15, so it reaches the new anchor in about 0.05 s.
                moveCoroutine = StartCoroutine(MoveToPosition(destinationTransform, currentTime));
            }
        }

        private IEnumerator MoveToPosition(Transform destinationTransform, float overrideTime = 0f)
        {
            isAnimating = true;
            // The end point is taken once, so if the anchor moves during the animation the target
            // does not follow it.
            var destinationPosition = destinationTransform.position + transformOffset;
            currentTime = overrideTime;
            while(currentTime < translationTime)
            {
                // Lerps from the current position each frame, so the motion eases out. When a move
                // starts from 0, the first frame does not move the target.
                transformTarget.position = Vector3.Lerp(transformTarget.position, destinationPosition, currentTime / translationTime);
                yield return new WaitForEndOfFrame();
                currentTime += Time.deltaTime;
            }
            // Snaps to the exact end point. This also covers a translationTime of zero or less,
            // where the loop never runs.
            transformTarget.position = destinationPosition;
            isAnimating = false;
        }

        #endregion
    }
}
