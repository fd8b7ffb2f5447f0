namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// The game definition files listed in the configuration download. Unrecognized server names
	/// read as UNKNOWN (see the importer in GameDefsInfo).
	/// </summary>
	public enum GameDefsType {
		UNKNOWN,
		ASSET_BUNDLES,
		CAMPAIGN_CATALOG,
		CARD_CATALOG,
		CARD_RULES,
		DAILY_REWARDS,
		EQUIPMENT_RULES,
		EVENT_SCHEDULE,
		FTUE_RULES,
		GAME_RULES,
		GUILD_RULES,
		ISLAND_PVP_RULES,
		PLAYER_RULES,
		PVP_RULES,
		QUEST_CATALOG,
		QUEST_RULES,
		SET_RULES,
		SHARED_LOOT_CATALOG,
		STORE_CATALOG,
		TAG_RULES,
	}
}
