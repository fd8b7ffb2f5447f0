using System;
using UnityEngine;
using System.Linq;
using jalvabex.prirovex.monocle.assets;

namespace jalvabex.prirovex.monoclesandbox
{
	/// <summary>
	/// Initialize reads the ParticleSystem right away, so the attribute keeps it from being absent.
	/// </summary>
	[RequireComponent(typeof(ParticleSystem))]
	public class SkinnedMeshRendererParticleFeeder : MonoBehaviour
	{
		private SkinnedMeshRenderer m_skinnedMeshRenderer;
		private ParticleSystem		m_particleSystem;
		
		private ICharacterController m_characterController;

		/// <summary>
		/// Getter for the IsInitialized property.
		/// </summary>
		/// <value><c>true</c> if this instance is initialized; otherwise, <c>false</c>.</value>
		public bool isInitialized { get { return m_skinnedMeshRenderer != null && m_particleSystem != null; } }

		/// <summary>
		/// Gets or sets the m_characterController
		/// </summary>
		public ICharacterController characterController { 
			get { return m_characterController; }
			set { m_characterController = value; }
		}

		private event Action lateUpdateGetCharacterController;

		/// <summary>
		/// Awake has already run Initialize, so this only retries when no character mesh was found
		/// the first time.
		/// </summary>
		void OnEnable()
		{
			if(!isInitialized)
			{
				Initialize();
			}
		}


		void Awake()
		{
			Initialize();
		}

		/// <summary>
		/// Every step can stop early. The particle system is always cached, but the skinned mesh
		/// renderer stays null when no controller or "Character" child is found.
		/// </summary>
		private void Initialize()
		{
			m_particleSystem = GetComponent<ParticleSystem>();

			// Find the caster
			if(m_characterController == null)
			{
				m_characterController = FindController();
			}

			// We couldn't find controller, exit.
			if(m_characterController == null)
			{
				return;
			}

			// Find the skinned mesh renderer
			foreach (Transform child in m_characterController.gameObject.transform) 
			{
				// The "Character" child only gates the search. The renderer taken is the first
				// SkinnedMeshRenderer under the whole controller.
				if (child.name == "Character") 
				{
					m_skinnedMeshRenderer = m_characterController.gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
					break;
				}
			}

			// We couldn't find mesh renderer, exit.
			if(m_skinnedMeshRenderer == null)
			{
				return;
			}

			// If the particle system emits from a skinned mesh renderer that isn't set, use the character's.
			if(m_particleSystem.shape.shapeType == ParticleSystemShapeType.SkinnedMeshRenderer) 
			{
				
				// A renderer already assigned in the shape module is kept and never overwritten.
				if(m_particleSystem.shape.skinnedMeshRenderer == null)
				{
					// The shape module is a struct handle, so it goes into a local before the
					// assignment.
					var shapeModule = m_particleSystem.shape;
					shapeModule.skinnedMeshRenderer = m_skinnedMeshRenderer;
				}
			}
		}

		private ICharacterController FindController()
		{
			// First, look up for a parent component with casterr
			var effectOrg = GetComponentInParent<IndependentEffectOrg>();
			// When the caster is still null, one retry is queued and the parent walk below still
			// runs, so its result may be replaced next frame.
			if(effectOrg != null)
			{
				// casterr is sometimes delayed by a bit, meaning that at load time, if components try to get the
				// reference to the caster (like this component) it might find it to be null. So, as as safety net,
				// we update the reference only once and try again on the next frame.
				if(effectOrg.parentController != null)
				{
					return effectOrg.parentController;
				}
				else
				{
					lateUpdateGetCharacterController += 
						() => {
							m_characterController = effectOrg.parentController;
							Initialize();
						};
				}
			}
			
			// Now, look in parent objects
			var parent = transform;
			// The walk starts at this object itself and ends at the root, where parent becomes
			// null.
			while(parent != null && parent.parent != parent)
			{
				var controller = parent.GetComponents<Component>().OfType<ICharacterController>().FirstOrDefault();
				if(controller == null)
				{
					parent = parent.parent;
				}
				else
				{
					return controller;
				}
			}

			return null;
		}

		/// <summary>
		/// Handlers run once and are then cleared. If Initialize queues a new retry while running,
		/// the clear drops it.
		/// </summary>
		void LateUpdate()
		{
			// Call any code that was added to the event and remove it.
			if(lateUpdateGetCharacterController != null)
			{
				lateUpdateGetCharacterController();
				lateUpdateGetCharacterController = null;
			}
		}
	}
}
