// Stand-in for Unity: UnityEngine.Renderer (materials, property block and bounds kept; nothing is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material _instance;
        Dictionary<string, Vector4> _block = new Dictionary<string, Vector4>();

        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get; set; }

        // A copy made by Instantiate gets its own property block and makes its own material instance when asked.
        internal override void OnCloned()
        {
            base.OnCloned();
            _instance = null;
            _block = new Dictionary<string, Vector4>(_block);
        }

        // Reading material gives this renderer its own copy of the shared material, as in Unity.
        public Material material
        {
            get
            {
                if (sharedMaterial == null) return null;
                if (!ReferenceEquals(_instance, sharedMaterial))
                {
                    _instance = new Material(sharedMaterial);
                    _instance.name = sharedMaterial.name + " (Instance)";
                    sharedMaterial = _instance;
                }
                return _instance;
            }
            set
            {
                sharedMaterial = value;
                _instance = value;
            }
        }

        public void GetPropertyBlock(MaterialPropertyBlock properties)
        {
            properties.vectors.Clear();
            foreach (KeyValuePair<string, Vector4> kv in _block) properties.vectors[kv.Key] = kv.Value;
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            _block.Clear();
            foreach (KeyValuePair<string, Vector4> kv in properties.vectors) _block[kv.Key] = kv.Value;
        }

        public Matrix4x4 localToWorldMatrix => transform.localToWorldMatrix;

        // The box, in the renderer's own space, of what it shows.
        internal virtual Bounds LocalBounds => new Bounds(Vector3.zero, Vector3.zero);

        // World-space box around the local box's corners.
        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBounds;
                Matrix4x4 m = localToWorldMatrix;
                Vector3 e = local.size * 0.5f;
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
                Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
                for (int i = 0; i < 8; i++)
                {
                    Vector3 c = local.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
                    Vector3 p = m.MultiplyPoint(c);
                    min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                    max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }
    }
}
