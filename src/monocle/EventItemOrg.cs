/*
 * Shows one event as a Unity UI list entry. Populate stores the services and event definition it
 * is given, fills the name, description and tag labels from the campaign's localization keys,
 * loads the event image, then calls UpdateDisplay. UpdateDisplay rebuilds the availability text
 * and switches between the select and inactive buttons. Update reruns it about once per second,
 * but only after Populate has set both the service and the event.
 */
using System;
using jalvabex.prirovex.sharedcomponents.core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
    public class EventItemOrg : MonoBehaviour
    {
        [SerializeField]
        TextMeshProUGUI eventNameLabel;
        [SerializeField]
        TextMeshProUGUI eventAvailableLabel;
        [SerializeField]
        TextMeshProUGUI buttonLabel;
        [SerializeField]
        TextMeshProUGUI inactiveButtonLabel;
        [SerializeField]
        Image eventImage;
        [SerializeField]
        TextMeshProUGUI eventDescription;
        [SerializeField]
        TextMeshProUGUI eventTags;
        [SerializeField]
        ButtonBadgeOrg buttonBadgeOrg;

        public Button selectButton;
        public Button inactiveEventButton;

        EventDefinitionsService eventDefinitionsService;
        PlayerService playerService;
        /// <summary>
        /// Seconds left until the next refresh. It starts at zero, so the first Update after
        /// Populate refreshes at once and then resets it to one second.
        /// </summary>
        float updateTimer;
        public EventDefinitionInfo currentEventDefinitionInfo = null;

        void Update()
        {
            if (eventDefinitionsService != null && currentEventDefinitionInfo != null)
            {
                // Unity does not call Update on an inactive GameObject, so an entry hidden by
                // UpdateDisplay stops refreshing itself until it is shown again.
                updateTimer -= Time.deltaTime;
                if (updateTimer <= 0f)
                {
                    updateTimer = 1f;
                    UpdateDisplay();
                }
            }
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void Populate(EventItemOrgParams eventItemOrgParams)
        {
            eventDefinitionsService = eventItemOrgParams.eventDefinitionsService;
            playerService = eventItemOrgParams.playerService;
            currentEventDefinitionInfo = eventItemOrgParams.eventDefinitionInfo;

            // The services are already stored at this point, but Update stays idle because it also
            // checks the event info. No label or image is set.
            if(currentEventDefinitionInfo == null)
            {
                Debug.LogError("currentEventDefinitionInfo is null");
                return;
            }
            // A missing campaign only logs an error. The image and availability still update, so
            // the name, description and tag labels keep whatever text they had before.
            if(eventItemOrgParams.campaignDefinitionInfo == null)
            {
                Debug.LogError("eventItemOrgParams.campaignDefinitionInfo is null");
            }
            else
            {
                eventNameLabel.text = LocalizationManager.GetInstance().GetString(CampaignsService.GetLocKeyForCampaign(eventItemOrgParams.campaignDefinitionInfo));
                eventDescription.text = LocalizationManager.GetInstance().GetString(CampaignsService.GetLocKeyForCampaignDesc(eventItemOrgParams.campaignDefinitionInfo));
                eventTags.text = LocalizationManager.GetInstance().GetString(CampaignsService.GetLocKeyForCampaignReqs(eventItemOrgParams.campaignDefinitionInfo));
            }

            eventImage.sprite = eventItemOrgParams.assetsMgtService.GetAsset<Sprite>(currentEventDefinitionInfo.eventImage, currentEventDefinitionInfo.eventImageBundle);

            UpdateDisplay();
        }

        private void UpdateDisplay()
        {
            bool isEventActive = eventDefinitionsService.IsEventActive(currentEventDefinitionInfo);
            eventAvailableLabel.text = string.Empty;
            // Weekday events skip the hide check and countdown below, so this method never
            // deactivates them.
            if (currentEventDefinitionInfo.IsDayOfWeekEvent())
            {
                foreach(var day in currentEventDefinitionInfo.activeOnWeekdays)
                {
                    // The modulo maps each stored value onto DayOfWeek, where 0 is Sunday; for
                    // example, 7 becomes Sunday and 8 Monday. Each name is followed by a space.
                    DayOfWeek weekDay = (DayOfWeek)(day % 7);
                    eventAvailableLabel.text += weekDay.ToString()+" ";
                }
            }
            else
            {
                // The event is "soon" when its preview window has opened but the event itself has
                // not started.
                bool isEventAvailableSoon = eventDefinitionsService.HasEventStartedPreview(currentEventDefinitionInfo) && !eventDefinitionsService.HasEventStarted(currentEventDefinitionInfo);
                if (!isEventActive && !isEventAvailableSoon)
                {
                    gameObject.SetActive(false);
                    return;
                }
                if (isEventActive)
                {
                    var eventTimeRemaining= eventDefinitionsService.GetEventTimeRemaining(currentEventDefinitionInfo);
                    // With 1 day, 3 hours, 5 minutes and 9 seconds left, this gives "1d 3h 05m
                    // 09s". Days and hours have no padding, so 12 days prints as "12d".
                    string eventTimeText = String.Format("{0:D1}d {1:D1}h {2:D2}m {3:D2}s", eventTimeRemaining.Days, eventTimeRemaining.Hours, eventTimeRemaining.Minutes, eventTimeRemaining.Seconds);
                    eventAvailableLabel.text = LocalizationManager.GetInstance().GetString("kLang_Events.TimeLeft", eventTimeText);
                }
                else
                {
                    var eventStartTimeRemaining = eventDefinitionsService.GetEventPreviewTimeRemaining(currentEventDefinitionInfo);
                    string eventStartTimeText = String.Format("{0:D1}d {1:D1}h {2:D2}m {3:D2}s", eventStartTimeRemaining.Days, eventStartTimeRemaining.Hours, eventStartTimeRemaining.Minutes, eventStartTimeRemaining.Seconds);
                    eventAvailableLabel.text = LocalizationManager.GetInstance().GetString("kLang_Events.StartsIn", eventStartTimeText);
                }
            }

            buttonLabel.text = LocalizationManager.GetInstance().GetString("kLang_Button.Select");
            inactiveButtonLabel.text = LocalizationManager.GetInstance().GetString("kLang_Button.Rewards");
            // This is still decided by IsEventActive for weekday events, which only list their
            // days in the label.
            if (isEventActive)
            {
                inactiveEventButton.gameObject.SetActive(false);
                selectButton.gameObject.SetActive(true);

                // For an active event, the badge shows BLUE when the player service says to badge
                // it and NONE otherwise.
                bool shouldBadge = playerService.ShouldBadgeForEvent(currentEventDefinitionInfo);
                if (shouldBadge)
                {
                    buttonBadgeOrg.SetValue((int)ButtonBadgeOrg.BadgeValue.BLUE, true);
                }
                else
                {
                    buttonBadgeOrg.SetValue((int)ButtonBadgeOrg.BadgeValue.NONE, true);
                }
            }
            else
            {
                selectButton.gameObject.SetActive(false);
                inactiveEventButton.gameObject.SetActive(true);
                buttonBadgeOrg.SetValue((int)ButtonBadgeOrg.BadgeValue.NONE, true);
            }
        }

    }
}
