/*
 * Switches a combatant's base between an on look and a burned-out look by toggling two child
 * objects, either at once or after a delay.
 */
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
	public class CombatantBaseOrg : MonoBehaviour
	{
		public GameObject onState;
		public GameObject burnedOutState;

	    public enum BaseStates
	    {
	        On,
	        Off,
	    }

		public void SetState(BaseStates newState)
		{
		    switch (newState)
		    {
		        case BaseStates.On:
                    onState.SetActive(true);
                    burnedOutState.SetActive(false);
		            break;
		        // Off hides both objects, unlike SetBurnedOut, which shows the burned-out one.
		        case BaseStates.Off:
                    onState.SetActive(false);
                    burnedOutState.SetActive(false);
                    break;
		    }
		}

		public void BurnOut(float delay)
		{
			// Invoke finds SetBurnedOut by its name string, so renaming that method would stop the
			// call without any compile error.
			Invoke("SetBurnedOut", delay);
		}
		
		private void SetBurnedOut()
		{
			onState.SetActive(false);
			burnedOutState.SetActive(true);
		}
	}
}
