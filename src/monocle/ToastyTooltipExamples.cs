using UnityEngine;

namespace jalvabex.prirovex.monocle
{	
	/// A basic button. On a button hold event, move in a direction
	public class ExampleHoldButton : MonoBehaviour
	{
		[SerializeField]
		private float moveDistance = 0.5f;
	    
		/// <summary>
		/// Each call scales by Time.deltaTime, so calling it once per frame keeps the rate
		/// independent of frame rate.
		/// </summary>
		public void OnHold ()
		{
			Move(moveDistance);
		}

		private void Move (float distance)
		{
			float targetRotateZ = Time.deltaTime * distance;
		    
			gameObject.transform.Rotate(new Vector3(0f, 0f, targetRotateZ));
		}
	}

	/// A basic button. On a button press event, wait for the number of seconds.
	/// If during this wait the button is released, move in the opposite direction.
	/// Otherwise, move towards the target.
	public class ExampleTooltipButton : MonoBehaviour
	{
		private bool isPressed = false;
		private float currentTime = 0f;
		
	    [SerializeField]
	    private float holdTime = 0.5f;
	    [SerializeField]
	    private float moveDistance = 50f;
		
		private void Update()
		{
			// Movement starts only once the press has lasted holdTime; a holdTime of zero or less
			// disables it.
			if (isPressed)
			{
				currentTime += Time.deltaTime;
				
				if (currentTime >= holdTime && holdTime > 0f)
				{
					Move(moveDistance);
				}
			}
		}

		private void Move (float distance)
		{
			var currentPosition = gameObject.transform.position;
			float targetPositionY = gameObject.transform.position.y + Time.deltaTime * distance;
			
			gameObject.transform.position = new Vector3(currentPosition.x, targetPositionY, currentPosition.z);
		}

	    public void OnPress ()
		{
			isPressed = true;
			currentTime = 0f;
		}

		public void OnRelease ()
		{
			isPressed = false;

			// A release before holdTime counts as a tap and makes one step ten times larger in the
			// opposite direction, e.g. 50 becomes -500 * deltaTime.
			if (currentTime < holdTime)
			{
				Move(moveDistance * -10f);
			}
			
			currentTime = 0f;
		}
	}
}
