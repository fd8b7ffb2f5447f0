// Stand-in for the Facebook SDK (Facebook.Unity): the signed-in user's token; there is none here.
namespace Facebook.Unity
{
    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }
        public string UserId { get; private set; }
    }
}
