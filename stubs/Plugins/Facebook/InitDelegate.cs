// Stand-in for the Facebook SDK (Facebook.Unity): the callback FB.Init calls when done.
namespace Facebook.Unity
{
    public delegate void InitDelegate();
}
