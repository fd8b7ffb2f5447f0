using System.Collections.Generic;

namespace jalvabex.prirovex.monocle
{
    /// <summary>
    /// Title: StoresContainerOrg
    /// Purpose: Manages the container for the stores and populates the scrollcontroller with each store type (Card, Gem, Gold)
    ///          each of which has a generated layout for them.
    /// </summary>
    public class StoresContainerOrg : BaseStoresContainerOrg
    {
        /// <summary>
        /// Returns null when no parameters were set, so callers must handle a null list.
        /// </summary>
        protected override List<StoreDefinitionListInfo> GetStore()
        {
            if (parameters != null)
            {
                return parameters.storeDefinitionService.GetStores();
            }
            return null;
        }
    }
}
