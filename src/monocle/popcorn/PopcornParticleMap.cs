/*
 * Serializable pairing of an id string with a particle prefab reference.
 */
namespace jalvabex.prirovex.monocle.popcorn {
	using System;
	using UnityEngine;

	[Serializable]
	public class PopcornParticleMap {
		[SerializeField]
		public string id;
		[SerializeField]
		public PopcornParticle particle;
	}
}
