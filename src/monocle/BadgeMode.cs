/*
 * Enumerates badge modes; COUNTER is explicitly zero, so it is the default value.
 */
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
	public enum BadgeMode
	{
		COUNTER = 0,
		CHECKED,
		LOCKED,
	}
}
