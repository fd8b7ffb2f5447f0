/*
 * Two-tab version of the same pattern: Initialize writes localized text to the daily and special
 * labels, and SelectDaily or SelectSpecial gives the chosen image selectedColor and the other
 * unselectedColor. Nothing records which tab is active.
 */
using jalvabex.prirovex.sharedcomponents.core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
    public class EventsTabPanelOrg : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text dailyButtonLabel;

        [SerializeField]
        private Image dailyButtonImage;

        [SerializeField]
        private TMP_Text specialButtonLabel;

        [SerializeField]
        private Image specialButtonImage;

        [SerializeField]
        private Color selectedColor;

        [SerializeField]
        private Color unselectedColor;

        public void Initialize()
        {
            dailyButtonLabel.text = LocalizationManager.GetInstance().GetString("kLang_Events.DailyEvents");
            specialButtonLabel.text = LocalizationManager.GetInstance().GetString("kLang_Events.SpecialEvents");
        }

        /// <summary>
        /// Each Select sets both images, so calling them in any order leaves only the last choice
        /// highlighted.
        /// </summary>
        public void SelectDaily()
        {
            dailyButtonImage.color = selectedColor;
            specialButtonImage.color = unselectedColor;
        }

        public void SelectSpecial()
        {
            specialButtonImage.color = selectedColor;
            dailyButtonImage.color = unselectedColor;
        }
    }
}
