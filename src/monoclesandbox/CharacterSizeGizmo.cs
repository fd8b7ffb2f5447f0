/*
 * Draws a yellow 1 by 2 by 1 wire box in the scene view, centred at y = 1 so that its base sits at
 * y = 0.
 */
using UnityEngine;

namespace jalvabex.prirovex.monoclesandbox
{
    public class CharacterSizeGizmo : MonoBehaviour
    {
        #region Private Fields

        private Vector3 center = new Vector3(0f, 1f, 0f);
        private Vector3 size = new Vector3(1f, 2f, 1f);

        #endregion

        #region Unity Methods

        private void OnDrawGizmos()
        {
            Gizmos.color = Color.yellow;
            Gizmos.DrawWireCube(center, size);
        }

        #endregion
    }
}
