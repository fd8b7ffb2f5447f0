/*
 * Sets up the game UI manager context for StrangeIoC. Only mapBindings does work: it pairs the UI
 * manager and splash screen views with their mediators, and binds the deep-link navigation, client
 * error and server command failure signals as shared singletons. addCoreComponents and Launch are
 * empty, so this context adds no core components or launch steps of its own.
 */
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.monocle.server.Requests;
using strange.extensions.signal.impl;
using strange.extensions.mediation.impl;
namespace jalvabex.prirovex.monocle
{
  //________________________________________________________________________________________________
  public class ShowGameUIManagerSignal<T> : Signal<T>
  {
  }

  //________________________________________________________________________________________________
  public class GameUIManagerContextInitializer : IContextInitializer
  {

    //______________________________________________
    public void addCoreComponents(strange.extensions.injector.api.IInjectionBinder injectionBinder, strange.extensions.mediation.api.IMediationBinder mediationBinder, strange.extensions.command.api.ICommandBinder commandBinder)
    {
    }

    //______________________________________________
    public void mapBindings(strange.extensions.injector.api.IInjectionBinder injectionBinder, strange.extensions.mediation.api.IMediationBinder mediationBinder, strange.extensions.command.api.ICommandBinder commandBinder)
    {
      // Each view type is paired with its mediator, which is created when the view registers.
      mediationBinder.Bind<GameUIManager>().To<GameUIManagerMediator>();
      mediationBinder.Bind<SplashScreenView>().To<SplashScreenMediator>();

      // Cross-context singletons: every context receives the same signal instances, so a dispatch
      // in one context reaches listeners in all of them.
      injectionBinder.Bind<NavigateDeepLinkSignal<string, IViewParams>>().ToSingleton().CrossContext();
      injectionBinder.Bind<ClientErrorSignal<string>>().ToSingleton().CrossContext();
      // The second type argument is the ErrorResponse type from the imported server requests
      // namespace.
      injectionBinder.Bind<ServerCommandFailedSignal<string, ErrorResponse>>().ToSingleton().CrossContext();
    }

    //______________________________________________
    public void Launch(strange.extensions.injector.api.IInjectionBinder injectionBinder, strange.extensions.mediation.api.IMediationBinder mediationBinder, strange.extensions.command.api.ICommandBinder commandBinder)
    { 
    }
  }
}
