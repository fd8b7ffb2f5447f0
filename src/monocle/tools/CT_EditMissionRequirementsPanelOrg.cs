/*
 * Edits a mission's entry requirements: up to four required tags, chosen with four dropdowns, plus
 * a minimum level, evo and character count. Show fills each dropdown with "None" followed by every
 * tag from the tag service. It selects the stored tag for each position and copies the numbers
 * into the input fields. OnAnyValueChanged rebuilds the tag list from the dropdowns and parses the
 * numbers back into the mission.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


namespace jalvabex.prirovex.monocle.tools
{
    public class CT_EditMissionRequirementsPanelOrg : MonoBehaviour
    {
        [SerializeField]
        Dropdown requirementsDropdown1;
        [SerializeField]
        Dropdown requirementsDropdown2;
        [SerializeField]
        Dropdown requirementsDropdown3;
        [SerializeField]
        Dropdown requirementsDropdown4;

        [SerializeField]
        TMP_InputField minLevelInput;
        [SerializeField]
        TMP_InputField minEvoInput;
        [SerializeField]
        TMP_InputField minCharacters;

        /// <summary>
        /// Lowered during Show so OnAnyValueChanged ignores the changes caused while the dropdowns
        /// are cleared, refilled and set.
        /// </summary>
        bool initialized = false;

        MissionDefinitionInfo missionDefinitionInfo;

        public void Show(MissionDefinitionInfo mdi, TagRulesService trs)
        {
            missionDefinitionInfo = mdi;

            gameObject.SetActive(true);
            initialized = false;

            // Options are cleared first so reopening the panel does not stack duplicate tags.
            requirementsDropdown1.ClearOptions();
            requirementsDropdown2.ClearOptions();
            requirementsDropdown3.ClearOptions();
            requirementsDropdown4.ClearOptions();

            List<string> dropdownOptions = new List<string>();
            // "None" sits at index 0, and OnAnyValueChanged treats value 0 as no tag.
            dropdownOptions.Add("None");
            dropdownOptions.AddRange(trs.GetAllTagsList());

            requirementsDropdown1.AddOptions(dropdownOptions);
            requirementsDropdown2.AddOptions(dropdownOptions);
            requirementsDropdown3.AddOptions(dropdownOptions);
            requirementsDropdown4.AddOptions(dropdownOptions);

            // Every dropdown defaults to None; a stored tag that matches no option leaves its
            // dropdown on None.
            requirementsDropdown1.value = 0;
            requirementsDropdown2.value = 0;
            requirementsDropdown3.value = 0;
            requirementsDropdown4.value = 0;

            if (mdi.requiredTags != null)
            {
                // Find the matching option index for each dropdown
                if (mdi.requiredTags.Count > 0)
                {
                    for (int i = 0; i < requirementsDropdown1.options.Count; i++)
                    {
                        // Matching uses string.Equals, an exact, case-sensitive comparison with
                        // the option text.
                        if (mdi.requiredTags[0].Equals(requirementsDropdown1.options[i].text))
                        {
                            requirementsDropdown1.value = i;
                            break;
                        }
                    }
                }

                if (mdi.requiredTags.Count > 1)
                {
                    for (int i = 0; i < requirementsDropdown2.options.Count; i++)
                    {
                        if (mdi.requiredTags[1].Equals(requirementsDropdown2.options[i].text))
                        {
                            requirementsDropdown2.value = i;
                            break;
                        }
                    }
                }

                if (mdi.requiredTags.Count > 2)
                {
                    for (int i = 0; i < requirementsDropdown3.options.Count; i++)
                    {
                        if (mdi.requiredTags[2].Equals(requirementsDropdown3.options[i].text))
                        {
                            requirementsDropdown3.value = i;
                            break;
                        }
                    }
                }

                if (mdi.requiredTags.Count > 3)
                {
                    for (int i = 0; i < requirementsDropdown4.options.Count; i++)
                    {
                        if (mdi.requiredTags[3].Equals(requirementsDropdown4.options[i].text))
                        {
                            requirementsDropdown4.value = i;
                            break;
                        }
                    }
                }
            }

            // The three minimums are shown as plain integer text, the form int.Parse reads back in
            // OnAnyValueChanged.
            minLevelInput.text = mdi.minLevel.ToString();
            minEvoInput.text = mdi.minEvo.ToString();
            minCharacters.text = mdi.minCharacters.ToString();

            initialized = true;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void OnOKButton()
        {
            Hide();
        }

        public void OnAnyValueChanged()
        {
            if (initialized)
            {
                // Any non-None dropdown produces a new tag list; when all four are None,
                // requiredTags is stored as null instead of an empty list.
                if (requirementsDropdown1.value > 0 || requirementsDropdown2.value > 0 || requirementsDropdown3.value > 0 || requirementsDropdown4.value > 0)
                {
                    missionDefinitionInfo.requiredTags = new List<string>();
                    // Tags are appended in dropdown order with None skipped, so dropdown 1 on None
                    // and dropdown 2 on "X" store ["X"], and the next Show places "X" in dropdown
                    // 1.
                    if (requirementsDropdown1.value > 0)
                    missionDefinitionInfo.requiredTags.Add(requirementsDropdown1.options[requirementsDropdown1.value].text);
              
                    if (requirementsDropdown2.value > 0)
                    missionDefinitionInfo.requiredTags.Add(requirementsDropdown2.options[requirementsDropdown2.value].text);
              
                    if (requirementsDropdown3.value > 0)
                     missionDefinitionInfo.requiredTags.Add(requirementsDropdown3.options[requirementsDropdown3.value].text);
                 
                    if (requirementsDropdown4.value > 0)
                    missionDefinitionInfo.requiredTags.Add(requirementsDropdown4.options[requirementsDropdown4.value].text);
                }
                else {
                    missionDefinitionInfo.requiredTags = null;
                }

                // int.Parse throws FormatException on empty or non-numeric text; the tags above
                // are already written when that happens.
                missionDefinitionInfo.minLevel = int.Parse(minLevelInput.text);
                missionDefinitionInfo.minEvo = int.Parse(minEvoInput.text);
                missionDefinitionInfo.minCharacters = int.Parse(minCharacters.text);
            }
        }
    }
}
