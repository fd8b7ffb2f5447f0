/*
 * Builds and caches meshes holding one triangle per pixel of a width-by-height grid, with all
 * three vertices of each triangle on the same point. GetMeshes reuses the cached array while every
 * mesh exists and the pixel count is unchanged. Otherwise Cleanup destroys the old meshes and
 * GetMesh fills new ones, each covering a consecutive range of pixel indices.
 */
using UnityEngine;

namespace UnityStandardAssets.ImageEffects {
    internal class Triangles {
        /// <summary>
        /// Shared by all callers; currentTris records the pixel count that the cached meshes were
        /// built for.
        /// </summary>
        static Mesh[] meshes = null;
        static int currentTris = 0;

        static bool HasMeshes() {
            if (meshes == null)
                return false;
            for (int i = 0; i < meshes.Length; i++) {
                if (null == meshes[i])
                    return false;
            }
            return true;
        }

        static void Cleanup() {
            if (meshes == null)
                return;
            for (int i = 0; i < meshes.Length; i++) {
                if (null != meshes[i]) {
                    Object.DestroyImmediate(meshes[i]);
                    meshes[i] = null;
                }
            }
            meshes = null;
        }
        /// <summary>
        /// 21666 triangles of 3 vertices each gives 64998 vertices per mesh, within the 65535 that
        /// a 16-bit index can address.
        /// </summary>
        const int maxMesh = 21666;
        static Mesh[] GetMeshes(int totalWidth, int totalHeight) {
            if (HasMeshes() && (currentTris == totalWidth * totalHeight))
                return meshes;

            int maxTris = maxMesh;
            int maxPixels = totalWidth * totalHeight;

            currentTris = maxPixels;

            // Example: 1920x1080 is 2073600 pixels, giving 96 meshes: 95 full ones and a last one
            // of 15330 triangles.
            int meshCount = Mathf.CeilToInt(
                    (1.0f * maxPixels) / (1.0f * maxTris)
                );

            Cleanup();
            meshes = new Mesh[meshCount];

            int yIter = 0;
            var tris = 0;

            for (tris = 0; tris < maxPixels;) {
                var currentTriangles = Mathf.FloorToInt(Mathf.Clamp((maxPixels - tris), 0, maxTris));
                meshes[yIter] = GetMesh(currentTriangles, tris, totalWidth, totalHeight);

                yIter++;
                tris += maxTris;
            }

            return meshes;
        }

        static Mesh GetMesh(int triCount, int triOffset, int totalWidth, int totalHeight) {
            var mesh = new Mesh();
            // DontSave meshes are not freed automatically, so Cleanup destroys them explicitly.
            mesh.hideFlags = HideFlags.DontSave;

            var verts = new Vector3[triCount * 3];
            var uvs = new Vector2[triCount * 3];
            var uv2s = new Vector2[triCount * 3];
            var tris = new int[triCount * 3];

            for (int i = 0; i < triCount; i++) {
                int i3 = (i * 3);
                int id = triOffset + i;

                // Pixels are laid out row by row. With width 4, id 6 gives column 2 and row 1, so
                // xi is 0.5 and yi is 1/height.
                float xi = (Mathf.Floor(id % totalWidth)) / totalWidth;
                float yi = (Mathf.Floor(id / totalWidth)) / totalHeight;

                // Maps the 0..1 cell position to the -1..1 range.
                Vector3 tp = new Vector3(xi * 2 - 1, yi * 2 - 1, 1.0f);
                verts[i3] = tp;
                verts[i3 + 1] = tp;
                verts[i3 + 2] = tp;

                uvs[i3] = new Vector2(0.0f, 0.0f);
                uvs[i3 + 1] = new Vector2(1.0f, 0.0f);
                uvs[i3 + 2] = new Vector2(0.0f, 1.0f);

                uv2s[i3] = new Vector2(xi, yi);
                uv2s[i3 + 1] = new Vector2(xi, yi);
                uv2s[i3 + 2] = new Vector2(xi, yi);

                tris[i3] = i3;
                tris[i3 + 1] = i3 + 1;
                tris[i3 + 2] = i3 + 2;
            }

            mesh.vertices = verts;
            mesh.triangles = tris;
            mesh.uv = uvs;
            mesh.uv2 = uv2s;

            return mesh;
        }
    }
}
