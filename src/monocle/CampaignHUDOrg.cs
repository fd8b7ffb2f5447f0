/*
 * Shows the player's energy as "current/max" and the sim ticket count in two text labels, reading
 * both from the parent view's player service. Populate stores the view and refreshes at once, and
 * Unity's per-frame Update refreshes again. Each label is rewritten only when its value differs
 * from the last one cached.
 */
using System.Text;
using TMPro;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
    public class CampaignHUDOrg : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text playerEnergyValueLabel;

        [SerializeField]
        private TMP_Text playerSimTicketsValueLabel;

        [SerializeField]
        public RectTransform homeButtonRectTransform;

        protected CampaignView parentView;
        protected StringBuilder energyAmountValue = new StringBuilder(16);
        protected StringBuilder simTicketsValue = new StringBuilder(16);

        /// <summary>
        /// Both caches start at -1, so the first UpdateValues call writes each label unless the
        /// value read is exactly -1.
        /// </summary>
        protected int prevEnergy = -1;
        protected int prevSimTickets = -1;

        /// <summary>
        /// Populates the general header to display stats like energy and sim tickets.
        /// </summary>
        public void Populate(CampaignView p)
        {
            parentView = p;

            UpdateValues();
        }

        protected void UpdateValues()
        {
            // Update can run before Populate has set the view, and until then nothing is read.
            if (parentView != null)
            {
                energyAmountValue.Clear();
                simTicketsValue.Clear();

                int energy = parentView.playerService.GetEnergy();

                if(prevEnergy != energy)
                {
                    // Max energy is read only when current energy changed; for example, energy 5
                    // of max 20 shows "5/20".
                    energyAmountValue.AppendFormat("{0}/{1}", energy, parentView.playerService.GetMaxEnergy());

                    prevEnergy = energy;
                    playerEnergyValueLabel.text = energyAmountValue.ToString();
                }

                int simTickets = parentView.playerService.GetSimTickets();

                if(prevSimTickets != simTickets)
                {
                    // N0 adds group separators and drops decimals, so 12345 shows as "12,345"
                    // under an English culture.
                    simTicketsValue.AppendFormat("{0:N0}", simTickets);

                    prevSimTickets = simTickets;
                    playerSimTicketsValueLabel.text = simTicketsValue.ToString();
                }
            }
        }

        void Update()
        {
            UpdateValues();
        }
    }
}
