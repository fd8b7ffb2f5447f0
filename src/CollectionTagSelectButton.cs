/*
 * Holds a tag string with the text, check image and button that display it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CollectionTagSelectButton : MonoBehaviour
{
    public string currentTag;

    public TMP_Text tagText;
    public Image checkImage;
    public Button button;
}
