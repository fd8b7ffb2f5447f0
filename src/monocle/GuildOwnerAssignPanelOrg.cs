/*
 * Lists the current guild's members other than the local player and takes a chosen member through
 * ownership transfer: a confirm popup, a dispatched assign request, then a result popup. Show must
 * run first, because it stores the GuildView whose services and signals every later step uses.
 * Each row's callback leads to OnSelectButton, and the confirm option leads to
 * OnSelectPlayerConfirm. The request's callbacks then lead to OnAssignOwnerSuccess or
 * OnAssignOwnerFailed. Only the success popup closes this panel and reopens the guild view; the
 * failure popups leave the panel open.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
	public class GuildOwnerAssignPanelOrg : MonoBehaviour
	{
		GuildView parentGuildView;

		[SerializeField]
		ScrollRect scrollRect;

		[SerializeField]
		GameObject contentParent;

		[SerializeField]
		MemberSelectItemOrg memberSelectItemPrefab;

		public void Show(GuildView parentView)
		{
			parentGuildView = parentView;
			gameObject.SetActive(true);
			// Destroy is deferred to the end of the frame, so childCount stays stable while this
			// loop removes the rows left by a previous Show.
			for(int i = 0; i < contentParent.transform.childCount; i++)
			{
				Destroy(contentParent.transform.GetChild(i).gameObject);
			}
			var members = parentView.playerService.GetPlayerGuildInfo().members;
			foreach(PlayerInfo info in members)
			{
				// The local player is skipped so they cannot pick themselves; a guild whose only
				// member is the local player yields an empty list.
				if(!info.id.Equals(parentView.playerService.GetPlayerID()))
				{
					MemberSelectItemOrg item = ((MemberSelectItemOrg)Instantiate(memberSelectItemPrefab));
					item.transform.SetParent(contentParent.transform);
					item.transform.localScale = Vector3.one;
					item.Populate(info);
					// Each row calls back with its own PlayerInfo, which the confirm closure below
					// carries into the assign request.
					item.onSelectButtonPressed = OnSelectButton;
				}
			}
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		public void OnCancelButton()
		{
			Hide();
		}

		public void OnSelectButton(PlayerInfo playerInfo)
		{
			Debug.Log("OnSelectButton:" + playerInfo.name);
			Panel2ChoiceInfo panel2ChoiceInfo = new Panel2ChoiceInfo();
			panel2ChoiceInfo.titleText = "<Change Owner?>";
			panel2ChoiceInfo.descriptionText = "<Are you sure you wish to make " + playerInfo.name + " the new guild owner?>";
			panel2ChoiceInfo.option2ButtonCallback = (System.Action)(() =>
			{
				OnSelectPlayerConfirm(playerInfo);
			});
			panel2ChoiceInfo.option2ButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Confirm");

			parentGuildView.showPopup2Signal.Dispatch(panel2ChoiceInfo);
		}

		public void OnSelectPlayerConfirm(PlayerInfo playerInfo)
		{
			AssignGuildOwnerParams param = new AssignGuildOwnerParams();
			param.playerID = playerInfo.id;
			param.successCallback = OnAssignOwnerSuccess;
			param.failureCallback = OnAssignOwnerFailed;
			parentGuildView.assignGuildOwnerSignal.Dispatch(param);
		}

		public void OnAssignOwnerSuccess()
		{
			Panel1ChoiceInfo panel1ChoiceInfo = new Panel1ChoiceInfo();
			panel1ChoiceInfo.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
			panel1ChoiceInfo.titleText = "Success!";
			panel1ChoiceInfo.descriptionText = "Ownership has been transfered";
			panel1ChoiceInfo.callback = OnPopupClosed;
			parentGuildView.showPopup1Signal.Dispatch(panel1ChoiceInfo);
		}

		public void OnAssignOwnerFailed(string error)
		{
			// The code GUILD_MEMBER_LEFT gets a localized message; any other error string is shown
			// to the player as it arrives.
			if(error.Equals("GUILD_MEMBER_LEFT"))
			{
				Panel1ChoiceInfo panel1ChoiceInfo = new Panel1ChoiceInfo();
				panel1ChoiceInfo.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
				panel1ChoiceInfo.titleText = LocalizationManager.GetInstance().GetString("kLang_Error.Error");
				panel1ChoiceInfo.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Guild.PlayerNotInGuild");
				
				parentGuildView.showPopup1Signal.Dispatch(panel1ChoiceInfo);
			}
			else
			{
				Panel1ChoiceInfo panel1ChoiceInfo = new Panel1ChoiceInfo();
				panel1ChoiceInfo.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
				panel1ChoiceInfo.titleText = LocalizationManager.GetInstance().GetString("kLang_Error.Error");
				panel1ChoiceInfo.descriptionText = error;
				
				parentGuildView.showPopup1Signal.Dispatch(panel1ChoiceInfo);
			}
		}

		public void OnPopupClosed()
		{
			Hide();
			// Runs when the success popup is dismissed: hides this panel and calls the guild
			// view's Show with null.
			parentGuildView.Show(null);
		}
	}
}
