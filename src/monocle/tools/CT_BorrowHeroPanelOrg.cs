/*
 * Lets the user choose a subset of card definition IDs from a toggle list with one entry per card
 * the card service returns. Show destroys the previous toggles, creates one from the prefab per
 * card, checks those whose ID is in the given list, and records each toggle by ID. Every toggle
 * change rebuilds the selection from that map. The OK button hides the panel and passes the
 * selection to the callback given to Show.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle.tools
{
    public class CT_BorrowHeroPanelOrg : MonoBehaviour
    {
        [SerializeField]
        Transform selectPanelParent;
        [SerializeField]
        GameObject selectPanelTogglePrefab;

        /// <summary>
        /// Set by Show and called only from OnOkButton, so Show must run first.
        /// </summary>
        Action<List<string>> finishedCallback;

        List<string> currentSelectionList = new List<string>();
        /// <summary>
        /// Maps each card ID to its toggle; the selection list is always rebuilt from this map,
        /// never edited directly.
        /// </summary>
        Dictionary<string, Toggle> statusDict = new Dictionary<string, Toggle>();

        public void Show(CardDefinitionService cardDefinitionService, List<string> currentList, Action<List<string>> callback)
        {
            finishedCallback = callback;
            gameObject.SetActive(true);

            // Destroy only takes effect at the end of the frame, so childCount and the child
            // indices stay stable while this loop runs.
            for (int i = 0; i < selectPanelParent.transform.childCount; i++)
            {
                Destroy(selectPanelParent.transform.GetChild(i).gameObject);
            }

            statusDict.Clear();
            System.Collections.ObjectModel.ReadOnlyCollection<CardDefinitionInfo> readOnlyList = cardDefinitionService.GetCardDefinitions();
            for (int i = 0; i < readOnlyList.Count; i++)
            {
                GameObject panel = Instantiate(selectPanelTogglePrefab, selectPanelParent);
                // Resets the scale so the new row appears at its prefab size under the parent.
                panel.transform.localScale = Vector3.one;

                Text label = panel.GetComponentInChildren<Text>();
                label.text = readOnlyList[i].cardDefinitionID;

                Toggle toggle = panel.GetComponentInChildren<Toggle>();
                // isOn is assigned before the listener is added, so this initial state does not
                // reach OnToggleValueChanged.
                toggle.isOn = currentList.Contains(readOnlyList[i].cardDefinitionID);
                toggle.onValueChanged.AddListener(OnToggleValueChanged);

                // Dictionary.Add throws ArgumentException on a duplicate key, so two cards sharing
                // an ID stop Show here.
                statusDict.Add(readOnlyList[i].cardDefinitionID, toggle);
            }

            // Builds the starting selection from the pre-checked toggles, since setting isOn above
            // raised no rebuild.
            RebuildSelectionList();
        }

        public void OnToggleValueChanged(bool value)
        {
            RebuildSelectionList();
        }

        private void RebuildSelectionList()
        {
            currentSelectionList.Clear();
            foreach (var item in statusDict)
            {
                if (item.Value.isOn)
                {
                    currentSelectionList.Add(item.Key);
                }
            }
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void OnOkButton()
        {
            Hide();
            // The callback receives the panel's own list object, which the next rebuild clears and
            // refills.
            finishedCallback(currentSelectionList);
        }
    }
}
