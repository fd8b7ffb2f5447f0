/*
 * Registers the chat screens and the PvP activity log request. ChatView and ChatBarView are each
 * paired with a mediator. Their show signals are cross-context singletons, and the log request
 * signal is bound to a command. The other two hooks are empty.
 */
namespace jalvabex.prirovex.monocle
{
	public class ChatViewContextInitializer : jalvabex.prirovex.sharedcomponents.core.IContextInitializer
	{
		public ChatViewContextInitializer()
		{
		}

		public void addCoreComponents(strange.extensions.injector.api.IInjectionBinder injectionBinder, strange.extensions.mediation.api.IMediationBinder mediationBinder, strange.extensions.command.api.ICommandBinder commandBinder) 
		{

		}

		public void mapBindings(strange.extensions.injector.api.IInjectionBinder injectionBinder, strange.extensions.mediation.api.IMediationBinder mediationBinder, strange.extensions.command.api.ICommandBinder commandBinder)
		{
			mediationBinder.Bind<ChatView>().To<ChatViewMediator>();
			mediationBinder.Bind<ChatBarView>().To<ChatBarViewMediator>();

			injectionBinder.Bind<ShowChatBarViewSignal<ChatBarViewParams>>().ToSingleton().CrossContext();
			injectionBinder.Bind<ShowChatViewSignal<ChatViewParams>>().ToSingleton().CrossContext();

			// A command binding, unlike the injection bindings above: dispatching this signal runs
			// GetPvpActivityLogCommand.
			commandBinder.Bind(typeof(GetPvpActivityLogSignal<GetPvpActivityLogParams>)).To<GetPvpActivityLogCommand>();
		}

		public void Launch(strange.extensions.injector.api.IInjectionBinder injectionBinder, strange.extensions.mediation.api.IMediationBinder mediationBinder, strange.extensions.command.api.ICommandBinder commandBinder)
		{
		}
	}
}
