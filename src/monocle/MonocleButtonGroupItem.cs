using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
	/// <summary>
	/// One button of a MonocleButtonGroup (a tab): its label, badge, interactable and selected
	/// states. A click reports to the group, which decides the selection.
	/// </summary>
	public class MonocleButtonGroupItem : MonoBehaviour
	{
		[SerializeField] private Button button;
		[SerializeField] private TMP_Text label;
		[SerializeField] private ButtonBadgeOrg badge;
		[SerializeField] private GameObject selectedState;
		[SerializeField] private GameObject unselectedState;

		public bool isCurrentlySelected { get; private set; }

		private MonocleButtonGroup parentGroup;
		private int badgeValue;

		public void Populate(MonocleButtonGroup group)
		{
			parentGroup = group;
		}

		/// <summary>
		/// Button click: the group selects this item (or clears the selection).
		/// </summary>
		public void OnButtonClicked()
		{
			if (parentGroup != null)
			{
				parentGroup.MonocleButtonGroupItemSelected(this);
			}
		}

		public void SetSelectedState(bool isSelected)
		{
			isCurrentlySelected = isSelected;
			if (selectedState != null)
			{
				selectedState.SetActive(isSelected);
			}
			if (unselectedState != null)
			{
				unselectedState.SetActive(!isSelected);
			}
		}

		public void SetInteractable(bool isInteractable)
		{
			if (button != null)
			{
				button.interactable = isInteractable;
			}
		}

		public void SetText(string text)
		{
			if (label != null)
			{
				label.text = text;
			}
		}

		public void SetBadgeValue(int value)
		{
			badgeValue = value;
			if (badge != null)
			{
				badge.SetValue(value);
			}
		}

		public int GetBadgeValue()
		{
			return badgeValue;
		}
	}
}
