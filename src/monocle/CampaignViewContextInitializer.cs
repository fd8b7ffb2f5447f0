/*
 * Registers campaign bindings with the StrangeIoC context. addCoreComponents makes
 * CampaignsService and CampaignsModel cross-context singletons. mapBindings pairs CampaignView
 * with its mediator, shares ShowCampaignViewSignal across contexts, and routes four signals to
 * commands, so dispatching the ResetAttemptTickets, EndMission, SimulateMission or StartMission
 * signal runs the matching command. Launch adds nothing.
 */
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.command.api;
using strange.extensions.injector.api;
using strange.extensions.mediation.api;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{	
	public class CampaignViewContextInitializer : IContextInitializer
	{
		public CampaignViewContextInitializer()
		{
		}			
		
		public void addCoreComponents (IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
		{
			injectionBinder.Bind<CampaignsService>().To<CampaignsService>().ToSingleton().CrossContext();
			injectionBinder.Bind<CampaignsModel>().To<CampaignsModel>().ToSingleton().CrossContext();
		}

		public void mapBindings (IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
		{
			mediationBinder.Bind<CampaignView>().To<CampaignViewMediator>();
			injectionBinder.Bind<ShowCampaignViewSignal<CampaignViewParams>>().ToSingleton().CrossContext();
			// With a signal-to-command binding, each dispatch creates a new command with the
			// signal payload injected; this is how EndMissionCommand receives its
			// EndMissionParams.
			commandBinder.Bind<ResetAttemptTicketsSignal<ResetAttemptTicketsParams>>().To<ResetAttemptTicketsCommand>();
			commandBinder.Bind<EndMissionSignal<EndMissionParams>>().To<EndMissionCommand>();
			commandBinder.Bind<SimulateMissionSignal<SimulateMissionParams>>().To<SimulateMissionCommand>();
			commandBinder.Bind<StartMissionSignal<StartMissionParams>>().To<StartMissionCommand>();
		}

		public void Launch (IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
		{			
		}
	}
}
