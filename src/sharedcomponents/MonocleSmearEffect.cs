/*
 * Gives the renderer each vertex's world-space position from several frames earlier. LateUpdate
 * queues a snapshot every frame, and once the queue holds more than frameLag snapshots, the oldest
 * is written as the tangents of a hidden mesh this component owns. That mesh is then set as the
 * renderer's additional vertex streams. Component references are cached on Awake and OnEnable and
 * refetched on OnValidate, and OnDestroy detaches and destroys the owned mesh.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace jalvabex.prirovex.sharedcomponents {
    [ExecuteInEditMode]
    [RequireComponent (typeof(MeshRenderer))]
    public class MonocleSmearEffect : MonoBehaviour {

        private MeshRenderer meshRenderer;
        private MeshFilter meshFilter;

        [SerializeField]
        private int frameLag = 3;

        private Queue<Vector3[]> recentPositions = new Queue<Vector3[]> ();

        private Mesh streamMesh;

        void OnDestroy () {
            // The owned mesh exists only after a first snapshot has been applied.
            if (streamMesh == null) return;
            if (meshRenderer != null) meshRenderer.additionalVertexStreams = null;
            // Destroy is not allowed in edit mode, where this component also runs.
            if (Application.isPlaying) Destroy (streamMesh); else DestroyImmediate (streamMesh);
        }

        void Awake () {
            Initialize ();
        }

        void OnEnable () {
            Initialize ();
        }

        void Initialize (bool force = false) {
            if (meshRenderer == null || force) {
                meshRenderer = GetComponent<MeshRenderer> ();
            }

            if (meshFilter == null || force) {
                meshFilter = GetComponent<MeshFilter> ();
            }
        }

        void OnValidate () {
            Initialize (true);
        }

        void LateUpdate () {
            if (recentPositions.Count > frameLag) {
                ApplyVertexPositionToBuffer (recentPositions.Dequeue ());
            }

            recentPositions.Enqueue (GetVertexPositions ());
        }

        Vector3[] GetVertexPositions () {
            // Snapshots are baked into world space, so later movement of the object leaves them
            // unchanged.
            var matrix = meshRenderer.localToWorldMatrix;
            var vertexCount = meshFilter.sharedMesh.vertexCount;
            var vertices = meshFilter.sharedMesh.vertices;
            var results = new Vector3[vertexCount];

            for (var i = 0; i < vertexCount; i++) {
                results[i] = matrix.MultiplyPoint (vertices[i]);
            }

            return results;
        }

        void ApplyVertexPositionToBuffer (Vector3[] verticies) {
            // This writes into a mesh owned by this component, so the shared mesh stays untouched.
            if (streamMesh == null) {
                // Copying the shared vertices sets the vertex count that the tangent array must
                // match.
                streamMesh = new Mesh ();
                streamMesh.hideFlags = HideFlags.HideAndDontSave;
                streamMesh.vertices = meshFilter.sharedMesh.vertices;
            }
            var buffer = streamMesh;
            buffer.tangents = ToVector4 (verticies);
            // false keeps the CPU copy readable so it can be rewritten on the next frame.
            buffer.UploadMeshData (false);

            meshRenderer.additionalVertexStreams = buffer;
        }

        Vector4[] ToVector4 (Vector3[] verticies) {
            var results = new Vector4[verticies.Length];
            for (var i = 0; i < verticies.Length; i++) {
                var vertex = verticies[i];
                results[i] = new Vector4 (vertex.x, vertex.y, vertex.z, 1);
            }

            return results;
        }
    }
}
