// Stand-in for the Adjust attribution SDK (com.adjust.sdk): the environments a config names.
namespace com.adjust.sdk
{
    public enum AdjustEnvironment
    {
        Sandbox,
        Production
    }
}
