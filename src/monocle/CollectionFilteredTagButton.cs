/*
 * Holds the text label, tag string and Button for one tag filter entry, with no logic of its own.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle {
public class CollectionFilteredTagButton : MonoBehaviour {
	public TMP_Text textLabel;
	public string currentTag;
	public Button button;
}
}
