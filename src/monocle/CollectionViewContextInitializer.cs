/*
 * Registers collection view wiring with the StrangeIoC binders; only mapBindings acts, pairing
 * CollectionView with CollectionViewMediator and binding ShowCollectionViewSignal<NoParams> as one
 * shared instance.
 */
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.injector.api;
using strange.extensions.mediation.api;
using strange.extensions.command.api;

namespace jalvabex.prirovex.monocle {
	public class CollectionViewContextInitializer : IContextInitializer {
		public void addCoreComponents(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder) {
		}
		
		public void mapBindings(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder) {
			mediationBinder.Bind<CollectionView>().To<CollectionViewMediator>();
			// CrossContext lets other contexts inject and fire this same signal instance.
			injectionBinder.Bind<ShowCollectionViewSignal<NoParams>>().ToSingleton().CrossContext();
		}
		
		public void Launch(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder) {
		}
	}
}
