/*
 * Sets up one character slot for a campaign walk. The dropdown lists "None" plus every card
 * definition ID and preselects the initial inventory card that player rules give for this slot. A
 * choice saved in PlayerPrefs overrides that preselection. The getters return the current picks
 * and save them under keys that include the slot index, so each slot remembers its own choice
 * across sessions.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle.tools
{
	public class CT_WalkingCharacterOrg : MonoBehaviour
	{
		[SerializeField] private Dropdown characterDropdown;
		[SerializeField] private InputField levelToUseInput;
		private int characterOrgIndex;
	
		public void Initialize(CT_WalkCampaignView parentView, int index)
		{
			characterOrgIndex = index;
			List<string> nameList = new List<string>();
			nameList.Add("None");

			ReadOnlyCollection<CardDefinitionInfo> readOnlyCardDef = parentView.cardDefinitionService.GetCardDefinitions();
			for (int i = 0; i < readOnlyCardDef.Count; i++)
			{
				CardDefinitionInfo def = readOnlyCardDef[i];
				nameList.Add(def.cardDefinitionID);
			}

			characterDropdown.ClearOptions();
			characterDropdown.AddOptions(nameList);
			for (int i = 0; i < readOnlyCardDef.Count; i++)
			{
				CardDefinitionInfo def = readOnlyCardDef[i];
				string initialCard = parentView.playerRulesService.GetInitialInventoryCard(index);
				if (!string.IsNullOrEmpty(initialCard) && initialCard.Equals(def.cardDefinitionID))
				{
					// The +1 skips "None" at index 0; for example, the second definition (i = 1)
					// is option 2.
					characterDropdown.value = i + 1;
				}
			}

			if (PlayerPrefs.HasKey(GetCharacterDropdownKey()))
			{
				// The saved value is an option index, not a card ID, so it points at a different
				// card if the definition list has changed since it was saved.
				characterDropdown.value = PlayerPrefs.GetInt(GetCharacterDropdownKey());
			}

			levelToUseInput.text = "1";

			if (PlayerPrefs.HasKey(GetLevelToUseKey()))
			{
				levelToUseInput.text = PlayerPrefs.GetInt(GetLevelToUseKey()).ToString();
			}
		}

		private string GetCharacterDropdownKey()
		{
			return "COMBATWALKER_CHARACTERTOUSE_" + characterOrgIndex;
		}

		private string GetLevelToUseKey()
		{
			return "COMBATWALKER_LEVELTOUSE_" + characterOrgIndex;
		}

		public string GetSelectedCharacter()
		{
			// Picking "None" returns an empty string and saves nothing, so an earlier saved pick
			// is still restored next time.
			if (characterDropdown.value > 0)
			{
				PlayerPrefs.SetInt(GetCharacterDropdownKey(), characterDropdown.value);
				return characterDropdown.options[characterDropdown.value].text;
			}
			return string.Empty;
		}

		public int GetSelectedCharacterLevel()
		{
			// int.Parse throws on non-numeric text before anything is saved.
			PlayerPrefs.SetInt(GetLevelToUseKey(), int.Parse(levelToUseInput.text));
			return int.Parse(levelToUseInput.text);
		}
	}
}
