using System;
using System.Collections.Generic;

namespace jalvabex.prirovex.monocle
{
	/// <summary>
	/// The tag rules (TAG_RULES): tags shown to the player, and tags used only internally.
	/// </summary>
	[Serializable]
	public class TagRulesModel
	{
		public string version;
		public List<string> validTags = new List<string>();
		public List<string> hiddenTags = new List<string>();
	}
}
