/*
 * One mission row for a player. Populate shows the mission ID, the localized name and the star
 * count and stores the context action. Clicking the row hands that action to the shared context
 * panel along with a force-win prompt.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle.tools.admin
{
    public class AT_MissionEntryOrg : MonoBehaviour
    {
        [SerializeField] private TMP_Text idText;
        [SerializeField] private TMP_Text nameText;
        [SerializeField] private AT_ContextActionDetailOrg contextDetail;
        [SerializeField] private Image[] stars = new Image[3];

        public MissionStateInfo info;
        private Action contextAction;

        public void OnClick()
        {
            this.contextDetail.Populate($"Force mission win at no cost?\nPlayer Will get full rewards!", "Force 3 Star", this.contextAction);
        }

        public void Populate(MissionStateInfo state, string localizedName, Action contextAction)
        {
            info = state;
            this.gameObject.SetActive(true);
            idText.SetText(info.missionDefID);
            nameText.SetText(localizedName);
            UpdateStars(state.stars);
            this.contextAction = contextAction;
        }

        public void UpdateStars(int num)
        {
            foreach (Image star in stars)
            {
                star.enabled = false;
            }

            // All stars are hidden first and then the first num are shown, so 2 enables indices 0
            // and 1, and 0 or less leaves every star hidden.
            for (int i = 0; i < num; ++i)
            {
                stars[i].enabled = true;
            }
        }
    }
}
