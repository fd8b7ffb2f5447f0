// Stand-in for PacketZoom (network accelerator SDK): the init callback the app overrides.
public abstract class PZInitCallback
{
    public abstract void onInitResult(int result, bool pzActivated);
}
