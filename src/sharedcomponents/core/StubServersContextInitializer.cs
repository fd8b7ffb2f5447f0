/*
 * Registers the tools' shared services and signals with the injector as cross-context singletons:
 * addCoreComponents binds the stub server service and the time and telemetry services, mapBindings
 * binds the server and chat signals, and Launch starts nothing.
 */
using strange.extensions.command.api;
using strange.extensions.injector.api;
using strange.extensions.mediation.api;
using jalvabex.prirovex.monocle.server;

namespace jalvabex.prirovex.sharedcomponents.core
{
	/// <summary>
	/// The tools' counterpart of ServersContextInitializer: the same services and signals, with a
	/// server service that connects to no game server or chat server. The tools bind the time
	/// sync command themselves.
	/// </summary>
	public class StubServersContextInitializer : IContextInitializer
	{
		public void addCoreComponents(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
		{
			injectionBinder.Bind<IServerService>().To<StubServerService>().ToSingleton().CrossContext();
			// TimeService's PostConstruct reads the context view, the SyncTimeSignal, the local
			// config service and its loaded signal, so the context must bind those too.
			injectionBinder.Bind<TimeService>().ToSingleton().CrossContext();
			// TelemetryService gets this IServerService injected and records events locally when
			// it has no server manager.
			injectionBinder.Bind<TelemetryService>().To<TelemetryService>().ToSingleton().CrossContext();
		}

		public void mapBindings(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
		{
			// Each signal is one shared instance, so a dispatch in any context reaches listeners
			// added in every other.
			injectionBinder.Bind<NewConfVersionAvailableSignal>().ToSingleton().CrossContext();
			injectionBinder.Bind<ConfUpgradeRequiredSignal>().ToSingleton().CrossContext();
			injectionBinder.Bind<ClientUpgradeRequiredSignal>().ToSingleton().CrossContext();
			injectionBinder.Bind<QuestsUpdatedSignal>().ToSingleton().CrossContext();
			injectionBinder.Bind<PvpLogUpdatedSignal>().ToSingleton().CrossContext();
			injectionBinder.Bind<ChatServerConnectedSignal>().ToSingleton().CrossContext();
			injectionBinder.Bind<ChatServerDisconnectedSignal>().ToSingleton().CrossContext();
			injectionBinder.Bind<ChatMessageReceivedSignal>().ToSingleton().CrossContext();
		}

		public void Launch(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
		{
		}
	}
}
