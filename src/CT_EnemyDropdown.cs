/*
 * Lets the user jump through a hovered dropdown by typing a letter, selecting the next option
 * whose text begins with "card_" plus that letter, ignoring case. Pointer enter and exit set a
 * flag. OnGUI acts on key events only while that flag is set, and it uses the Dropdown found in
 * Start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

[RequireComponent(typeof(Dropdown))]
public class CT_EnemyDropdown : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {

    Dropdown dropdown;
    bool selected;
	// Use this for initialization
	public void Start () {
        dropdown = GetComponent<Dropdown>();
	}

    public void OnPointerEnter(PointerEventData eventData)
    {
        selected = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        selected = false;
    }

    public void OnGUI()
    {
        if (selected)
        {
            Event e = Event.current;
            if(e.isKey){
                if(Char.IsLetter(e.character))
                {
                    var options = dropdown.options;
                    // The search starts one past the current selection, so repeated presses cycle
                    // through matches. With 5 options and value 4, startIndex would be 5, which is
                    // past the last index 4, so it wraps to 0.
                    int startIndex = dropdown.value+1;
                    if(startIndex > options.Count-1)
                    {
                        startIndex = 0;
                    }
                    Predicate<Dropdown.OptionData> match = o => o.text.StartsWith("card_"+e.character, StringComparison.InvariantCultureIgnoreCase);
                    int newIndex = options.FindIndex(startIndex, match);
                    // If nothing matches from startIndex onward, search again from the start so
                    // earlier options, including the current one, can be found. This is skipped
                    // when startIndex is already 0 because the whole list was searched.
                    if(newIndex == -1 && startIndex > 0)
                    {
                        newIndex = options.FindIndex(match);
                    }
                    // With no match at all, the selection is left unchanged.
                    if(newIndex > -1)
                    {
                        dropdown.value = newIndex;
                    }
                }
            }
        }
    }
}
