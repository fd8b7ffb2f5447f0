/*
 * Parameterless Strange signal; commands or listeners bound to it run on Dispatch.
 */
using UnityEngine;
using strange.extensions.signal.impl;

namespace jalvabex.prirovex.monocle
{
	public class SetupMonocleCoreSignal : Signal
	{
		public SetupMonocleCoreSignal(){}
	}
}
