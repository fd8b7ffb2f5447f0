using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents;
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.injector.api;
using strange.extensions.mediation.api;
using strange.extensions.command.api;

namespace jalvabex.prirovex.monocle
{
    /// <summary>
    /// A contextInitializer applies to the Scene level context 
    /// and are used to specialize it.
    /// </summary>
    public class RewardRoomViewContextInitializer : IContextInitializer
    {
        public void addCoreComponents(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
        {
        }

        /// <summary>
        /// Binds the reward room view to its mediator, and registers the show signal as a
        /// cross-context singleton so other contexts can open the room.
        /// </summary>
        public void mapBindings(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
        {
            // you can add additional bindings that are specific to a given Scene
            mediationBinder.Bind<RewardRoomView>().To<RewardRoomViewMediator>();

            // add additional command signal bindings that are specific to a given scene:

            injectionBinder.Bind<ShowRewardRoomViewSignal<RewardRoomViewParams>>().ToSingleton().CrossContext();
        }

        public void Launch(IInjectionBinder injectionBinder, IMediationBinder mediationBinder, ICommandBinder commandBinder)
        {
        }
    }
}
