// Stand-in for the Adjust attribution SDK (com.adjust.sdk): log levels.
namespace com.adjust.sdk
{
    public enum AdjustLogLevel
    {
        Verbose
    }
}
