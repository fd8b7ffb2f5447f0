// Stand-in for PacketZoom (network accelerator SDK): Init answers at once that the accelerator is not
// activated (result 107, the code the app reads as "not in use"); traffic goes the normal way.
public static class PZAndroid
{
    private const int NotActivatedResult = 107;

    public static void Init(string appKey, string segmentId, PZInitCallback callback)
    {
        if (callback != null)
        {
            callback.onInitResult(NotActivatedResult, false);
        }
    }
}
