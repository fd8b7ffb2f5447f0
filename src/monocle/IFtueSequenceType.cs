/*
 * Contract with one query: whether this sequence type uses the FTUE popup view.
 */
namespace jalvabex.prirovex.monocle
{
	public interface IFtueSequenceType
	{
		bool UsesFtuePopupView();
	}
}
