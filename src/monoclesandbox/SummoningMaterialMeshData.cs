/*
 * Writes the mesh's local bounds size and center into the renderer's material as per-renderer
 * values, in edit mode too. Each Update requires a mesh and a material declaring both properties,
 * skips work while the bounds match the cached ones, and otherwise writes them through a
 * MaterialPropertyBlock, leaving the shared material asset unchanged.
 */
using UnityEngine;

namespace jalvabex.prirovex.monoclesandbox
{
	[RequireComponent(typeof(MeshRenderer), typeof(MeshFilter))]
	[ExecuteInEditMode]
	public class SummoningMaterialMeshData : MonoBehaviour
	{
		private const string k_materialPropertySize = "_BoundSize";
		private const string k_materialPropertyCenter = "_BoundCenter";

		private MeshRenderer 	m_renderer;
		private MeshFilter m_meshFilter;

		private MaterialPropertyBlock m_mpb;

		private Vector3 m_cachedSize;
		private Vector3 m_cachedCenter;

		private bool hasValidMaterial
		{
			get 
			{ 
				if(m_renderer == null)
				{
					CacheRenderer();
				}

				// The mesh filter and mesh are checked here because needsUpdate and Update read
				// sharedMesh.bounds without checks.
				if(m_renderer != null && m_renderer.sharedMaterial != null && m_meshFilter != null && m_meshFilter.sharedMesh != null)
				{
					if(m_renderer.sharedMaterial.HasProperty(k_materialPropertySize) && m_renderer.sharedMaterial.HasProperty(k_materialPropertyCenter))
					{
						return true;
					}
				}

				return false;
			}
		}

		private bool needsUpdate
		{
			get 
			{
				// With no block yet the first valid frame always writes; after that only a change
				// in size or center does.
				if(m_mpb != null)
				{
					if(m_meshFilter.sharedMesh.bounds.size == m_cachedSize && m_meshFilter.sharedMesh.bounds.center == m_cachedCenter)
					{
						// We have the same values as before, stop processing
						return false;
					}
				}

				return true;
			}
		}

		void Awake()
		{
			CacheRenderer();
		}

		void CacheRenderer()
		{
			m_renderer = GetComponent<MeshRenderer>();
			m_meshFilter = GetComponent<MeshFilter>();
		}

		// Update is called once per frame
		void Update() 
		{
			// Don't update the parameters if we don't need to
			if(!hasValidMaterial || !needsUpdate) return;
				
			if(m_mpb == null)
			{
				m_mpb = new MaterialPropertyBlock();
			}
			
			// Mesh bounds are in local space, so moving or scaling the object never triggers a
			// write.
			m_cachedSize 	= m_meshFilter.sharedMesh.bounds.size;
			m_cachedCenter 	= m_meshFilter.sharedMesh.bounds.center;
			
			// Reading the existing block first keeps any other per-renderer values on this
			// renderer.
			m_renderer.GetPropertyBlock(m_mpb);
			m_mpb.SetVector(k_materialPropertySize, m_cachedSize);
			m_mpb.SetVector(k_materialPropertyCenter, m_cachedCenter);
			m_renderer.SetPropertyBlock(m_mpb);
		}
	}
}
