/*
 * Struct giving a group name and an array of CreditsJsonEntry items, null by default.
 */
namespace jalvabex.prirovex.monocle
{
	public struct CreditsJsonGroup
	{
		public string groupName;
		public CreditsJsonEntry[] sequence;
	}
}
