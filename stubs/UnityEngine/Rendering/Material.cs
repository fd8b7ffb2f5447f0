// Stand-in for Unity: UnityEngine.Material (its properties and keywords kept in dictionaries; nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        HashSet<string> keywords = new HashSet<string>();

        internal Material() { }

        public Material(Material source)
        {
            name = source.name;
            renderQueue = source.renderQueue;
            CopyProperties(source);
        }

        // A copy made by Instantiate gets copies of the dictionaries.
        internal override void OnCloned()
        {
            base.OnCloned();
            CopyProperties(this);
        }

        void CopyProperties(Material source)
        {
            floats = new Dictionary<string, float>(source.floats);
            colors = new Dictionary<string, Color>(source.colors);
            textures = new Dictionary<string, Texture>(source.textures);
            keywords = new HashSet<string>(source.keywords);
        }

        // 2000 is the queue of opaque geometry.
        public int renderQueue { get; set; } = 2000;

        // A property exists once it has been given a value.
        public bool HasProperty(string name) => floats.ContainsKey(name) || colors.ContainsKey(name) || textures.ContainsKey(name);

        public void SetFloat(string name, float value) => floats[name] = value;
        public void SetInt(string name, int value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0f;

        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out Color v) ? v : default(Color);

        public void SetTexture(string name, Texture value) => textures[name] = value;
        public Texture GetTexture(string name) => textures.TryGetValue(name, out Texture v) ? v : null;

        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);
    }
}
