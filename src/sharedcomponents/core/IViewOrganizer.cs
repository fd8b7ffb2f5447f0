namespace jalvabex.prirovex.sharedcomponents.core
{
	/// <summary>
	/// A part of a view that fills itself from the parameters it is given.
	/// </summary>
	public interface IViewOrganizer
	{
		void Populate(IViewOrganizerParameter parameters);
	}
}
