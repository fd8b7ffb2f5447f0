/*
 * View organizer contract adding a readable and writable StoreDefinitionInfo property named sdi.
 */
using jalvabex.prirovex.sharedcomponents.core;
namespace jalvabex.prirovex.monocle
{
	public interface IStoreItemOrg : IViewOrganizer
	{
		StoreDefinitionInfo sdi{ get; set; }
	}
}
