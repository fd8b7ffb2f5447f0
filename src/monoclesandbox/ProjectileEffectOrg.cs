/*
 * Extends the effect controller to carry a projectile anchor from a start point to an end point
 * over durationToTarget seconds, with positionOverDuration mapping normalized time to normalized
 * distance. PlayProjectileEffect fires the trigger and then calls whatever mover is subscribed to
 * moveProjectileDelegate, falling back to a built-in straight-line coroutine. The subscription is
 * cleared after each use, so an external mover must subscribe again before every shot. The
 * returned Coroutine lets callers wait for the move, and context-menu commands and gizmos support
 * testing in the editor.
 */
using jalvabex.prirovex.sharedcomponents;
using System;
using System.Collections;
using UnityEngine;

namespace jalvabex.prirovex.monoclesandbox
{
    /// <summary>
    /// Controller for projectile effects. The animation should point toward the Z or Forward vector at all times 
    /// and should start at origin.
    /// </summary>
    public class ProjectileEffectOrg : IndependentEffectOrg
    {
        /// <summary>
        /// A mover receives the duration, the curve and the three anchors and returns the coroutine
        /// that performs the move.
        /// </summary>
        public delegate Coroutine MoveProjectileDelegate(float duration, AnimationCurve positionOverDuration, Transform startAnchor = null, Transform endAnchor = null, Transform projectileAnchor = null);

        [Tooltip("This anchor will move onto the start position when this effect is used. It will rotate toward the end target.")]
        public Transform startPositionAnchor;
        [Tooltip("This anchor will move onto the end position when this effect is used. It will rotate away the start target.")]
        public Transform endPositionAnchor;
        [Tooltip("This anchor will be carried between the start and end points.")]
        public Transform projectileAnchor;
        [Tooltip("Duration of the effect in seconds.")]
        public float durationToTarget;
        /// <summary>
        /// The default curve from (0,0) to (1,1) gives even speed. Vector3.Lerp clamps the curve
        /// value to 0..1, so the projectile never passes the end point.
        /// </summary>
        [Tooltip("Position between start and end within the duration of time to get to target.")]
        public AnimationCurve positionOverDuration = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        /// <summary>
        /// With several subscribers, invoking the event runs all of them but returns only the last
        /// one's Coroutine.
        /// </summary>
        public event MoveProjectileDelegate moveProjectileDelegate;

        /// <summary>
        /// Sends the base play command into the projectile path and drops the returned coroutine.
        /// </summary>
        public override void PlayEffect()
        {
            PlayProjectileEffect();
        }

        public Coroutine PlayProjectileEffect()
        {
            Coroutine returnValue = null;

            // Movement happens only for a Trigger-type parameter with an animator. Otherwise only
            // the sound logic below runs, and null is returned.
            if (animator != null && parameterType == AnimatorControllerParameterType.Trigger)
            {
                animator.SetTrigger(parameterNameHash);

                // Either movement set externally or default
                if (moveProjectileDelegate == null)
                {
                    // With no subscriber, the default straight-line mover is used for this one
                    // shot.
                    moveProjectileDelegate += GetDefaultMovement();
                }

                returnValue = this.moveProjectileDelegate(
                    durationToTarget,
                    positionOverDuration,
                    startPositionAnchor,
                    endPositionAnchor,
                    projectileAnchor);
                // Clearing after the call makes every subscription last exactly one shot.
                this.moveProjectileDelegate = null;
            }

            // Play sound
            if (playSoundOnStart || animator == null)
            {
                PlayAudio();
            }

            return returnValue;
        }

        #region Testing

        [ContextMenu("Reset", false, 1)]
        public void ResetProjectilePosition()
        {
            // Moves the projectile back onto this object's position, so a following default run
            // starts from there.
            projectileAnchor.position = transform.position;
        }

        [ContextMenu("Play & Reset", false, 2)]
        public void PlayAndResetProjectile()
        {
            // Subscribes a mover that also resets the projectile when the move ends. Because
            // PlayProjectileEffect then finds a subscriber, it does not add the default mover.
            moveProjectileDelegate += (float duration, AnimationCurve animationCurve, Transform startAnchor, Transform endAnchor, Transform projectileAnchor) =>
            {
                return StartCoroutine(DefaultMovementRoutine(duration, animationCurve, startAnchor, endAnchor, projectileAnchor, ResetProjectilePosition));
            };

            PlayProjectileEffect();
        }

        private MoveProjectileDelegate GetDefaultMovement()
        {
            return (float duration, AnimationCurve animationCurve, Transform startAnchor, Transform endAnchor, Transform projectileAnchor) =>
            {
                return StartCoroutine(DefaultMovementRoutine(duration, animationCurve, startAnchor, endAnchor, projectileAnchor));
            };
        }

