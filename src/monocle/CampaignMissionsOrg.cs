/*
 * Drives one mission slot on the campaign map. A slot given no mission hides itself. Path
 * connectors appear only when the mission has prerequisites. Refresh switches between the locked
 * and unlocked models depending on whether the player has met those prerequisites. When a model
 * prefab is assigned, an instance is created under the unlocked model and its stars are updated on
 * each refresh. Initialize must precede Refresh and CanBeTouched, because both read the stored
 * view and definition.
 */
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
    public class CampaignMissionsOrg : MonoBehaviour
    {
        public GameObject lockedModel;
        public GameObject unlockedModel;

        public CampaignMissionModelOrg campaignMissionModelPrefab;

        private CampaignMissionModelOrg myCampaignMissionModelOrg;

        public GameObject pathToPrevParent;

        public GameObject pathToOtherCampaignParentNormalSide;
        Transform[] pathToOtherCampaignNormalSide;  //There can be multiple connections going to the same mission.

        public GameObject pathToOtherCampaignParentHardSide;
        Transform[] pathToOtherCampaignHardSide;    //There can be multiple connections going to the same mission.

        private Campaign3DView myParentView;

        /// <summary>
        /// Null marks an empty slot. The list lookup relies on this to skip the slot.
        /// </summary>
        public MissionDefinitionInfo myMissionDefinitionInfo { get; private set; }

        public void Initialize(Campaign3DView parentView, MissionDefinitionInfo missionDefinitionInfo)
        {
            myParentView = parentView;
            myMissionDefinitionInfo = missionDefinitionInfo;

            // An empty slot is deactivated and returns before any path or model setup, so its star
            // model is never created.
            if (myMissionDefinitionInfo == null)
            {
                gameObject.SetActive(false);
                return;
            }

            //This mission has nothing behind it
            if (myMissionDefinitionInfo.prerequisites == null || myMissionDefinitionInfo.prerequisites.Count == 0)
            {
                // Unlike the other-campaign connectors, the previous-mission path is required and
                // is not null-checked.
                pathToPrevParent.SetActive(false);
                if (pathToOtherCampaignParentNormalSide) { pathToOtherCampaignParentNormalSide.SetActive(false); }
                if (pathToOtherCampaignParentHardSide) { pathToOtherCampaignParentHardSide.SetActive(false); }
            }
            else
            {
                pathToPrevParent.SetActive(true);
                if (pathToOtherCampaignParentNormalSide) { pathToOtherCampaignParentNormalSide.SetActive(true); }
                if (pathToOtherCampaignParentHardSide) { pathToOtherCampaignParentHardSide.SetActive(true); }
            }

            if (campaignMissionModelPrefab != null)
            {
                // Parented under the unlocked model, so the stars show only while the mission is
                // unlocked. Each Initialize call creates another instance.
                myCampaignMissionModelOrg = Instantiate<CampaignMissionModelOrg>(campaignMissionModelPrefab, unlockedModel.transform);
                myCampaignMissionModelOrg.Initialize(parentView, myMissionDefinitionInfo);
            }
        }

        public bool CanBeTouched()
        {
            // Expects Initialize to have stored a non-null definition.
            return myParentView.playerService.MissionPrerequisitesAreMet(myMissionDefinitionInfo.id);
        }

        public void Refresh()
        {
            if (myMissionDefinitionInfo == null)
            {
                // The activeSelf checks avoid calling SetActive again when the state already
                // matches.
                if (gameObject.activeSelf)
                {
                    gameObject.SetActive(false);
                }
                return;
            }

            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }

            if (myParentView.playerService.MissionPrerequisitesAreMet(myMissionDefinitionInfo.id))
            {
                unlockedModel.SetActive(true);
                lockedModel.SetActive(false);
            }
            else
            {
                unlockedModel.SetActive(false);
                lockedModel.SetActive(true);
            }

            // The check uses the prefab, matching the Initialize branch that created the instance.
            if (campaignMissionModelPrefab != null)
            {
                myCampaignMissionModelOrg.UpdateStars();
            }
        }
    }
}
