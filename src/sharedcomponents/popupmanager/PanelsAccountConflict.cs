/*
 * Resolves a conflict between two accounts in two steps inside one panel. The selection step shows
 * both profiles with localized titles built from the auth type. Choosing one records which account
 * is selected and which is rejected, then switches to a confirmation step that highlights the
 * choice. Cancel goes back one step or closes. Confirm closes and hands the auth type, rebind
 * token and both accounts to the caller's callback.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using System;

using jalvabex.prirovex.sharedcomponents.audiomanager;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.monocle;
using jalvabex.prirovex.monocle.server.Requests;

namespace jalvabex.prirovex.sharedcomponents.popupmanager
{
	public class AccountConflictParams
	{
        public AuthRequest.AuthType authType;
		public PlayerInfo account1;
		public PlayerInfo account2;
		/// <summary>
		/// Called on confirm with the auth type, rebind token, selected account and rejected
		/// account, in that order.
		/// </summary>
		public Action<AuthRequest.AuthType, string, PlayerInfo, PlayerInfo> selectedCallback;
		public Action cancelCallback;
		/// <summary>
		/// Passed through unchanged to selectedCallback.
		/// </summary>
		public string reBindToken;
	}

	public class PanelAccountConflictOrg : MonoBehaviour
	{
		//Player Selection
		[SerializeField] TMP_Text titleLabel;
		[SerializeField] TMP_Text descriptionLabel;
		[SerializeField] TMP_Text playerTitle1;
		[SerializeField] TMP_Text playerDetails1;
		[SerializeField] TMP_Text playerTitle2;
		[SerializeField] TMP_Text playerDetails2;
		[SerializeField] GameObject selectionPanel;
		[SerializeField] GameObject confirmationPanel;

		//Confirmation
		[SerializeField] GameObject confirmationPlayer1SelectedPanel;
		[SerializeField] GameObject confirmationPlayer1UnSelectedPanel;
		[SerializeField] GameObject confirmationPlayer2SelectedPanel;
		[SerializeField] GameObject confirmationPlayer2UnSelectedPanel;
		[SerializeField] TMP_Text confirmationDescriptionLabel;
		[SerializeField] TMP_Text playerConfirmationDetails1;
		[SerializeField] TMP_Text playerConfirmationDetails2;

		PopupManagerView parentPopupManagerView;
		AccountConflictParams accountConflictParams;

		/// <summary>
		/// Set by the two selection buttons and read by the confirmation step; they are always the
		/// two accounts from the parameters, swapped depending on the button.
		/// </summary>
		PlayerInfo selectedAccount;
		PlayerInfo rejectedAccount;

		/// <summary>
		/// The parent is stored here because Hide later asks it to hide the scrim.
		/// </summary>
		public void Show(PopupManagerView parent, AccountConflictParams viewParams)
		{
			gameObject.SetActive(true);
			parentPopupManagerView = parent;
			accountConflictParams = viewParams;
			ShowSelectionPanel();
		}

		public void ShowSelectionPanel()
		{
			selectionPanel.gameObject.SetActive(true);
			confirmationPanel.gameObject.SetActive(false);
			// The key is built from the auth type's enum name, so each AuthType member needs a
			// matching localization entry.
			String authTypeString = LocalizationManager.GetInstance().GetString("kLang_AccountConflict."+accountConflictParams.authType.ToString());
			titleLabel.text = LocalizationManager.GetInstance().GetString("kLang_AccountConflict.LogInWith", authTypeString);
			// The description uses account1's level, not account2's.
			descriptionLabel.text = LocalizationManager.GetInstance().GetString("kLang_AccountConflict.LogInDescription", new List<string>(){authTypeString, accountConflictParams.account1.level.ToString()});
			PopulateProfileData(playerDetails1, accountConflictParams.account1);
			PopulateProfileData(playerDetails2, accountConflictParams.account2);
			playerTitle1.text = LocalizationManager.GetInstance().GetString("kLang_AccountConflict.LoadFrom", authTypeString);
			playerTitle2.text = LocalizationManager.GetInstance().GetString("kLang_AccountConflict.LinkCurrentSave");

		}

		void PopulateProfileData(TMP_Text textItem, PlayerInfo playerInfo)
		{
			textItem.text = LocalizationManager.GetInstance().GetString("kLang_AccountConflict.PlayerName", playerInfo.name);
			textItem.text += "\n"+LocalizationManager.GetInstance().GetString("kLang_AccountConflict.PlayerLevel", playerInfo.level.ToString());
			// Last login is shown only when a date is present. For example, a date 2 days, 3
			// hours, 5 minutes and 40 seconds ago produces "2d 3h 5m"; seconds are dropped.
			if(playerInfo.lastActiveDate != null)
			{
				TimeSpan timeSince = DateTime.UtcNow - (DateTime)playerInfo.lastActiveDate;
				// Days has no upper bound while hours and minutes are components, so 30 hours
				// shows as "1d 6h 0m".
				string timeSinceStr = timeSince.Days+"d "+timeSince.Hours+"h "+timeSince.Minutes+"m";
				textItem.text += "\n"+LocalizationManager.GetInstance().GetString("kLang_AccountConflict.LastLogin", timeSinceStr);
			}
			if(!string.IsNullOrEmpty(playerInfo.guildName))
			{
				textItem.text += "\n"+LocalizationManager.GetInstance().GetString("kLang_AccountConflict.GuildName", playerInfo.guildName.ToString());
			}
		}

		public void OnButton1Selected()
		{
			selectedAccount = accountConflictParams.account1;
			rejectedAccount = accountConflictParams.account2;
			ShowConfirmationPanel();
		}

		public void OnButton2Selected()
		{
			selectedAccount = accountConflictParams.account2;
			rejectedAccount = accountConflictParams.account1;
			ShowConfirmationPanel();
		}

		public void ShowConfirmationPanel()
		{
			selectionPanel.gameObject.SetActive(false);
			confirmationPanel.gameObject.SetActive(true);
			confirmationDescriptionLabel.text = LocalizationManager.GetInstance().GetString("kLang_AccountConflict.ConfirmDescription", new List<string>(){rejectedAccount.name, rejectedAccount.level.ToString()});
			
			// Each column shows either its selected or its unselected variant, based on ==
			// comparison with the chosen account.
			confirmationPlayer1SelectedPanel.SetActive(selectedAccount == accountConflictParams.account1);
			confirmationPlayer1UnSelectedPanel.SetActive(selectedAccount != accountConflictParams.account1);

			confirmationPlayer2SelectedPanel.SetActive(selectedAccount == accountConflictParams.account2);
			confirmationPlayer2UnSelectedPanel.SetActive(selectedAccount != accountConflictParams.account2);

			PopulateProfileConfirmationData(playerConfirmationDetails1, accountConflictParams.account1);
			PopulateProfileConfirmationData(playerConfirmationDetails2, accountConflictParams.account2);
			
		}

		/// <summary>
		/// Builds the same text as PopulateProfileData, for the confirmation step.
		/// </summary>
		void PopulateProfileConfirmationData(TMP_Text textItem, PlayerInfo playerInfo)
		{
			textItem.text = LocalizationManager.GetInstance().GetString("kLang_AccountConflict.PlayerName", playerInfo.name);
			textItem.text += "\n"+LocalizationManager.GetInstance().GetString("kLang_AccountConflict.PlayerLevel", playerInfo.level.ToString());
			if(playerInfo.lastActiveDate != null)
			{
				TimeSpan timeSince = DateTime.UtcNow - (DateTime)playerInfo.lastActiveDate;
				string timeSinceStr = timeSince.Days+"d "+timeSince.Hours+"h "+timeSince.Minutes+"m";
				textItem.text += "\n"+LocalizationManager.GetInstance().GetString("kLang_AccountConflict.LastLogin", timeSinceStr);
			}
			if(!string.IsNullOrEmpty(playerInfo.guildName))
			{
				textItem.text += "\n"+LocalizationManager.GetInstance().GetString("kLang_AccountConflict.GuildName", playerInfo.guildName.ToString());
			}
		}

		public void Hide()
		{
			gameObject.SetActive(false);
			parentPopupManagerView.TryToHidePopupScrim();
		}

		public void OnCancelButton()
		{
			// Cancel on the confirmation step returns to selection without closing; only cancel on
			// the selection step hides the panel and calls cancelCallback.
			if(confirmationPanel.activeSelf)
			{
				ShowSelectionPanel();
			}
			else
			{
				Hide();
				if(accountConflictParams.cancelCallback != null){accountConflictParams.cancelCallback();}
			}
		}

		public void OnConfirmButton()
		{
			Hide();
			// The panel is hidden before the callback runs, and selectedCallback is invoked
			// without a null check, so it must be set.
			accountConflictParams.selectedCallback(accountConflictParams.authType, accountConflictParams.reBindToken, selectedAccount, rejectedAccount);
		}
	}
}
