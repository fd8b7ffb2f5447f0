/*
 * Shows the first evoLevel star images and hides the rest, tinting shown stars grey or white; for
 * example, evoLevel 2 with five stars enables indices 0 and 1.
 */
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle {
public class CollectionCardStarOrg : MonoBehaviour {
	public Image[] starImages;


	public void SetEvoLevel(int evoLevel, bool makeGrey = false) {
		for(int i = 0; i < starImages.Length; ++i) {
			if(i < evoLevel) {
				starImages[i].enabled = true;
				if(makeGrey) {
					starImages[i].color = Color.gray;
				} else {
					starImages[i].color = Color.white;
				}
			} else {
				starImages[i].enabled = false;
			}
		}
	}
}
}
