/*
 * Sets up the tool scene: it keeps Unity running while unfocused, builds an ST_Context around this
 * view, then dispatches the setup signal.
 */
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.context.impl;
using UnityEngine;

namespace jalvabex.prirovex.monocle.tools
{
	public class ST_Bootstrap : ContextView
	{
		[Inject]
		public SetupSignal setupSignal { get; set; }

		private void Awake()
		{
			Application.runInBackground = true;
			context = new ST_Context(this);
			setupSignal.Dispatch();
		}
	}
}
