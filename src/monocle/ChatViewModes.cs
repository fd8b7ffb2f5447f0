/*
 * Chat view modes with explicit values; Invalid is zero, so an unset field reads Invalid.
 */
namespace jalvabex.prirovex.monocle
{
	public enum ChatViewModes
	{
		Invalid = 0,
		Guild = 1,
		GuildAdmin = 2,
		PvpIslandLog = 3,
	}
}
