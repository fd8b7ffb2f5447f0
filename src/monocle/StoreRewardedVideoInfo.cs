using System;

namespace jalvabex.prirovex.monocle
{
	/// <summary>
	/// Marks a store item as bought by watching a rewarded video; availability rules how often
	/// the video can be watched (the availability item regenerates like a free ticket).
	/// </summary>
	[Serializable]
	public class StoreRewardedVideoInfo
	{
		public FreeTicket availability;
	}
}
