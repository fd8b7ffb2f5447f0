/*
 * Holds back and home button references; Populate has an empty body, so calling it changes
 * nothing.
 */
using UnityEngine;

namespace jalvabex.prirovex.monocle {
public class CollectionHUDOrg : MonoBehaviour
{
	[SerializeField]
	GameObject backButton;
	[SerializeField]
	GameObject homeButton;

	public void Populate(PlayerService playerService)
	{
	}
}
}
