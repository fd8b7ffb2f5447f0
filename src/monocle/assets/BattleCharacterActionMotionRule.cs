namespace jalvabex.prirovex.monocle.assets {
	/// <summary>
	/// How a character moves for a skill: not at all, up to one target or to the centre of all
	/// targets, in melee or ranged distance.
	/// </summary>
	public enum BattleCharacterActionMotionRule {
		None,
		Melee,
		MeleeAll,
		Ranged,
		RangedAll
	}
}
