/*
 * Lets a screen push itself onto, or remove itself from, the stack of its serialized screen
 * master.
 */
using UnityEngine;
using strange.extensions.signal.impl;
namespace jalvabex.prirovex.monocle.tools.admin{
	public class AT_Screen : MonoBehaviour{
		[SerializeField]
		private AT_ScreenMaster master;

		public void Activate() {
			master.AddScreen (this);
		}

		public void DeActivate() {
			master.RemoveScreen (this);
		}
	}
}
