using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using jalvabex.prirovex.sharedcomponents.core;
using TMPro;

namespace jalvabex.prirovex.monocle.tools
{
    /// <summary>
    /// Edits the selected campaign in place; every UI change writes straight back into the shared
    /// definition.
    /// </summary>
    public class CT_CampaignDetailsPanelOrg : MonoBehaviour
    {
        [SerializeField]
        private TMP_InputField nameInputField;

        [SerializeField]
        private TMP_InputField idInputField;

        [SerializeField]
        private TMP_InputField nextDifficultyInputField;

        [SerializeField]
        private Toggle canBorrowCardToggle;

        [SerializeField]
        private Toggle canSimToggle;

        [SerializeField]
        private Toggle sharedAttemptTicketsToggle;

        private CT_EditCampaignView parentCampaignToolMainView = null;
        private CampaignDefinitionInfo currentCampaign = null;

        private bool initialized = false;
        /// <summary>
        /// Last identifier the sectors and next-difficulty links were moved to, used to find them
        /// again at the next rename.
        /// </summary>
        private string prevID = string.Empty;

        public CT_CampaignDetailsPanelOrg() { }

        public void Populate(CT_EditCampaignView parentView, CampaignDefinitionInfo cdi)
        {
            this.parentCampaignToolMainView = parentView;

            // Setting field text and toggles below fires change callbacks; this flag makes
            // OnAnyValueChanged ignore them until population finishes.
            this.initialized = false;

            this.currentCampaign = cdi;

            nameInputField.text = LocalizationManager.GetInstance().GetString(CampaignsService.GetLocKeyForCampaign(this.currentCampaign));

            idInputField.text = this.currentCampaign.id;
            this.prevID = this.currentCampaign.id;

            canBorrowCardToggle.isOn = this.currentCampaign.canBorrowCards;
            canSimToggle.isOn = this.currentCampaign.canSimulateMissions;
            sharedAttemptTicketsToggle.isOn = currentCampaign.attemptTicketsAreShared;

            // A null or empty next difficulty shows as an empty field, so the field never holds
            // stale text from a previous campaign.
            if (!string.IsNullOrEmpty(this.currentCampaign.nextDifficulty))
            {
                this.nextDifficultyInputField.text = this.currentCampaign.nextDifficulty;
            }
            else
            {
                this.nextDifficultyInputField.text = string.Empty;
            }

            this.initialized = true;
        }

        public void OnAnyValueChanged()
        {
            if (!this.initialized)
                return;

            currentCampaign.id = idInputField.text;
            currentCampaign.canBorrowCards = canBorrowCardToggle.isOn;
            currentCampaign.canSimulateMissions = canSimToggle.isOn;
            currentCampaign.attemptTicketsAreShared = sharedAttemptTicketsToggle.isOn;

            // An empty field is stored as null rather than empty, matching the check used when
            // populating.
            if (!string.IsNullOrEmpty(nextDifficultyInputField.text))
            {
                currentCampaign.nextDifficulty = nextDifficultyInputField.text;
            }
            else
            {
                currentCampaign.nextDifficulty = null;
            }

            // Runs on every keystroke in the id field, so references follow each intermediate id,
            // e.g. "camp" to "campa" to "campai". An empty id, or one that another campaign holds,
            // is passed over, so the references wait on the last free id and none are taken over.
            if (!this.prevID.Equals(currentCampaign.id) && !string.IsNullOrEmpty(currentCampaign.id)
                && !parentCampaignToolMainView.campaignsService.GetCampaigns().Any(cdi => cdi != currentCampaign && cdi.id.Equals(currentCampaign.id)))
            {
                //update all sector that had the old id to the new id
                IEnumerable<SectorDefinitionInfo> sectorsToUpdate = parentCampaignToolMainView.campaignsService.GetSectors(this.prevID);
                foreach (SectorDefinitionInfo sdi in sectorsToUpdate)
                {
                    sdi.campaignID = this.currentCampaign.id;
                }

                // update all cdis that have the old as a next difficulty
                IEnumerable<CampaignDefinitionInfo> campaignsToUpdate = parentCampaignToolMainView.campaignsService.GetCampaigns();
                // Includes the edited campaign itself, so a campaign naming itself as next
                // difficulty is renamed too.
                foreach (CampaignDefinitionInfo cdi in campaignsToUpdate)
                {
                    if (!string.IsNullOrEmpty(cdi.nextDifficulty) && cdi.nextDifficulty.Equals(this.prevID))
                    {
                        cdi.nextDifficulty = this.currentCampaign.id;
                    }
                }
                this.prevID = this.currentCampaign.id;
            }
            // Rebuilt so the dropdown shows the new id.
            this.parentCampaignToolMainView.PopulateCampaignDropdown();
        }

        public void OnAttemptTicketButton()
        {
            this.parentCampaignToolMainView.ShowAttempTicketPopup(this.currentCampaign);
        }
    }
}
