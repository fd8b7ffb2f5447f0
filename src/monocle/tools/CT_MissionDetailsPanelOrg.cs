/*
 * Edits one mission's id, set piece and first prerequisite. Populate loads the model into the
 * controls and builds the prerequisite dropdown from the other missions, labelled "id (name)",
 * with "None" at index 0. OnAnyValueChanged writes the controls back; if the id changed, it
 * rewrites every mission's prerequisite that named the old id, then has the parent view rebuild
 * its mission dropdown. prevID records the last applied id so that a rename can be propagated. The
 * edit buttons pass this mission to the parent view.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle.tools
{
	public class CT_MissionDetailsPanelOrg : MonoBehaviour
	{
		[SerializeField] private TMP_InputField nameInputField;
		[SerializeField] private TMP_InputField idInputField;
		[SerializeField] private Dropdown prereqDropdown;
		[SerializeField] private Dropdown setNameDropdown;
		private string sectorID;
		/// <summary>
		/// The id as of the last Populate or applied edit; comparing it with the new id detects a
		/// rename.
		/// </summary>
		private string prevID = string.Empty;
		private CT_EditCampaignView parentCampaignToolMainView;
		private MissionDefinitionInfo currentMission;
		private bool initialized;
	
		public void Populate(CT_EditCampaignView parentView, MissionDefinitionInfo mdi, List<MissionDefinitionInfo> missionsList)
		{
			parentCampaignToolMainView = parentView;
			initialized = false;
			currentMission = mdi;
			nameInputField.text = jalvabex.prirovex.sharedcomponents.core.LocalizationManager.GetInstance().GetString(CampaignsService.GetLocKeyForMission(currentMission));
			idInputField.text = currentMission.id;
			sectorID = currentMission.sectorID;
			prevID = currentMission.id;

			prereqDropdown.ClearOptions();
			int startingValue = 0;
			string firstPrereq = string.Empty;
			if (mdi.prerequisites != null && mdi.prerequisites.Count > 0)
			{
				firstPrereq = mdi.prerequisites[0];
			}
			List<string> prereqList = new List<string>();
			// "None" sits at index 0, so startingValue 0 means no prerequisite is selected.
			prereqList.Add("None");
			for (int i = 0; i < missionsList.Count; i++)
			{
				// A mission is left out of its own prerequisite options.
				if (!missionsList[i].id.Equals(mdi.id))
				{
					prereqList.Add(missionsList[i].id + " (" + jalvabex.prirovex.sharedcomponents.core.LocalizationManager.GetInstance().GetString(CampaignsService.GetLocKeyForMission(missionsList[i])) + ")");
					// Options are "id (name)"; the stored prerequisite is matched against the ID
					// exactly.
					if (firstPrereq.Equals(missionsList[i].id))
					{
						// Example: options "None", "m1 (...)", "m3 (...)" with prerequisite m3
						// give Count-1 = 2.
						startingValue = prereqList.Count - 1;
					}
				}
			}

			setNameDropdown.ClearOptions();
			List<string> setNameList = parentCampaignToolMainView.setRulesService.GetSetNames();
			setNameDropdown.AddOptions(setNameList);
			for (int i = 0 ; i < setNameList.Count ; i ++)
			{
				// There is no break, so if names repeat, the last matching index wins.
				if (mdi.missionSetPiece.Equals(setNameList[i]))
				{
					setNameDropdown.value = i;
				}
			}

			// startingValue stays 0 when the stored prerequisite is not among the other missions.
			if (!string.IsNullOrEmpty(firstPrereq) && startingValue == 0)
			{
				Debug.LogError("Failed to find mission prereq:" + firstPrereq + " for mission:" + mdi.id);
			}

			prereqDropdown.AddOptions(prereqList);
			prereqDropdown.value = startingValue;
			initialized = true;
		}

		public void OnAnyValueChanged()
		{
			if (!initialized)
			{
				return;
			}

			currentMission.id = idInputField.text;
			currentMission.sectorID = sectorID;
			currentMission.missionSetPiece = setNameDropdown.options[setNameDropdown.value].text;
			if (currentMission.prerequisites == null)
			{
				currentMission.prerequisites = new List<string>();
			}
			// Only one prerequisite is kept; any further entries in the list are dropped on every
			// edit.
			currentMission.prerequisites.Clear();
			if (prereqDropdown.value > 0)
			{
				string prereq = prereqDropdown.options[prereqDropdown.value].text;
				// Recovers the id from the label by cutting at the first space, so "m2 (Forest)"
				// becomes "m2"; this relies on ids containing no space.
				prereq = prereq.Substring(0, prereq.IndexOf(" "));
				currentMission.prerequisites.Add(prereq);
			}

			// Example: renaming m2 to m2b removes "m2" from every mission that listed it and
			// appends "m2b" at the end of that list.
			if (!prevID.Equals(currentMission.id))
			{
				List<MissionDefinitionInfo> allMissions = parentCampaignToolMainView.campaignsService.campaignsModel.missions;
				for (int i = 0 ; i < allMissions.Count ; i ++)
				{
					MissionDefinitionInfo itr = allMissions[i];
					if (itr.prerequisites != null && itr.prerequisites.Contains(prevID))
					{
						itr.prerequisites.Remove(prevID);
						itr.prerequisites.Add(currentMission.id);
					}
				}
			}

			// Updated after propagation, so the next rename starts from the id that is now stored
			// everywhere.
			prevID = currentMission.id;
			// update the label
			parentCampaignToolMainView.PopulateMissionDropdown();
		}

		public void OnEditMissionRequirements()
		{
			parentCampaignToolMainView.ShowEditMissionRequirements(currentMission);
		}

		public void OnEditMissionEnemies()
		{
			parentCampaignToolMainView.ShowEditMissionEnemies(currentMission);
		}

		public void OnEditMissionLoot()
		{
			parentCampaignToolMainView.ShowEditMissionLoot(currentMission);
		}
	}
}
