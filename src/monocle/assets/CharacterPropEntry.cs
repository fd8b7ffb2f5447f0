using System;
using UnityEngine;

namespace jalvabex.prirovex.monocle.assets {
	/// <summary>
	/// A prop attached to a character (as "AttachedProp&lt;index&gt;") at a socket.
	/// </summary>
	[Serializable]
	public class CharacterPropEntry {
		public GameObject propPrefab;
		public Sockets socket;
	}
}
