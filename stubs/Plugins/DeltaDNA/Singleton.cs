// Stand-in for the DeltaDNA analytics SDK: the SDK's one-instance holder (Singleton<DDNA>.Instance).
namespace DeltaDNA
{
    public static class Singleton<T> where T : new()
    {
        private static T instance;
        private static bool created;

        public static T Instance
        {
            get
            {
                if (!created)
                {
                    instance = new T();
                    created = true;
                }
                return instance;
            }
        }
    }
}
