namespace jalvabex.prirovex.sharedcomponents.core
{
	/// <summary>
	/// Marks the parameters a view is shown with, so views and their parameters can be queued and
	/// passed around together.
	/// </summary>
	public interface IViewParams
	{
	}
}
