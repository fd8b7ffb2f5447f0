// Stand-in for the DeltaDNA analytics SDK: the SDK's log levels.
namespace DeltaDNA
{
    public static class Logger
    {
        public enum Level
        {
            DEBUG,
            INFO,
            WARNING,
            ERROR
        }
    }
}
