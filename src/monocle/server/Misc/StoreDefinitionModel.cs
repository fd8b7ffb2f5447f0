using System;
using System.Collections.Generic;

namespace jalvabex.prirovex.monocle.server.Misc
{
	/// <summary>
	/// The store catalog (STORE_CATALOG): the stores, the shipment stores (whose items come from
	/// the server) and the variant packs that override store items when a variant is applied.
	/// </summary>
	[Serializable]
	public class StoreDefinitionModel
	{
		public string version;
		public List<StoreDefinitionListInfo> stores = new List<StoreDefinitionListInfo>();
		public List<StoreDefinitionListInfo> shipmentStores = new List<StoreDefinitionListInfo>();
		public List<StoreDefinitionListInfo> variantPacks = new List<StoreDefinitionListInfo>();
	}
}
