/*
 * Builds the player's action panel for the active card. Show stores the card and the assets
 * service and filters the card's skills down to manual ones. It then lays out three button groups:
 * manual skills with lock and cooldown state, unique skills, and a leader skill shown only for the
 * party leader. The filtered list lets GetSkillFromIndex map a button index back to its skill. The
 * stored assets service is reused when the skill tooltip is populated, so Show must run before
 * ShowTooltip.
 */
using jalvabex.prirovex.monocle.combat;
using System.Collections.Generic;
using jalvabex.prirovex.sharedcomponents.core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
    public class PlayerActionPanelOrg : MonoBehaviour
    {
        public Button[] manualActionButtons;
        public Image[] manualActionButtonLockIcons;
        public TextMeshProUGUI[] manualActionButtonTexts;

        [Space]
        public Button[] uniqueActionButtons;
        public TextMeshProUGUI[] uniqueActionButtonTexts;

        [Space]
        public Button leaderActionButton;
        public TextMeshProUGUI leaderActionButtonText;

        [Space]
        public GameObject playerActionTooltip;
        public SkillLevelInfoOrg skillLevelInfoOrg;

        public Material greyscaleMaterial;

		private bool isActive;
	    private CombatCardState activeCombatCardState;
		private MonocleAssetsManagementService assetsMgtService;

        /// <summary>
        /// Rebuilt on each Show. Entry i belongs to manualActionButtons[i].
        /// </summary>
        private List<Skill> manualSkillsList = new List<Skill>();

        public bool IsActive()
        {
            return isActive;
        }

        public CombatCardState GetActiveCombatCardState()
        {
            return activeCombatCardState;
        }

        public Skill GetSkillFromIndex(int index)
        {
            // Out-of-range indexes, negatives included, return null instead of throwing.
            if (index >= 0 && index < manualSkillsList.Count)
            {
                return manualSkillsList[index];
            }

            return null;
        }

        public Button GetSkillButton(int index)
        {
            return manualActionButtons[index];
        }
		public void Show(CombatCardState activeCard, MonocleAssetsManagementService ams)
		{
            assetsMgtService = ams;

            gameObject.SetActive(true);                 // ensure it is active

            playerActionTooltip.SetActive(false);       // ensure tooltip isn't active

			activeCombatCardState = activeCard;
            // Clearing first keeps skills from a previously shown card out of the list.
            manualSkillsList.Clear();
            foreach(Skill skill in activeCombatCardState.GetWholeSkillsList())
            {
                if (skill.IsManualType())
                {
                    manualSkillsList.Add(skill);
                }
            }
            Skill leaderSkill = activeCombatCardState.GetLeaderSkill();
           
            List<UniqueSkill> uniqueSkills = activeCombatCardState.GetUniqueSkills();

            // The button array drives this loop: skills beyond the button count are not shown, and
            // buttons with no skill are hidden. The lock icon and text arrays use the same index,
            // so they need at least as many entries as manualActionButtons.
            for(int i = 0; i < manualActionButtons.Length; i++)
            {
                if (manualSkillsList.Count > i)
                {
                    Skill skill = manualSkillsList[i];
                    if (skill.IsSkillUnlocked())
                    {
                        manualActionButtons[i].gameObject.SetActive(true);
                        manualActionButtons[i].image.sprite = assetsMgtService.GetIcon(skill.GetSkillDefinitionInfo().skillIconName);
                        // The lock icon is turned off only for unlocked skills. A locked skill
                        // hides its whole button instead.
                        manualActionButtonLockIcons[i].enabled = false;
                        int cooldown = activeCombatCardState.GetCooldownTime(skill);
                        // A skill still cooling down shows the remaining count, so a cooldown of 2
                        // prints "2". It is also made non-clickable and greyed with
                        // greyscaleMaterial. At 0 the text is cleared and the Image gets back its
                        // default material.
                        if (cooldown > 0)
                        {
                            manualActionButtonTexts[i].text = cooldown.ToString();
                            manualActionButtons[i].interactable = false;
                            manualActionButtons[i].GetComponent<Image>().material = greyscaleMaterial;
                        }
                        else
                        {
                            manualActionButtonTexts[i].text = string.Empty;
                            manualActionButtons[i].interactable = true;
                            manualActionButtons[i].GetComponent<Image>().material = manualActionButtons[i].GetComponent<Image>().defaultMaterial;
                        }
                    }
                    else
                    {
                        manualActionButtonTexts[i].text = string.Empty;
                        manualActionButtons[i].gameObject.SetActive(false);
                    }
                    
                }
                else
                {
                    manualActionButtonTexts[i].text = string.Empty;
                    manualActionButtons[i].gameObject.SetActive(false);
                }
               
            }

            for(int i = 0; i < uniqueActionButtons.Length; i++)
            {
                Button button = uniqueActionButtons[i];

                // A unique button shows only when a skill exists at that index and is unlocked.
                // Its label is the localized skill name, not a cooldown. Texts of hidden unique
                // buttons are left as they were.
                if (i < uniqueSkills.Count && uniqueSkills[i].IsSkillUnlocked())
                {
                    button.gameObject.SetActive(true);
                    
                    button.image.sprite = assetsMgtService.GetIcon(uniqueSkills[i].GetSkillDefinitionInfo().skillIconName);
                    uniqueActionButtonTexts[i].text = LocalizationManager.GetInstance().GetString(uniqueSkills[i].GetSkillDefinitionInfo().GetLocKeyForSkillName());
                }
                else
                {
                    button.gameObject.SetActive(false);
                }

            }

            // The leader button needs both a party-leader card and a non-null leader skill.
            if (activeCombatCardState.IsPartyLeader() && leaderSkill != null)
            {
                leaderActionButton.gameObject.SetActive(true);
                leaderActionButton.image.sprite = assetsMgtService.GetIcon(leaderSkill.GetSkillDefinitionInfo().skillIconName);
                leaderActionButtonText.text = LocalizationManager.GetInstance().GetString(leaderSkill.GetSkillDefinitionInfo().GetLocKeyForSkillName());
            }
            else
            {
                leaderActionButton.gameObject.SetActive(false);
            }

            isActive = true;
        }

        public void Hide()
        {
            // Hiding keeps the stored card and skill list; only the next Show replaces them.
            gameObject.SetActive(false);
            
            isActive = false;
        }

        // show on mouse over
        public void ShowTooltip(Skill skill)
        {
            // Does nothing if the tooltip object or the skill is missing. The visible content
            // comes from skillLevelInfoOrg.Populate, which uses the assets service stored by Show.
            if (playerActionTooltip != null && skill != null)
            {
                // Prepare text data
                playerActionTooltip.SetActive(true);
                List<SkillAction> confirmedSkillActionList = skill.GetSkillActionsList();      // this is not valid if - eg the skill is the wrong level to be uncovered
                // Normally just 1, but on occasion 2 e.g. buff(AddQ) then attack (Q1-Q3)
                string description = string.Empty;
                if (skill.IsSkillUnlocked() == false)
                {
                    description += "\n\n" + LocalizationManager.GetInstance().GetString("kLang_CardDetails.Locked");
                }
                else
                {
                    description += "\n" + LocalizationManager.GetInstance().GetString("kLang_CardDetails.SkillLevel", skill.GetSkillLevel().ToString());
                    foreach (SkillAction confirmedSkillAction in confirmedSkillActionList)
                    {
                        description += "\n" + confirmedSkillAction.GetSkillActionsString();
                    }
                }

                // Show the tooltip
                skillLevelInfoOrg.Populate( assetsMgtService, skill, true, true );
            }
            
        }

        public void HideTooltip()
        {
            // Only the tooltip object is turned off; the panel itself stays shown.
            playerActionTooltip.SetActive(false);
        }

    }
}
