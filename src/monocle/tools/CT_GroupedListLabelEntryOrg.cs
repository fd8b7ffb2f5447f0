/*
 * Holds the text component that header rows in the grouped editor lists use for their label.
 */
using TMPro;
using UnityEngine;

namespace jalvabex.prirovex.monocle.tools
{
	public class CT_GroupedListLabelEntryOrg : MonoBehaviour
	{
		public TextMeshProUGUI rowLabel;
	}
}
