/*
 * Carries what a battle stage view is opened with: mission data, both sides' card lists, a combat
 * seed, a borrowed card and PvP opponent details.
 */
using System;
using jalvabex.prirovex.monocle;
using System.Collections.Generic;
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.monocle.server.Requests;
using UnityEngine;
using jalvabex.prirovex.monocle.combat;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
	public class BattleStageViewParams : IViewParams
	{

		public string pvpOpponentID;
		public string pvpSetName;

		public DateTime pvpCombatExpiredTime;

		public MissionDefinitionInfo missionInfo;

		/// <summary>
		/// Starts empty rather than null, so readers can iterate it even when no cards were given.
		/// </summary>
		public List<CardStateInfo> playerList = new List<CardStateInfo>();

		public List<CardStateInfo> pvpEnemyList = new List<CardStateInfo>();

		public long combatSeed;

		public BorrowCardInfo borrowed;

		public bool preventPlayerTag;

		public bool hideWaveAndEnvironmentData;

	}
}
