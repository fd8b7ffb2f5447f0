// Stand-in for Unity: UnityEngine.Mesh (vertex data kept; bounds follow the vertices; combining is done for real).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps vertex data as copied arrays, with bounds taken from the vertices, and merges meshes
    /// through their matrices.
    /// </summary>
    public class Mesh : Object
    {
        Vector3[] _vertices = new Vector3[0];
        int[] _triangles = new int[0];
        Vector2[] _uv = new Vector2[0];
        Vector2[] _uv2 = new Vector2[0];
        Color32[] _colors32 = new Color32[0];
        Vector4[] _tangents = new Vector4[0];
        bool _readable = true;

        // Setting the vertices recalculates the bounds, as in Unity.
        public Vector3[] vertices
        {
            get => Read(_vertices, "vertices");
            set
            {
                _vertices = Copy(value);
                bounds = BoundsOf(_vertices);
            }
        }

        /// <summary>
        /// Indices are not checked against the vertex count here; Unity logs an error for
        /// out-of-range triangles.
        /// </summary>
        public int[] triangles { get => Read(_triangles, "triangles"); set => _triangles = Copy(value); }
        /// <summary>
        /// Any length is accepted here, unlike Unity, which logs an error when uv does not match
        /// the vertex count.
        /// </summary>
        public Vector2[] uv { get => Read(_uv, "uv"); set => _uv = Copy(value); }
        public Vector2[] uv2 { get => Read(_uv2, "uv2"); set => _uv2 = Copy(value); }
        public Color32[] colors32 { get => Read(_colors32, "colors"); set => _colors32 = Copy(value); }
        public Vector4[] tangents { get => Read(_tangents, "tangents"); set => _tangents = Copy(value); }

        public int vertexCount => _vertices.Length;
        public Bounds bounds { get; private set; }

        // A hint for frequent updates; nothing to do here.
        public void MarkDynamic()
        {
        }

        // Passing true frees the CPU copy: the vertex data cannot be read back afterwards.
        public void UploadMeshData(bool markNoLongerReadable)
        {
            if (markNoLongerReadable) _readable = false;
        }

        // Merges the meshes into this one, each with its vertices moved by its matrix.
        public void CombineMeshes(CombineInstance[] combine)
        {
            List<Vector3> verts = new List<Vector3>();
            List<int> tris = new List<int>();
            List<Vector2> uvs = new List<Vector2>();
            List<Vector2> uv2s = new List<Vector2>();
            List<Color32> cols = new List<Color32>();
            bool anyUv = false, anyUv2 = false, anyCol = false;
            foreach (CombineInstance ci in combine)
            {
                if (ci.mesh == null) continue;
                Mesh m = ci.mesh;
                int start = verts.Count;
                foreach (Vector3 v in m._vertices) verts.Add(ci.transform.MultiplyPoint(v));
                foreach (int t in m._triangles) tris.Add(start + t);
                anyUv |= Append(uvs, m._uv, m.vertexCount);
                anyUv2 |= Append(uv2s, m._uv2, m.vertexCount);
                anyCol |= Append(cols, m._colors32, m.vertexCount);
            }
            vertices = verts.ToArray();
            _triangles = tris.ToArray();
            _uv = anyUv ? uvs.ToArray() : new Vector2[0];
            _uv2 = anyUv2 ? uv2s.ToArray() : new Vector2[0];
            _colors32 = anyCol ? cols.ToArray() : new Color32[0];
            // Tangents are always dropped here, while Unity carries them over, turned by each
            // matrix.
            _tangents = new Vector4[0];
        }

        // Appends one value per vertex (defaults where the mesh has none); true if the mesh had them.
        static bool Append<T>(List<T> list, T[] values, int count)
        {
            bool has = values.Length == count && count > 0;
            for (int i = 0; i < count; i++) list.Add(has ? values[i] : default(T));
            return has;
        }

        T[] Read<T>(T[] data, string what)
        {
            if (_readable) return Copy(data);
            Debug.LogError("Not allowed to access " + what + " on mesh '" + name + "' (isReadable is false)");
            return new T[0];
        }

        static T[] Copy<T>(T[] a) => a == null ? new T[0] : (T[])a.Clone();

        static Bounds BoundsOf(Vector3[] points)
        {
            if (points.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
            Vector3 min = points[0], max = points[0];
            foreach (Vector3 p in points)
            {
                min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
            }
            return new Bounds((min + max) * 0.5f, max - min);
        }

        internal Mesh Clone() => (Mesh)ShallowClone();
    }
}
