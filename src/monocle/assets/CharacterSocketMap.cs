using System;
using System.Collections.Generic;

namespace jalvabex.prirovex.monocle.assets {
	/// <summary>
	/// The sockets a character provides.
	/// </summary>
	[Serializable]
	public class CharacterSocketMap {
		public List<CharacterSocketPoint> socketPoints = new List<CharacterSocketPoint>();
	}
}
