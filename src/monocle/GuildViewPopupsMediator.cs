/*
 * Wires GuildViewPopups to app signals: setup hides the view, start calls its Init, and the show
 * signal calls view.Show with its params. OnRemove detaches the same three listeners that
 * OnRegister adds, so a removed mediator leaves none behind.
 */
using strange.extensions.mediation.impl;
using UnityEngine;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
	public class GuildViewPopupsMediator : EventMediator
	{
		[Inject]
		public GuildViewPopups view { get; set; }
		[Inject]
		public SetupSignal setupSignal { get; set; }
		[Inject]
		public StartSignal readySignal { get; set; }
		[Inject]
		public ShowGuildViewPopupsSignal<GuildViewPopupsParams> showGuildViewPopupsSignal { get; set; }

		public override void OnRegister()
		{
			setupSignal.AddListener(OnSetupDetected);
			readySignal.AddListener(OnStartDetected);

			showGuildViewPopupsSignal.AddListener(view.Show);
		}

		public override void OnRemove()
		{
			setupSignal.RemoveListener(OnSetupDetected);
			readySignal.RemoveListener(OnStartDetected);

			showGuildViewPopupsSignal.RemoveListener(view.Show);
		}

		protected void OnSetupDetected()
		{
			// Guarded so a missing view does not throw when setup fires.
			if(view != null) {
				view.Hide();
			}
		}

		protected void OnStartDetected()
		{
			if(view != null) {
				view.Init();
			}
		}
	}
}
