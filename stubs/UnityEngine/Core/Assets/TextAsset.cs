// Stand-in for Unity: UnityEngine.TextAsset (a text file under Resources).
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;

        internal TextAsset(string name, byte[] data)
        {
            this.name = name;
            this.data = data;
        }

        public string text => Encoding.UTF8.GetString(data);
    }
}
