/*
 * Struct pairing a title string with a name string, both null by default.
 */
namespace jalvabex.prirovex.monocle
{
	public struct CreditsJsonEntry
	{
		public string title;
		public string name;
	}
}
