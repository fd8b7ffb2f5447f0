using System;
using UnityEngine;
using jalvabex.prirovex.monoclesandbox;

namespace jalvabex.prirovex.monocle.assets {
	/// <summary>
	/// An effect spawned during a skill animation when playback reaches timePercentage (0 to 1)
	/// of the clip, at the target socket, parented to it or not, optionally with its own pose.
	/// </summary>
	[Serializable]
	public class TimelineAnimationEffect {
		public float timePercentage;
		public IndependentEffectOrg effectPrefab;
		public Sockets targetSocket = Sockets.Default;
		public bool parentToSocket;
		public bool useCustomTransformValues;
		public Vector3 positionOverride = Vector3.zero;
		public Quaternion rotationOverride = Quaternion.identity;
		public Vector3 scaleOverride = Vector3.one;
	}
}
