using strange.extensions.signal.impl;
using UnityEngine;
using jalvabex.prirovex.monocle;

namespace jalvabex.prirovex.sharedcomponents.core
{
	/// <summary>
	/// Customer service through the HelpShift help desk, as it answers with no help desk to show:
	/// Init completes at once, support has never replied (no unread response), and FAQ and
	/// conversation requests are accepted and logged.
	/// </summary>
	public class HelpShiftService : ICSService
	{
		public enum COMMANDS
		{
			SHOW_CONVERSATION,
			SHOW_FAQ
		}

		public HelpShiftService()
		{
			// Created here so listeners can attach before Init is called.
			IsInitComplete = new Signal();
		}

		public Signal IsInitComplete { get; private set; }

		public void Init()
		{
			Debug.Log("HelpShift service initialized");
			IsInitComplete.Dispatch();
		}

		public bool HasUnreadResponse()
		{
			return false;
		}

		public void ShowFAQ(DefaultPlayerModel player)
		{
			Debug.Log("HelpShift FAQ requested");
		}

		public void ShowConversation(DefaultPlayerModel player)
		{
			Debug.Log("HelpShift conversation requested");
		}
	}
}
