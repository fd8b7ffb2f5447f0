// Stand-in for Unity: UnityEngine.AssetBundleRequest (an asset bundle load in progress).
namespace UnityEngine
{
    public class AssetBundleRequest : AsyncOperation
    {
    }
}
