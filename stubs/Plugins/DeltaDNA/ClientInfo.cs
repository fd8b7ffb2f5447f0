// Stand-in for the DeltaDNA analytics SDK: the device facts it reports, read from this machine (the platform as the engine reports it).
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace DeltaDNA
{
    public static class ClientInfo
    {
        public static string Platform
        {
            get { return Application.platform.ToString(); }
        }

        public static string DeviceName
        {
            get { return Environment.MachineName; }
        }

        public static string OperatingSystemVersion
        {
            get { return RuntimeInformation.OSDescription; }
        }

        /// <summary>The local offset from UTC as +hhmm / -hhmm.</summary>
        public static string TimezoneOffset
        {
            get
            {
                TimeSpan offset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
                return (offset < TimeSpan.Zero ? "-" : "+") + offset.Duration().ToString("hhmm");
            }
        }
    }
}
