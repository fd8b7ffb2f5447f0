// Stand-in for the Facebook SDK (Facebook.Unity): Init succeeds at once; nobody is logged in and there is
// no access token.
namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public static void Init(InitDelegate onInitComplete)
        {
            IsInitialized = true;
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        /// <summary>No login dialog can be shown here: answers at once with the current state.</summary>
        public static void LogInWithReadPermissions(System.Collections.Generic.IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            callback(new LoginResult { Error = IsLoggedIn ? null : "Facebook login is not available here" });
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }
    }
}
