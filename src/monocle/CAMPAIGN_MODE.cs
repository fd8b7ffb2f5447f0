/*
 * Enumerates two campaign modes; NORMAL comes first, so it is the zero default.
 */
namespace jalvabex.prirovex.monocle
{
	public enum CAMPAIGN_MODE
	{
		NORMAL,
		HARD
	}
}
