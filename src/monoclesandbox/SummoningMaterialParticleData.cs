using UnityEngine;

namespace jalvabex.prirovex.monoclesandbox
{
	[RequireComponent(typeof(ParticleSystemRenderer))]
	[ExecuteInEditMode]
	public class SummoningMaterialParticleData : MonoBehaviour
	{
		private const string k_materialPropertySize = "_BoundSize";
		private const string k_materialPropertyCenter = "_BoundCenter";

		private ParticleSystemRenderer 	m_renderer;
		private MaterialPropertyBlock 	m_mpb;

		private Vector3 m_cachedSize;
		private Vector3 m_cachedCenter;

		/// <summary>
		/// Unlike the mesh variant, this does not check that the renderer has a mesh; Update
		/// checks it before reading mesh.bounds.
		/// </summary>
		private bool hasValidMaterial
		{
			get 
			{ 
				if(m_renderer == null)
				{
					CacheRenderer();
				}

				if(m_renderer != null && m_renderer.sharedMaterial != null)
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
					// The values come from the renderer's mesh bounds, not from the live particle
					// positions.
					if(m_renderer.mesh.bounds.size == m_cachedSize && m_renderer.mesh.bounds.center == m_cachedCenter)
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
			m_renderer = GetComponent<ParticleSystemRenderer>();
		}

		// Update is called once per frame
		void Update() 
		{
			// Don't update the parameters if we don't need to
			if(!hasValidMaterial || m_renderer.mesh == null || !needsUpdate) return;
			
			if(m_mpb == null)
			{
				m_mpb = new MaterialPropertyBlock();
			}
			
			m_cachedSize 	= m_renderer.mesh.bounds.size;
			m_cachedCenter 	= m_renderer.mesh.bounds.center;
			
			// Reading the existing block first keeps other per-renderer properties intact.
			m_renderer.GetPropertyBlock(m_mpb);
			m_mpb.SetVector(k_materialPropertySize, m_cachedSize);
			m_mpb.SetVector(k_materialPropertyCenter, m_cachedCenter);
			m_renderer.SetPropertyBlock(m_mpb);
		}
	}
}
