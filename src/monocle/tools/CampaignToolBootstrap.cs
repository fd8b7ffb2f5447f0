/*
 * Unity entry point: on Awake it builds the campaign tool context around this view, keeps running
 * while unfocused, then dispatches SetupSignal to start loading.
 */
using strange.extensions.context.impl;
using UnityEngine;
using jalvabex.prirovex.sharedcomponents;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.tools
{
	public class CampaignToolBootstrap : ContextView {

		[Inject]
		public SetupSignal setupSignal { get; set; }

		void Awake()
		{
			Application.runInBackground = true;
			context = new CampaignToolContext(this);
			setupSignal.Dispatch();
        }

	}
}
