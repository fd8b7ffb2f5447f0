/*
 * Exposes device details as string properties that are read fresh on every get: four pass through
 * from ClientInfo, and two convert Unity's network reachability and graphics API enums to their
 * names with ToString.
 */
using UnityEngine;

namespace DeltaDNA
{
    /// <summary>
    /// Captures client (device) information.
    /// </summary>
    public class MonocleDdnaDeviceInfo
    {
        public string platform { get { return ClientInfo.Platform; } }

        public string deviceName { get { return ClientInfo.DeviceName; } }

        public string operatingSystemVersion { get { return ClientInfo.OperatingSystemVersion; } }

        public string timezoneOffset { get { return ClientInfo.TimezoneOffset; } }

        public string networkConnectionType { get { return Application.internetReachability.ToString(); } }

        public string graphicsDeviceType { get { return SystemInfo.graphicsDeviceType.ToString(); } }
    }
}
