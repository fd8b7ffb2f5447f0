/*
 * Lets the player pick tags from a list, with one toggle button per tag, and returns the chosen
 * tags through a callback. Show rebuilds the buttons and keeps the caller's filtered list as the
 * working selection, so each toggle edits that list in place. OK or Clear passes the list to the
 * stored callback and hides the panel. Show must run first, because those handlers call the
 * callback it stores.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.audiomanager;

namespace jalvabex.prirovex.monocle
{
	public class CollectionTagSelectPanel : MonoBehaviour
	{
		[SerializeField]
		private Transform contentParent;

		[SerializeField]
		private CollectionTagSelectButton collectionTagSelectButtonPrefab;

		List<string> _usedStringsList = new List<string>();
		Action<List<string>> _finishedCallback;

		public void Show(List<string> tagsList, List<string> filteredTagsList, Action<List<string>> callback)
		{
			_finishedCallback = callback;

			gameObject.SetActive(true);

			// Unity defers Destroy until the end of the frame, so the child count and indices stay
			// stable while this loop runs.
			for (int childCount = 0; childCount < contentParent.transform.childCount; childCount++)
				Destroy(contentParent.transform.GetChild(childCount).gameObject);

			// This is not a copy: later toggles and Clear change the caller's list.
			_usedStringsList = filteredTagsList;

			foreach (string str in tagsList)
			{
				CollectionTagSelectButton newButton = Instantiate(collectionTagSelectButtonPrefab, contentParent);

				newButton.tagText.text = LocalizationManager.GetInstance().GetString("kLang_Tag." + str);
				newButton.currentTag = str;
				newButton.transform.localScale = Vector3.one;
				// A tag starts checked only if it is already in the filtered list.
				newButton.checkImage.enabled = _usedStringsList.Contains(str);

				newButton.button.onClick.AddListener(() =>
				{
					OnTagSelectButton(newButton);
				});
			}
		}

		public void OnTagSelectButton(CollectionTagSelectButton button)
		{
			button.checkImage.enabled = !button.checkImage.enabled;

			// The new check state decides membership, so one click adds a tag and the next click
			// removes it.
			if (button.checkImage.enabled == true)
				_usedStringsList.Add(button.currentTag);
			else
				_usedStringsList.Remove(button.currentTag);

			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		public void OnClearFiltersButton()
		{
			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);

			// The shared list is cleared before it is reported, so the callback gets an empty
			// selection.
			_usedStringsList.Clear();
			_finishedCallback(_usedStringsList);

			Hide();
		}

		public void OnOkButton()
		{
			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);

			_finishedCallback(_usedStringsList);
			Hide();
		}
	}
}
