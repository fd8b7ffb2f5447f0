// Stand-in for MoPub (rewarded video ads SDK): initializes and has no video to show; a request is
// answered at once with MoPubManager.onRewardedVideoFailedEvent (no fill).
using System.Collections.Generic;

public static class MoPub
{
    private static bool rewardedVideoInitialized;

    private static readonly HashSet<string> pluginAdUnits = new HashSet<string>();

    public static void loadRewardedVideoPluginsForAdUnits(string[] adUnitIds)
    {
        if (adUnitIds == null) return;
        foreach (string unit in adUnitIds)
        {
            pluginAdUnits.Add(unit);
        }
    }

    public static void initializeRewardedVideo()
    {
        rewardedVideoInitialized = true;
    }

    public static bool hasRewardedVideo(string adUnitId)
    {
        return false;
    }

    public static void requestRewardedVideo(string adUnitId, List<object> mediationSettings = null, string keywords = null,
        double latitude = 99999d, double longitude = 99999d, string customerId = null)
    {
        MoPubManager.RaiseRewardedVideoFailed(adUnitId);
    }

    public static void showRewardedVideo(string adUnitId)
    {
        MoPubManager.RaiseRewardedVideoFailedToPlay(adUnitId);
    }
}
