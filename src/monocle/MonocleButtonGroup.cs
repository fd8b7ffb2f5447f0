/*
 * Keeps a list of MonocleButtonGroupItem children whose positions serve as the indexes for
 * selection, interactability, badges and layout lookups. Items are gathered from the hierarchy in
 * Awake or added later, and each one receives the group through Populate. A click reported through
 * MonocleButtonGroupItemSelected may be rejected or turned into a deselect. Otherwise the group
 * marks only the chosen index as selected and passes that index to OnButtonGroupItemSelected.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

namespace jalvabex.prirovex.monocle
{
	/// <summary>
	/// Monocle button group. Group of mutually exclusive buttons.
	/// </summary>
	public class MonocleButtonGroup : MonoBehaviour
	{
		public Action<int> OnButtonGroupItemSelected;
		public bool allowNoSelection = false;

		List<MonocleButtonGroupItem> monocleButtonGroupItemChildren = new List<MonocleButtonGroupItem>();
		/// <summary>
		/// A value of -1 lets any item be chosen; any other value means clicks on every other index
		/// are ignored.
		/// </summary>
		int onlyValidSelection = -1;

		public void Awake()
		{
			MonocleButtonGroupItem[] buttons = gameObject.GetComponentsInChildren<MonocleButtonGroupItem>();
			foreach(MonocleButtonGroupItem button in buttons)
			{
				AddNewButtonGroupItem(button);
			}
		}

		/// <summary>
		/// Drops the callback and all items without changing their selected state, so indexes mean
		/// nothing until items are added again.
		/// </summary>
		public void Clear()
		{
			OnButtonGroupItemSelected = null;
			monocleButtonGroupItemChildren.Clear();
		}

		public void AddNewButtonGroupItem(MonocleButtonGroupItem newButtonGroupItem)
		{
			monocleButtonGroupItemChildren.Add(newButtonGroupItem);
			newButtonGroupItem.Populate(this);
		}

		public void SetValidSelection( int validSelection )
		{
			onlyValidSelection = validSelection;
		}

		public void SetInteractable( int index, bool isInteractable )
		{
			if( index >= 0 && index < monocleButtonGroupItemChildren.Count )
			{
				monocleButtonGroupItemChildren[index].SetInteractable( isInteractable );
			}
		}

		/// <summary>
		/// Sets the button number badge value.
		/// </summary>
		/// <param name="index">Button index.</param>
		/// <param name="value">Value to display as badge.</param>
		public void SetBadgeValue(int index, int value)
		{
			if( index >= 0 && index < monocleButtonGroupItemChildren.Count )
			{
				monocleButtonGroupItemChildren[index].SetBadgeValue( value );
			}
		}

		/// <summary>
		/// Gets the badge value.
		/// </summary>
		/// <returns>The badge value.</returns>
		/// <param name="index">Button index.</param>
		public int GetBadgeValue(int index)
		{
			if( index >= 0 && index < monocleButtonGroupItemChildren.Count )
			{
				return monocleButtonGroupItemChildren[index].GetBadgeValue();
			}

			//No badge
			return 0;
		}

		/// <summary>
		/// Gets the button group item at index.
		/// </summary>
		/// <param name="index">Index.</param>
		public RectTransform GetButtonGroupItem(int index)
		{
			if( index >= 0 && index < monocleButtonGroupItemChildren.Count )
			{
				return monocleButtonGroupItemChildren[index].GetComponent<RectTransform>();
			}

			return null;
		}

		public void MonocleButtonGroupItemSelected(MonocleButtonGroupItem childButtonGroupItem)
		{
			int selectedIndex = monocleButtonGroupItemChildren.IndexOf(childButtonGroupItem);

			// A click on an index that is not permitted returns before any state change or
			// callback.
			if( onlyValidSelection != -1 )
			{
				if( selectedIndex != onlyValidSelection )
				{
					return;
				}
			}

			// Clicking the item that is already selected while allowNoSelection is set becomes
			// index -1, so every item is deselected and listeners receive -1.
			if( monocleButtonGroupItemChildren[selectedIndex].isCurrentlySelected && allowNoSelection )
			{
				selectedIndex = -1;
			}

			SetSelection( selectedIndex );

			if( OnButtonGroupItemSelected != null )
			{
				OnButtonGroupItemSelected(selectedIndex);
			}
		}

		/// <summary>
		/// Selects only the item whose position equals index; an out-of-range index such as -1
		/// leaves every item deselected.
		/// </summary>
		public void SetSelection(int index)
		{
			if( monocleButtonGroupItemChildren !=null )
			{
				for(int i=0; i < monocleButtonGroupItemChildren.Count; i++)
				{
					monocleButtonGroupItemChildren[i].SetSelectedState(index==i);
				}
			}
		}
	}
}
