/*
 * Holds scheduled event definitions: type, ids, images, an optional weekday list, and start, end
 * and preview times. Each time is kept twice, as a string property with a private getter and as a
 * nullable DateTime cache. The Set methods write both, formatting the string with a literal T and
 * a trailing Z. The Get methods parse the string only when the cache is empty, convert the result
 * to UTC and keep it. Once the cache is filled, assigning the string property alone no longer
 * changes what Get returns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
    [Serializable]
    public class EventDefinitionInfo
    {
        public string eventType;
        public string eventID;
        public string campaignID;

        public List<int> activeOnWeekdays;     // [Sunday = 0, Monday = 1... Saturday = 6]  Used ONLY for eventType="DayOfWeek"

        public string eventImageBundle;
        public string eventImage;

        public string featuredSpecialEventImageBundle;
        public string featuredSpecialEventImage;
        public string featuredSpecialEventImagePressed;

        /// <summary>
        /// The public setter lets callers or deserialization assign the text, while reading goes
        /// through GetEventPreview.
        /// </summary>
        public string previewStart
        {
            private get;
            set;
        }
        public string eventStart
        {
            private get;
            set;
        }

        public string eventEnd
        {
            private get;
            set;
        }

        private DateTime? eventStartDateTime;
        private DateTime? eventEndDateTime;
        private DateTime? eventPreviewDateTime;

        public void SetEventStart(DateTime newTime)
        {
            eventStart = newTime.ToString("yyyy-MM-ddTHH:mm:ssZ");
            eventStartDateTime = newTime;
        }

        public DateTime? GetEventStart()
        {
            if(eventStartDateTime == null && !string.IsNullOrEmpty(eventStart))
            {
                // DateTime.Parse throws FormatException on text it cannot read; a null or empty
                // string leaves the result null.
                eventStartDateTime = DateTime.Parse(eventStart).ToUniversalTime();
            }
            return eventStartDateTime;
        }

        public void SetEventEnd(DateTime newTime)
        {
            eventEnd = newTime.ToString("yyyy-MM-ddTHH:mm:ssZ");
            eventEndDateTime = newTime;
        }

        public DateTime? GetEventEnd()
        {
            if (eventEndDateTime == null && !string.IsNullOrEmpty(eventEnd))
            {
                eventEndDateTime = DateTime.Parse(eventEnd).ToUniversalTime();
            }
            return eventEndDateTime;
        }

        public void SetEventPreview(DateTime newTime)
        {
            previewStart = newTime.ToString("yyyy-MM-ddTHH:mm:ssZ");
            eventPreviewDateTime = newTime;
        }

        public DateTime? GetEventPreview()
        {
            if (eventPreviewDateTime == null && !string.IsNullOrEmpty(previewStart))
            {
                eventPreviewDateTime = DateTime.Parse(previewStart).ToUniversalTime();
            }
            return eventPreviewDateTime;
        }

        public bool IsDayOfWeekEvent()
        {
            // A null or empty list means the event is not tied to weekdays.
            return ((activeOnWeekdays != null) && (activeOnWeekdays.Count > 0));
        }
    }

    [Serializable]
    public class EventDefinitionModel
    {
        public string version;
        public List<EventDefinitionInfo> eventSchedule = new List<EventDefinitionInfo>();

        public EventDefinitionModel()
        {
            eventSchedule = new List<EventDefinitionInfo>();
        }
	}
}
