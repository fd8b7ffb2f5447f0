/*
 * Holds the UI references for a borrow-hero info panel and runs a countdown on its guild reset
 * section. ShowGuildResetPanel hides the join-guild and can-borrow panels and shows the reset
 * panel. It also fills the reset panel's labels and stores the time service and reset hour. Update
 * then refreshes the countdown label each time a one-second timer runs out. Until
 * ShowGuildResetPanel has been called the time service is null, so UpdateTimeString does nothing.
 */
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.core;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
    public class BorrowHeroInfoPanelOrg : MonoBehaviour
    {
        public TextMeshProUGUI guildTextLabel;
        public TextMeshProUGUI guildPlayerNameLabel;
        public TextMeshProUGUI featuredTextLabel;
        public Button selectButton;
        public BorrowHeroCharacterPanelOrg borrowHeroCharacterPanelOrg;
        public GameObject canBorrowPanel;
        public GameObject buyGuildResetPanel;
        public TextMeshProUGUI buyGuildRefreshLabel;
        public TextMeshProUGUI buyGuildRefreshTimerLabel;
        public TextMeshProUGUI buyGuildRefreshButtonLabel;
        public Button buyGuildRefreshButton;
        public TextMeshProUGUI skillDescriptionLabel;
        public TextMeshProUGUI borrowRewardLabel;
        public TextMeshProUGUI borrowRewardValueLabel;
        public GameObject joinGuildPanel;
        public TextMeshProUGUI joinGuildText;
        public Button joinGuildButton;
        public TextMeshProUGUI joinGuildButtonText;
        public GameObject guildHeroHighlight;
        public GameObject featuredHeroHighlight;
        public GameObject defaultDecorations;

        /// <summary>
        /// Reset time of day in "H:00:00" form, built by ShowGuildResetPanel and passed to the time
        /// service on every refresh.
        /// </summary>
        private string resetHourString;
        private TimeService timeService;
        private float updateTimer;

        public void ShowGuildResetPanel(TimeService ts, int resetHour)
        {
            timeService = ts;
            joinGuildPanel.gameObject.SetActive(false);
            canBorrowPanel.SetActive(false);
            buyGuildResetPanel.SetActive(true);
            // A reset hour of 9 gives "9:00:00"; the hour is not zero-padded.
            resetHourString = resetHour.ToString() + ":00:00";
            buyGuildRefreshButtonLabel.text = LocalizationManager.GetInstance().GetString("kLang_BorrowHero.ButtonRefresh");
            buyGuildRefreshLabel.text = LocalizationManager.GetInstance().GetString("kLang_BorrowHero.RunOutOfGuildBorrowsNoCost");
            UpdateTimeString();
            // Restarts the countdown so the next refresh comes one second after the immediate one
            // above.
            updateTimer = 1.0f;
        }

        /// <summary>
        /// Runs every frame, but subtracting the frame time means the label is rebuilt only about
        /// once per second.
        /// </summary>
        public void Update()
        {
            updateTimer -= Time.deltaTime;
            if(updateTimer <= 0.0f)
            {
                UpdateTimeString();
                updateTimer = 1.0f;
            }
        }

        public void UpdateTimeString()
        {
            if(timeService != null)
            {
                System.TimeSpan timeLeft = timeService.GetTimeLeftTillNextReset(resetHourString);
                List<string> args = new List<string>();
                // The formatted remaining time is the only argument substituted into the localized
                // refresh-time string.
                args.Add(timeService.s.TimeSpanAsDisplayString(timeLeft, true));
                buyGuildRefreshTimerLabel.text = LocalizationManager.GetInstance().GetString("kLang_BorrowHero.RunOutOfGuildBorrowsRefreshTime", args);                
            }
        }
    }
}
