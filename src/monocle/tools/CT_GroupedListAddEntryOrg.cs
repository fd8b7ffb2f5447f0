/*
 * Unity component exposing a grouped list entry's add button, with no logic.
 */
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle.tools
{
    public class CT_GroupedListAddEntryOrg : MonoBehaviour
    {
        public Button addButton;

        public CT_GroupedListAddEntryOrg() { }
    }
}
