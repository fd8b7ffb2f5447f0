/*
 * Highlights the current equipment level in a horizontal row. The selected entry gets double width
 * and sits between two spacers, and its label is drawn larger, bold and in the selected tab colour
 * while every other entry is reset to normal.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace jalvabex.prirovex.monocle
{
	public class CardEquipmentLevelOrg : MonoBehaviour
	{
		[SerializeField]
		private LayoutElement[] levelLayoutElements;
		[SerializeField]
		private Transform leftSpacer;
		[SerializeField]
		private Transform rightSpacer;
		[SerializeField]
		private TMP_Text[] levelLayoutLabels;

		public void SetEquipmentLevel(int level)
		{
			RectTransform rt = this.transform as RectTransform;
			// Each cell is a fixed eleventh of this rect's width.
			float cell = rt.rect.width / 11f;

			// level must run from 1 to the array length, or the indexing below throws.
			int levelIdx = level - 1; // 0 based

			foreach (LayoutElement le in levelLayoutElements)
			{
				le.preferredWidth = cell;
			}
			levelLayoutElements[levelIdx].preferredWidth = cell * 2f;

			leftSpacer.SetSiblingIndex(99);
			rightSpacer.SetSiblingIndex(99);

			// Both spacers are first moved to the end; then the right one goes after the selected
			// element and the left one in front of it, which shifts the element and right spacer
			// up one place, giving left spacer, element, right spacer.
			rightSpacer.SetSiblingIndex(levelIdx + 1);
			leftSpacer.SetSiblingIndex(levelIdx);

			foreach (TMP_Text ltxt in levelLayoutLabels)
			{
				ltxt.fontSize = 36f;
				ltxt.fontStyle = FontStyles.Normal;
				ltxt.color = Color.white;
			}
			levelLayoutLabels[levelIdx].fontSize = 50f;
			levelLayoutLabels[levelIdx].fontStyle = FontStyles.Bold;
			levelLayoutLabels[levelIdx].color = MonocleGameConstants.UI_SELECTED_TABS_COLOR;
		}
	}
}
