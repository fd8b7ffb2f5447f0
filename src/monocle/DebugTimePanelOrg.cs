/*
 * Lets a debug user pick a date and time on two calendars and turns the choice into a millisecond
 * offset from the service's core time. Show seeds the calendars and offset from the time service.
 * Update then rebuilds the chosen time every frame and refreshes the label. The offset reaches the
 * service only through OnSetDebugEventTimeButton.
 */
using Paroxe.SuperCalendar;
using System;
using UnityEngine;
using UnityEngine.UI;
using jalvabex.prirovex.sharedcomponents.core;


namespace jalvabex.prirovex.monocle
{
    public class DebugTimePanelOrg : MonoBehaviour
    {
        [SerializeField]
        private Calendar dayCalendar;
        [SerializeField]
        private Calendar timeCalendar;
        [SerializeField]
        private Text descTimeLabel;
        private TimeService timeService; // Pass in when we get the calendar
        /// <summary>
        /// Milliseconds from coreTime to the selected time; held here until the set button applies
        /// it.
        /// </summary>
        private double plannedOffset;
        private DateTime shownTime;

        public void Show(TimeService timeService)
        {
            this.gameObject.SetActive(true);
            this.timeService = timeService;

            dayCalendar.SelectionState = Calendar.SelectionStateType.Day;
            timeCalendar.SelectionState = Calendar.SelectionStateType.Time;
            plannedOffset = timeService.s.debugOffset;
            shownTime = timeService.s.time;
            dayCalendar.DateTime = shownTime;
            timeCalendar.DateTime = shownTime;

            UpdateVisuals();
        }

        private void Update()
        {
            // Update runs while the panel is inactive or before Show has stored a service, so it
            // stops here.
            if (timeService == null)
            {
                return;
            }
            // Date parts come from dayCalendar and clock parts from timeCalendar, and the
            // millisecond is copied from coreTime so the offset carries no millisecond part of its
            // own.
            shownTime = new DateTime(
                dayCalendar.DateTime.Year,
                dayCalendar.DateTime.Month,
                dayCalendar.DateTime.Day,
                timeCalendar.DateTime.Hour,
                timeCalendar.DateTime.Minute,
                timeCalendar.DateTime.Second,
                timeService.s.coreTime.Millisecond);
            // For example, a selection exactly one hour after coreTime gives 3,600,000; a past
            // time gives a negative offset.
            plannedOffset = (shownTime - timeService.s.coreTime).TotalMilliseconds;
            if (timeService != null)
            {
                UpdateVisuals();
            }
        }

        public void Hide()
        {
            this.gameObject.SetActive(false);
        }

        public void OnClearDebugEventTimeButton()
        {
            timeService.s.ClearDebugOffset();
        }

        public void UpdateVisuals()
        {
            descTimeLabel.text = "Current Real Server Time:";
            descTimeLabel.text += "\n" + timeService.s.coreTime.ToString();
            descTimeLabel.text += "\nSelected Debug Time:";
            descTimeLabel.text += "\n" + shownTime.ToString();
            descTimeLabel.text += "\nMilliseconds of Debug Time:";
            descTimeLabel.text += "\n" + plannedOffset;
        }

        public void OnSetDebugEventTimeButton()
        {
            timeService.s.SetDebugTime(plannedOffset);
            UpdateVisuals();
        }
        public void OnCancelButton()
        {
            Hide();
        }
    }
}
