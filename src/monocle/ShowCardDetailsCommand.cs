/*
 * A StrangeIoC command with an injected player model; its Execute performs no work.
 */
using jalvabex.prirovex.sharedcomponents.core;
using strange;
using strange.extensions.injector.api;
using strange.extensions.command.impl;
using strange.extensions.signal.impl;
using UnityEngine;


namespace jalvabex.prirovex.monocle
	{
	public class ShowCardDetailsCommand : Command
		{
		[Inject]
		public IPlayerModel playerModel{ get; set;}

		public override void Execute ()
			{
			}
		}
	}
