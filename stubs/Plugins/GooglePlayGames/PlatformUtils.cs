// Stand-in for Google Play Games (GooglePlayGames.OurUtils): the platform is not supported on this machine.
namespace GooglePlayGames.OurUtils
{
    public static class PlatformUtils
    {
        public static bool Supported
        {
            get { return false; }
        }
    }
}
