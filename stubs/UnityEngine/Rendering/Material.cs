// Stand-in for Unity: UnityEngine.Material (its properties and keywords kept in dictionaries; nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        Dictionary<string, float> _floats;
        Dictionary<string, Color> _colors;
        Dictionary<string, Texture> _textures;
        HashSet<string> _keywords;
        object _owner;   // the material the dictionaries belong to (a copy made by Instantiate gets copies)

        internal Material() { }

        public Material(Material source)
        {
            name = source.name;
            renderQueue = source.renderQueue;
            _owner = this;
            _floats = new Dictionary<string, float>(source.floats);
            _colors = new Dictionary<string, Color>(source.colors);
            _textures = new Dictionary<string, Texture>(source.textures);
            _keywords = new HashSet<string>(source.keywords);
        }

        void Own()
        {
            if (ReferenceEquals(_owner, this)) return;
            _owner = this;
            _floats = _floats == null ? new Dictionary<string, float>() : new Dictionary<string, float>(_floats);
            _colors = _colors == null ? new Dictionary<string, Color>() : new Dictionary<string, Color>(_colors);
            _textures = _textures == null ? new Dictionary<string, Texture>() : new Dictionary<string, Texture>(_textures);
            _keywords = _keywords == null ? new HashSet<string>() : new HashSet<string>(_keywords);
        }

        Dictionary<string, float> floats { get { Own(); return _floats; } }
        Dictionary<string, Color> colors { get { Own(); return _colors; } }
        Dictionary<string, Texture> textures { get { Own(); return _textures; } }
        HashSet<string> keywords { get { Own(); return _keywords; } }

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
