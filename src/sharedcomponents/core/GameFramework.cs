namespace jalvabex.prirovex.sharedcomponents.core
{
	/// <summary>
	/// Names shared by the game's view framework.
	/// </summary>
	public class GameFramework
	{
		/// <summary>
		/// The background shown behind a view, sent as an int with ShowBackgroundViewSignal: 0
		/// hides the background (the view draws its own), 1 is the main menu's background and 2
		/// the one of the other menus.
		/// </summary>
		public enum BackgroundViewType
		{
			CampaignMissionSelectView = 0,
			MainMenuView = 1,
			MenuView = 2
		}
	}
}
