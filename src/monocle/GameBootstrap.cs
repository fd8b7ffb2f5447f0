/*
 * Scene entry point. In Awake it builds the game context, starts Google Play Games where the
 * platform supports it, and then dispatches the setup signal. It also pauses telemetry when the
 * app loses focus and resumes it when focus returns.
 */
using jalvabex.prirovex.sharedcomponents.core;
using UnityEngine;
using strange.extensions.context.impl;

namespace jalvabex.prirovex.monocle
{
  public class GameBootstrap : ContextView
  {
    //_________________________________________________________
    [Inject]
    public SetupSignal setupGame
    {
      get;
      set;
    }

    //_________________________________________________________
    [Inject]
    public TelemetryService telemetryService
    {
      get;
      set;
    }

    //_________________________________________________________
    private void OnApplicationFocus(bool hasFocus)
    {
      if (!hasFocus)
      {
        telemetryService.PauseAllEvents();
      }
      else
      {
        telemetryService.ResumeAllEvents();
      }

    }

    //_________________________________________________________
    void Awake()
    {
      // setupGame is used at the end of Awake, so the context built here must have injected it by
      // then.
      context = new GameContext(this);

      //Start the PlayGamesPlatform *prior* to the application context being inialized, so that future injections will already have the platform initialized.
      if (GooglePlayGames.OurUtils.PlatformUtils.Supported)
      {
        GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
        var config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder().RequestServerAuthCode(false).Build();
        GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
        GooglePlayGames.PlayGamesPlatform.Activate();
      }

      // Listeners such as the tutorial popup mediator hide their views on this signal.
      setupGame.Dispatch();
    }
  }
}
