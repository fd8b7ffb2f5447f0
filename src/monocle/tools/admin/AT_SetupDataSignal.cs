/*
 * Parameterless signal whose dispatch runs the admin tool's setup command.
 */
using strange.extensions.signal.impl;
using UnityEngine;

using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.tools.admin{
	public class AT_SetupDataSignal : Signal{
	}
}
