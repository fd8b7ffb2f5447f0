using strange.extensions.signal.impl;
using jalvabex.prirovex.monocle;

namespace jalvabex.prirovex.sharedcomponents.core
{
	/// <summary>
	/// Customer service (help desk): FAQ, conversations with support and the unread-reply badge.
	/// IsInitComplete is dispatched when Init has finished.
	/// </summary>
	public interface ICSService
	{
		Signal IsInitComplete { get; }

		void Init();

		bool HasUnreadResponse();

		void ShowFAQ(DefaultPlayerModel player);

		void ShowConversation(DefaultPlayerModel player);
	}
}
