using strange.extensions.command.api;
using strange.extensions.injector.api;
using strange.extensions.mediation.api;
using jalvabex.prirovex.monocle;
using jalvabex.prirovex.monocle.server.Requests;

namespace jalvabex.prirovex.sharedcomponents.core
{
	/// <summary>
	/// Registers the native platform sign-in service (Google Play Games / Game Center) as one
	/// instance shared by all contexts.
	/// </summary>
	public class NativePlatformAuthContextInitializer : IContextInitializer
	{
		public void addCoreComponents(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
		{
			injectionBinder.Bind<NativePlatformAuthService>().ToSingleton().CrossContext();
		}

		public void mapBindings(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
		{
		}

		public void Launch(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
		{
		}
	}
}
