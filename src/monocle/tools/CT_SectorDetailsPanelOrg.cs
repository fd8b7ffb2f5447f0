/*
 * Edits one sector: its id, required player level, borrow reward, first cost option and borrowable
 * cards. Populate loads the model into the controls and locks the economy fields for campaign ids
 * "c1" and "c2". OnAnyValueChanged parses the fields back, clears or edits the first cost option
 * and, on a rename, repoints the missions found under the old sector id. It then asks the parent
 * view to refresh its sector dropdown. Borrowable heroes are picked through a selector on the
 * parent view, which calls back OnHeroesSelectedForBorrow.
 */
using System.Collections.Generic;
using jalvabex.prirovex.monocle.server.Requests;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle.tools
{
	public class CT_SectorDetailsPanelOrg : MonoBehaviour
	{
		[SerializeField] private Text countLabel;
		[SerializeField] private TMP_InputField nameInputField;
		[SerializeField] private TMP_InputField idInputField;
		[SerializeField] private TMP_InputField levelRequirementInputField;
		[SerializeField] private Dropdown costDropdown;
		[SerializeField] private TMP_InputField costInputField;
		[SerializeField] private TMP_InputField borrowRewardInputField;
		private string campaignID;
		/// <summary>
		/// The id before the current edit; it is used to find the missions that still reference the
		/// old sector id.
		/// </summary>
		private string prevID = string.Empty;
		private CT_EditCampaignView parentEditCampaignView;
		private SectorDefinitionInfo currentSector;
		private bool initialized;

		public void Populate(CT_EditCampaignView parentView, SectorDefinitionInfo sdi, List<SectorDefinitionInfo> sectorsList)
		{
			parentEditCampaignView = parentView;
			initialized = false;
			currentSector = sdi;
			nameInputField.text = jalvabex.prirovex.sharedcomponents.core.LocalizationManager.GetInstance().GetString(CampaignsService.GetLocKeyForSector(currentSector));
			idInputField.text = currentSector.id;
			levelRequirementInputField.text = currentSector.requiredPlayerLevel.ToString();
			prevID = currentSector.id;
			campaignID = currentSector.campaignID;

			CostOptionInfo firstCostOption = null;
			if (sdi.cost != null && sdi.cost.Count > 0)
			{
				firstCostOption = sdi.cost[0];
			}
			List<string> costList = new List<string>();
			// A cost whose currency is neither "None" nor "Energy" matches no option, so the
			// dropdown stays at 0 ("None").
			costList.Add("None");
			costList.Add("Energy");
			costDropdown.ClearOptions();
			costDropdown.AddOptions(costList);
			
			costDropdown.value = 0;
			if (firstCostOption != null)
			{
				for (int i = 0; i < costList.Count; i++)
				{
					if (costList[i].Equals(firstCostOption.currency))
					{
						costDropdown.value = i;
					}
				}

				costInputField.text = firstCostOption.quantity.ToString();
				// The quantity field is editable only when a cost exists; the c1/c2 branch below
				// can still lock it.
				costInputField.interactable = true;
			}
			else
			{
				costInputField.text = "0";
				costInputField.interactable = false;
			}

			// Assumes borrowableCards is not null.
			countLabel.text = "Current Count:" + currentSector.borrowableCards.Count;
			borrowRewardInputField.text = currentSector.baseBorrowRewardQuantity.ToString();

			// For these two campaign ids, the level, cost and borrow reward are shown but cannot
			// be edited.
			if (campaignID.Equals("c1") || campaignID.Equals("c2"))
			{
				levelRequirementInputField.interactable = false;
				costDropdown.interactable = false;
				costInputField.interactable = false;
				borrowRewardInputField.interactable = false;
			}
			else
			{
				levelRequirementInputField.interactable = true;
				borrowRewardInputField.interactable = true;
				// The cost quantity field keeps the interactable state set from the cost option
				// above.
				costDropdown.interactable = true;
			}
			
			initialized = true;
		}

		public void OnAnyValueChanged()
		{
			if (!initialized)
			{
				return;
			}
			currentSector.id = idInputField.text;
			// int.Parse throws on empty or non-numeric text, so neither the cost nor the rename
			// propagation runs for that edit.
			currentSector.requiredPlayerLevel = int.Parse(levelRequirementInputField.text);
			currentSector.baseBorrowRewardQuantity = int.Parse(borrowRewardInputField.text);

			if (costDropdown.options[costDropdown.value].text.Equals("None"))
			{
				// Choosing "None" replaces the list with an empty one, dropping every cost option,
				// and resets the quantity display to "0".
				currentSector.cost = new List<CostOptionInfo>();
				costInputField.interactable = false;
				costInputField.text = "0";
			}
			else
			{
				// A sector with no cost option gets a fresh one, which the next lines then fill
				// in.
				if (currentSector.cost.Count <= 0)
				{
					currentSector.cost.Add(new CostOptionInfo());
				}

				// only the first cost option is edited
				CostOptionInfo firstCost = currentSector.cost[0];
				firstCost.currency = costDropdown.options[costDropdown.value].text;
				firstCost.quantity = int.Parse(costInputField.text);
				costInputField.interactable = true;
			}

			if (!prevID.Equals(currentSector.id))
			{
				// update all missions to point to us
				List<MissionDefinitionInfo> relatedMissions = new List<MissionDefinitionInfo>(parentEditCampaignView.campaignsService.GetMissions(prevID));
				for (int i = 0; i < relatedMissions.Count; i++)
				{
					MissionDefinitionInfo mission = relatedMissions[i];
					mission.sectorID = currentSector.id;
				}
			}
			
			prevID = currentSector.id;
			parentEditCampaignView.PopulateSectorDropdown();
		}

		public void OnSetBorrowableHeroesButton()
		{
			parentEditCampaignView.ShowBorrowHeroSelector(currentSector.borrowableCards, OnHeroesSelectedForBorrow);
		}

		public void OnHeroesSelectedForBorrow(List<string> selectedHeroes)
		{
			countLabel.text = "Current Count:" + selectedHeroes.Count;
			// Stores a copy, so later changes to the selector's list do not alter the sector.
			currentSector.borrowableCards = new List<string>(selectedHeroes);
		}
	}
}
