/*
 * Parameterless signal the setup command dispatches once its milestones run out.
 */
using strange.extensions.signal.impl;
using UnityEngine;

using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.tools.admin{
	public class AT_SetupDataCompleteSignal : Signal{
	}
}
