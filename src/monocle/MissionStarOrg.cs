/*
 * Shows a star rating by enabling the first starLevel images and hiding the rest, so a level of 2
 * with three images lights two stars.
 */
using UnityEngine;
using UnityEngine.UI;
using jalvabex.prirovex.sharedcomponents.core;
using TMPro;

namespace jalvabex.prirovex.monocle {
	public class MissionStarOrg : MonoBehaviour {

		public Image[] starImages;

		public void SetStarLevel(int starLevel) {

			for(int i = 0; i < starImages.Length; ++i) {
				if(i < starLevel) {
					starImages[i].enabled = true;
				} else {
					starImages[i].enabled = false;
				}
			}
		}
	}
}
