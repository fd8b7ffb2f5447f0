/*
 * Signal carrying one payload of type T for upgrading a skill.
 */
using strange;
using strange.extensions.signal.impl;

namespace jalvabex.prirovex.monocle
	{
	public class UpgradeSkillSignal<T> : Signal<T>
		{
		}
	}
