namespace jalvabex.prirovex.sharedcomponents
{
	/// <summary>
	/// Marks a service that loads assets from asset bundles.
	/// </summary>
	public interface IAssetsManagable
	{
	}
}
