// Stand-in for Google Play Games (GooglePlayGames): keeps the configuration and the activated state; no
// user is ever signed in.
using GooglePlayGames.BasicApi;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        private static PlayGamesClientConfiguration configuration;
        private static PlayGamesPlatform instance;

        public static bool DebugLogEnabled { get; set; }

        public static void InitializeInstance(PlayGamesClientConfiguration config)
        {
            configuration = config;
        }

        public static PlayGamesPlatform Activate()
        {
            if (instance == null)
            {
                instance = new PlayGamesPlatform();
            }
            return instance;
        }
    }
}
