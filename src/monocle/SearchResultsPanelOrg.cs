/*
 * Shows a scrollable list of player search results, one item per result, and runs the guild invite
 * flow from those items. Show stores the parent view and the close callback, which every later
 * handler relies on, so Show must run before any button handler. Pressing an item's invite button
 * opens a confirmation popup. Confirming sends an invite request through the parent view's
 * signals. The success or error callback then removes that item or closes the whole panel.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.popupmanager;


namespace jalvabex.prirovex.monocle
{
	public class SearchResultsPanelOrg : MonoBehaviour
    {

		[SerializeField]
		private ScrollRect scrollRect;

		[SerializeField]
		private GameObject contentParent;

		[SerializeField]
		private GuildPlayerSearchItem guildPlayerSearchItemPrefab;

		[SerializeField]
		private TMP_Text noSearchResultsText;

		/// <summary>
		/// Set by Show. Every popup and server request goes out through this view's signals, so the
		/// handlers fail if they are called before Show.
		/// </summary>
		private GuildView parentGuildView;

		private System.Action onCloseCallback;




		public void Show(GuildView parentView, PlayerSearchResponse response, System.Action callback)
		{
			parentGuildView = parentView;
			onCloseCallback = callback;

			// Clear old results.
			for (int i = 0; i < contentParent.transform.childCount; i++) {
				// Destroy is deferred to the end of the frame, so childCount does not shrink
				// during this loop and every old child is reached.
				GameObject.Destroy(contentParent.transform.GetChild(i).gameObject);
			}

			if (response.results.Count > 0) {
				noSearchResultsText.gameObject.SetActive(false);
				foreach (PlayerInfo pInfo in response.results) {
					GuildPlayerSearchItem searchItemOrg = Instantiate(guildPlayerSearchItemPrefab);
					searchItemOrg.transform.SetParent(contentParent.transform);
					// SetParent keeps world scale by default, which can change localScale under a
					// scaled parent; resetting it keeps the item at prefab size.
					searchItemOrg.transform.localScale = Vector3.one;
					searchItemOrg.Populate(pInfo);
					// Each item passes back its own instance, so the confirmation and the later
					// removal act on that exact row.
					searchItemOrg.onInviteButtonPressed = OnInviteButton;
				}
			} else {
				noSearchResultsText.gameObject.SetActive(true);
			}

			this.gameObject.SetActive(true);
		}



		public void OnCloseButton()
		{
			Hide();
			if (onCloseCallback != null) {
				onCloseCallback();
			}
		}



		public void OnInviteButton(GuildPlayerSearchItem guildSearchItemOrg)
		{
			Debug.Log("OnInviteButton:" + guildSearchItemOrg.playerInfo.name);
			// Show confirmation dialog.
			Panel2ChoiceInfo popupInfo = new Panel2ChoiceInfo();
			popupInfo.titleText = jalvabex.prirovex.sharedcomponents.core.LocalizationManager.GetInstance().GetString("kLang_Guild.SendInviteTitle");
			popupInfo.descriptionText = jalvabex.prirovex.sharedcomponents.core.LocalizationManager.GetInstance().GetString("kLang_Guild.SendInviteBody", guildSearchItemOrg.playerInfo.name);
			// Only the confirm option carries a callback here, so the invite goes ahead only when
			// the player picks it.
			popupInfo.option2ButtonCallback = delegate() { 
				OnInviteConfirm(guildSearchItemOrg);
			};
			popupInfo.option2ButtonText = jalvabex.prirovex.sharedcomponents.core.LocalizationManager.GetInstance().GetString("kLang_Button.Confirm");

			parentGuildView.showPopup2Signal.Dispatch(popupInfo);
		}



		public void OnInviteConfirm(GuildPlayerSearchItem guildSearchItemOrg)
		{
			// A sync popup stays up while the request is in flight; OnInviteSuccess turns it off.
			parentGuildView.showServerSyncPopupSignal.Dispatch(true);

			InvitePlayerToGuildParams inviteParams = new InvitePlayerToGuildParams();
			inviteParams.playerInfo = guildSearchItemOrg.playerInfo;

			inviteParams.successCallback = delegate(){
				OnInviteSuccess(guildSearchItemOrg);
			};
			// When the guild state changed, the whole list may be stale, so the panel closes as if
			// the close button were pressed; otherwise only this row is removed.
			inviteParams.errorCallback = delegate(bool guildStateChanged) { 
				if (guildStateChanged) {
					Hide();
					if (onCloseCallback != null) {
						onCloseCallback();
					}
				} else {
					GameObject.Destroy(guildSearchItemOrg.gameObject);
				}
			};

			parentGuildView.invitePlayerToGuildSignal.Dispatch(inviteParams);
		}



		public void OnInviteSuccess(GuildPlayerSearchItem guildSearchItemOrg)
		{
			parentGuildView.showServerSyncPopupSignal.Dispatch(false);

			Panel1ChoiceInfo popupInfo = new Panel1ChoiceInfo();
			popupInfo.confirmButtonText = jalvabex.prirovex.sharedcomponents.core.LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
			popupInfo.titleText = jalvabex.prirovex.sharedcomponents.core.LocalizationManager.GetInstance().GetString("kLang_Guild.InviteSentTitle");
			popupInfo.descriptionText = jalvabex.prirovex.sharedcomponents.core.LocalizationManager.GetInstance().GetString("kLang_Guild.InviteSentBody");
			parentGuildView.showPopup1Signal.Dispatch(popupInfo);

			// The invited player's row is removed so the same entry cannot be pressed again.
			GameObject.Destroy(guildSearchItemOrg.gameObject);
		}



		public void Hide()
		{
			this.gameObject.SetActive(false);
		}
    }
}
