/*
 * Two-argument Strange signal type whose payload types are chosen where it is bound.
 */
using UnityEngine;
using UnityEngine.UI;

using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
    public class ShowSkillUpgradePopupViewSignal<T, U> : strange.extensions.signal.impl.Signal<T, U>{ }
}
