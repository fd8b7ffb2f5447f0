/*
 * Modal date-and-time picker: Show stores a callback and loads the initial value into a day
 * calendar and a time calendar. The OK button joins the date from the first calendar with the time
 * from the second, passes the result to the callback, and hides the panel.
 */
using System;
using strange.extensions.command.impl;
using strange.extensions.context.impl;
using strange.extensions.mediation.impl;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.monocle;
using TMPro;
using UnityEngine;

namespace jalvabex.prirovex.monocle.tools
{
    public class ST_CalendarSelectPanelOrg : MonoBehaviour
    {
        // serialize
        [SerializeField] Paroxe.SuperCalendar.Calendar dayCalendar;
        [SerializeField] Paroxe.SuperCalendar.Calendar timeCalendar;

        // non serialize
        private System.Action<DateTime> completeCallback;

        /// <summary>
        /// Both calendars start from the same initial value.
        /// </summary>
        public void Show(DateTime? initialValue, Action<DateTime> callback)
        {
            completeCallback = callback;
            gameObject.SetActive(true);
            dayCalendar.SelectionState = Paroxe.SuperCalendar.Calendar.SelectionStateType.Day;
            timeCalendar.SelectionState = Paroxe.SuperCalendar.Calendar.SelectionStateType.Time;
            dayCalendar.DateTime = initialValue.Value;
            timeCalendar.DateTime = initialValue.Value;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void OnOkButton()
        {
            // The result has zero milliseconds and DateTimeKind.Unspecified, because this
            // constructor sets neither.
            DateTime dt = new DateTime(dayCalendar.DateTime.Year,
                dayCalendar.DateTime.Month, dayCalendar.DateTime.Day,
                timeCalendar.DateTime.Hour, timeCalendar.DateTime.Minute,
                timeCalendar.DateTime.Second);

            // The callback runs before the panel hides.
            completeCallback(dt);
            Hide();
        }
    }
}
