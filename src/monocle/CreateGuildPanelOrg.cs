/*
 * Collects a new guild's name, motto and access type, then sends a creation request through the
 * parent GuildView. Show must run first: it stores the parent view that every handler reads,
 * prefills the name from a localized template, selects open access, and sets input limits and the
 * cost label from the guild rules service. On confirm, the handler checks player level, then the
 * creation cost against inventory, then motto and name lengths. The first failure shows a
 * one-button popup; otherwise the request is dispatched with OnCreateGuildSuccess as its callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using jalvabex.prirovex.sharedcomponents.core;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
	public class CreateGuildPanelOrg: MonoBehaviour {

		#region Inspector

		[SerializeField] TMPro.TMP_InputField guildNameInput;
		[SerializeField] TMPro.TMP_InputField guildMottoInput;
		[SerializeField] Toggle openToggle;
		[SerializeField] Toggle requestToggle;
		[SerializeField] Toggle inviteToggle;
		[SerializeField] TMPro.TMP_Text costText;

		#endregion
		/// <summary>
		/// Set by Show and read by every handler for its services and signals, so Show must come
		/// before any handler runs.
		/// </summary>
		GuildView parentGuildView;


		#region Public Methods

		public void Show(GuildView parentView)
		{
			this.parentGuildView = parentView;

			string playerName = parentGuildView.playerService.GetPlayerName();
			// Turns each "<noparse><</noparse>" in the stored player name back into a plain '<'
			// before the name goes into the template.
			playerName = playerName.Replace("<noparse><</noparse>", "<");
			// The player name is the template's single argument, so the prefilled name's wording
			// comes from the localized string.
			guildNameInput.text = jalvabex.prirovex.sharedcomponents.core.LocalizationManager.GetInstance().GetString("kLang_Guild.DefaultGuildName", new List<string>() {playerName});

			this.gameObject.SetActive(true);

			// Resets to open access on each Show; the confirm handler tests invite first, then
			// request, and falls back to open.
			openToggle.isOn = true;
			requestToggle.isOn = false;
			inviteToggle.isOn = false;

			// These limits only cap typing; the confirm handler checks both lengths again against
			// the same rule values.
			guildNameInput.characterLimit = parentGuildView.guildRulesService.GetMaxNameLength();
			guildMottoInput.characterLimit = parentGuildView.guildRulesService.GetMaxMottoLength();

			var costOption = parentGuildView.guildRulesService.GetGuildCreateCost();
			// Only the quantity is shown here; the currency is used at confirm time for the
			// inventory check.
			costText.text = MonocleGameConstants.FormatLargeNumber(costOption.quantity);
		}

		public void Hide()
		{
			this.gameObject.SetActive(false);
		}

		#endregion

		#region Event Handlers

		public void OnGuildNameValueChanged()
		{
			// Writes the text back after passing it through the localization manager's
			// displayable-character routine.
			guildNameInput.text = LocalizationManager.GetDisplayableCharactersString(guildNameInput.text);
		}

		public void OnGuildMottoValueChanged()
		{
			guildMottoInput.text = LocalizationManager.GetDisplayableCharactersString(guildMottoInput.text);
		}

		public void OnConfirmCreateGuildButton()
		{
			// The level check runs first, so a player below the minimum level never reaches the
			// cost or length checks.
			if (parentGuildView.playerService.GetPlayerLevel() < parentGuildView.guildRulesService.GetMinPlayerLevel())
			{
				//Player cannot create a guild yet
				jalvabex.prirovex.sharedcomponents.popupmanager.Panel1ChoiceInfo info = new jalvabex.prirovex.sharedcomponents.popupmanager.Panel1ChoiceInfo();
				info.confirmButtonText = jalvabex.prirovex.sharedcomponents.core.LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
				info.titleText = jalvabex.prirovex.sharedcomponents.core.LocalizationManager.GetInstance().GetString("kLang_Guild.NotHighEnoughLevelTitle");
				info.descriptionText = jalvabex.prirovex.sharedcomponents.core.LocalizationManager.GetInstance().GetString("kLang_Guild.NotHighEnoughLevelCreateBody", parentGuildView.guildRulesService.GetMinPlayerLevel().ToString());

				parentGuildView.showPopup1Signal.Dispatch(info);
				return;

			}

			// The cost is read again at confirm time rather than reused from Show.
			var createCost = parentGuildView.guildRulesService.GetGuildCreateCost();
			if (!parentGuildView.playerService.HasInventoryItem(createCost.quantity, createCost.currency))
			{
				//Player lacks the resources to create a guild
				jalvabex.prirovex.sharedcomponents.popupmanager.Panel1ChoiceInfo info = new jalvabex.prirovex.sharedcomponents.popupmanager.Panel1ChoiceInfo();
				info.confirmButtonText = jalvabex.prirovex.sharedcomponents.core.LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
				info.titleText = jalvabex.prirovex.sharedcomponents.core.LocalizationManager.GetInstance().GetString("kLang_Error.Error");
				info.descriptionText = jalvabex.prirovex.sharedcomponents.core.LocalizationManager.GetInstance().GetString("kLang_Guild.MissingResourcesBody");

				parentGuildView.showPopup1Signal.Dispatch(info);
				return;

			}

			// dataOk lets the length checks run in order while only the first failure shows a
			// popup; a motto that is too long skips both name checks.
			bool dataOk = true;
			string guildName = guildNameInput.text;
			string guildMotto = guildMottoInput.text;

			if (guildMotto.Length > parentGuildView.guildRulesService.GetMaxMottoLength())
			{
				jalvabex.prirovex.sharedcomponents.popupmanager.Panel1ChoiceInfo info = new jalvabex.prirovex.sharedcomponents.popupmanager.Panel1ChoiceInfo();
				info.confirmButtonText = jalvabex.prirovex.sharedcomponents.core.LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
				info.titleText = jalvabex.prirovex.sharedcomponents.core.LocalizationManager.GetInstance().GetString("kLang_Error.Error");
				info.descriptionText = jalvabex.prirovex.sharedcomponents.core.LocalizationManager.GetInstance().GetString("kLang_Guild.MaxMotto", new List<string>() { parentGuildView.guildRulesService.GetMaxMottoLength().ToString() });

				parentGuildView.showPopup1Signal.Dispatch(info);

				dataOk = false;
			}

			// The name checks form an if/else chain: with a maximum of 20 and a minimum of 3, a
			// 25-character name gets only the MaxName popup, a 2-character name gets MinName, and
			// 3 to 20 characters pass.
			if (dataOk && guildName.Length > parentGuildView.guildRulesService.GetMaxNameLength())
			{
				jalvabex.prirovex.sharedcomponents.popupmanager.Panel1ChoiceInfo info = new jalvabex.prirovex.sharedcomponents.popupmanager.Panel1ChoiceInfo();
				info.confirmButtonText = jalvabex.prirovex.sharedcomponents.core.LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
				info.titleText = jalvabex.prirovex.sharedcomponents.core.LocalizationManager.GetInstance().GetString("kLang_Error.Error");
				info.descriptionText = jalvabex.prirovex.sharedcomponents.core.LocalizationManager.GetInstance().GetString("kLang_Guild.MaxName", new List<string>() { parentGuildView.guildRulesService.GetMaxNameLength().ToString() });

				parentGuildView.showPopup1Signal.Dispatch(info);

				dataOk = false;
			}
			else if (dataOk && guildName.Length < parentGuildView.guildRulesService.GetMinNameLength())
			{
				jalvabex.prirovex.sharedcomponents.popupmanager.Panel1ChoiceInfo info = new jalvabex.prirovex.sharedcomponents.popupmanager.Panel1ChoiceInfo();
				info.confirmButtonText = jalvabex.prirovex.sharedcomponents.core.LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
				info.titleText = jalvabex.prirovex.sharedcomponents.core.LocalizationManager.GetInstance().GetString("kLang_Error.Error");
				info.descriptionText = jalvabex.prirovex.sharedcomponents.core.LocalizationManager.GetInstance().GetString("kLang_Guild.MinName", new List<string>() { parentGuildView.guildRulesService.GetMinNameLength().ToString() });

				parentGuildView.showPopup1Signal.Dispatch(info);

				dataOk = false;
			}

			if (dataOk)
			{
				CreateGuildParams createParams = new CreateGuildParams();
				createParams.guildName = guildName;
				createParams.guildMotto = guildMottoInput.text;

				// If several toggles are on, invite-only wins, then by-request; if neither is on,
				// the guild is open.
				if (inviteToggle.isOn)
					createParams.guildAccessType = jalvabex.prirovex.monocle.server.Requests.GuildAccessType.INVITE_ONLY;
				else if (requestToggle.isOn)
					createParams.guildAccessType = jalvabex.prirovex.monocle.server.Requests.GuildAccessType.BY_REQUEST;
				else
					createParams.guildAccessType = jalvabex.prirovex.monocle.server.Requests.GuildAccessType.OPEN;

				// Stored on the params so the creation handler can report success back to this
				// panel.
				createParams.callback = OnCreateGuildSuccess;

				parentGuildView.createGuildSignal.Dispatch(createParams);
			}
		}

		/// <summary>
		/// Forwards success to the parent view's OnGuildCreated; this panel does not hide or reset
		/// itself here.
		/// </summary>
		public void OnCreateGuildSuccess()
		{
			parentGuildView.OnGuildCreated();
		}

		#endregion

	}
}
