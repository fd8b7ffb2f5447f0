/*
 * Adds keyboard tabbing to the UI. Tab moves the selection to the Selectable below and Shift+Tab
 * to the one above. When there is no neighbour, the selection wraps to the far end. It uses the
 * EventSystem that is current at Start.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle.tools.admin
{
    public class TabNavigation : MonoBehaviour
    {
        EventSystem system;

        private void Start()
        {
            system = EventSystem.current;
        }

        private void Update()
        {
            // With nothing selected, Tab does nothing.
            if (system.currentSelectedGameObject == null)
            {
                return;
            }
            if (Input.GetKeyDown(KeyCode.Tab))
            {
                Selectable sel = system.currentSelectedGameObject.GetComponent<Selectable>();
                if (sel == null)
                {
                    return;
                }

                bool isUp = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
                Selectable next = isUp ? sel.FindSelectableOnUp() : sel.FindSelectableOnDown();

                // To wrap, it walks the opposite way until no Selectable is left. So Tab on the
                // bottom field selects the topmost one.
                if (next == null)
                {
                    next = sel;
                    Selectable select;
                    if (isUp)
                    {
                        while ((select = next.FindSelectableOnDown()) != null) next = select;
                    }
                    else
                    {
                        while ((select = next.FindSelectableOnUp()) != null) next = select;
                    }
                }

                var inputfield = next.GetComponent<InputField>();
                if (inputfield != null)
                {
                    // A legacy InputField gets a simulated pointer click so it starts editing as
                    // soon as it is selected.
                    inputfield.OnPointerClick(new PointerEventData(system));
                }

                system.SetSelectedGameObject(next.gameObject);
            }
        }
    }
}
