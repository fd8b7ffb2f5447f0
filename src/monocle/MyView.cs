using strange.extensions.mediation.impl;

namespace jalvabex.prirovex.monocle
{
	/// <summary>
	/// Template view kept with MyViewMediator: hidden on setup, shown on start.
	/// </summary>
	public class MyView : View
	{
		public void Init()
		{
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		public void OnPlayerModelUpdated()
		{
		}
	}
}
