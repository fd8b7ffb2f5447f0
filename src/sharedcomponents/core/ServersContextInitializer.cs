/*
 * Registers the server layer with a Strange context. addCoreComponents binds the server, time and
 * telemetry services as cross-context singletons, so every context sharing the binder gets the
 * same instances. mapBindings binds the shared signals the same way and routes the sync-time
 * signal to a command. Launch does nothing.
 */
using UnityEngine;
using strange.extensions.context.api;
using strange.extensions.injector.api;
using strange.extensions.mediation.api;
using strange.extensions.command.api;
using strange.extensions.command.impl;
using jalvabex.prirovex.sharedcomponents;
using jalvabex.prirovex.monocle.server;
using strange.extensions.context.impl;

namespace jalvabex.prirovex.sharedcomponents.core {
	public class ServersContextInitializer : IContextInitializer {
		public void addCoreComponents( IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder ) {
			// IServerService resolves to ServerService; StubServerService implements the same
			// interface and could be bound here instead.
			injectionBinder.Bind<IServerService>().To<ServerService>().ToSingleton().CrossContext();
			injectionBinder.Bind<TimeService>().ToSingleton().CrossContext();
			injectionBinder.Bind<TelemetryService>().To<TelemetryService>().ToSingleton().CrossContext();
		}

		public void mapBindings( IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder ) {
			injectionBinder.Bind<NewConfVersionAvailableSignal>().ToSingleton().CrossContext();
			injectionBinder.Bind<ConfUpgradeRequiredSignal>().ToSingleton().CrossContext();
			injectionBinder.Bind<ClientUpgradeRequiredSignal>().ToSingleton().CrossContext();
			injectionBinder.Bind<QuestsUpdatedSignal>().ToSingleton().CrossContext();
			injectionBinder.Bind<PvpLogUpdatedSignal>().ToSingleton().CrossContext();
			injectionBinder.Bind<ChatServerConnectedSignal>().ToSingleton().CrossContext();
			injectionBinder.Bind<ChatServerDisconnectedSignal>().ToSingleton().CrossContext();
			injectionBinder.Bind<ChatMessageReceivedSignal>().ToSingleton().CrossContext();

			// A command binding, not an injection binding: each dispatch of this signal runs a
			// SyncTimeCommand with the dispatched parameters.
			commandBinder.Bind<SyncTimeSignal<SyncTimeCommandParameters>>()	.To<SyncTimeCommand>();
		}

		public void Launch(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder) {
			return;
		}
    }
}
