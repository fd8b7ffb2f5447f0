/*
 * Exposes an animation event that announces the end of a disk spin to subscribers of
 * finishSpinningCallback.
 */
using System;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
	[RequireComponent(typeof (Animator))]
	public class RewardDiskOrg : MonoBehaviour
	{
		#region Callback Event Definition
		/// <summary>
		/// An empty handler is already attached when the object is created.
		/// </summary>
		public event Action finishSpinningCallback = () => {};
		#endregion
		
		[SerializeField] public Animator controller;

		#region Animation Events
		public void OnFinishSpinning()
		{
			if (finishSpinningCallback != null)
				finishSpinningCallback();
		} 
		#endregion
	}
}
