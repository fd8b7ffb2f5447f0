/*
 * Colours a three-tab button strip. Initialize fills the three labels from LocalizationManager by
 * key. Each Select method sets one button image to selectedColor and the other two to
 * unselectedColor, so after any Select call only that one is tinted as selected, provided the two
 * colours differ. No current tab is stored, and until the first Select the images keep whatever
 * colour they were given in the scene.
 */
using jalvabex.prirovex.sharedcomponents.core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
    public class EventMissionsTabPanelOrg : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text detailsButtonLabel;

        [SerializeField]
        private Image detailsButton;

        [SerializeField]
        private TMP_Text rewardsButtonLabel;

        [SerializeField]
        private Image rewardsButton;

        [SerializeField]
        private TMP_Text requiredButtonLabel;

        [SerializeField]
        private Image requiredButton;

        [SerializeField]
        private Color selectedColor;

        [SerializeField]
        private Color unselectedColor;

        /// <summary>
        /// Needs all three serialized labels assigned before it runs; it only sets text and changes
        /// no colours.
        /// </summary>
        public void Initialize()
        {
            detailsButtonLabel.text = LocalizationManager.GetInstance().GetString("kLang_Events.Details");
            rewardsButtonLabel.text = LocalizationManager.GetInstance().GetString("kLang_Events.PossibleRewards");
            requiredButtonLabel.text = LocalizationManager.GetInstance().GetString("kLang_Events.RequiredUnits");
        }

        public void SelectDetails()
        {
            detailsButton.color = selectedColor;
            rewardsButton.color = unselectedColor;
            requiredButton.color = unselectedColor;
        }

        public void SelectRewards()
        {
            detailsButton.color = unselectedColor;
            rewardsButton.color = selectedColor;
            requiredButton.color = unselectedColor;
        }

        public void SelectRequired()
        {
            detailsButton.color = unselectedColor;
            rewardsButton.color = unselectedColor;
            requiredButton.color = selectedColor;
        }
    }
}
