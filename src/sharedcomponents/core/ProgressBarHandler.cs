using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.sharedcomponents.core
{
	/// <summary>
	/// A progress bar: value, from 0 to 1, is shown as the fill amount of the fill image.
	/// </summary>
	public class ProgressBarHandler : MonoBehaviour
	{
		[SerializeField]
		private Image fillImage;

		private float currentValue;

		public float value
		{
			get { return currentValue; }
			set
			{
				currentValue = Mathf.Clamp01(value);
				if (fillImage != null)
				{
					fillImage.fillAmount = currentValue;
				}
			}
		}
	}
}
