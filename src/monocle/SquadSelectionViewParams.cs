/*
 * Carries the inputs for opening the squad selection screen, including a completion callback that
 * takes the mission definition, a string list and borrow card info.
 */
using System;
using System.Collections.Generic;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
	public class SquadSelectionViewParams : IViewParams
	{
		public MissionDefinitionInfo missionDefinitionInfo;
		public string setName;
		public PvpLeaderboardEntryInfo pvpLeaderboardEntryInfo;
		public Action<MissionDefinitionInfo, List<string>, BorrowCardInfo> selectionCompleteCallback;
		public bool canBorrowCards;
	} 
}