        /// <summary>
        /// Default Vector Start-End movement pattern. Will position the start and end anchor points if provided refered to as gizmos. Target Projectile anchor moves along
        /// using the provided animation curve and duration following the normalized forward vector point toward.
        /// </summary>
        private IEnumerator DefaultMovementRoutine(float duration, AnimationCurve animationCurve, Transform startPositionAnchor, Transform endPositionAnchor, Transform projectileAnchor)
        {
            Debug.LogFormat("[{0}/{1}] Playing default animation <b>between two points lengthed at 10 units for {2} seconds.</b>", GetType().Name, Name, duration);

            float time = 0;

            // Placed infront of forward by 10 units
            float totalDistance = 10f;
            // The anchor parameters shadow the fields of the same names, so only the passed
            // transforms are used. The start is wherever the projectile is now, and the end lies
            // 10 units along its forward axis: at (0,0,0) facing +Z, the end is (0,0,10).
            Vector3 startPos = projectileAnchor.position;
            Vector3 endPos = startPos + (projectileAnchor.forward.normalized * totalDistance);   

            // Prepare anchors
            if (startPositionAnchor != null && endPositionAnchor != null)
            {
                // Prepare start and end
                startPositionAnchor.position = startPos;
                endPositionAnchor.position = endPos;
                // Runs only when both anchors are set. The start anchor turns to face the end, and
                // the end anchor copies that forward, so both point along the flight direction.
                startPositionAnchor.LookAt(endPositionAnchor, Vector3.up);

                // Point in same direction as projectile
                endPositionAnchor.forward = startPositionAnchor.forward;
            }

            // Samples the curve at elapsed time over duration, so with a duration of 2 and 0.5 s
            // elapsed it reads the curve at 0.25. Time advances by Time.deltaTime, with one
            // end-of-frame wait per step.
            while (time <= duration)
            {
                projectileAnchor.position = Vector3.Lerp(startPos, endPos, animationCurve.Evaluate(time / duration));

                time += Time.deltaTime;

                yield return new WaitForEndOfFrame();
            }

            // Kluge...
            if (projectileAnchor.position != endPos)
            {
                // The last loop step usually stops short of 1, so the position is snapped to the
                // curve's value at 1; for a curve ending at 1 that is the end point.
                projectileAnchor.position = Vector3.Lerp(startPos, endPos, animationCurve.Evaluate(1));
            }
        }

        // Overload that includes a callback
        private IEnumerator DefaultMovementRoutine(float duration, AnimationCurve animationCurve, Transform startAnchor, Transform endAnchor, Transform projectileAnchor, Action callback)
        {
            // Waits for the whole nested move before invoking the callback, which must not be
            // null.
            yield return StartCoroutine(DefaultMovementRoutine(duration, animationCurve, startAnchor, endAnchor, projectileAnchor));

            callback();
        }

        // Gizmos are drawn only in the editor
        private void OnDrawGizmos()
        {
            // Yellow spheres mark each anchor. When both anchors exist, blue lines show their
            // forward directions, magenta the end's backward direction and green their up vectors.
            if (startPositionAnchor != null)
            {
                Gizmos.color = Color.yellow;
                Gizmos.DrawWireSphere(startPositionAnchor.position, 0.1f);
            }
            if (endPositionAnchor != null)
            {
                Gizmos.color = Color.yellow;
                Gizmos.DrawWireSphere(endPositionAnchor.position, 0.1f);
            }
            if (startPositionAnchor != null && endPositionAnchor != null)
            {
                Gizmos.color = Color.blue;
                Gizmos.DrawLine(startPositionAnchor.position, startPositionAnchor.position + startPositionAnchor.forward.normalized * 1f);
                Gizmos.DrawLine(endPositionAnchor.position, endPositionAnchor.position + endPositionAnchor.forward.normalized * 1f);
                Gizmos.color = Color.magenta;
                Gizmos.DrawLine(endPositionAnchor.position, endPositionAnchor.position + -endPositionAnchor.forward.normalized * 0.5f);

                Gizmos.color = Color.green;
                Gizmos.DrawLine(startPositionAnchor.position, startPositionAnchor.position + startPositionAnchor.up * 0.2f);
                Gizmos.DrawLine(endPositionAnchor.position, endPositionAnchor.position + endPositionAnchor.up * 0.2f);
            }
        }

        /// <summary>
        /// Validator for both testing menu items, which are enabled only in Play mode.
        /// </summary>
        [ContextMenu("Reset", true, 1)]
        [ContextMenu("Play & Reset", true, 2)]
        private bool IsPlaying()
        {
            return Application.isPlaying;
        }

        #endregion
    }
}
