using System;
using UnityEngine;
using jalvabex.prirovex.sharedcomponents;
using jalvabex.prirovex.monocle.assets;

namespace jalvabex.prirovex.monoclesandbox
{
    /// <summary>
    /// Wrapper implemented onto the character model that connects dynamic battle objects to static animation events. Allows for connecting to clip
    /// framedata.
    /// </summary>
    [DisallowMultipleComponent]
    public class BattleCharacterEventWrapper : MonoBehaviour
    {
        /// <summary>
        /// This event is where damage and calculations should know to resolve.
        /// </summary>
        public event Action onAttackContactDelegate;
        /// <summary>
        /// Raised when the start motion begins.
        /// </summary>
        public event Action onStartMotionDelegate;
        public event Action endStartMotionDelegate;
        /// <summary>
        /// The return-motion pair brackets the move back to the starting position, matching the
        /// start-motion pair.
        /// </summary>
        public event Action onReturnMotionDelegate;
        public event Action endReturnMotionDelegate;

        #region Animation Events

        /// <summary>
        /// Animation events call these by method name, so renaming a method breaks the clip events
        /// that point at it.
        /// </summary>
        public void OnAnimationEvent()
        {
            // The null check lets events fire safely when nobody has subscribed.
            if (onAttackContactDelegate != null)
            {
                onAttackContactDelegate();
            }
        }

        public void OnStartMotionEvent()
        {
            if (onStartMotionDelegate != null)
            {
                onStartMotionDelegate();
            }
        }

        public void EndStartMotionEvent()
        {
            if (endStartMotionDelegate != null)
            {
                endStartMotionDelegate();
            }
        }

        public void OnReturnMotionEvent()
        {
            if (onReturnMotionDelegate != null)
            {
                onReturnMotionDelegate();
            }
        }

        public void EndReturnMotionEvent()
        {
            if (endReturnMotionDelegate != null)
            {
                endReturnMotionDelegate();
            }
        }

        #endregion
    }
}
