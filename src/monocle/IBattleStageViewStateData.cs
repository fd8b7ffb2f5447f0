namespace jalvabex.prirovex.monocle
{
	/// <summary>
	/// Marks the live state of one battle that the battle stage view and its states share.
	/// </summary>
	public interface IBattleStageViewStateData
	{
	}
}
