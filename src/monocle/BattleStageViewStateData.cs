using System;
using jalvabex.prirovex.monoclesandbox;
using System.Collections.Generic;
using jalvabex.prirovex.monocle.server.Requests;
using UnityEngine;
using System.Linq;
using jalvabex.prirovex.monocle.combat;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
	/// <summary>
	/// Live state of one battle: combatant lists, model-to-view lookup, selection, timing and end
	/// flags.
	/// </summary>
	public class BattleStageViewStateData : IBattleStageViewStateData
	{
		public BattleStageViewParams viewParams;

		// List of all the combatants in the battle
		public List<CombatCardState> allCombatantsList = new List<CombatCardState>();

		// List of all the player combatants in the battle
		public List<CombatCardState> playerCombatantsList = new List<CombatCardState>();

		// List of all the enemy combatants in the battle
		public List<CombatCardState> enemyCombatantsList = new List<CombatCardState>();

		// List of all the player stage sprites
		public List<CombatantBaseOrg> playerStagePieces = new List<CombatantBaseOrg>();

		// List of all the enemy stage sprites
		public List<CombatantBaseOrg> enemyStagePieces = new List<CombatantBaseOrg>();

		/// <summary>
		/// Each combat state maps to its stage character. Look it up through GetCharacterContainer.
		/// </summary>
		public Dictionary<CombatCardState, BattleStageCharacterOrg> modelToViewCardStateDict = new Dictionary<CombatCardState, BattleStageCharacterOrg>();

		// The current combatant objects in play
		public CombatCardState activeCombatant = null;

		// The combatant info (if any) that we borrowed from another player
		public BorrowCardInfo borrowedCombatantInfo = null;

		// Info for the current mission
		public MissionDefinitionInfo activeMissionInfo = null;

		public SetDefinition activeSetDefinition = null;

		// The ID of the opponent if we are in PvP combat
		public string pvpOpponentID = null;
		public string pvpSetName = null;

		/// <summary>
		/// This stays -1 until a seed is set.
		/// </summary>
		public long combatSeed = -1;

		public double totalAutoplayTime = 0;
		
		// The mission stage that we are currently on (really didnt do multi stage missions, so 1 of X up to 4) 
		public int activeMissionWave = 0;

		// When did the battle begin
		public DateTime battleStartTime = new DateTime();

		// How long did the battle take
		public long battlePlayedDuration = 0;

		// PvP combat start time
		public DateTime pvpCombatStartTime;

		// PvP Combat Expiration time
		public DateTime pvpCombatExpiredTime;

		// PvP Combat max duration
		public TimeSpan pvpCombatMaxDuration;

		// Did we run out of PvP time during battle and get kicked out?
		public bool ranOutOfPvPTime = false;

		// Has the combat actually started
		public bool combatHasBegun = false;

		// We use this to prevent the other buttons from being used during the battle
		public bool combatHasEnded = false;

		public bool debugButtonsUsed = false;

		// Was this combat automatically played for the player? used in the bench swap state
		public bool autoplayCombat = false;

		// Used to check incoming BATTLE RESULT state
		public int combatStarResult = -1;

		public float combatTimer = 0;

		// The current camera to use in the battle scene, this will change per set
		public Camera activeSetBattleCamera;

		// The specific character that is animating
		public BattleStageCharacterOrg animatingCharacter = null;

		// The currently selected character (typically a player before skill selection)
		public BattleStageCharacterOrg selectedCharacter = null;

		// Currently selected character (typically enemy during skill selection)
		public BattleStageCharacterOrg selectedTargetCharacter = null;

		/// <summary>
		/// The target selected before the current one.
		/// </summary>
		public BattleStageCharacterOrg prevSelectedTargetCharacter = null;

		public Skill manuallySelectedSkill = null;

		public BattleEnvironmentOrg battleEnvironment;

		// The DAE referenced locators for the player GO
		public LocatorsOrg playerLocators;

		// The DAE referenced locators for the enemy GO
		public LocatorsOrg enemyLocators;

		// The DAE referenced locator for the camera GO
		public CameraLocatorOrg cameraLocatorOrg;

		// When not displaying an enemy tag in BTS, we put the table off-screen
		public GameObject temporaryObjectSauna;

		// Moniotirng how many dead
		public int deadEnemies = 0;

		// Does this battle even have a tag?
		public bool enemyUsesTag;
		/// <summary>
		/// Only the params are stored. Every other field keeps the default shown above.
		/// </summary>
		public BattleStageViewStateData(BattleStageView battleStageView, BattleStageViewParams battleStageViewParams)
		{
			viewParams = battleStageViewParams;

		}

		/// <summary>
		/// Returns null, with a warning, for a null or unregistered state, so callers must check
		/// the result.
		/// </summary>
		public BattleStageCharacterOrg GetCharacterContainer(CombatCardState ccs)
		{

			if (ccs != null && modelToViewCardStateDict.ContainsKey(ccs))
			{
				return modelToViewCardStateDict[ccs];
			}

			Debug.LogWarning("Cannot find CombatCardState in modelToViewCardStateDict. Returning null.");
			return null;
		}

	}
}
