/*
 * Connects the injected FtuePopupView to the signal bus. On registration it subscribes two local
 * handlers to the setup and start signals, and it subscribes four view methods directly to the
 * popup signals. On removal it unsubscribes the same six. Setup hides the view and start
 * initializes it, so a setup dispatch, as GameBootstrap sends in Awake, keeps the popups hidden
 * until start arrives. All state lives in the injected properties, which must be filled before
 * OnRegister runs.
 */
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
  public class FtuePopupViewMediator : EventMediator
  {
    //_________________________________________________________
    [Inject]
    public FtuePopupView view
    {
      get;
      set;
    }

    //_________________________________________________________
    [Inject]
    public SetupSignal setupSignal
    {
      get;
      set;
    }

    //_________________________________________________________
    [Inject]
    public StartSignal readySignal
    {
      get;
      set;
    }

    //_________________________________________________________
    [Inject]
    public ShowFtuePopupViewSignal<ShowFtuePopupViewSignalParams> showFtuePopupViewSignal
    {
      get;
      set;
    }

    //_________________________________________________________
    [Inject]
    public ShowMissionConvoPopupViewSignal<FtueSequenceStepConversation, System.Action> showMissionConvoPopupViewSignal
    {
      get;
      set;
    }

    //_________________________________________________________
    [Inject]
    public HideAnyFtuePopupViewSignal hideAnyFtuePopupViewSignal
    {
      get;
      set;
    }

    //_________________________________________________________
    [Inject]
    public ShowHidingPanelPopupSignal<bool> showHidingPanelPopupSignal
    {
      get;
      set;
    }

    //_________________________________________________________
    //
    // These functions are called when the prefab instance is successfully loaded into a scene.
    public override void OnRegister()
    {
      setupSignal.AddListener(OnSetupDetected);
      readySignal.AddListener(OnStartDetected);
      // These four lines take instance methods of view, so view must already be injected here,
      // because taking a method group from a null object throws.
      showFtuePopupViewSignal.AddListener(view.OnShowFtuePopup);
      showMissionConvoPopupViewSignal.AddListener(view.OnShowMissionConvoPopup);
      hideAnyFtuePopupViewSignal.AddListener(view.HideAnyPopups);
      showHidingPanelPopupSignal.AddListener(view.ShowHidingPanel);
    }

    //_________________________________________________________
    public override void OnRemove()
    {
      // Delegates built from the same target and the same method compare equal, so each removal
      // matches the listener that OnRegister added.
      setupSignal.RemoveListener(OnSetupDetected);
      readySignal.RemoveListener(OnStartDetected);
      showFtuePopupViewSignal.RemoveListener(view.OnShowFtuePopup);
      showMissionConvoPopupViewSignal.RemoveListener(view.OnShowMissionConvoPopup);
      hideAnyFtuePopupViewSignal.RemoveListener(view.HideAnyPopups);
      showHidingPanelPopupSignal.RemoveListener(view.ShowHidingPanel);
    }

    //_________________________________________________________
    protected void OnSetupDetected()
    {
      if (view != null)
      {
        // Hiding on setup means no popup shows before the start signal calls Init.
        view.Hide();
      }
    }

    //_________________________________________________________
    protected void OnStartDetected()
    {
      if (view != null)
      {
        view.Init();
      }
    }
  }
}
