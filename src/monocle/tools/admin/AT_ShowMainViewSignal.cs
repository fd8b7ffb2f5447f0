/*
 * Signal carrying one value; the start command dispatches its bool form with true.
 */
using strange.extensions.signal.impl;
using UnityEngine;

namespace jalvabex.prirovex.monocle.tools.admin{
	public class AT_ShowMainViewSignal<T> : Signal<T>{
	}
}
