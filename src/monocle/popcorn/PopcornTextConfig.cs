/*
 * Serializable text style for one display state: a color and a size offset added to the particle's
 * base font size.
 */
namespace jalvabex.prirovex.monocle.popcorn {
	using System;
	using UnityEngine;

	[Serializable]
	public class PopcornTextConfig {
		[SerializeField]
		public PopcornDisplay state;
		[SerializeField]
		public int size;
		[SerializeField]
		public Color color = Color.white;
	}
}
