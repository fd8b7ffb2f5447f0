/*
 * Lets the player choose with a slider how many times to simulate a mission, shows the ticket
 * count and total energy, and passes the choice to a callback. Show stores the mission, cost,
 * callback and player service that UpdateValues reads every frame, so Show must run before the
 * panel becomes active.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{    
    public class SimulatePanelOrg: MonoBehaviour
    {
        [SerializeField]
        Text costLabel;

        [SerializeField]
        Slider countSlider;

        protected PlayerService playerService;
        protected int energyCost;
        protected string missionId;
        protected Action<string, int> callback;

        public SimulatePanelOrg()
        {
           
        }
        public void Show(string missionId, int energyCostPerMission, int maxTimes, Action<string, int> callback, PlayerService ps)
        {
            this.missionId = missionId;
            this.callback = callback;
            this.playerService= ps;
            energyCost = energyCostPerMission;
            // The range runs from one run up to maxTimes, and the slider resets to one on each
            // Show.
            countSlider.minValue = 1;
            countSlider.maxValue= maxTimes;
            countSlider.value = 1;
            this.gameObject.SetActive(true);
            UpdateValues();
        }

        public void Hide()
        {
            this.gameObject.SetActive(false);
        }

        // Update is called once per frame
        void Update()
        {
            UpdateValues();
        }

        void UpdateValues()
        {
            // The cast drops any fraction, so 3 runs at 5 energy each gives "SimTicket:3" and
            // "Energy:15".
            int num = (int)countSlider.value;
            costLabel.text = "SimTicket:" + num;
            if (playerService.IsLimitedAttemptMission(missionId))
            {
                costLabel.text = "SimTicket:" + num;
            }
            costLabel.text += "\nEnergy:" + energyCost * num;
        }

        public void OnSliderChanged()
        {
            UpdateValues();
        }

        public void OnAcceptButton()
        {
            int num = (int)countSlider.value;
            // With no callback, accepting only hides the panel.
            if (callback != null)
            {
                callback.Invoke(missionId, num);
            }
            Hide();
        }

        public void OnCancelButton()
        {
            Hide();
        }
    }
}
