namespace jalvabex.prirovex.sharedcomponents.core
{
	/// <summary>
	/// A screen shown with parameters of type T. GameUIManager stores the screen with its
	/// parameters and shows it again by calling Show with them.
	/// </summary>
	public interface IGameComponent<T>
	{
		void Show(T viewParams);
	}
}
