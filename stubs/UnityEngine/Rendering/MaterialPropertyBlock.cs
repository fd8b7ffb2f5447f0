// Stand-in for Unity: UnityEngine.MaterialPropertyBlock (per-renderer property values kept).
using System.Collections.Generic;

namespace UnityEngine
{
    public class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();

        public void SetVector(string name, Vector4 value) => vectors[name] = value;
    }
}
