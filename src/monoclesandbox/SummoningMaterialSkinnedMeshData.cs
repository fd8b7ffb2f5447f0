/*
 * Writes the skinned renderer's local bounds size and center into its material as per-renderer
 * values, in edit mode too. Update runs only when a mesh is present and the material declares both
 * properties, writes once when no block exists, then again only when the bounds differ from the
 * cached ones, leaving the shared material unchanged.
 */
using UnityEngine;

namespace jalvabex.prirovex.monoclesandbox
{
	[RequireComponent(typeof(SkinnedMeshRenderer))]
	[ExecuteInEditMode]
	public class SummoningMaterialSkinnedMeshData : MonoBehaviour
	{
		private const string k_materialPropertySize = "_BoundSize";
		private const string k_materialPropertyCenter = "_BoundCenter";

		private SkinnedMeshRenderer 	m_renderer;
		private MaterialPropertyBlock 	m_mpb;
		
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
				
				// A shared mesh is required even though the values come from the renderer's
				// localBounds.
				if(m_renderer != null && m_renderer.sharedMaterial != null && m_renderer.sharedMesh != null)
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
				if(m_mpb != null)
				{
					// Uses the renderer's localBounds, not the mesh's bounds, so a change to the
					// renderer's bounds alone triggers a write.
					if(m_renderer.localBounds.size == m_cachedSize && m_renderer.localBounds.center == m_cachedCenter)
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
			m_renderer = GetComponent<SkinnedMeshRenderer>();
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
			
			m_cachedSize 	= m_renderer.localBounds.size;
			m_cachedCenter 	= m_renderer.localBounds.center;
			
			// Reading the existing block first keeps any other per-renderer values on this
			// renderer.
			m_renderer.GetPropertyBlock(m_mpb);
			m_mpb.SetVector(k_materialPropertySize, m_cachedSize);
			m_mpb.SetVector(k_materialPropertyCenter, m_cachedCenter);
			m_renderer.SetPropertyBlock(m_mpb);
		}
	}
}
