/*
 * Dialog for picking one inventory item and a quantity. Show loads the choices into the dropdown,
 * selects the first one and stores the callback. OnConfirm hides the dialog and then passes the
 * callback a one-entry dictionary of the selected option's text and the quantity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

namespace jalvabex.prirovex.monocle.tools.admin
{
    public class AT_InventoryPickerOrg : MonoBehaviour
    {
        private const int DEFAULT_INVENTORY_QUANTITY = 1;

        [SerializeField] private TextMeshProUGUI headerText;
        [SerializeField] private TMP_InputField quantity;
        [SerializeField] private TMP_Dropdown dropdown;
        [SerializeField] private GameObject dangerZone;
        [SerializeField] private AT_Screen screen;

        public IEnumerable<string> choices;
        private Action<Dictionary<string, int>> callback;

        public void Show(IEnumerable<string> choices, Action<Dictionary<string, int>> callback)
        {
            this.choices = choices;
            this.callback = callback;
            this.quantity.text = DEFAULT_INVENTORY_QUANTITY.ToString();
            this.gameObject.SetActive(true);
            this.screen.Activate();
            this.dropdown.ClearOptions();
            this.dropdown.AddOptions(choices.ToList());
            this.dropdown.value = 0;
        }

        public void Hide()
        {
            this.screen.DeActivate();
            this.gameObject.SetActive(false);
        }

        public void OnConfirm()
        {
            int quan;
            // Text that is null or not an integer falls back to a quantity of 1. Zero and negative
            // values pass through, and the inbox removes attachments with those quantities.
            if (quantity.text == null || !int.TryParse(quantity.text, out quan))
            {
                quan = DEFAULT_INVENTORY_QUANTITY;
            }

            Hide();
            // Hide runs first, so the dialog is already closed when the caller handles the result.
            this.callback(new Dictionary<string, int> { { dropdown.options[dropdown.value].text, quan } });
        }
    }
}
