/*
 * Contract whose Begin and End return IEnumerator objects, so they can run as Unity coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
	public interface IPlaybackSequence
	{
		IEnumerator Begin();
		IEnumerator End();
	}
}
