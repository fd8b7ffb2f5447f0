/*
 * Sets up bindings for the mission-select view. It maps the view to its mediator and registers two
 * signals as singletons shared across contexts. The core-component and launch steps do nothing.
 */
using strange.extensions.command.api;
using strange.extensions.injector.api;
using strange.extensions.mediation.api;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
    public class CampaignMissionSelectViewContextInitializer : IContextInitializer
    {
		public CampaignMissionSelectViewContextInitializer() { }

		public void addCoreComponents(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder) { }

		public void mapBindings(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
		{
			mediationBinder.Bind<CampaignMissionSelectView>().To<CampaignMissionSelectViewMediator>();
			// CrossContext shares one instance with other contexts, so a dispatch from any of them
			// reaches these listeners.
			injectionBinder.Bind<ShowCampaignMissionSelectViewSignal<CampaignMissionSelectViewParams>>().ToSingleton().CrossContext();
			// Bound only for string, so injecting it with another type argument finds no binding
			// here.
			injectionBinder.Bind<CampaignMissionModelSelectedSignal<string>>().ToSingleton().CrossContext();
		}

		public void Launch(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder) { }
	}
}
