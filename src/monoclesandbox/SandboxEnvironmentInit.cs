/*
 * Polls each frame until a CameraLocatorOrg exists in the scene, then calls its StartAnimation
 * once. Enabling the component again resets the flag, so the animation is started again.
 */
using UnityEngine;

namespace jalvabex.prirovex.monoclesandbox
{
	public class SandboxEnvironmentInit : MonoBehaviour {
        #region Private Fields

        private bool hasStarted;

        #endregion

        #region Unity Methods

        private void Awake ()
		{
			hasStarted = false;
		}

		private void OnEnable()
		{
			hasStarted = false;
		}

		// Update is called once per frame
		private void Update () 
		{
			if(!hasStarted)
			{
				var cameraAnimation = FindObjectOfType<CameraLocatorOrg>();
				if(cameraAnimation != null)
				{
					cameraAnimation.StartAnimation();
					hasStarted = true;
				}
			}
		}

		#endregion
	}
}
