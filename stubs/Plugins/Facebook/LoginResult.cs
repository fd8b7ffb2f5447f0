// Stand-in for the Facebook SDK (Facebook.Unity): the result a login answers with, and its callback type.
namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result);

    public interface ILoginResult
    {
        bool Cancelled { get; }
        string Error { get; }
    }

    class LoginResult : ILoginResult
    {
        public bool Cancelled { get; set; }
        public string Error { get; set; }
    }
}
