namespace jalvabex.prirovex.sharedcomponents.core
{
	/// <summary>
	/// Marks the data passed to an IViewOrganizer's Populate; each organizer casts it to its own
	/// parameter class.
	/// </summary>
	public interface IViewOrganizerParameter
	{
	}
}
