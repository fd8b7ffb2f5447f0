/*
 * Connects CampaignMissionSelectView to context signals: setup hides the view, start calls its
 * Init, and player model updates and mission model selections go straight to the view's handlers.
 * OnRegister adds the listeners and OnRemove removes the same delegates, so the view stops
 * receiving these signals once the mediator is removed.
 */
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.mediation.impl;

namespace jalvabex.prirovex.monocle
{	
	public class CampaignMissionSelectViewMediator : EventMediator
	{		
		[Inject] public CampaignMissionSelectView view{ get; set; }
		[Inject] public SetupSignal setupSignal {get;set;}
		[Inject] public StartSignal readySignal {get;set;}
		[Inject] public PlayerModelUpdatedSignal playerModelUpdatedSignal{ get; set; }
		[Inject] public CampaignMissionModelSelectedSignal<string> campaignMissionModelSelectedSignal { get; set; }

		public override void OnRegister()
		{
			setupSignal.AddListener(this.OnSetupDetected);
			readySignal.AddListener(this.OnStartDetected);
			playerModelUpdatedSignal.AddListener(view.OnPlayerModelUpdated);
			// The selection signal's string payload is the mission ID that OnModelSelected
			// resolves.
			campaignMissionModelSelectedSignal.AddListener(view.OnModelSelected);
		}

		public override void OnRemove()
		{
			setupSignal.RemoveListener(this.OnSetupDetected);
			readySignal.RemoveListener(this.OnStartDetected);
			playerModelUpdatedSignal.RemoveListener(view.OnPlayerModelUpdated);
			campaignMissionModelSelectedSignal.RemoveListener(view.OnModelSelected);
		}

		protected void OnSetupDetected()
		{
			if (view != null) {
				view.Hide();
			}
		}

		protected void OnStartDetected()
		{
			if (view != null) {
				view.Init();
			}
		}

		protected void OnPlayerModelUpdated()
		{ 
			view.OnPlayerModelUpdated();
		}
	}
}
