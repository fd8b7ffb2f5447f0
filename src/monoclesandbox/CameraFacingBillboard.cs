using UnityEngine;

namespace jalvabex.prirovex.monoclesandbox
{
	/// <summary>
	/// Turns this object to face a camera; ExecuteInEditMode makes it work in the editor too.
	/// </summary>
	[ExecuteInEditMode]
	public class CameraFacingBillboard : MonoBehaviour 
	{
        #region Constants

        private const string masterCameraTag = "BattleCamera";

#endregion

        #region Public Fields

        [Tooltip("You can set this manually, or allow unity to set it by finding the first one located with a valid tag.")]
		public Camera m_Camera; // Manually place, or leave blank for it to autoassign.
		
		[Space]
		[Header("Settings")]
		[Header("Locked Axis")]
		[Tooltip("If true, billboarding features are disabled.")]
		public bool lockToCustomDirection; // Lock the billboard to a custom axis

        [Space]
        [Header("Billboarding")]
        public bool flipFacingDirection; // Flip the direction this billboarded object is facing.
        
		[Header("Fallback Camera")]
		[Tooltip("Tag you want to autoassign for our camera.")]
		public string cameraTag = "MainCamera"; // The camera that is tagged with a specific tag.
		
		[Tooltip("This is a normal vector, and not an Euler angle.")]
		public Vector3 customLockDirection = Vector3.up; // The locked direction you want to set.

        #endregion

        #region Unity Methods

        private void Awake ()
		{
			if(m_Camera == null)
			{
				Setup();
			}
		}

		private void OnEnable()
		{
			if(m_Camera == null)
			{
				Setup();
			}
		}

        // Reassigns a camera based on tag.
		private void Setup ()
		{
			// The battle-tagged camera is preferred; cameraTag is only a fallback when none is
			// found.
			var cameraGO = GameObject.FindGameObjectWithTag(masterCameraTag);
			if(cameraGO == null)
			{
				cameraGO = GameObject.FindGameObjectWithTag(cameraTag);
			}

			if(cameraGO != null)
			{
				m_Camera = cameraGO.GetComponent<Camera>();
			}
		}

		// Update is called once per frame
		private void Update () 
		{
			if(m_Camera == null)
			{
				return;
			}

			// Skips work unless either transform moved; hasChanged is not cleared here.
			if (transform.hasChanged || m_Camera.transform.hasChanged) 
			{
				if(lockToCustomDirection)
				{
                    var direction = flipFacingDirection
                                        ? m_Camera.transform.position - transform.position
                                        : transform.position - m_Camera.transform.position;
					// Removes the locked axis from the direction, e.g. lock (0,1,0) keeps only X
					// and Z so the object turns only about Y.
					transform.forward = Vector3.Scale(direction, Vector3.one - customLockDirection);
				}
				else
				{
                    var direction = flipFacingDirection
                                        ? Vector3.forward
                                        : Vector3.back;
					// Aligns with the camera's own orientation rather than pointing at the camera
					// position.
					transform.LookAt (transform.position + m_Camera.transform.rotation * direction, m_Camera.transform.rotation * Vector3.up);
				}
			}
		}

        #endregion
    }
}
