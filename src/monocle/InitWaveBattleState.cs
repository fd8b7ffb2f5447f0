/*
 * Prepares a battle wave. It binds to the view and the shared state data on entry and creates
 * stage bases at the environment's locators. It spawns each enemy of the active wave as a combat
 * card with a character model and places players and enemies on their locators. It then applies
 * environment, unique and leader skills and starts combat. Nothing in this class calls these steps
 * itself. LoadSetPieces must come before the setup coroutines, since they read the locators and
 * stage pieces it fills. The model-to-view dictionary links each CombatCardState to its
 * BattleStageCharacterOrg throughout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using jalvabex.prirovex.monocle.combat;
using jalvabex.prirovex.monocle.popcorn;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.audiomanager;

namespace jalvabex.prirovex.monocle
{
    public class InitWaveBattleState : MonoBehaviour, IBattleStageState
    {
        /// <summary>
        /// Prefab created once per player locator and once per enemy locator, up to five per side.
        /// These are the stage bases switched on or off for each wave.
        /// </summary>
        public CombatantBaseOrg combatantBasePrefab;

        protected BattleStageView view;
        protected BattleStageViewStateData battleStateData;

        /// <summary>
        /// Off-stage parent for newly spawned enemy models. It is kept across entries into the
        /// state.
        /// </summary>
        protected GameObject spawningLocation;

        /// <summary>
        /// Stores the view and state data that every other method reads, so this must run before
        /// any setup step.
        /// </summary>
        public virtual bool OnEnterState(BattleStageView view, BattleStageViewStateData battleStateData)
        {
            Debug.LogFormat("[{0}] Successfully entered {1}.", view.GetType().Name, this.GetType().Name);
            this.view = view;
            this.battleStateData = battleStateData;

            view.debugRoundInfo.text = "InitWaveBattleState";

            // Created only on the first entry and reused on later ones. It sits 100000 units up,
            // far above the stage, and models stay under it until they are moved to a locator.
            if(spawningLocation == null)
            {
                spawningLocation = new GameObject("InitWaveBattleState:SpawningLocation");
                spawningLocation.transform.position = new Vector3(0f, 100000f, 0f);
            }

            return true;
        }

        public bool AllowUserInput()
        {
            return true;
        }

        public virtual void OnUpdateState()
        {

        }

        public virtual bool OnExitState()
        {
            Debug.LogFormat("[{0}] Successfully exited {1}.", view.GetType().Name, this.GetType().Name);
            return true;
        }

        /// <summary>
        /// Stops every coroutine this component started. That includes a wave build in progress and
        /// any pending combatant clear-out, whose models would then not be destroyed.
        /// </summary>
        public virtual void OnHide() { StopAllCoroutines(); }


        /// <summary>
        /// Last step of wave setup. It starts the combat manager, refreshes status icons, marks
        /// combat as begun in the shared data and switches the view to its in-combat state.
        /// </summary>
        protected void BeginCombat()
        {
            view.debugRoundInfo.text = "InitWaveBattleState:BeginCombat";
            view.combatManager.BeginCombat();
            BattleStageViewUtility.UpdateAllStatusIcons(battleStateData);

            battleStateData.combatHasBegun = true;
            view.ChangeBattleState(view.inCombatBattleState);
            view.battleOverlay.SetActive(true);
        }

        protected void SetCurrentStartTime()
        {
            // Records the battle's start time from the time service's clock.
            battleStateData.battleStartTime = view.timeService.s.time;
        }

        /// <summary>
        /// Builds the enemies of the current wave one at a time. It waits for each model to finish
        /// building before registering it and moving on. It then switches on one stage base per
        /// enemy in the wave.
        /// </summary>
        protected IEnumerator SetupMissionCombatWave()
        {
            view.debugRoundInfo.text = "InitWaveBattleState SetupMissionCombatWave";
            // The label shows the 1-based wave over the total. Wave index 1 with 3 waves reads
            // "2/3" after the localized word.
            view.waveLabel.gameObject.SetActive(true);

            //Set WAVE Label
            view.waveLabel.text = LocalizationManager.GetInstance().GetString("kLang_Battle.Wave") + " " + (battleStateData.activeMissionWave + 1) + "/"
                + battleStateData.activeMissionInfo.enemiesPerWave.Count;

            for (int curEnemyIndex = 0; curEnemyIndex < battleStateData.activeMissionInfo.enemiesPerWave[battleStateData.activeMissionWave].Count; curEnemyIndex++)
            {
                MissionEnemyInfo mei = battleStateData.activeMissionInfo.enemiesPerWave[battleStateData.activeMissionWave][curEnemyIndex];
                CardDefinitionInfo curCardDef = view.cardDefinitionService.GetCardDefinition(mei.cardDefinitionID);

                CardStateInfo csi = new CardStateInfo();
                // Enemies are built as if fully equipped for their level. They get the maximum
                // equipment level allowed and the maximum stat boosts for that level.
                int equipmentLevel = view.equipmentRulesService.GetMaxAllowedEquipmentLevelForCharLevel(mei.cardLevel, curCardDef.equipmentProgressionDefID);
                Dictionary<SkillAction.Stats, float> statModifiersFromEquipment = view.equipmentRulesService.GetMaximumBoostsForCharacterLevel(curCardDef.equipmentProgressionDefID, mei.cardLevel);
                csi.Populate(curCardDef, view.cardRulesService.GetXPForLevel(mei.cardLevel), mei.cardLevel, mei.evoLevel, equipmentLevel, statModifiersFromEquipment, mei.enemyType, null);
                // The model container starts under the off-stage spawning location until
                // BringEnemiesOnscreen moves it to a locator.
                BattleStageCharacterOrg bscOrg = Instantiate<BattleStageCharacterOrg>(view.battleCharacterContainer, spawningLocation.transform);

                CombatCardState newCCS = view.combatManager.AddCombatant(CombatCardState.CardOwnerTypes.Enemy, csi, true, false, false);
                CharacterStatusOrg statusOrg = Instantiate<CharacterStatusOrg>(view.statusOrgProto);
                view.debugRoundInfo.text = "InitWaveBattleState BuildCharacterFromAssets:" + curCardDef.cardDefinitionID;
                // The card is added to the shared lists and the dictionary only after its model
                // has finished building.
                yield return StartCoroutine(bscOrg.BuildCharacterFromAssets(view, curCardDef, newCCS, statusOrg, null));

                battleStateData.modelToViewCardStateDict.Add(newCCS, bscOrg);
                battleStateData.allCombatantsList.Add(newCCS);

                battleStateData.enemyCombatantsList.Add(newCCS);
                // Starts as the enemy's position in the wave definition. SetupEnemiesOnScreen may
                // reassign it.
                newCCS.stageIndex = curEnemyIndex;
            }

            //Turn on appropriate Stage Pieces
            for (int curEnemyIndex = 0; curEnemyIndex < battleStateData.enemyStagePieces.Count; curEnemyIndex++)
            {
                //Turn on appropriate Stage Pieces
                if (curEnemyIndex < battleStateData.activeMissionInfo.enemiesPerWave[battleStateData.activeMissionWave].Count)
                {
                    // With 3 enemies and 5 stage pieces, pieces 0 to 2 turn on and 3 and 4 turn
                    // off. Because LoadSetPieces creates at most five pieces, a sixth enemy gets
                    // no base.
                    battleStateData.enemyStagePieces[curEnemyIndex].SetState(CombatantBaseOrg.BaseStates.On);
                }
                else
                {
                    battleStateData.enemyStagePieces[curEnemyIndex].SetState(CombatantBaseOrg.BaseStates.Off);
                }
            }

            BattleStageViewUtility.UpdateAllStatusIcons(battleStateData);
            view.debugRoundInfo.text = "InitWaveBattleState SetupMissionCombatWave Finished";
        }

        /// <summary>
        /// Removes each enemy of the current wave by its card definition, so activeMissionWave must
        /// still point at the wave being cleared. List and dictionary entries are dropped at once,
        /// while each model sinks and is destroyed later by a coroutine.
        /// </summary>
        protected void ClearCurrentMissionCombatWave()
        {
            for (int curEnemyIndex = 0; curEnemyIndex < battleStateData.activeMissionInfo.enemiesPerWave[battleStateData.activeMissionWave].Count; curEnemyIndex++)
            {
                MissionEnemyInfo mei = battleStateData.activeMissionInfo.enemiesPerWave[battleStateData.activeMissionWave][curEnemyIndex];
                CardDefinitionInfo curCardDef = view.cardDefinitionService.GetCardDefinition(mei.cardDefinitionID);

                // Only the definition and the owner are passed. When two enemies share a
                // definition, the combat manager decides which instance is returned.
                CombatCardState newCCS = view.combatManager.RemoveCombatant(curCardDef, CombatCardState.CardOwnerTypes.Enemy);
                BattleStageCharacterOrg bscOrg = battleStateData.modelToViewCardStateDict[newCCS];
                // The model is looked up before the dictionary entry is removed below, and the
                // coroutine is given its references directly.
                StartCoroutine(ClearCombatantFromStage(bscOrg.gameObject, newCCS));
                battleStateData.allCombatantsList.Remove(newCCS);
                battleStateData.enemyCombatantsList.Remove(newCCS);
                battleStateData.modelToViewCardStateDict.Remove(newCCS);
            }
        }

        /// <summary>
        /// Sinks the model 3 units over 3 seconds and waits 4 seconds so the tween can finish. It
        /// then removes any remaining entries and destroys both the model and the card state's
        /// GameObject.
        /// </summary>
        protected IEnumerator ClearCombatantFromStage(GameObject combatantPrefab, CombatCardState combatCardState)
        {
            Vector3 moveTargetPos = combatantPrefab.transform.position;
            moveTargetPos.y -= 3;
            iTween.MoveTo(combatantPrefab, iTween.Hash("position", moveTargetPos, "time", 3f, "easeType", iTween.EaseType.easeOutQuad));
            yield return new WaitForSeconds(4f);

            // These checks let the coroutine follow ClearCurrentMissionCombatWave, which has
            // already removed the entries, without failing.
            if (battleStateData.playerCombatantsList.Contains(combatCardState))
            {
                battleStateData.playerCombatantsList.Remove(combatCardState);
            }
            if (battleStateData.enemyCombatantsList.Contains(combatCardState))
            {
                battleStateData.enemyCombatantsList.Remove(combatCardState);
            }
            if (battleStateData.modelToViewCardStateDict.ContainsKey(combatCardState))
            {
                battleStateData.modelToViewCardStateDict.Remove(combatCardState);
            }
            Destroy(combatantPrefab);
            Destroy(combatCardState.gameObject);
        }

        /// <summary>
        /// Finds the environment by tag, so the scene must contain an object tagged
        /// EnvironmentParent that carries a BattleEnvironmentOrg. The camera, camera locator and
        /// both locator sets are copied into shared state. One stage base is then created per
        /// locator, up to five per side, and the environment tag is hidden.
        /// </summary>
        protected void LoadSetPieces()
        {
            view.debugRoundInfo.text = "InitFirstWaveBattleState:LoadSetPieces";

            Debug.Log("LoadSetPieces Done");

            //Get environment in this mission.
            battleStateData.battleEnvironment = GameObject.FindGameObjectWithTag("EnvironmentParent").GetComponent<BattleEnvironmentOrg>();
            // Routes the environment's ambient sound through the sound-effects group.
            AudioManager.GetInstance().AddAudioSourceToSfxGroup(battleStateData.battleEnvironment.ambientAudioSource);

            battleStateData.activeSetBattleCamera = battleStateData.battleEnvironment.environmentCamera;
            battleStateData.cameraLocatorOrg = battleStateData.battleEnvironment.cameraLocatorOrg;

            //Grab Player Locators
            battleStateData.playerLocators = battleStateData.battleEnvironment.playerLocators;
            battleStateData.enemyLocators = battleStateData.battleEnvironment.enemyLocators;

            //Generate Player Stage Pieces
            battleStateData.playerStagePieces.Clear();
            for (int curPlayerIndex = 0; curPlayerIndex < battleStateData.playerLocators.GetNumLocators(); curPlayerIndex++)
            {
                // Locators past the fifth get no stage piece, although the loop still walks all of
                // them.
                if (curPlayerIndex < 5)
                {
                    Transform playerLocator = battleStateData.playerLocators.GetLocator(curPlayerIndex);
                    CombatantBaseOrg instCombatant = Instantiate<CombatantBaseOrg>(combatantBasePrefab, playerLocator);
                    // Resetting the local transform places the base exactly on its locator with
                    // the locator's orientation.
                    instCombatant.transform.localPosition = Vector3.zero;
                    instCombatant.transform.localRotation = Quaternion.identity;
                    instCombatant.transform.localScale = Vector3.one;
                    battleStateData.playerStagePieces.Add(instCombatant);
                }
            }

            //Generate Enemy Stage Pieces
            battleStateData.enemyStagePieces.Clear();
            for (int curEnemyIndex = 0; curEnemyIndex < battleStateData.enemyLocators.GetNumLocators(); curEnemyIndex++)
            {
                if (curEnemyIndex < 5)
                {
                    Transform enemyLocator = battleStateData.enemyLocators.GetLocator(curEnemyIndex);
                    CombatantBaseOrg instCombatant = Instantiate<CombatantBaseOrg>(combatantBasePrefab, enemyLocator);
                    instCombatant.transform.localPosition = Vector3.zero;
                    instCombatant.transform.localRotation = Quaternion.identity;
                    instCombatant.transform.localScale = Vector3.one;
                    battleStateData.enemyStagePieces.Add(instCombatant);
                }
            }

            view.loadingPanel.Hide();
            view.debugRoundInfo.text = "InitFirstWaveBattleState:DisableEnvironmentTags";

            // Hides the tag image and label until PrimeEnvironmentTags sets their content.
            DisableEnvironmentTags();
        }

        /// <summary>
        /// Clears any selected character and target. On the first wave it then moves each player
        /// model onto a locator and plays its summon animation. It finally switches on as many
        /// player stage pieces as locators used.
        /// </summary>
        protected IEnumerator SetupPlayersOnScreen()
        {
            BattleStageViewUtility.SelectCharacter(battleStateData, null);
            BattleStageViewUtility.SelectCharacterAsTarget(battleStateData, null);

            int locatorIndex = 0;

            //Only put on screen if it's the first wave going out.
            if (battleStateData.activeMissionWave == 0)
            {
                for (int curPlayerT = 0; curPlayerT < battleStateData.playerCombatantsList.Count; curPlayerT++)
                {
                    Transform curLocator = battleStateData.playerLocators.GetLocator(locatorIndex);

                    CombatCardState curCCS = battleStateData.playerCombatantsList[curPlayerT];
                    BattleStageCharacterOrg charContainer = battleStateData.modelToViewCardStateDict[curCCS];
                    charContainer.transform.SetParent(curLocator, false);
                    charContainer.SetBattleCamera(GetBattleCamera());
                    charContainer.gameObject.SetActive(true);
                    curCCS.stageIndex = locatorIndex;

                    // Unless the view params forbid it, the first player is the borrowed leader.
                    // It shares locator 0 with the next player and does not advance the index. For
                    // a leader plus three players, the locators used are 0, 0, 1 and 2, and pieces
                    // 0 to 2 turn on.
                    if (curPlayerT == 0 && !battleStateData.viewParams.preventPlayerTag)
                    {
                        //Move Borrowed Leader OUT of sight
                        charContainer.transform.localPosition = Vector3.down * 10f;
                        charContainer.DoSummonAnimation();
                    }
                    else
                    {
                        charContainer.DoSummonAnimation();
                        locatorIndex++;
                    }
                }
            }

            //Turn on appropriate Stage Pieces
            for (int curPlayerI = 0; curPlayerI < battleStateData.playerStagePieces.Count; curPlayerI++)
            {
                if (curPlayerI < locatorIndex)
                {
                    battleStateData.playerStagePieces[curPlayerI].SetState(CombatantBaseOrg.BaseStates.On);
                }
                else
                {
                    battleStateData.playerStagePieces[curPlayerI].SetState(CombatantBaseOrg.BaseStates.Off);
                }
            }
            yield return null;
        }

        /// <summary>
        /// Assigns each enemy's stage index and camera and sets the stage pieces, without moving
        /// any enemy to a locator. The offset set here is a local position, and
        /// BringEnemiesOnscreen reparents without keeping world position, so the tag enemy stays 10
        /// units below its locator.
        /// </summary>
        protected IEnumerator SetupEnemiesOnScreen()
        {
            BattleStageViewUtility.SelectCharacter(battleStateData, null);
            BattleStageViewUtility.SelectCharacterAsTarget(battleStateData, null);

            // When the enemy side uses a tag, enemy 0 is the tag enemy. For a tag enemy plus two
            // others, the indices are 0, 0 and 1, and pieces 0 and 1 turn on.
            int tagCharacterIndex = -1;
            if (battleStateData.enemyUsesTag)
                tagCharacterIndex = 0;

            int locatorIndex = 0;
            for (int curEnemyT = 0; curEnemyT < battleStateData.enemyCombatantsList.Count; curEnemyT++)
            {
                CombatCardState enemyCCS = battleStateData.enemyCombatantsList[curEnemyT];
                BattleStageCharacterOrg enemyCharOrg = battleStateData.modelToViewCardStateDict[enemyCCS];
                enemyCCS.stageIndex = locatorIndex;
                enemyCharOrg.SetBattleCamera(GetBattleCamera());

                if (battleStateData.enemyUsesTag)
                {
                    //Set all but the tag enemy to be off screen.
                    if (tagCharacterIndex != curEnemyT)
                    {
                        locatorIndex++;
                    }
                    else
                    {
                        enemyCharOrg.transform.localPosition = Vector3.down * 10;
                    }
                }
                else
                {
                    locatorIndex++;
                }
            }

            for (int curEnemyStageIndex = 0; curEnemyStageIndex < battleStateData.enemyStagePieces.Count; curEnemyStageIndex++)
            {
                //Turn on appropriate Stage Pieces
                if (curEnemyStageIndex < locatorIndex)
                {
                    battleStateData.enemyStagePieces[curEnemyStageIndex].SetState(CombatantBaseOrg.BaseStates.On);
                }
                else
                {
                    battleStateData.enemyStagePieces[curEnemyStageIndex].SetState(CombatantBaseOrg.BaseStates.Off);
                }
            }
            yield return null;
        }

        /// <summary>
        /// Moves enemies onto locators in list order. Each non-tag enemy plays its summon
        /// animation, waits the view's walk-out delay and advances the locator. The tag enemy
        /// shares the next enemy's locator and is not summoned.
        /// </summary>
        protected IEnumerator BringEnemiesOnscreen()
        {
            int locatorIndex = 0;
            for (int curEnemyT = 0; curEnemyT < battleStateData.enemyCombatantsList.Count; curEnemyT++)
            {
                Transform curEnemyLocator = battleStateData.enemyLocators.GetLocator(locatorIndex);

                CombatCardState enemyCCS = battleStateData.enemyCombatantsList[curEnemyT];
                BattleStageCharacterOrg enemyCharOrg = battleStateData.modelToViewCardStateDict[enemyCCS];

                enemyCharOrg.transform.SetParent(curEnemyLocator, false);
                enemyCharOrg.SetBattleCamera(GetBattleCamera());

                if (!battleStateData.enemyUsesTag || curEnemyT != 0)
                {
                    enemyCharOrg.DoSummonAnimation();
                    yield return new WaitForSeconds(view.delayBetweenEnemyWalkOut);
                    locatorIndex++;
                }
            }

            yield return new WaitForSeconds(1.0f);
            bool anyoneStillWalking = true;
            // After a one-second pause, polls every 0.11 seconds until every living combatant in
            // the dictionary, players included, is idle.
            while (anyoneStillWalking)
            {
                anyoneStillWalking = false;
                foreach (KeyValuePair<CombatCardState, BattleStageCharacterOrg> curPair in battleStateData.modelToViewCardStateDict)
                {
                    // Dead combatants are skipped, so only living ones can keep this loop waiting.
                    if (curPair.Key.IsAlive() && !curPair.Value.IsIdle()) { anyoneStillWalking = true; }
                }
                yield return new WaitForSeconds(.11f);
            }
        }

        /// <summary>
        /// Sets the tag from the active set's first tag. Environment skills for both sides and
        /// element effects are then passed as a callback to the tag animation: the full animation
        /// on the first wave and a peek on later waves. When the tag object is inactive, the
        /// callback runs at once instead.
        /// </summary>
        protected IEnumerator AffectEnvironmentTags(List<string> tags)
        {
            PrimeEnvironmentTags();

            // The element-effect pass takes an array, while the skill calls take the list itself.
            string[] tagArray = tags.ToArray();

            Action environmentCallback = () =>
            {
                view.combatManager.ApplyEnvironmentSkills(CombatCardState.CardOwnerTypes.Player, tags);
                view.combatManager.ApplyEnvironmentSkills(CombatCardState.CardOwnerTypes.Enemy, tags);             

                ApplyEnvironmentElementEffect(tagArray);
                BattleStageViewUtility.UpdateAllStatusIcons(battleStateData);
            };

            if (view.environmentTagOrg.gameObject.activeSelf)
            {
                //if this is the first round, then we must animate the tag to completion
                if (battleStateData.activeMissionWave == 0)
                {
                    yield return StartCoroutine(view.environmentTagOrg.FirstTimeAnimate(environmentCallback));
                }
                else
                {
                    yield return StartCoroutine(view.environmentTagOrg.AnimatePeek(environmentCallback));
                }
            }
            else
            {
                environmentCallback();
            }

            environmentCallback = null;
        }

        /// <summary>
        /// Only the four listed tags have element effects. Players get them on the first wave only,
        /// and enemies get them every wave. An environment tag "nature" enables the nature effect
        /// on each combatant whose definition tags include "nature".
        /// </summary>
        protected void ApplyEnvironmentElementEffect(string[] tags)
        {
            List<string> supportedTags = new List<string>() { "dark", "magic", "nature", "war" };

            if (battleStateData.activeMissionWave == 0)
            {
                //If it's the first round, apply particles to everyone
                for (int j = 0; j < battleStateData.playerCombatantsList.Count; j++)
                {
                    CombatCardState curCard = battleStateData.playerCombatantsList[j];
                    foreach (string tag in tags)
                    {
                        if (curCard.cardDefinitionInfo.tags.Contains(tag) &&
                            supportedTags.Contains(tag))
                        {
                            BattleStageCharacterOrg charContainer =
                                battleStateData.modelToViewCardStateDict[curCard];
                            charContainer.EnableElementEffect(true, tag);
                        }
                    }
                }
            }
            for (int j = 0; j < battleStateData.enemyCombatantsList.Count; j++)
            {
                CombatCardState curCard = battleStateData.enemyCombatantsList[j];
                foreach (string tag in tags)
                {
                    if (curCard.cardDefinitionInfo.tags.Contains(tag) &&
                        supportedTags.Contains(tag))
                    {
                        BattleStageCharacterOrg charContainer =
                                battleStateData.modelToViewCardStateDict[curCard];
                        charContainer.EnableElementEffect(true, tag);
                    }
                }
            }
        }

        protected void PrimeEnvironmentTags()
        {
            // The active set definition must have at least one tag, and only the first is shown.
            view.environmentTagOrg.SetTag(view.assetsMgtService, battleStateData.activeSetDefinition.tags[0]);
        }

        protected void DisableEnvironmentTags()
        {
            view.environmentTagOrg.environmentTag.image.enabled = false;
            view.environmentTagOrg.environmentTag.label.enabled = false;
        }

        /// <summary>
        /// Players receive always-on unique skills only on the first wave. Enemies receive them on
        /// every wave, since each wave spawns new ones.
        /// </summary>
        protected IEnumerator AffectUniqueSkills(CombatCardState.CardOwnerTypes owner)
        {
            if (battleStateData.activeMissionWave > 0 && owner == CombatCardState.CardOwnerTypes.Player)
                yield break;

            view.combatManager.ApplyAlwaysOnUniqueSkills(owner);
            yield return null;
        }

        /// <summary>
        /// The tagged combatant counts as the leader. Nothing happens when there is none or when it
        /// has no leader skill. Players apply leader skills only on the first wave. After applying,
        /// the view's delay is waited before the coroutine ends.
        /// </summary>
        protected IEnumerator AffectLeaderSkills(CombatCardState.CardOwnerTypes owner, bool isFromBorrowedLeader = false)
        {
            if (battleStateData.activeMissionWave > 0 && owner == CombatCardState.CardOwnerTypes.Player)
                yield break;
            CombatCardState leader = view.combatManager.GetTaggedCombatant(owner);

            if (leader != null && leader.HasLeaderSkill())
            {
                if (battleStateData.activeMissionWave == 0 || owner == CombatCardState.CardOwnerTypes.Enemy)
                {
                    view.combatManager.ApplyLeaderSkills(owner);
                    BattleStageViewUtility.UpdateAllStatusIcons(battleStateData);
                    yield return new WaitForSeconds(view.delayAfterApplyLeaderSkill);
                }
                else
                {
                    view.combatManager.ApplyLeaderSkills(owner);
                    BattleStageViewUtility.UpdateAllStatusIcons(battleStateData);
                }
            }
        }

        /// <summary>
        /// Shows leader-action text on the combatant's model. The combatant must have a model in
        /// the dictionary, or the lookup throws.
        /// </summary>
        public void OnLeaderActionEvent(string output, CombatCardState ccs)
        {
            BattleStageCharacterOrg charOrg = battleStateData.modelToViewCardStateDict[ccs];
            charOrg.Popcorn(output, PopcornDisplay.None);
        }

        /// <summary>
        /// Returns the environment camera captured by LoadSetPieces, or null before that method has
        /// run.
        /// </summary>
        public Camera GetBattleCamera()
        {
            return battleStateData.activeSetBattleCamera;
        }
    }
}
