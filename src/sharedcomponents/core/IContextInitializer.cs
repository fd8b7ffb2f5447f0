using strange.extensions.command.api;
using strange.extensions.injector.api;
using strange.extensions.mediation.api;

namespace jalvabex.prirovex.sharedcomponents.core
{
	/// <summary>
	/// One module's share of a context's bindings. A context runs every initializer through each
	/// phase in queue order: addCoreComponents for all, then mapBindings for all, then Launch.
	/// </summary>
	public interface IContextInitializer
	{
		void addCoreComponents(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder);

		void mapBindings(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder);

		void Launch(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder);
	}
}
