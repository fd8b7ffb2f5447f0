using System;
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.mediation.impl;

namespace jalvabex.prirovex.monocle
{
	/// <summary>
	/// Hides the quests view on setup, refreshes it when quests or the player model change, and
	/// answers requests for its display mode.
	/// </summary>
	public class QuestsViewMediator : EventMediator
	{
		[Inject]
		public QuestsView view { get; set; }

		[Inject]
		public SetupSignal setupSignal { get; set; }

		[Inject]
		public QuestsUpdatedSignal questsUpdatedSignal { get; set; }

		[Inject]
		public PlayerModelUpdatedSignal playerModelUpdatedSignal { get; set; }

		[Inject]
		public GetQuestsViewModeSignalSignal<Action<QuestsView.QuestDisplayMode>> getQuestsViewModeSignalSignal { get; set; }

		public override void OnRegister()
		{
			setupSignal.AddListener(OnSetupDetected);
			questsUpdatedSignal.AddListener(OnQuestsChanged);
			playerModelUpdatedSignal.AddListener(OnQuestsChanged);
			getQuestsViewModeSignalSignal.AddListener(OnGetQuestsViewMode);
		}

		public override void OnRemove()
		{
			setupSignal.RemoveListener(OnSetupDetected);
			questsUpdatedSignal.RemoveListener(OnQuestsChanged);
			playerModelUpdatedSignal.RemoveListener(OnQuestsChanged);
			getQuestsViewModeSignalSignal.RemoveListener(OnGetQuestsViewMode);
		}

		protected void OnSetupDetected()
		{
			if (view != null)
			{
				view.Hide();
			}
		}

		/// <summary>
		/// Only a visible view is rebuilt; a hidden one is rebuilt when it is shown.
		/// </summary>
		protected void OnQuestsChanged()
		{
			if (view != null && view.gameObject.activeInHierarchy)
			{
				view.Refresh();
			}
		}

		protected void OnGetQuestsViewMode(Action<QuestsView.QuestDisplayMode> callback)
		{
			if (callback != null)
			{
				callback(view.GetDisplayMode());
			}
		}
	}
}
