using System;
using UnityEngine;

namespace jalvabex.prirovex.monocle.assets {
	/// <summary>
	/// One socket of a character: the transform (by name, under the character, or under one of its
	/// attached props) that stands for the socket.
	/// </summary>
	[Serializable]
	public class CharacterSocketPoint {
		public Sockets socketPoint;
		public Transform targetTransform;
		public bool useProp;
		public int propIndex;
	}
}
