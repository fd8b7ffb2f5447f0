// Stand-in for Google Play Games (GooglePlayGames.BasicApi): the client configuration and its builder.
namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        private readonly bool requestServerAuthCode;

        private PlayGamesClientConfiguration(bool requestServerAuthCode)
        {
            this.requestServerAuthCode = requestServerAuthCode;
        }

        public class Builder
        {
            private bool requestServerAuthCode;

            public Builder RequestServerAuthCode(bool forceRefresh)
            {
                // forceRefresh is ignored here, while Google Play Games' builder keeps it in the
                // configuration.
                requestServerAuthCode = true;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration(requestServerAuthCode);
            }
        }
    }
}
