namespace jalvabex.prirovex.sharedcomponents.core
{
	/// <summary>
	/// A screen GameUIManager can hide. OnNavBackButtonTriggered returns true when the screen
	/// closed itself on the back button, false when it keeps itself open.
	/// </summary>
	public interface HideableGameComponent
	{
		void Hide();

		bool OnNavBackButtonTriggered();
	}
}
