/*
 * Runs a paged tutorial panel for a named view. PopulateAndShow looks up the screen rule for that
 * view through the parent's player rules service, shows the panel at page zero and pauses game
 * time. The back and next handlers move a clamped page index and redraw. Close hides the panel,
 * asks the parent to hide the scrim and sets time scale back to one. Each page takes its title and
 * text from localization and an optional sprite from the parent's asset service.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

using jalvabex.prirovex.sharedcomponents.audiomanager;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.monocle;

namespace jalvabex.prirovex.sharedcomponents.popupmanager
{
	public class PanelFtueOrganizer : MonoBehaviour 
	{
		public TMP_Text titleLabel;
		public TMP_Text descriptionLabel;
		public Button nextButton;
		public Button backButton;
		public Image ftueImage;

		private PopupManagerView parentView;
		private int currentScreenIndex;
		private FtueScreenRule currentFtueScreenRule;

		public bool PopulateAndShow(PopupManagerView parent, string viewName)
		{
			parentView = parent;
			// A null rule means this view has no tutorial; the panel stays hidden and false is
			// returned.
			currentFtueScreenRule = parentView.playerRulesService.GetFtueScreenRule(viewName);
			if(currentFtueScreenRule != null)
			{
				gameObject.SetActive(true);
				currentScreenIndex = 0;
				PopulateCurrentScreenIndex();
				// Game time stays at zero until OnCloseButton restores it, so gameplay is paused
				// for as long as the panel is open.
				Time.timeScale = 0;
				return true;
			}
			return false;
		}

		void PopulateCurrentScreenIndex()
		{
			if(currentFtueScreenRule == null)
			{
				Debug.LogError("currentFtueScreenRule == null");
				return;
			}

			if(currentScreenIndex >= currentFtueScreenRule.sequence.Length)
			{
				Debug.LogError("Failed to find sequence "+currentScreenIndex+" for currentFtueScreenRule:"+currentFtueScreenRule.screenName);
				return;
			}

			titleLabel.text = LocalizationManager.GetInstance().GetString(currentFtueScreenRule.sequence[currentScreenIndex].title);
			descriptionLabel.text = LocalizationManager.GetInstance().GetString(currentFtueScreenRule.sequence[currentScreenIndex].text);
			// The sprite is cleared first so that a page without an image does not keep the
			// previous page's picture.
			ftueImage.sprite = null;
			string ftueImageString = currentFtueScreenRule.sequence[currentScreenIndex].image;
			if(!string.IsNullOrEmpty(ftueImageString))
			{
				ftueImage.sprite = parentView.assetsMgtService.GetFtueSprite(ftueImageString);
			}
			
			backButton.interactable = currentScreenIndex > 0;
			// For a three-page sequence, back is disabled on index 0 and next is disabled on index
			// 2.
			nextButton.interactable = currentScreenIndex < (currentFtueScreenRule.sequence.Length - 1);
		}

		public void OnBackButton()
		{
			--currentScreenIndex;
			// Clamping keeps the index in range even if a handler fires on the first or last page.
			if(currentScreenIndex < 0){currentScreenIndex = 0;}
			PopulateCurrentScreenIndex();
		}

		public void OnNextButton()
		{
			++currentScreenIndex;
			if(currentScreenIndex >= currentFtueScreenRule.sequence.Length){currentScreenIndex = currentFtueScreenRule.sequence.Length-1;}
			PopulateCurrentScreenIndex();
		}

		public void OnCloseButton()
		{
			gameObject.SetActive(false);
			parentView.TryToHidePopupScrim();
			Time.timeScale = 1f;
		}
	}
}
