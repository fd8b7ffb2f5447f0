namespace jalvabex.prirovex.sharedcomponents.core
{
	/// <summary>
	/// Marks the player model bound in the context; PlayerService reads it as a DefaultPlayerModel.
	/// </summary>
	public interface IPlayerModel
	{
	}
}
