/*
 * Routes the five render signals and the shared setup and start signals to the injected
 * CharacterRenderView. Setup hides the view and start initialises it. Show, rotate, tap, headshots
 * and equip stat display go straight to view methods of the matching signature. OnRemove mirrors
 * OnRegister one for one.
 */
using strange.extensions.mediation.impl;
using System.Collections.Generic;
using UnityEngine;

namespace jalvabex.prirovex.monocle {
	public class CharacterRenderViewMediator : EventMediator
	{
		[Inject]
		public CharacterRenderView view{get;set;}

		[Inject]
		public jalvabex.prirovex.sharedcomponents.core.SetupSignal setupSignal { get; set; }

		[Inject]
		public jalvabex.prirovex.sharedcomponents.core.StartSignal readySignal { get; set; }

		[Inject]
		public ShowCharacterRenderViewSignal<CharacterRenderViewParams> showCharacterRenderViewSignal { get; set; }
		[Inject]
		public RotateCharacterRenderViewSignal<float> rotateCharacterRenderViewSignal { get; set; }
		[Inject]
		public TapCharacterRenderViewSignal<bool> tapCharacterRenderViewSignal { get; set; }
		[Inject]
		public TakeCharacterHeadshotsSignal takeCharacterHeadshotsSignal { get; set; }
		[Inject]
		public ShowStatsOnEquipSignal<List<StatBoostDefinition>> showStatsOnEquipSignal { get; set; }

		public override void OnRegister ()
		{
			setupSignal.AddListener(OnSetupDetected);
			readySignal.AddListener(OnStartDetected);
			// The payload type of each signal must match the parameter of the view method it
			// calls: params for Show, a float for RotateCharacter, a bool for TapCharacter, none
			// for TakeHeadshots, and the boost list for DisplayPopcornOnEquip.
			showCharacterRenderViewSignal.AddListener (view.Show);
			rotateCharacterRenderViewSignal.AddListener (view.RotateCharacter);
			tapCharacterRenderViewSignal.AddListener (view.TapCharacter);
			takeCharacterHeadshotsSignal.AddListener (view.TakeHeadshots);
			showStatsOnEquipSignal.AddListener (view.DisplayPopcornOnEquip);
		}

		public override void OnRemove ()
		{
			// Each line undoes the matching AddListener. A signal added above but missing here
			// would keep calling a removed view.
			setupSignal.RemoveListener(OnSetupDetected);
			readySignal.RemoveListener(OnStartDetected);
			showCharacterRenderViewSignal.RemoveListener (view.Show);
			rotateCharacterRenderViewSignal.RemoveListener (view.RotateCharacter);
			tapCharacterRenderViewSignal.RemoveListener (view.TapCharacter);
			takeCharacterHeadshotsSignal.RemoveListener (view.TakeHeadshots);
			showStatsOnEquipSignal.RemoveListener (view.DisplayPopcornOnEquip);
		}

		protected void OnSetupDetected ()
		{
			if (view != null)
			{
				view.Hide ();
			}
		}

		protected void OnStartDetected()
		{
			if (view != null)
			{
				view.Init ();
			}
		}
	}
}
