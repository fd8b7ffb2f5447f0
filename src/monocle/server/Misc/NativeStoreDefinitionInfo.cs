using System;

namespace jalvabex.prirovex.monocle.server.Misc
{
	/// <summary>
	/// The id of a store product in one platform store. storeType is "APPLE", "GOOGLE_PLAY" or
	/// "MOCK".
	/// </summary>
	[Serializable]
	public class NativeStoreDefinitionInfo
	{
		public string storeType;
		public string id;
	}
}
