// Stand-in for MoPub (rewarded video ads SDK): the rewarded video events; only the failures are ever raised
// since there is no ad to show.
using System;

public static class MoPubManager
{
    public static event Action<string> onRewardedVideoLoadedEvent;
    public static event Action<string> onRewardedVideoFailedEvent;
    public static event Action<string> onRewardedVideoExpiredEvent;
    public static event Action<string> onRewardedVideoShownEvent;
    public static event Action<string> onRewardedVideoFailedToPlayEvent;
    public static event Action<string> onRewardedVideoClosedEvent;
    public static event Action<string> onRewardedVideoLeavingApplicationEvent;

    internal static void RaiseRewardedVideoFailed(string adUnitId)
    {
        onRewardedVideoFailedEvent?.Invoke(adUnitId);
    }

    internal static void RaiseRewardedVideoFailedToPlay(string adUnitId)
    {
        onRewardedVideoFailedToPlayEvent?.Invoke(adUnitId);
    }
}
