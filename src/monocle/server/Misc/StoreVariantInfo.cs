using System;

namespace jalvabex.prirovex.monocle.server.Misc
{
	/// <summary>
	/// Store-level overrides applied when a store variant is active; a null flag keeps the
	/// store's own value.
	/// </summary>
	[Serializable]
	public class StoreVariantInfo
	{
		public string variantID;
		public bool? storeEnabled;
		public bool? storeVisible;
	}
}
