/*
 * Edits which enemies appear in each wave of a mission. Show collects every card definition ID,
 * including non-playable ones, into a sorted option list shared by all wave rows. ResetWaveList
 * then builds one grouped-list row per wave and passes each row the wave's list object, which
 * OnWaveRemoved later uses to find the wave. Adding a wave clones the last enemy of the last wave.
 * Copying levels spreads the first enemy's levels to all enemies and rebuilds the rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle.tools
{
    public class CT_EditMissionEnemiesPanelOrg : MonoBehaviour
    {
        bool initialized = false;
        MissionDefinitionInfo currentMissionDefinitionInfo;

        [SerializeField]
        TextMeshProUGUI lootPanelLabel;

        [SerializeField]
        CT_GroupedListOrg groupedListOrgPrefab;

        [SerializeField]
        ScrollRect scrollView;
        [SerializeField]
        Transform contentParent;

        
        /// <summary>
        /// Card IDs offered to every wave row; Show clears and refills the list, and every row
        /// receives this same list.
        /// </summary>
        List<string> dropdownOptions = new List<string>();


        public void Show(CardDefinitionService cardDefinitionService, MissionDefinitionInfo mdi)
        {
            currentMissionDefinitionInfo = mdi;
            lootPanelLabel.text = "Enemies List: " + mdi.id + "(" + CampaignsService.GetLocKeyForMission(mdi) + ")";

            gameObject.SetActive(true);

            dropdownOptions.Clear();
            IList<CardDefinitionInfo> cards = cardDefinitionService.GetCardDefinitionsIncludingNonPlayable();
            foreach (var item in cards)
            {
                dropdownOptions.Add(item.cardDefinitionID);
            }
            // Sorts the IDs alphabetically for the dropdowns, regardless of the order the service
            // returns them in.
            dropdownOptions.Sort();

            ResetWaveList();
        }

        private void ResetWaveList()
        {
            // Destroy is deferred to the end of the frame, so indexing children by i stays valid
            // during the loop.
            for (int i = 0; i < contentParent.transform.childCount; i++)
            {
                Destroy(contentParent.transform.GetChild(i).gameObject);
            }

            // Lowered while rows are rebuilt; OnAnyValueChanged does nothing beyond this check.
            initialized = false;
            for (int i = 0; i < currentMissionDefinitionInfo.enemiesPerWave.Count; i++)
            {
                CT_GroupedListOrg newGroup = Instantiate(groupedListOrgPrefab, contentParent);
                newGroup.transform.localScale = Vector3.one;

                // A wave without a list gets an empty one, so the enemies added to it are kept.
                if (currentMissionDefinitionInfo.enemiesPerWave[i] == null)
                {
                    currentMissionDefinitionInfo.enemiesPerWave[i] = new List<MissionEnemyInfo>();
                }
                List<MissionEnemyInfo> waveEnemies = currentMissionDefinitionInfo.enemiesPerWave[i];

                // Wave labels are 1-based: the wave at index 0 is shown as "Wave 1".
                newGroup.PopulateForEnemies("Wave " + (i + 1), dropdownOptions, waveEnemies, OnWaveRemoved);
            }

            // A normalized vertical position of 1 is the top of the ScrollRect, so each rebuild
            // starts at the first wave.
            scrollView.verticalNormalizedPosition = 1;

            initialized = true;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void OnAnyValueChanged()
        {
            if (!initialized)
            {
                return;
            }
        }

        public void OnWaveRemoved(CT_GroupedListOrg waveRemoved)
        {
            // List.Remove matches the wave by reference, removing the first list that is the same
            // object the row was given.
            currentMissionDefinitionInfo.enemiesPerWave.Remove(waveRemoved.currentEnemyInfoList);
            Destroy(waveRemoved.gameObject);
        }

        public void OnCopyLevelsFromTopButton()
        {
            List<List<MissionEnemyInfo>> enemyInfoList = currentMissionDefinitionInfo.enemiesPerWave;
            if (enemyInfoList == null || enemyInfoList.Count == 0)
            {
                Debug.LogWarning("No enemy waves!");
                return;
            }
            // Enemy [0][0] is the source for every level copy, so both the first wave and its
            // first enemy must exist.
            if (enemyInfoList[0] == null || enemyInfoList[0].Count == 0)
            {
                Debug.LogWarning("No enemy to copy!");
                return;
            }
            MissionEnemyInfo enemyToCopy = enemyInfoList[0][0];

            // Every enemy, including the source itself, receives the same cardLevel and evoLevel;
            // for example, a first enemy at level 10, evo 2 makes every enemy in every wave 10/2.
            for (int i = 0; i < enemyInfoList.Count; i++)
            {
                for (int j = 0; j < enemyInfoList[i].Count; j++)
                {
                    enemyInfoList[i][j].cardLevel = enemyToCopy.cardLevel;
                    enemyInfoList[i][j].evoLevel = enemyToCopy.evoLevel;
                }
            }

            // Rebuilds every row so the fields show the copied levels.
            ResetWaveList();
        }

        public void OnAddWaveButton()
        {
            CT_GroupedListOrg newGroup = Instantiate(groupedListOrgPrefab, contentParent);
            newGroup.transform.localScale = Vector3.one;

            // Find out the latest enemy to clone
            MissionEnemyInfo enemyInfoToClone = null;
            if (currentMissionDefinitionInfo.enemiesPerWave.Count > 0)
            {
                List<MissionEnemyInfo> lastWaveInfo = currentMissionDefinitionInfo.enemiesPerWave[currentMissionDefinitionInfo.enemiesPerWave.Count - 1];
                if (lastWaveInfo != null
                    && lastWaveInfo.Count > 0)
                {
                    // The source is the last enemy of the last wave; it stays null when there are
                    // no waves or that wave is null or empty.
                    enemyInfoToClone = lastWaveInfo[lastWaveInfo.Count - 1];
                }
            }

            List<MissionEnemyInfo> waveEnemies = new List<MissionEnemyInfo>();
            // Each new wave starts with a single enemy built from that source, which may be null.
            MissionEnemyInfo newWatchedRule = new MissionEnemyInfo(enemyInfoToClone);
            waveEnemies.Add(newWatchedRule);

            currentMissionDefinitionInfo.enemiesPerWave.Add(waveEnemies);

            // childCount already includes the new row, so with three rows present the new one is
            // labelled "Wave 4".
            newGroup.PopulateForEnemies("Wave " + contentParent.transform.childCount, dropdownOptions, waveEnemies, OnWaveRemoved);

            // Invoke calls ScrollToBottom by name 0.1 seconds later, so renaming that method
            // requires changing this string too.
            Invoke("ScrollToBottom", 0.1f);
        }

        private void ScrollToBottom()
        {
            // A normalized vertical position of 0 is the bottom of the ScrollRect, where the new
            // row was added.
            scrollView.verticalNormalizedPosition = 0;
        }

        public void OnOKButton()
        {
            Hide();
        }
    }
}
