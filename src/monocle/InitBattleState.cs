/*
 * Drives the start of a battle and of each later enemy wave as a chain of battle-stage states that
 * share one view and one BattleStageViewStateData. InitBattleState first resets that shared data
 * and replaces the combat manager. It then collects the distinct card definitions in play and
 * downloads their character assets while the set's scene bundle loads in parallel. Once assets are
 * ready it builds player combatants one at a time, prewarms effects and switches the view to its
 * first-wave state. InitFirstWaveBattleState adds mission wave enemies or all PvP opponents and
 * plays a timed intro before BeginCombat. InitNextWaveBattleState clears and replaces enemies for
 * later mission waves.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.Linq;

using jalvabex.prirovex.monocle;
using jalvabex.prirovex.monocle.assets;
using jalvabex.prirovex.monocle.combat;
using jalvabex.prirovex.monoclesandbox;

using jalvabex.prirovex.sharedcomponents;
using jalvabex.prirovex.sharedcomponents.audiomanager;

using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
	/// <summary>
	/// Runs once at battle start and writes everything it builds into the shared state data and
	/// view. It leaves by switching the view to initFirstWaveBattleState when loading finishes.
	/// </summary>
	public class InitBattleState : MonoBehaviour, IBattleStageState
	{
		/// <summary>
		/// Stored by OnEnterState and read by every other member, so OnEnterState must run first.
		/// </summary>
		private BattleStageView view;
		private BattleStageViewStateData battleStateData;
		/// <summary>
		/// Created on first entry and reused on later entries. It sits at y = 100000, so newly
		/// instantiated character containers appear far from the loaded set.
		/// </summary>
		private GameObject spawningLocation;

		/// <summary>
		/// Called when levelman begins battle.
		/// </summary>
		/// <returns><c>true</c>, if enter state was entered successfully, <c>false</c> otherwise.</returns>
		/// <param name="view">View.</param>
		/// <param name="battleStateData">Battle state data.</param>
		public bool OnEnterState(BattleStageView view, BattleStageViewStateData battleStateData)
		{
			Debug.LogFormat("[{0}] Successfully entered battle initialization state.", view.GetType().Name);
			this.view = view;
			this.battleStateData = battleStateData;
			// The transition is wrapped in a callback because loading spans many frames. It fires
			// only from the last line of InitializeBattle, so a load stopped by OnHide never
			// reaches the next state.
			Action onInitBattleCompletedCallback = () =>
			{
				view.ChangeBattleState(view.initFirstWaveBattleState);
			};
			view.debugRoundInfo.text = "InitBattleState";

			// Manage character spawn location.
			if (spawningLocation == null)

			{
				spawningLocation = new GameObject("InitBattleState:SpawningLocation");
				spawningLocation.transform.position = new Vector3(0, 100000f, 0);
			}
			// The coroutine runs on this component, so StopAllCoroutines in OnHide also stops it,
			// together with the scene load and character builds it starts.
			StartCoroutine(InitializeBattle(onInitBattleCompletedCallback));


			// Returns true at once; true here means loading has started, not that it has finished.
			return true;
		}

		/// <summary>
		/// Input stays enabled for the whole loading phase.
		/// </summary>
		public bool AllowUserInput() { return true; }

		/// <summary>
		/// Called every frame when the level manager is in battle.
		/// </summary>
		public void OnUpdateState() { }

		/// <summary>
		/// Called when the level manager exits battle.
		/// </summary>
		/// <returns><c>true</c>, if exit state was left, <c>false</c> otherwise.</returns>
		public bool OnExitState()
		{
			// Reads the view stored by OnEnterState, so it relies on OnEnterState having run
			// first.
			Debug.LogFormat("[{0}] Successfully exited battle initialization state.", view.GetType().Name);
			return true;
		}

		/// <summary>
		/// Called when another panel is added on top of the battle view.
		/// </summary>
		public void OnHide() { StopAllCoroutines(); }

		/// <summary>
		/// Performs the following actions:
		/// - Start up battle music.
		/// - Copy over necessary combat data from view params. For example, pvp server callbacks, missionInfo, etc.
		/// - Configure UI for battle.
		/// - Create combat manager.
		/// - Create all player combatants using card rules and definition data.
		/// - Load the battle scene.
		/// - Download all assets necessary for combat.
		/// - Prewarm independent effects.
		/// - Invoke the completion callback.
		/// </summary>

		public IEnumerator InitializeBattle(Action initializeBattleCallback)
		{
			// Opens the loading event that LogLoadingEventEnd closes just before the callback; the
			// LogLoadingEventElapsed calls in between mark each phase.
			view.telemetryService.LogLoadingEventStart("BattleLoadingEvent", "InitializeBattle start.");

			AudioManager.GetInstance().StartCombatMusic();

			// Log mission info.
			if (battleStateData.viewParams.missionInfo != null)
			{
				Debug.Log("BeginBattle missionInfo:" + battleStateData.viewParams.missionInfo.id + " combatSeed:" + battleStateData.viewParams.combatSeed);
			}

			// Set up combat state.
			battleStateData.pvpCombatMaxDuration = new TimeSpan(0, 0, view.pvpRulesService.GetBattleExpirationTimeSeconds());

			battleStateData.pvpOpponentID = battleStateData.viewParams.pvpOpponentID;
			battleStateData.pvpSetName = battleStateData.viewParams.pvpSetName;
			battleStateData.pvpCombatExpiredTime = battleStateData.viewParams.pvpCombatExpiredTime;

			// For PvP missionInfo is null. A null activeMissionInfo is what the branches below and
			// in InitializeFirstWave test to choose the PvP path over the mission path.
			battleStateData.activeMissionInfo = battleStateData.viewParams.missionInfo;
			battleStateData.activeMissionWave = 0;
			battleStateData.totalAutoplayTime = 0;
			battleStateData.combatSeed = battleStateData.viewParams.combatSeed;
			battleStateData.combatHasBegun = false;
			battleStateData.combatHasEnded = false;
			battleStateData.combatTimer = view.combatTimeInterval;

			// Reset display UI.
			view.battleOverlay.gameObject.SetActive(false);
			view.playerActionsPanel.Hide();

			// Stop a turn that may be in progress.
			battleStateData.animatingCharacter = null;

			battleStateData.ranOutOfPvPTime = false;

			battleStateData.deadEnemies = 0;

			BattleStageViewUtility.SetAutoPlay(view, false);

			// Destroy anything that may remain from previous combat.
			if (view.combatManager != null)
			{
				// Destroying the GameObject also removes its CombatManager component. The field is
				// nulled at once because Unity only destroys the object at the end of the frame.
				Destroy(view.combatManager.gameObject);
				view.combatManager = null;
			}

			// Destroy all combatant views.
			foreach (CombatCardState combatCardState in battleStateData.allCombatantsList)
			{
				// Each combatant from the previous battle is looked up in the model-to-view map to
				// find its container; null containers are skipped.
				BattleStageCharacterOrg battleStageCharacterOrg = battleStateData.modelToViewCardStateDict[combatCardState];
				if (battleStageCharacterOrg != null)
				{
					GameObject.Destroy(battleStageCharacterOrg.gameObject);
				}
			}

			// The lists and the map are cleared only after the views are destroyed, because the
			// loop above reads them.
			battleStateData.allCombatantsList.Clear();
			battleStateData.playerCombatantsList.Clear();
			battleStateData.enemyCombatantsList.Clear();
			battleStateData.modelToViewCardStateDict.Clear();

			// Create new combat manager.
			GameObject combatManagerGO = new GameObject("CombatManager");
			// Parented under this state's GameObject, so destroying that object also destroys the
			// manager.
			combatManagerGO.transform.SetParent(gameObject.transform);
			view.combatManager = combatManagerGO.AddComponent<CombatManager>();

			bool useCombatLogging = false;
			// During the mandatory first-time flow, the FTUE seed replaces the combatSeed copied
			// from the view params.
			if (view.ftueManagerService.IsInMandatoryFlowPhase())
			{
				view.combatManager.Initialize(view.cardRulesService, view.cardDefinitionService, view.gameRulesService.GetMaxCombatTurnsPerCombatant(), view.ftueRulesService.GetFtueCombatSeed() ,useCombatLogging);
			}
			else
			{
				view.combatManager.Initialize(view.cardRulesService, view.cardDefinitionService, view.gameRulesService.GetMaxCombatTurnsPerCombatant(), battleStateData.combatSeed,useCombatLogging);
			}
			// The results log gets either the mission ID or the PvP opponent ID, with null passed
			// for the other.
			if (battleStateData.activeMissionInfo != null)
			{
				view.combatManager.InitializeCombatResultsLogData(view.playerService.GetPlayerID(), view.timeService, null, battleStateData.activeMissionInfo.id);
			}
			else
			{
				view.combatManager.InitializeCombatResultsLogData(view.playerService.GetPlayerID(), view.timeService, battleStateData.pvpOpponentID, null);
			}
			view.combatManager.Reset();

			//Pre-gather all cards in battle.
			view.telemetryService.LogLoadingEventElapsed("BattleLoadingEvent", "InitializeBattle complete data setup.");
			view.debugRoundInfo.text = "InitBattleState:Prefetching Character Names";

			// Definition IDs are de-duplicated with Contains so each definition's assets are
			// requested once. For example, three players sharing one definition plus two enemies
			// of another definition yield two entries.
			List<string> allCardsDefinitionsInBattle = new List<string>();


			// Builders are stored as Func<Coroutine> instead of being started now, so no character
			// is built until every asset is ready at the construction loop below.
			List<Func<Coroutine>> buildCharacterFunctions = new List<Func<Coroutine>>();

			// Player cards:
			for (int i = 0; i < battleStateData.viewParams.playerList.Count; i++)
			{
				CardStateInfo csi = battleStateData.viewParams.playerList[i];

				if (!allCardsDefinitionsInBattle.Contains(csi.cardDefinitionID))
				{
					allCardsDefinitionsInBattle.Add(csi.cardDefinitionID);
				}

				// The third argument is always true. The fourth is true only for index 0, and only
				// when preventPlayerTag is off. Both pass unchanged, in that order, to
				// AddCombatant in BuildPlayerCharactersRoutine.
				Func<Coroutine> buildCharacterFunc = BuildPlayerCharacters(view, csi, true, i == 0 && !battleStateData.viewParams.preventPlayerTag);
				buildCharacterFunctions.Add(buildCharacterFunc);
			}

			// Borrowed cards, if any.
			battleStateData.borrowedCombatantInfo = battleStateData.viewParams.borrowed;
			if (battleStateData.borrowedCombatantInfo != null)
			{
				// The empty CardStateInfo is captured by the builder and filled by
				// PopulateFromCardInfo inside the routine, before AddCombatant reads it.
				var csi = new CardStateInfo(); // Will be setup in BuildBorrowedCharacter.
				if (!allCardsDefinitionsInBattle.Contains(battleStateData.borrowedCombatantInfo.card.cardID))
				{
					allCardsDefinitionsInBattle.Add(battleStateData.borrowedCombatantInfo.card.cardID);
				}

				// Queued after all player builders, so the borrowed combatant is the last one
				// added to the player lists.
				Func<Coroutine> buildCharacterFunc = BuildBorrowedCharacter(view, csi, isTagCombatant: false, isBorrowed:true);
				buildCharacterFunctions.Add(buildCharacterFunc);
			}

			List<ManagedAssetHandlerData> managedAssetsLoadingList = new List<ManagedAssetHandlerData>();
			List<ManagedAssetHandlerData> completedCharacterAssets = new List<ManagedAssetHandlerData>();


			// Enemy Cards
			if (battleStateData.activeMissionInfo != null)
			{
				// Definitions from every wave, not just the first, are gathered here so their
				// assets are requested during this load; the combatants themselves are created by
				// the wave states.
				var enemiesWaves = battleStateData.activeMissionInfo.enemiesPerWave;
				foreach (var enemyWaveList in enemiesWaves)
				{
					foreach (MissionEnemyInfo missionEnemyInfo in enemyWaveList)
					{
						if (!allCardsDefinitionsInBattle.Contains(missionEnemyInfo.cardDefinitionID))
						{
							allCardsDefinitionsInBattle.Add(missionEnemyInfo.cardDefinitionID);
						}
					}
				}
			}

			else
			{
				// PvP enemies are only gathered as definition IDs here; their combatants are built
				// in InitializeFirstWave.
				foreach (CardStateInfo csi in battleStateData.viewParams.pvpEnemyList)
				{
					if (!allCardsDefinitionsInBattle.Contains(csi.cardDefinitionID))
					{
						allCardsDefinitionsInBattle.Add(csi.cardDefinitionID);
					}
				}
			}

			if (battleStateData.activeMissionWave > 0)
			{
				yield break;
			}

			// Setup setpiece now because we'll need to acquire all of its assets.
			if (battleStateData.activeMissionInfo != null)
			{
				// The set definition has to be chosen before LoadSceneRoutine starts, since that
				// routine reads both bundleName and sceneName from it.
				battleStateData.activeSetDefinition = view.setRulesService.GetSetDefinition(battleStateData.activeMissionInfo.missionSetPiece);
			}
			else
			{
				battleStateData.activeSetDefinition = view.setRulesService.GetSetDefinition(battleStateData.pvpSetName);
			}

			view.telemetryService.LogLoadingEventElapsed("BattleLoadingEvent", "InitializeBattle completed prefetch of all battle assets.");


			string sceneBundleName = battleStateData.activeSetDefinition.bundleName;

			// Started without waiting, so the scene bundle downloads alongside the character
			// assets. It is only awaited after all characters are built.
			Coroutine loadSceneCoroutine = StartCoroutine(LoadSceneRoutine(sceneBundleName));


			foreach (string cardDefID in allCardsDefinitionsInBattle)
			{
				CardDefinitionInfo cdi = view.cardDefinitionService.GetCardDefinition(cardDefID);

				// The load callback does nothing; readiness is detected instead by polling
				// handler.isReady below.
				Action<UnityEngine.Object> loadedCardAssetCallback =
					(UnityEngine.Object loadedObject) =>
				{

				};

				Action<float> assetProgressDelegate = (float progress) =>
				{
					// cdi is declared inside the loop, so each closure reports its own definition
					// ID.
					view.debugRoundInfo.text = string.Format("InitBattleState:Loading Asset {0} at {1:P1} complete.", cdi.cardDefinitionID, progress);
				};

				Action preloadErrorAction = () =>
				{
					Debug.LogErrorFormat("[{0}] Encountered an error during preload of <color=red>{1}</color>.", GetType().Name, cdi.cardDefinitionID);
				};

				ManagedAssetHandlerData managedAssetHandlerData = view.assetsMgtService.GetCharacterAssetDefinition(cdi,
																													loadedCardAssetCallback,
																													assetProgressDelegate,
																													preloadErrorAction);

				managedAssetsLoadingList.Add(managedAssetHandlerData);
			}

			foreach (var handler in managedAssetsLoadingList)
			{
				// Handlers are checked in list order, one frame per check. The loop ends only when
				// every handler reports ready.
				while (!handler.isReady)
				{
					yield return null;
				}
			}

			foreach (var handler in managedAssetsLoadingList)
			{
				// Only handlers holding a CharacterAssetDefinition are kept; they are the source
				// of the effects prewarmed below.
				if (handler.asset is CharacterAssetDefinition && !completedCharacterAssets.Contains(handler))
				{
					completedCharacterAssets.Add(handler);
				}
			}


			view.telemetryService.LogLoadingEventElapsed("BattleLoadingEvent", "InitializeBattle downloaded all needed assets.");
			view.debugRoundInfo.text = string.Format("InitBattleState:Constructing all character containers...");


			// Construct all character containers.
			foreach (Func<Coroutine> startCoroutineFunc in buildCharacterFunctions)
			{
				// Each builder starts its routine only now and is awaited before the next one.
				// Combatants are therefore added to the combat manager and the lists in queue
				// order: players first, then the borrowed combatant.
				yield return startCoroutineFunc();
			}

			// The scene must be fully loaded before the tag lookup below searches for the
			// EnvironmentParent object.
			yield return loadSceneCoroutine;


			// The temporary sauna will heat up independent effects.
			Transform sceneEnvironmentAnchor = GameObject.FindGameObjectWithTag("EnvironmentParent").transform;
			// The sauna is placed at y = -1000 under the environment anchor and stays referenced
			// in the state data after this method ends.
			battleStateData.temporaryObjectSauna = new GameObject("TemporaryObjectSauna");
			battleStateData.temporaryObjectSauna.transform.position = new Vector3(0f, -1000f, 0f);
			battleStateData.temporaryObjectSauna.transform.SetParent(sceneEnvironmentAnchor);

			List<IndependentEffectOrg> uniqueEffectAssetList = new List<IndependentEffectOrg>();
			foreach (var completedCharacterAsset in completedCharacterAssets)
			{
				if (completedCharacterAsset.asset is CharacterAssetDefinition)
				{
					CharacterAssetDefinition characterAssetDef = (completedCharacterAsset.asset as CharacterAssetDefinition);
					// The Where filter skips effects already collected from earlier characters, so
					// an effect prefab shared by several characters is instantiated once.
					uniqueEffectAssetList.AddRange(characterAssetDef.GetCharacterEffectAssets().Where(x => !uniqueEffectAssetList.Contains(x)));
				}
			}

			// Heat up independent effects.
			foreach (IndependentEffectOrg asset in uniqueEffectAssetList)
			{
				// Each clone is played once and left under the sauna. Yielding after each one
				// spreads the work over frames; for example, 12 effects take at least 12 frames.
				IndependentEffectOrg clone = UnityEngine.Object.Instantiate(asset, battleStateData.temporaryObjectSauna.transform);
				clone.name = "PrewarmedEffectAsset:" + asset.name;
				clone.PlayEffect();

				yield return null;
			}

			// A fixed half-second pause follows the last effect before loading is reported
			// complete.
			yield return new WaitForSeconds(0.5f);

			view.telemetryService.LogLoadingEventEnd("BattleLoadingEvent", "Completed loading battle. ");

			// Invokes the transition to initFirstWaveBattleState built in OnEnterState.
			initializeBattleCallback();
		}

		/// <summary>
		/// Returns a factory, so the coroutine starts on this component only when the factory is
		/// called, not when it is created.
		/// </summary>
		private Func<UnityEngine.Coroutine> BuildPlayerCharacters(BattleStageView view, CardStateInfo csi, bool isTagCombatant, bool isBorrowed)
		{
			return () =>
			{
				return StartCoroutine(BuildPlayerCharactersRoutine(view, csi, isTagCombatant, isBorrowed));
			};
		}

		/// <summary>
		/// Builds the player character from the given csi.
		/// </summary>
		/// <returns>The player character routine.</returns>
		/// <param name="view">View.</param>
		/// <param name="csi">Csi.</param>
		private IEnumerator BuildPlayerCharactersRoutine(BattleStageView view, CardStateInfo csi, bool isTagCombatant, bool isBorrowed)
		{
			// The container spawns under spawningLocation.
			BattleStageCharacterOrg characterContainer = Instantiate(view.battleCharacterContainer, spawningLocation.transform);
			CardDefinitionInfo cardDefinitionInfo = view.cardDefinitionService.GetCardDefinition(csi.cardDefinitionID);

			// Passes the builder's two flags through in order, with false as the last argument.
			CombatCardState combatCardState = view.combatManager.AddCombatant(CombatCardState.CardOwnerTypes.Player, csi, isTagCombatant, isBorrowed , false);

			CharacterStatusOrg statusOrg = Instantiate(view.statusOrgProto);

			// The combatant is registered in the map and lists before BuildCharacterFromAssets
			// runs, so its entries exist while its visuals are still building.
			battleStateData.modelToViewCardStateDict.Add(combatCardState, characterContainer);
			battleStateData.allCombatantsList.Add(combatCardState);
			battleStateData.playerCombatantsList.Add(combatCardState);

			yield return StartCoroutine(characterContainer.BuildCharacterFromAssets(view, cardDefinitionInfo, combatCardState, statusOrg, null));
		}

		private Func<UnityEngine.Coroutine> BuildBorrowedCharacter(BattleStageView view, CardStateInfo csi, bool isTagCombatant, bool isBorrowed)
		{
			return () =>
			{
				return StartCoroutine(BuildBorrowedCharacterRoutine(view, csi, isTagCombatant, isBorrowed));
			};
		}

		private IEnumerator BuildBorrowedCharacterRoutine(BattleStageView view, CardStateInfo csi, bool isTagCombatant, bool isBorrowed)
		{
			// The level is derived from the borrowed card's XP. Together with the equipment
			// modifiers, it fills the empty csi captured in InitializeBattle.
			int charLevel = view.cardRulesService.GetLevelForXP(battleStateData.borrowedCombatantInfo.card.xp);
			CardDefinitionInfo cdi = view.cardDefinitionService.GetCardDefinition(battleStateData.borrowedCombatantInfo.card.cardID);
			Dictionary<SkillAction.Stats, float> equipmentMods = view.equipmentRulesService.GetStatModifersFromEquipment(battleStateData.borrowedCombatantInfo.card, cdi.equipmentProgressionDefID);
			csi.PopulateFromCardInfo(battleStateData.borrowedCombatantInfo.card, cdi, charLevel, equipmentMods, string.Empty);

			BattleStageCharacterOrg characterContainer = Instantiate(view.battleCharacterContainer, spawningLocation.transform);
			// Here the third argument is the literal true, followed by isTagCombatant (false from
			// the caller) and isBorrowed (true).
			CombatCardState combatCardState = view.combatManager.AddCombatant(CombatCardState.CardOwnerTypes.Player, csi, true, isTagCombatant, isBorrowed);
			CharacterStatusOrg statusOrg = Instantiate(view.statusOrgProto);
			battleStateData.modelToViewCardStateDict.Add(combatCardState, characterContainer);
			battleStateData.allCombatantsList.Add(combatCardState);
			battleStateData.playerCombatantsList.Add(combatCardState);

			yield return StartCoroutine(characterContainer.BuildCharacterFromAssets(view, cdi, combatCardState, statusOrg, null));
		}

		/// <summary>
		/// Downloads the battle scene bundle and loads the scene additively.
		/// </summary>

		private IEnumerator LoadSceneRoutine(string sceneBundleName)
		{
			// Polls AssetBundleManager once per frame until the bundle is loaded, then loads
			// activeSetDefinition.sceneName and waits until that operation is done.
			Debug.LogFormat("[{0}] <color=yellow>Downloading scene: {1}.</color>", GetType().Name, sceneBundleName);
			AssetBundles.AssetBundleManager.LoadAssetBundle(sceneBundleName);
			view.debugRoundInfo.text = string.Format("InitFirstWaveBattleState:GetLoadedAssetBundle: {0}", sceneBundleName);

			string downloadingError;
			while (AssetBundles.AssetBundleManager.GetLoadedAssetBundle(sceneBundleName, out downloadingError) == null)
				yield return null;

			Debug.LogFormat("[{0}] <color=lime>Successfully downloaded scene: {1}.</color>", GetType().Name, sceneBundleName);



			string sceneName = battleStateData.activeSetDefinition.sceneName;

			view.debugRoundInfo.text = string.Format("InitBattleState:LoadSceneAsync {0}", sceneName);
			Debug.LogFormat("[{0}] <color=orange>Loading scene: {1}.</color>", GetType().Name, sceneBundleName);

			// Additive mode keeps the currently loaded scenes open alongside the battle set.
			AsyncOperation async = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName, UnityEngine.SceneManagement.LoadSceneMode.Additive);

			while (!async.isDone) { yield return null; }

			Debug.LogFormat("[{0}] <color=lime>Successfully loaded and added scene: {1}.</color>", GetType().Name, sceneBundleName);
		}
	}

	/// <summary>
	/// Entered from InitBattleState's callback. It adds the first mission wave or all PvP
	/// opponents, then plays the intro choreography that ends in BeginCombat.
	/// </summary>
	public class InitFirstWaveBattleState : InitWaveBattleState
	{
		/// <summary>
		/// Its activeSelf decides whether the intro wave label animation plays.
		/// </summary>
		public BattleWaveOrg battleWaveOrg;

		public override bool OnEnterState(BattleStageView view, BattleStageViewStateData battleStateData)
		{
			// The base call comes first, so its setup is in place before the first-wave coroutine
			// starts.
			base.OnEnterState(view, battleStateData);

			view.debugRoundInfo.text = "InitFirstWaveBattleState";

			StartCoroutine(InitializeFirstWave());

			return true;
		}

		public override void OnHide()
		{
			// Coroutines running on battleWaveOrg belong to that component, so they are stopped
			// explicitly before the base OnHide.
			battleWaveOrg.StopAllCoroutines();
			base.OnHide();
		}

		/// <summary>
		/// Setups the next wave by beginning a coroutine.
		/// </summary>
		public IEnumerator InitializeFirstWave()
		{
			view.debugRoundInfo.text = "InitFirstWaveBattleState:InitializeFirstWave";

			SetCurrentStartTime();
			if (battleStateData.activeMissionInfo != null)
			{
				yield return StartCoroutine(SetupMissionCombatWave());
			}
			else
			{
				// The PvP start time is taken when the first wave begins, not when loading began.
				battleStateData.pvpCombatStartTime = view.timeService.s.time;


				// For example, a 150 s duration shows "2 m 30 s".
				view.waveLabel.text = string.Format("{0:D1} m {1:D1} s", battleStateData.pvpCombatMaxDuration.Minutes, battleStateData.pvpCombatMaxDuration.Seconds);
				view.waveLabel.gameObject.SetActive(true);
				// PVP battle, populate the combatManager with the opponent's player and their cards.
				for (int i = 0; i < battleStateData.viewParams.pvpEnemyList.Count; i++)
				{
					CardStateInfo csi = battleStateData.viewParams.pvpEnemyList[i];
					// Enemies are built one after another. Each is registered in the map and lists
					// only after its BuildCharacterFromAssets completes, unlike player combatants,
					// which are registered first. Only the first enemy gets true as AddCombatant's
					// fourth argument.
					BattleStageCharacterOrg characterContainer = Instantiate(view.battleCharacterContainer, spawningLocation.transform);
					CardDefinitionInfo cardDefinitionInfo = view.cardDefinitionService.GetCardDefinition(csi.cardDefinitionID);
					CombatCardState combatCardState = view.combatManager.AddCombatant(CombatCardState.CardOwnerTypes.Enemy, csi, true, i == 0, false);
					CharacterStatusOrg statusOrg = Instantiate(view.statusOrgProto);
					yield return StartCoroutine(characterContainer.BuildCharacterFromAssets(view, cardDefinitionInfo, combatCardState, statusOrg, null));
					battleStateData.modelToViewCardStateDict.Add(combatCardState, characterContainer);
					battleStateData.allCombatantsList.Add(combatCardState);
					battleStateData.enemyCombatantsList.Add(combatCardState);
				}

				battleStateData.enemyUsesTag = true;
			}

			// Cleared so no combatant is active before BeginCombat.
			battleStateData.activeCombatant = null;

			// Started without waiting, so InitializeFirstWave ends here and the choreography
			// continues on its own.
			StartCoroutine(PlayIntroWaveChoreography());
		}

		/// <summary>
		/// Stage the players and enemies, animate the wave label and the intro camera.
		/// Bring the enemy combatants onscreen.
		/// Apply environment tags, leader skills and unique skills.
		/// Then begin combat.
		/// </summary>

		private IEnumerator PlayIntroWaveChoreography()
		{
			view.debugRoundInfo.text = "InitFirstWaveBattleState:PlayIntroWaveChoreography";

			LoadSetPieces();

			view.debugRoundInfo.text = "InitFirstWaveBattleState:Setup";
			// Stage everything for our animation
			StartCoroutine(SetupPlayersOnScreen());
			StartCoroutine(SetupEnemiesOnScreen());
			StartCoroutine(AnimateIntroWaveLabel());

			// Kick off camera animation.
			view.debugRoundInfo.text = "InitFirstWaveBattleState:AnimateIntroCamera";
			StartCoroutine(AnimateIntroCamera());

			// Move the enemies onscreen.
			yield return new WaitForSeconds(2.7f);
			view.debugRoundInfo.text = "InitFirstWaveBattleState:BringEnemiesOnscreen";
			StartCoroutine(BringEnemiesOnscreen());

			yield return new WaitForSeconds(1f);

			// Setup player leader skills.
			view.debugRoundInfo.text = "InitFirstWaveBattleState:AffectLeaderSkills Player";

			// Environment tags and player leader skills start together without waiting. The enemy
			// leader skills that start 0.15 s later are awaited.
			StartCoroutine(AffectEnvironmentTags(battleStateData.activeSetDefinition.tags));
			StartCoroutine(AffectLeaderSkills(CombatCardState.CardOwnerTypes.Player, false));

			yield return new WaitForSeconds(0.15f);

			// Setup enemy leader skills.
			view.debugRoundInfo.text = "InitFirstWaveBattleState:AffectLeaderSkills Enemy";
			yield return StartCoroutine(AffectLeaderSkills(CombatCardState.CardOwnerTypes.Enemy, false));

			yield return new WaitForSeconds(0.15f);

			view.debugRoundInfo.text = "InitFirstWaveBattleState:AffectUniqueSkills";
			yield return StartCoroutine(AffectUniqueSkills(CombatCardState.CardOwnerTypes.Player));
			yield return StartCoroutine(AffectUniqueSkills(CombatCardState.CardOwnerTypes.Enemy));

			// Hold off just a little bit on beginning combat.
			yield return new WaitForSeconds(1f);

			view.debugRoundInfo.text = "InitFirstWaveBattleState:BeginCombat";
			// With fixed waits of 2.7, 1, 0.15, 0.15 and 1 seconds, combat begins at least 5 s
			// after the choreography starts, plus the time taken by the awaited skill routines.
			BeginCombat();
		}

		/// <summary>
		/// Starts the intro camera animation.
		/// </summary>
		/// <returns>The intro wave transition.</returns>

		private IEnumerator AnimateIntroCamera()
		{
			// Only starts the animation and finishes after one frame; nothing waits for the camera
			// to finish.
			battleStateData.cameraLocatorOrg.StartAnimation();
			yield return null;
		}

		private IEnumerator AnimateIntroWaveLabel()
		{
			// When the label object is inactive, this routine ends at once and the intro runs
			// without it.
			if (battleWaveOrg.gameObject.activeSelf)
			{
				yield return StartCoroutine(battleWaveOrg.FirstTimeAnimate(null));
			}
		}
	}

	/// <summary>
	/// Has no PvP branch: it always advances activeMissionWave and calls SetupMissionCombatWave.
	/// </summary>
	public class InitNextWaveBattleState : InitWaveBattleState
	{
		public override bool OnEnterState(BattleStageView view, BattleStageViewStateData battleStateData)
		{
			base.OnEnterState(view, battleStateData);

			StartCoroutine(BeginNextWave());

			return true;
		}

		/// <summary>
		/// Performs the following actions:
		/// - Clears the current target selection.
		/// - Removes remaining enemy combatants from previous wave.
		/// - Setup next wave of enemy combatants.
		/// - Choreograph next wave.
		/// </summary>
		/// <returns>The battle.</returns>
		public IEnumerator BeginNextWave()
		{
			// Clear the current target selection.
			BattleStageViewUtility.SelectCharacterAsTarget(battleStateData, null);

			// Clear out leftover enemies from previous wave. No need to clear out players as the player team carries over to the next wave.
			ClearCurrentMissionCombatWave();

			// Setup next wave.
			battleStateData.activeMissionWave++;
			// The wave index is incremented before the setup call, for example from 0 to 1 after
			// the first wave.
			yield return StartCoroutine(SetupMissionCombatWave());

			// Marks combat as not begun for the new wave while its choreography plays; BeginCombat
			// runs at the end of it.
			battleStateData.combatHasBegun = false;

			StartCoroutine(PlayNextWaveChoreography());
		}

		/// <summary>
		/// Performs the following tasks:
		/// - Setup next wave's enemies without bringing them on screen.
		/// - Bring enemies onscreen.
		/// - Affect environment tags.
		/// - Affect leader and unique skills.
		/// - Begin combat.
		/// </summary>
		private IEnumerator PlayNextWaveChoreography()
		{
			view.debugRoundInfo.text = "PlayNextWaveChoreography:SetupEnemiesOnScreen";
			// Unlike the intro, staging and bringing enemies onscreen are awaited in turn, so no
			// fixed delay is needed before them.
			yield return StartCoroutine(SetupEnemiesOnScreen());
			yield return StartCoroutine(BringEnemiesOnscreen());

			yield return new WaitForSeconds(1f);

			view.debugRoundInfo.text = "PlayNextWaveChoreography:AffectEnvironmentTags";
			// Not awaited; it runs alongside the one-second wait that follows.
			StartCoroutine(AffectEnvironmentTags(battleStateData.activeSetDefinition.tags));

			// Setup enemy leader skills.
			yield return new WaitForSeconds(1f);
			view.debugRoundInfo.text = "PlayNextWaveChoreography:AffectLeaderSkills";
			// Only enemy leader skills are applied for later waves.
			yield return StartCoroutine(AffectLeaderSkills(CombatCardState.CardOwnerTypes.Enemy, false));

			yield return new WaitForSeconds(0.15f);
			view.debugRoundInfo.text = "PlayNextWaveChoreography:AffectUniqueSkills";
			yield return StartCoroutine(AffectUniqueSkills(CombatCardState.CardOwnerTypes.Player));
			yield return StartCoroutine(AffectUniqueSkills(CombatCardState.CardOwnerTypes.Enemy));

			// Hold off just a little bit on beginning combat.
			yield return new WaitForSeconds(1f);

			view.debugRoundInfo.text = "PlayNextWaveChoreography:Finished";

			// The fixed waits of 1, 1, 0.15 and 1 seconds put at least 3.15 s between the enemies
			// arriving onscreen and BeginCombat.
			BeginCombat();
		}
	}
}
