using System.Collections.Generic;
using UnityEngine;

namespace jalvabex.prirovex.monocle.assets {
	/// <summary>
	/// A built character: its game object, its animators and where its sockets and props are.
	/// </summary>
	public interface ICharacterController {
		GameObject gameObject { get; }
		Animator characterAnimator { get; }
		Animator effectAnimator { get; }
		CharacterSocketMap socketMap { get; }
		List<CharacterPropEntry> propMap { get; }
	}
}
