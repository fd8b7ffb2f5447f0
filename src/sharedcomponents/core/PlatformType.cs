namespace jalvabex.prirovex.sharedcomponents.core
{
	/// <summary>
	/// The platform an analytics service reports.
	/// </summary>
	public enum PlatformType
	{
		UNKNOWN
	}
}
