/*
 * Shows a mission's earned stars as on or off sprites. Initialize stores the parent view and the
 * mission definition, which UpdateStars reads, and then draws the stars at once. Later calls
 * redraw them from the player's mission record.
 */
using UnityEngine;

using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
    public class CampaignMissionModelOrg : MonoBehaviour
    {
        public Sprite starOnSprite;
        public Sprite starOffSprite;

        public SpriteRenderer[] stars;

        private Campaign3DView myCampaign3DView;
        private MissionDefinitionInfo myMissionDefinitionInfo;

        public void Initialize(Campaign3DView parentView, MissionDefinitionInfo missionDefinitionInfo)
        {
            myCampaign3DView = parentView;
            myMissionDefinitionInfo = missionDefinitionInfo;
            UpdateStars();
        }

        public void UpdateStars()
        {
            MissionStateInfo myMissionInfo = myCampaign3DView.playerService.GetMission(myMissionDefinitionInfo.id);

            for (int starID = 0; starID < stars.Length; starID++)
            {
                // A mission the player has no record of shows every star off. With 2 stars earned
                // and 3 renderers, indices 0 and 1 turn on and index 2 stays off.
                if (myMissionInfo != null && starID < myMissionInfo.stars)
                {
                    stars[starID].sprite = starOnSprite;
                }
                else
                {
                    stars[starID].sprite = starOffSprite;
                }
            }
        }
    }

}
