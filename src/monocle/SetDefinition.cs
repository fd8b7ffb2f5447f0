using System;
using System.Collections.Generic;

namespace jalvabex.prirovex.monocle
{
	/// <summary>
	/// A battle set: the scene that is loaded for it, the bundle holding that scene, and the
	/// environment tags it gives to combat.
	/// </summary>
	[Serializable]
	public class SetDefinition
	{
		public string setName;
		public string sceneName;
		public string bundleName;
		public List<string> tags = new List<string>();
	}
}
