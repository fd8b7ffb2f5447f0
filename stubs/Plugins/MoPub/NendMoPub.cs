// Stand-in for the Nend ad plugin's MoPub bridge: named only as an alias target; no member is used.
namespace NendUnityPlugin.AD
{
    public static class MoPub
    {
    }
}
