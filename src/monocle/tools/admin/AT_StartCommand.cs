/*
 * Runs when StartSignal fires, as bound in the admin context, and dispatches the singleton
 * show-main-view signal with true.
 */
using strange.extensions.command.impl;
using UnityEngine;


namespace jalvabex.prirovex.monocle.tools.admin{

	public class AT_StartCommand : Command{
		[Inject]
		public AT_ShowMainViewSignal<bool> showMainViewSignal { get; set; }

		public override void Execute() {
			Debug.Log( "AdminToolStartCommand loading..." );
			showMainViewSignal.Dispatch( true );
		}
    }
}
