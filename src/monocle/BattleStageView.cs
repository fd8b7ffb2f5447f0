/*
 * Runs one battle screen. Show builds a fresh BattleStageViewStateData from its params and enters
 * the init state. After that, each frame polls input and calls the current state's OnUpdateState,
 * and ChangeBattleState hands the same state data to whichever state comes next. Player actions
 * (skill buttons, tag swaps, exit, autoplay, debug win/lose) first pass FTUE mandatory-phase
 * checks and then go to combatManager. A tag swap queues one-shot handlers on
 * onCompleteTagAnimation, which a coroutine fires after the swap animation. Shutdown unloads the
 * battle scene and its asset bundle, then navigates to a deep link or back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using strange.extensions.mediation.impl;
using System.Linq;
using AssetBundles;
using jalvabex.prirovex.monocle.assets;
using jalvabex.prirovex.monocle.combat;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace jalvabex.prirovex.monocle {
	public class BattleStageView : View, IGameComponent<BattleStageViewParams>, HideableGameComponent {
		/// <summary>
		/// The state whose OnUpdateState runs every frame. It is replaced only through
		/// ChangeBattleState, so the old state always gets OnExitState first.
		/// </summary>
		[HideInInspector] public IBattleStageState currentBattleState;
		/// <summary>
		/// Rebuilt on every Show by InitializeGameState and shared by reference with every state on
		/// entry. ChangeBattleState throws while it is null.
		/// </summary>
		[HideInInspector] public BattleStageViewStateData battleStateData;
		[HideInInspector] public CombatManager combatManager;
		/// <summary>
		/// Fed in two steps each frame: CheckForInputs in Update records press and release, and
		/// CheckForLateInputs in LateUpdate acts on them.
		/// </summary>
		[HideInInspector] public BattleStageViewInput input = new BattleStageViewInput();

		[Inject] public NavBackButtonTriggered<bool> navBackButtonTriggered { get; set; }
		[Inject] public CardDefinitionService cardDefinitionService { get; set; }
		[Inject] public GameRulesService gameRulesService { get; set; }
		[Inject] public PlayerService playerService { get; set; }
		[Inject] public FtueRulesService ftueRulesService { get; set; }
		[Inject] public PlayerRulesService playerRulesService { get; set; }
		[Inject] public TelemetryService telemetryService { get; set; }
		[Inject] public MonocleAssetsManagementService assetsMgtService { get; set; }
		[Inject] public EndMissionSignal<EndMissionParams> endMissionSignal { get; set; }
		[Inject] public EndPvPBattleSignal<EndPvPBattleParams> endPvPBattleSignal { get; set; }
		[Inject] public ShowPopup2ChoiceSignal<Panel2ChoiceInfo> showPopup2Signal { get; set; }
		[Inject] public CardRulesService cardRulesService { get; set; }
		[Inject] public EquipmentRulesService equipmentRulesService { get; set; }
		[Inject] public ShowPopupFtueSignal<string> showPopupFtueSignal { get; set; }
		[Inject] public IServerService serverService { get; set; }
		[Inject] public PvPRulesService pvpRulesService { get; set; }
		[Inject] public TimeService timeService { get; set; }
		[Inject] public FtueManagerService ftueManagerService { get; set; }
		[Inject] public SetRulesService setRulesService { get; set; }
		[Inject] public ShowMissionRewardsPopupViewSignal<MissionRewardsPopupViewParams> showMissionRewardsPopupViewSignal { get; set; }
		[Inject] public GameConfigurationService gameConfigurationService { get; set; }
		[Inject] public ShowServerSyncPopupSignal<bool> showServerSyncPopupSignal { get; set; }
		[Inject] public ShowCardDetailsViewSignal<CardDetailsViewParams> showCardDetailsViewSignal { get; set; }
		[Inject] public NavigateDeepLinkSignal<string, IViewParams> navigateDeepLinkSignal { get; set; }

		/// <summary>
		/// Scene references for the battle states. HideStates calls OnHide on all eight of them.
		/// </summary>
		[Header("Battle States")] public InitBattleState initBattleState;
		public InitFirstWaveBattleState initFirstWaveBattleState;
		public InitNextWaveBattleState initNextWaveBattleState;
		public InCombatBattleState inCombatBattleState;
		public EndWaveBattleState endWaveBattleState;
		public EndBattleLoseState endBattleLoseState;
		public EndBattleWinState endBattleWinState;
		public EndBattleExitState endBattleExitState;

		[Header("Debug")] public GameObject debugActionsPanel;

		[Header("Autoplay")] public Button autoplayButton;
		public TextMeshProUGUI autoplayButtonLabel;
		public Sprite autoplayDisabledSprite;
		public Sprite autoplayEnabledSprite;
		/// <summary>
		/// Inspector defaults only; Show overwrites both values from gameRulesService before the
		/// battle starts.
		/// </summary>
		public float autoplayTimeScale = 2.5f;
		public float defaultTimeScale = 1f;

		[DisableField] public float minAnimationTimer;

		[Header("Timers (Temporarily Hard Coded)")] [DisableField]
		public float combatTimeInterval = .03f;

		

		[Header("Battle Flow")] public float delayAfterApplyLeaderSkill = 0.5f;

		[Header("Characters")] public BattleStageCharacterOrg battleCharacterContainer;
		public CharacterStatusOrg statusOrgProto;
		public LayerMask battleCharacterMask;

		public float enemyWalkSpeed = 7f;
		public float delayBetweenEnemyWalkOut = 0.33f;

		[Header("Panels")] public GameObject waveLabelPanel;
		public TextMeshProUGUI waveLabel;
		public GameObject battleOverlay;
		public BattleLoadingPanelOrg loadingPanel;
		public BattleResultsPanelOrg battleResultsPanel;
		public BattleResultsFailurePanelOrg battleResultsFailurePanelOrg;
		public GameObject battleUIPanel;
		public PlayerActionPanelOrg playerActionsPanel;
		public PlayerTooltipPanelOrg playerTooltipPanel;
		public BattleEnvironmentTagOrg environmentTagOrg;
		public TagButtonOrg tagButtonOrg;
		public TagButtonOrg opponentTagButtonOrg;
		public GameObject exitButton;
		public TMP_Text debugRoundInfo;

		/// <summary>
		/// Handlers queued by tag actions. SwapCharacterWithTagCharacterRoutine invokes them once
		/// with the newly tagged combatant and then clears them, so each subscription fires at most
		/// once.
		/// </summary>
		private event Action<CombatCardState> onCompleteTagAnimation;

		[Header("Audio")] public AudioClip missAudioClip;
		public AudioClip specialAudioClip;
		public AudioClip tagAudioClip;
		public AudioClip resultsAudioClip;

		/// <summary>
		/// Stops a second abandon popup from opening until OnExitCancel or OnExitConfirm clears it.
		/// </summary>
		private bool exitPanelShowing = false;
		/// <summary>
		/// The skill returned by the combat manager's tag swap. AdvanceAfterTagMoment holds it
		/// until it can move it into manuallySelectedSkill.
		/// </summary>
		public Skill tagSelectedSkill = null;

		protected override void Awake() {
			base.Awake();
		}

		/// <summary>
		/// Runs after Update, so the late input check sees press and release flags set earlier in
		/// the same frame.
		/// </summary>
		void LateUpdate() {
			input.CheckForLateInputs(this);
		}

		void Update() {
			// Escape goes through the same gates as the on-screen exit button, so it does nothing
			// during mandatory FTUE, before combat, or after combat ends.
			if (Input.GetKeyDown(KeyCode.Escape)) {
				OnExitButton();
			}

			input.CheckForInputs(this);
			// No null check here, so Show must have entered a state before this component updates
			// while active.
			currentBattleState.OnUpdateState();
		}

		public bool HasCombatBegun() {
			return battleStateData.combatHasBegun;
		}

		/// <summary>
		/// Exit runs before the new state is assigned and entered. Passing the current state again
		/// calls OnExitState and then OnEnterState on that same object.
		/// </summary>
		public void ChangeBattleState(IBattleStageState targetState) {
			if (battleStateData == null) {
				throw new UnityException(string.Format("[{0}] cannot execute the current game state without valid data objects. Make sure the Show method creates this."
					, GetType().Name));
			}

			if (currentBattleState != null) {
				currentBattleState.OnExitState();
			}

			currentBattleState = targetState;
			currentBattleState.OnEnterState(this, battleStateData);
		}

		#region IGameComponent

		public virtual void Init() { }

		public void Show(BattleStageViewParams viewParams) {
			// Disallow sleep
			Screen.sleepTimeout = SleepTimeout.NeverSleep;

			// Time scales come from game rules on each Show, so the inspector values never apply
			// during a battle.
			autoplayTimeScale = gameRulesService.GetCombatAutoplayTimeScale();
			defaultTimeScale = gameRulesService.GetCombatDefaultTimeScale();

			gameObject.SetActive(true);
			loadingPanel.Show(this);
			playerTooltipPanel.gameObject.SetActive(true);
			playerTooltipPanel.HideTooltip();
			battleResultsPanel.Hide();
			battleResultsFailurePanelOrg.Hide();
			// One flag hides both the environment tag and the wave label together.
			environmentTagOrg.gameObject.SetActive(!viewParams.hideWaveAndEnvironmentData);
			waveLabelPanel.SetActive(!viewParams.hideWaveAndEnvironmentData);
			// Hidden during mandatory FTUE; OnExitButton applies the same check for the Escape
			// key.
			exitButton.SetActive(!ftueManagerService.IsInMandatoryFlowPhase());
			if (gameConfigurationService.AreBattleDebugOptionsEnabled()) {
				debugActionsPanel.SetActive(true);
				debugRoundInfo.gameObject.SetActive(true);
			} else {
				debugActionsPanel.SetActive(false);
				debugRoundInfo.gameObject.SetActive(false);
			}

			//Show autoplay button once unlocked
			int levelToUnlock = playerRulesService.GetPlayerLevelToUnlockAutoplay();
			// The button shows once the player reaches the unlock level; for example, with an
			// unlock level of 5, a level 5 player sees it and a level 4 player does not.
			autoplayButton.gameObject.SetActive(playerService.GetPlayerLevel() >= levelToUnlock);
			
			// The state data must exist before ChangeBattleState, which throws without it.
			InitializeGameState(viewParams);
			ChangeBattleState(initBattleState);

			ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.BattleStageViewEntered);
		}

		/// <summary>
		/// Deactivates the view, lets each state clean up, and stops this view's coroutines,
		/// including any unfinished tag swap routine, whose queued handlers then do not run from
		/// it.
		/// </summary>
		public void Hide() {
			gameObject.SetActive(false);
			HideStates();
			StopAllCoroutines();
		}

		public void HideStates() {
			initBattleState.OnHide();
			initFirstWaveBattleState.OnHide();
			initNextWaveBattleState.OnHide();
			inCombatBattleState.OnHide();
			endWaveBattleState.OnHide();
			endBattleLoseState.OnHide();
			endBattleWinState.OnHide();
			endBattleExitState.OnHide();
		}

		public void InitializeGameState(BattleStageViewParams battleParams) {
			battleStateData = new BattleStageViewStateData(this, battleParams);
		}

		/// <summary>
		/// A null or empty deepLink makes the final step dispatch back navigation instead of a deep
		/// link.
		/// </summary>
		public void StartSceneShutdown(string deepLink = null, IViewParams deepLinkParams = null) {
			loadingPanel.Show(this);
			
			// The temporary object is destroyed and its reference cleared before the scene unload
			// starts.
			if (battleStateData.temporaryObjectSauna != null) {
				Destroy(battleStateData.temporaryObjectSauna);
				battleStateData.temporaryObjectSauna = null;
			}

			StartCoroutine(UnloadCurrentSceneAndExit(deepLink, deepLinkParams));
		}

		/// <summary>
		/// Restores the normal sleep setting and turns autoplay off, then waits one end of frame
		/// before unloading.
		/// </summary>
		private IEnumerator UnloadCurrentSceneAndExit(string deepLink = null, IViewParams deepLinkParams = null) {
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
			BattleStageViewUtility.SetAutoPlay(this, false);
			yield return new WaitForEndOfFrame();

			// The async unload is not awaited, so the active set definition and camera are cleared
			// in the same frame. With the camera cleared, CheckForLateInputs ignores all touches
			// from then on.
			SceneManager.UnloadSceneAsync(battleStateData.activeSetDefinition.sceneName);
			AssetBundleManager.UnloadAssetBundle(battleStateData.activeSetDefinition.bundleName, false);
			battleStateData.activeSetDefinition = null;
			battleStateData.activeSetBattleCamera = null;

			loadingPanel.Hide();
			Hide();
			// IsNullOrEmpty treats an empty string the same as null, so both lead to back
			// navigation.
			if (!string.IsNullOrEmpty(deepLink)) {
				navigateDeepLinkSignal.Dispatch(deepLink, deepLinkParams);
			} else {
				navBackButtonTriggered.Dispatch(true);
			}
		}

		/// <summary>
		/// Second link in the post-battle chain: closing the results panel opens the rewards popup,
		/// and closing that runs OnRewardsPanelCloseCallback.
		/// </summary>
		public void OnResultsPanelCloseCallback(CompleteMissionResponse response) {
			ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.CombatRewardsShown);
			MissionRewardsPopupViewParams missionRewardsPopupViewParams = new MissionRewardsPopupViewParams();
			missionRewardsPopupViewParams.rewardsList = response.inventoryRewards;
			missionRewardsPopupViewParams.closeCallback = OnRewardsPanelCloseCallback;
			showMissionRewardsPopupViewSignal.Dispatch(missionRewardsPopupViewParams);
		}

		public void OnRewardsPanelCloseCallback() {
			ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.AnyNavigationEvent);

			//Check if we should display the mission outro conversation
			if (battleStateData.activeMissionInfo != null) {
				string outroConversationName = MonocleGameConstants.GetMissionOutroConversationName(battleStateData.activeMissionInfo.id);
				ftueManagerService.ShowMissionConversation(outroConversationName, () => StartSceneShutdown());
			} else {
				StartSceneShutdown();
			}
		}

		#endregion

		#region Navigation

		/// <summary>
		/// Always reports the back button as handled and takes no action, so back navigation cannot
		/// leave the battle this way.
		/// </summary>
		public bool OnNavBackButtonTriggered() {
			
			return true;
		}

		public void OnFtueButton() {
			if (ftueManagerService.IsInMandatoryFlowPhase()) {
				return;
			}
			
			showPopupFtueSignal.Dispatch("Battle");
		}

		/// <summary>
		/// Opens the abandon popup only outside mandatory FTUE, when no popup is already open, and
		/// while combat has begun but not ended. Time stays paused until one of the two callbacks
		/// runs.
		/// </summary>
		public void OnExitButton() {
			if (ftueManagerService.IsInMandatoryFlowPhase()) {
				return;
			}
			
			if (exitPanelShowing) {
				return;
			}

			if (!battleStateData.combatHasBegun) {
				return;
			}

			if (battleStateData.combatHasEnded) {
				return;
			}

			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
			BattleStageViewUtility.PauseTime();

			var popupInfo = new Panel2ChoiceInfo();
			popupInfo.titleText = LocalizationManager.GetInstance().GetString("kLang_Battle.AbandonMissionTitle");
			popupInfo.descriptionText = LocalizationManager.GetInstance().GetString("kLang_Battle.AbandonMission");
			popupInfo.cancelButtonCallback = OnExitCancel;
			popupInfo.option2ButtonCallback = OnExitConfirm;
			popupInfo.option2ButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Confirm");
			showPopup2Signal.Dispatch(popupInfo);

			exitPanelShowing = true;
		}

		public void OnExitCancel() {
			exitPanelShowing = false;
			BattleStageViewUtility.UnPauseTime();
		}

		/// <summary>
		/// Unpauses before switching to the exit state, so that state enters with time running.
		/// </summary>
		public void OnExitConfirm() {
			exitPanelShowing = false;
			BattleStageViewUtility.UnPauseTime();
			ChangeBattleState(endBattleExitState);
		}

		/// <summary>
		/// Ignores the response and unloads directly. It skips the loading panel and the
		/// temporary-object cleanup that StartSceneShutdown performs.
		/// </summary>
		public void OnExitSuccess(CompleteMissionResponse response) {
			StartCoroutine(UnloadCurrentSceneAndExit());
		}

		#endregion

		#region Debug Panel

		/// <summary>
		/// During mandatory FTUE, debug win is blocked only while the basic or special attack
		/// button is highlighted; other highlights still allow it.
		/// </summary>
		public void OnDebugWinBattleButton() {
			if (ftueManagerService.IsInMandatoryFlowPhase()) {
				FtueSequenceStepHighlight.HighlightElements curHighlight = ftueManagerService.GetHighlightedElement();
				if (curHighlight == FtueSequenceStepHighlight.HighlightElements.BattleStageView_BasicAttack ||
					curHighlight == FtueSequenceStepHighlight.HighlightElements.BattleStageView_SpecialAttack) {
					return;
				}
			}
			
			// Marks the battle as finished by debug before the combat manager and win state act on
			// it.
			battleStateData.debugButtonsUsed = true;
			combatManager.DebugWinBattle();
			ChangeBattleState(endBattleWinState);
		}

		/// <summary>
		/// Debug lose is blocked for the whole mandatory FTUE phase, unlike debug win.
		/// </summary>
		public void OnDebugLoseBattleButton() {
			if (ftueManagerService.IsInMandatoryFlowPhase()) {
				return;
			}
			
			battleStateData.debugButtonsUsed = true;
			ChangeBattleState(endBattleLoseState);
		}

		#endregion

		#region Combat Actions

		/// <summary>
		/// Ignored when FTUE requires another battle button, during autoplay, or unless the active
		/// combatant is waiting for a skill and target.
		/// </summary>
		public void OnTagButton() {
			if (SomeOtherButtonIsMandatory(FtueSequenceStepHighlight.HighlightElements.BattleStageView_TagButton)) {
				return;
			}
			
			if (battleStateData.autoplayCombat) {
				return;
			}

			if (combatManager.GetActiveCombatantState() == CombatManager.ActiveCombatantStates.WaitForSelectSkillAndTarget) {
				SwapActiveCharacterWithTagCharacter(CombatCardState.CardOwnerTypes.Player);
				// Subscribed after SwapActiveCharacterWithTagCharacter adds AdvanceAfterTagMoment,
				// so on completion the turn advances first and then the tag button refreshes.
				onCompleteTagAnimation += UpdateTagButton;
				tagButtonOrg.button.interactable = false;
				AudioManager.GetInstance().PlayOneShotClip(tagAudioClip);
			}
		}

		/// <summary>
		/// Returns true only during mandatory FTUE when one of the three battle buttons is
		/// highlighted and it is not except. For example, BasicAttack highlighted with except
		/// TagButton gives true, and TagButton highlighted gives false.
		/// </summary>
		private bool SomeOtherButtonIsMandatory(FtueSequenceStepHighlight.HighlightElements except) {
			if (!ftueManagerService.IsInMandatoryFlowPhase()) {
				return false;
			}

			FtueSequenceStepHighlight.HighlightElements curHighlight = ftueManagerService.GetHighlightedElement();
			if (curHighlight == except) {
				return false;
			}

			if (curHighlight == FtueSequenceStepHighlight.HighlightElements.BattleStageView_BasicAttack ||
				curHighlight == FtueSequenceStepHighlight.HighlightElements.BattleStageView_TagButton ||
				curHighlight == FtueSequenceStepHighlight.HighlightElements.BattleStageView_SpecialAttack) {
				return true;
			}

			return false;
		}

		/// <summary>
		/// Returns early when there is no combat manager. Any earlier pending tag skill is dropped
		/// first.
		/// </summary>
		public void SwapActiveCharacterWithTagCharacter(CombatCardState.CardOwnerTypes owner) {
			if (combatManager == null) {
				return;
			}

			tagSelectedSkill = null;

			// A player swap with a selected target passes that target's card state to the combat
			// manager; every other case uses the manager's default swap.
			if (owner == CombatCardState.CardOwnerTypes.Player &&
				battleStateData.selectedTargetCharacter != null) {
				tagSelectedSkill = combatManager.SwapActiveCharacterWithTagCharacter(battleStateData.selectedTargetCharacter.GetCombatCardState());
			} else {
				tagSelectedSkill = combatManager.SwapActiveCharacterWithTagCharacter();
			}

			// Runs when SwapCharacterWithTagCharacterRoutine finishes animating.
			onCompleteTagAnimation += AdvanceAfterTagMoment;
		}

		/// <summary>
		/// Acts only if the swap returned a skill and a combatant was passed in. It then hands the
		/// skill over as the manual choice, advances the FTUE highlight, and moves combat to its
		/// next combatant state.
		/// </summary>
		private void AdvanceAfterTagMoment(CombatCardState ccs) {
			if (tagSelectedSkill != null && ccs != null) {
				battleStateData.manuallySelectedSkill = tagSelectedSkill;
				tagSelectedSkill = null;
				//This will advance the current highlight and prompt for the next one (if any)
				ftueManagerService.HandleHighlightedElementTriggered(FtueSequenceStepHighlight.HighlightElements.BattleStageView_TagButton);
				
				combatManager.NextActiveCombatantState();
				Debug.LogFormat("[{0}] Successfully swapped to {1}.", GetType().Name, ccs.name);
			}
		}

		/// <summary>
		/// Picks the player or opponent tag button by the combatant's owner.
		/// </summary>
		private void UpdateTagButton(CombatCardState ccs) {
			if (ccs.cardOwner == CombatCardState.CardOwnerTypes.Player) {
				tagButtonOrg.SetTagButtonCharacter(assetsMgtService, ccs);
			} else {
				opponentTagButtonOrg.SetTagButtonCharacter(assetsMgtService, ccs);
			}
		}

		public void SwapCharacterWithTagCharacter(CombatCardState characterToSwap) {
			StartCoroutine(SwapCharacterWithTagCharacterRoutine(characterToSwap));
		}

		/// <summary>
		/// Moves the currently tagged character's container into the slot of characterToSwap and
		/// copies its stage index. Both dictionary lookups throw if either card state has no
		/// container.
		/// </summary>
		private IEnumerator SwapCharacterWithTagCharacterRoutine(CombatCardState characterToSwap) {
			var currentTagCharacter = combatManager.GetTaggedCombatant(characterToSwap.cardOwner);
			var newTagCharacterContainer = battleStateData.modelToViewCardStateDict[characterToSwap];
			var currentTagCharacterContainer = battleStateData.modelToViewCardStateDict[currentTagCharacter];
			currentTagCharacterContainer.transform.SetParent(newTagCharacterContainer.transform.parent);
			currentTagCharacterContainer.transform.localPosition = Vector3.zero;
			currentTagCharacterContainer.transform.localRotation = Quaternion.identity;
			currentTagCharacter.stageIndex = characterToSwap.stageIndex;
			currentTagCharacterContainer.DoTagSummonAnimation();
			newTagCharacterContainer.DoTagUnsummonAnimation();

			yield return new WaitForEndOfFrame();
			// WaitForSeconds follows Time.timeScale, so at a time scale of 2.5 this wait takes
			// about 0.2 real seconds.
			yield return new WaitForSeconds(0.5f);
			// The outgoing character is parked 30 units below its slot after its unsummon
			// animation.
			newTagCharacterContainer.transform.localPosition = Vector3.down * 30f;

			// Queried again after the swap so the handlers and tag button receive the combatant
			// that is tagged now.
			var newTagCharacter = combatManager.GetTaggedCombatant(characterToSwap.cardOwner);
			if (onCompleteTagAnimation != null) {
				onCompleteTagAnimation(newTagCharacter);
				onCompleteTagAnimation = null;
			}

			UpdateTagButton(newTagCharacter);
		}

		/// <summary>
		/// During mandatory FTUE with a battle button highlighted, a Basic skill needs the
		/// BasicAttack highlight. A Special1 skill needs the SpecialAttack highlight and must be
		/// the second manual skill. Other skill types pass through.
		/// </summary>
		public void OnUseManualSkillButton(Skill skill) {
			if (ftueManagerService.IsInMandatoryFlowPhase()) {
				FtueSequenceStepHighlight.HighlightElements curHighlight = ftueManagerService.GetHighlightedElement();
				if (curHighlight == FtueSequenceStepHighlight.HighlightElements.BattleStageView_BasicAttack ||
					curHighlight == FtueSequenceStepHighlight.HighlightElements.BattleStageView_TagButton ||
					curHighlight == FtueSequenceStepHighlight.HighlightElements.BattleStageView_SpecialAttack) {
					
					if (skill.GetSkillType() == Skill.SkillTypes.Basic && 
						curHighlight != FtueSequenceStepHighlight.HighlightElements.BattleStageView_BasicAttack) {
						return;
					}

					if (skill.GetSkillType() == Skill.SkillTypes.Special1) {
						if (curHighlight != FtueSequenceStepHighlight.HighlightElements.BattleStageView_SpecialAttack) {
							return;
						}

						// Index 1 matches GetSkillButton(1), the button FtueNeedsHighlightElement
						// highlights for SpecialAttack.
						List<Skill> skills = battleStateData.activeCombatant.GetManualSkills();
						if (skills[1] != skill) {
							return;
						}
					}
				}

				// The FTUE trigger fires in any mandatory phase once the checks above pass, even
				// if the skill is later rejected for being locked or on cooldown.
				if (skill.GetSkillType() == Skill.SkillTypes.Basic) {
					ftueManagerService.HandleHighlightedElementTriggered(FtueSequenceStepHighlight.HighlightElements.BattleStageView_BasicAttack);
				} else {
					ftueManagerService.HandleHighlightedElementTriggered(FtueSequenceStepHighlight.HighlightElements.BattleStageView_SpecialAttack);
				}
			}

			// Only a player-owned active combatant can use a skill; the skill must also be
			// unlocked and have zero cooldown.
			if (battleStateData.activeCombatant != null && battleStateData.activeCombatant.cardOwner == CombatCardState.CardOwnerTypes.Player) {
				if (!skill.IsSkillUnlocked()) {
					return;
				}

				if (battleStateData.activeCombatant.GetCooldownTime(skill) > 0) {
					return;
				}

				battleStateData.manuallySelectedSkill = skill;
				combatManager.NextActiveCombatantState();
			}
		}

		public void OnUseManualSkillTooltip(Skill skill) {
			// Check if it's the player's turn
			if (battleStateData.activeCombatant != null && battleStateData.activeCombatant.cardOwner == CombatCardState.CardOwnerTypes.Player) {
				playerActionsPanel.ShowTooltip(skill);
			}
		}

		/// <summary>
		/// Out-of-range indexes are ignored; for example, with two unique skills, index 2 shows
		/// nothing.
		/// </summary>
		public void OnUseUniqueSkillTooltip(int index) {
			if (battleStateData.activeCombatant.cardOwner == CombatCardState.CardOwnerTypes.Player) {
				List<UniqueSkill> uniqueSkills = battleStateData.activeCombatant.GetUniqueSkills();
				if (uniqueSkills.Count > index) {
					Skill uniqueSkill = uniqueSkills[index];
					playerActionsPanel.ShowTooltip(uniqueSkill);
				}
			}
		}

		public void OnUseLeaderSkillTooltip() {
			if (battleStateData.activeCombatant.cardOwner == CombatCardState.CardOwnerTypes.Player) {
				Skill leaderSkill = battleStateData.activeCombatant.GetLeaderSkill();
				playerActionsPanel.ShowTooltip(leaderSkill);
			}
		}

		/// <summary>
		/// Clearing isShowingSkillTooltip lets hold-to-inspect character tooltips show again.
		/// </summary>
		public void OnEndTooltip() {
			playerActionsPanel.HideTooltip();
			input.isShowingSkillTooltip = false;
		}

		/// <summary>
		/// Blocked during mandatory FTUE. Otherwise it flips the autoplay flag stored in the battle
		/// state data.
		/// </summary>
		public void ToggleAutoPlay() {
			if (ftueManagerService.IsInMandatoryFlowPhase()) {
				return;
			}
			
			Debug.LogFormat("[{0}] Toggle AutoPlay {1}.", GetType().Name, !battleStateData.autoplayCombat ? "On" : "Off");
			BattleStageViewUtility.SetAutoPlay(this, !battleStateData.autoplayCombat);
		}

		#endregion

		#region FTUE

		/// <summary>
		/// Maps the battle highlight to a rect: skill buttons 0 and 1 and the tag button. For any
		/// other element the callback is never called.
		/// </summary>
		public void FtueNeedsHighlightElement(FtueSequenceStepHighlight highlight, Action<FtueSequenceStepHighlight> callback) {
			RectTransform rt = null;
			switch (highlight.highlightElement) {
				case FtueSequenceStepHighlight.HighlightElements.BattleStageView_BasicAttack:
					rt = playerActionsPanel.GetSkillButton(0).GetComponent<RectTransform>();
					break;
				case FtueSequenceStepHighlight.HighlightElements.BattleStageView_SpecialAttack:
					rt = playerActionsPanel.GetSkillButton(1).GetComponent<RectTransform>();
					break;
				case FtueSequenceStepHighlight.HighlightElements.BattleStageView_TagButton:
					rt = tagButtonOrg.GetComponent<RectTransform>();
					break;
			}

			if (rt != null) {
				highlight.element = rt;
				highlight.maskStyle = FtueSequenceStepHighlight.MaskStyles.Circle;
				// A circle mask on a 4 by 4 tile grid is used for all three battle elements.
				highlight.tileGridSize = new Vector2(4, 4);
				callback(highlight);
			}
		}

		#endregion

		public void OnPlayerModelUpdated() {
			
		}
	}

	/// <summary>
	/// Tracks one pointer, either the mouse or the first touch. A hold longer than touchHoldDelay
	/// unscaled seconds shows a character tooltip, and a shorter tap selects a valid target.
	/// </summary>
	public class BattleStageViewInput {
		Vector2 touchPosition = Vector2.zero;
		/// <summary>
		/// Unscaled seconds; at 60 fps a hold needs about 31 frames to pass it.
		/// </summary>
		const float touchHoldDelay = 0.5f;
		float touchHoldTime = 0f;
		bool touchIsPressed = false;
		bool touchIsReleased = false;
		bool tooltipIsActive = false;
		/// <summary>
		/// Public so a skill tooltip can block hold tooltips; OnEndTooltip clears it.
		/// </summary>
		public bool isShowingSkillTooltip = false;

		public void CheckForInputs(BattleStageView view) {
			// While the state disallows input, every flag resets, so a press cannot carry over
			// into frames where input is allowed again.
			if (view.currentBattleState.AllowUserInput() == false) {
				touchHoldTime = 0f;
				touchIsPressed = false;
				touchIsReleased = false;
				tooltipIsActive = false;
				return;
			}

			// Mouse events are checked first; a touch is read only when no mouse button went down
			// or up this frame. Touch phases other than Began and Ended leave the flags unchanged.
			if (Input.GetMouseButtonDown(0)) {
				touchHoldTime = 0f;
				touchIsPressed = true;
				touchIsReleased = false;
				tooltipIsActive = false;
				touchPosition = Input.mousePosition;
			} else if (Input.GetMouseButtonUp(0)) {
				touchIsPressed = false;
				touchIsReleased = true;
				touchPosition = Input.mousePosition;
			} else if (Input.touchCount > 0) {
				Touch touch = Input.GetTouch(0);
				if (touch.phase == TouchPhase.Began) {
					touchHoldTime = 0f;
					touchIsPressed = true;
					touchIsReleased = false;
					tooltipIsActive = false;
					touchPosition = Input.GetTouch(0).position;
				} else if (touch.phase == TouchPhase.Ended) {
					touchIsPressed = false;
					touchIsReleased = true;
					touchPosition = Input.GetTouch(0).position;
				}
			}
		}

		/// <summary>
		/// Does nothing without a battle camera, so the flags persist until one exists.
		/// </summary>
		public void CheckForLateInputs(BattleStageView view) {
			if (view.battleStateData.activeSetBattleCamera != null) {
				if (touchIsPressed) {
					// Unscaled time keeps the hold length the same whether time is paused or sped
					// up.
					touchHoldTime += Time.unscaledDeltaTime;
					if (touchHoldTime > touchHoldDelay && !tooltipIsActive && !isShowingSkillTooltip) {
						RaycastHit hit;
						Ray ray = view.battleStateData.activeSetBattleCamera.ScreenPointToRay(touchPosition);
						if (Physics.Raycast(ray, out hit, Mathf.Infinity, view.battleCharacterMask.value)) {
							// The hit collider sits on a child of the object that holds
							// BattleCharacterController, so the lookup starts at the collider's
							// parent.
							BattleCharacterController character = hit.collider.transform.parent.GetComponent<BattleCharacterController>();

							BattleStageCharacterOrg characterOrg = null;
							if (character != null) {
								characterOrg = character.GetComponentInParent<BattleStageCharacterOrg>();
							}

							if (characterOrg != null) {
								tooltipIsActive = true;
								view.playerTooltipPanel.ShowTooltip(view.battleUIPanel.GetComponent<Canvas>(), view.battleStateData.activeSetBattleCamera, characterOrg, view);
							}
						}
					}
				} else if (touchIsReleased) {
					// No selecting buttons if allowing the tooltip
					if (touchHoldTime < touchHoldDelay) {
						RaycastHit hit;
						Ray ray = view.battleStateData.activeSetBattleCamera.ScreenPointToRay(touchPosition);
						if (Physics.Raycast(ray, out hit, Mathf.Infinity, view.battleCharacterMask.value)) {
							BattleCharacterController character = hit.collider.transform.parent.GetComponent<BattleCharacterController>();

							BattleStageCharacterOrg characterOrg = null;
							if (character != null) {
								characterOrg = character.GetComponentInParent<BattleStageCharacterOrg>();
							}

							if (characterOrg != null && IsCharacterValidTargetForInput(view, characterOrg)) {
								BattleStageViewUtility.SelectCharacterAsTarget(view.battleStateData, characterOrg);
							}
						}
					} else {
						tooltipIsActive = false;
						view.playerTooltipPanel.HideTooltip();
					}

					// Reset touch checks
					touchIsPressed = false;
					touchIsReleased = false;
				}
			}
		}

		/// <summary>
		/// The skill owner is the selected character if it is player-owned. Otherwise, if an
		/// earlier target exists, it is the next player card to act. With no owner the result is
		/// false; otherwise the character must be among the owner's valid targets for AllEnemies.
		/// </summary>
		public bool IsCharacterValidTargetForInput(BattleStageView view, BattleStageCharacterOrg charToSelect) {
			CombatCardState skillOwner = null;
			if (view.battleStateData.selectedCharacter != null &&
				view.battleStateData.selectedCharacter.GetCombatCardState().cardOwner == CombatCardState.CardOwnerTypes.Player) {
				skillOwner = view.battleStateData.selectedCharacter.GetCombatCardState();
			} else if(view.battleStateData.prevSelectedTargetCharacter != null) {
				skillOwner = view.combatManager.GetNextPlayerCombatCardToAct();
			}

			if (skillOwner != null) {
				List<CombatCardState> validTargets = view.combatManager
					.GetValidTargetsList(skillOwner, SkillAction.Targets.AllEnemies);
				if (charToSelect != null && validTargets.Contains(charToSelect.GetCombatCardState())) {
					return true;
				}
			}

			return false;
		}
	}
}
