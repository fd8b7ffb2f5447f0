/*
 * Spins this object every frame about one of its own local axes at a fixed speed.
 */
using UnityEngine;

namespace jalvabex.prirovex.monoclesandbox
{
    public class RotateOnAxis : MonoBehaviour
    {
        #region Enums

        public enum Axis
        {
            X,
            Y,
            Z
        }
        #endregion

        #region Private Fields

        [SerializeField]
        private Axis axis = Axis.Z;
        /// <summary>
        /// Degrees per second: Transform.Rotate takes degrees and the step is scaled by
        /// Time.deltaTime, so 90 makes a quarter turn each second. Negative values spin the other
        /// way.
        /// </summary>
        [SerializeField]
        private float speed = 1f;

        #endregion

        #region Unity Methods

        private void Update()
        {
            if(gameObject.activeInHierarchy)
            {
                if(axis == Axis.X)
                {
                    transform.Rotate(Vector3.right, Time.deltaTime * speed);
                }
                else if(axis == Axis.Y)
                {
                    transform.Rotate(Vector3.up, Time.deltaTime * speed);
                }
                else if (axis == Axis.Z)
                {
                    transform.Rotate(Vector3.forward, Time.deltaTime * speed);
                }
            }
        }

        #endregion
    }
}
