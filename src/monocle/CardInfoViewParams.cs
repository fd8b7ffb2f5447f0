/*
 * Wires the card info view into the injection setup. mapBindings pairs CardInfoView with its
 * mediator and registers the signal that carries CardInfoViewParams. The other two initializer
 * hooks do nothing. The signal and params classes defined here are the types that binding refers
 * to.
 */
namespace jalvabex.prirovex.monocle
{
	public class CardInfoViewContextInitializer : jalvabex.prirovex.sharedcomponents.core.IContextInitializer
	{
		public CardInfoViewContextInitializer()
		{
		}

		public void addCoreComponents(strange.extensions.injector.api.IInjectionBinder injectionBinder, strange.extensions.mediation.api.IMediationBinder mediationBinder, strange.extensions.command.api.ICommandBinder commandBinder) 
		{

		}

		public void mapBindings(strange.extensions.injector.api.IInjectionBinder injectionBinder, strange.extensions.mediation.api.IMediationBinder mediationBinder, strange.extensions.command.api.ICommandBinder commandBinder)
		{
			mediationBinder.Bind<CardInfoView>().To<CardInfoViewMediator>();

			// ToSingleton with CrossContext makes every injection point, in this context or
			// another, receive the same signal instance, so a dispatch anywhere reaches all its
			// listeners.
			injectionBinder.Bind<ShowCardInfoViewSignal<CardInfoViewParams>>().ToSingleton().CrossContext();

		}

		public void Launch(strange.extensions.injector.api.IInjectionBinder injectionBinder, strange.extensions.mediation.api.IMediationBinder mediationBinder, strange.extensions.command.api.ICommandBinder commandBinder)
		{

		}
	}

	/// <summary>
	/// This subclass only gives the signal its own type, so injection by type tells it apart from
	/// other one-argument signals.
	/// </summary>
	public class ShowCardInfoViewSignal<T> : strange.extensions.signal.impl.Signal<T>
	{
		public ShowCardInfoViewSignal()
		{
		}
	}

	public class CardInfoViewParams : jalvabex.prirovex.sharedcomponents.core.IViewParams
	{
		public string cardDefinitionID;
		public bool wasAwakened;
	}
}
