using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
	public abstract class DataButton : MonoBehaviour
	{
		/// <summary>
		/// Populate the specified data.
		/// </summary>
		/// <param name="data">Data.</param>
		public abstract void Populate<T>(T data);

		/// <summary>
		/// Occurs when we are clicked.
		/// </summary>
		public event System.EventHandler Click;

		/// <summary>
		/// Activate the specified isActivated state.
		/// </summary>
		/// <param name="isActivated">Whether we are clickable or not.</param>
		public virtual void Activate(bool isActivated)
		{
			// Buttons without a Button component are left as they are, and Activate does nothing.
			Button button = transform.GetComponent<Button>();
			if(button != null)
			{
				button.interactable = isActivated;
			}
		}

		/// <summary>
		/// Raises the click event.
		/// </summary>
		/// <param name="e">E.</param>
		protected virtual void OnClick(System.EventArgs e)
		{
			// Copies the handler first so an unsubscribe between the check and the call cannot
			// make it null.
			System.EventHandler handler =  Click;
			if(handler != null)
			{
				handler(this, e);
			}
		}

		/// <summary>
		/// Gets the data.
		/// </summary>
		/// <returns>Current data.</returns>
		public abstract T GetData<T>();
	}
}
