using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle.inputoverlay
{
	public class InputOverlay : MonoBehaviour 
	{
		public InputOverlayEffect reference;

		void Awake()
		{
			if(reference != null)
			{
				// This enables us to work around this GameObject since it gets dynamically instantiated
				// and, most important, being a particles effect the Update method can emit particles
				// while the GameObject is not in use (but it is not destroyed either)
				reference.gameObject.SetActive(false);
				// Turning the effect off and back on during play restarts it; in the editor
				// outside play mode it stays off.
				if(Application.isPlaying)
				{
					reference.gameObject.SetActive(true);
				}
			}
		}
	}
}
