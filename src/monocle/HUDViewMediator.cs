/*
 * Mediates HUDView. On register it subscribes view handlers to player-model updates, tutorial
 * highlight requests and back-button visibility, plus its own setup and start handlers. OnRemove
 * unsubscribes the same five listeners. Setup hides the view and start initialises it.
 */
using System;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.mediation.impl;
using UnityEngine;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.popupmanager;

namespace jalvabex.prirovex.monocle 
{

public class HUDViewMediator : EventMediator 
{
	[Inject]
	public HUDView view { get; set; }
	[Inject]
	public SetupSignal setupSignal { get; set; }
	[Inject]
	public StartSignal readySignal { get; set; }
	[Inject]
	public PlayerModelUpdatedSignal playerModelUpdatedSignal { get; set; }
	[Inject]
	public ShowHudNavBackButtonSignal<bool,string> showHudNavBackButtonSignal { get; set; }
	[Inject]
	public TellFtuePopupViewAboutHighlightElementSignal<FtueSequenceStepHighlight, Action<FtueSequenceStepHighlight>> tellFtuePopupViewAboutHighlightElementSignal { get; set; }
	
	public override void OnRegister ()
	{
		setupSignal.AddListener (OnSetupDetected);
		readySignal.AddListener (OnStartDetected);
		// OnDataReceived runs on every player model update, for example after
		// ClaimInboxItemCommand fills the player model from a claim reply.
		playerModelUpdatedSignal.AddListener(view.OnDataReceived);
		tellFtuePopupViewAboutHighlightElementSignal.AddListener(view.FtueNeedsHighlightElement);
		showHudNavBackButtonSignal.AddListener (view.ShowNavBackButton);
	}

	/// <summary>
	/// Each removal is skipped when its signal is null, so teardown does not throw on a null
	/// signal.
	/// </summary>
	public override void OnRemove ()
	{
		if (setupSignal != null)
			setupSignal.RemoveListener(OnSetupDetected);

		if (readySignal != null)
			readySignal.RemoveListener(OnStartDetected);

		if(playerModelUpdatedSignal != null)
			playerModelUpdatedSignal.RemoveListener(view.OnDataReceived);

		if(tellFtuePopupViewAboutHighlightElementSignal != null)
			tellFtuePopupViewAboutHighlightElementSignal.RemoveListener(view.FtueNeedsHighlightElement);

		if (showHudNavBackButtonSignal != null)
			showHudNavBackButtonSignal.RemoveListener (view.ShowNavBackButton);
	}

	protected void OnSetupDetected ( )
	{
		view.Hide ();
	}

	protected void OnStartDetected()
	{
		view.Init();
	}
}
}
