/*
 * Builds and drives one battle-stage character: it loads the character's visual asset, then plays
 * animator states together with the effects, movement and hit callbacks tied to each state.
 * BuildCharacterFromAssets must finish as a coroutine before the animation methods can do
 * anything, because OnCompleteAssetGeneration fills the controller and animator fields they read
 * and hooks this object's handlers onto the controller's animation events. Each Do...Animation
 * call goes through SetupAnimationPlayback, which records a CharacterAttackMotionData and queues
 * actions on end-of-frame delegates. PlayQueuedAnimations, raised by the animation controller,
 * fires those queues once and starts a routine that waits for motion callbacks. OnStartMotionEvent
 * and OnReturnMotionEvent set those callbacks from the skill animation's motion rule, and
 * OnAttackContactEvent fires the pending hit callback once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using jalvabex.prirovex.monoclesandbox;
using jalvabex.prirovex.sharedcomponents;
using jalvabex.prirovex.monocle.assets;
using jalvabex.prirovex.monocle.combat;
using jalvabex.prirovex.monocle.popcorn;

namespace jalvabex.prirovex.monocle {
	/// <summary>
	/// Start throws unless characterElementEffect is assigned in the inspector, and OnDestroy
	/// removes the event handlers only after isInitialized has been set.
	/// </summary>
	public class BattleStageCharacterOrg : MonoBehaviour {
		/// <summary>
		/// Snapshot of the animation most recently set up for playback. A default value has isValid
		/// false, so resetting it to a new struct reads as "nothing pending".
		/// </summary>
		public struct CharacterAttackMotionData {
			/// <summary>
			/// Parameter hash that the effect animator chain is invoked with; 0 means no effect
			/// animation is queued.
			/// </summary>
			public int effectPlaybackHash;
			public Vector3 startPosition;
			public Vector3 startForward;
			/// <summary>
			/// May be null. The melee and ranged motions use only the first entry, while the
			/// projectile routine visits every entry in order.
			/// </summary>
			public List<BattleStageCharacterOrg> targetContainers;
			public BattleSkillAnimation battleSkillAnimation;
			public bool isValid;
		}

		[Header( "Interaction" )]
		[SerializeField]
		public PopcornEmitter popcornEmitter;
		[SerializeField]
		public PopcornEmitter damagePopcornEmitter;

		/// <summary>
		/// Created under this transform during the build; if the prefab lookup fails it stays null,
		/// and SelectAsPlayer and SelectAsEnemy then do nothing.
		/// </summary>
		private IndependentEffectOrg playerTargetReticle;
		private IndependentEffectOrg enemyTargetReticle;

		[SerializeField]
		private Transform elementEffectAnchor;
		[SerializeField]
		private CharacterElementEffect characterElementEffect;
		/// <summary>
		/// Instantiated only once, under elementEffectAnchor. EnableElementEffect returns early
		/// until this exists.
		/// </summary>
		private CharacterElementEffect elementEffectInstance;

		[Header( "Melee Motion" )]
		[SerializeField]
		private float attackerEngageDistance = 1.5f;

		[Header( "Standee Assets" )]
		[SerializeField]
		protected GameObject standeeBody;
		protected SpriteRenderer[] headshotSprites;

		[Header( "Character Status" )]
		[SerializeField]
		public GameObject statusAnchor;
		[DisableField]
		public CombatCardState combatCardState;

		/// <summary>
		/// Optional status display passed into the build. Every use checks it for null, and
		/// DestroyStatusOrg sets it back to null.
		/// </summary>
		private CharacterStatusOrg statusOrg;

		/// <summary>
		/// This and the animator and controller fields below stay null until
		/// OnCompleteAssetGeneration runs.
		/// </summary>
		protected BattleCharacterController characterController;

		protected Animator characterAnimator;
		protected Animator effectAnimator;

		protected CharacterAnimationController animationController;
		
		/// <summary>
		/// Collects animator changes and audio from every SetupAnimationPlayback call;
		/// PlayQueuedAnimations invokes it and then clears it, before
		/// playEffectsAtEndOfFrameDelegate.
		/// </summary>
		protected event Action playAnimationsAtEndOfFrameDelegate;
		protected event Action playEffectsAtEndOfFrameDelegate;
		/// <summary>
		/// One-shot hit action, replaced by each setup whose animation has a hit event and consumed
		/// by OnAttackContactEvent.
		/// </summary>
		protected Action onAttackSendHitCallback;
		/// <summary>
		/// One-shot action that PlayAttackStartSound invokes and then clears.
		/// </summary>
		protected Action playAttackStartSoundEvent;

		/// <summary>
		/// Holds one action per impact effect instance created by SetupTargetImpactEffect;
		/// PlayTargetImpactEffect fires them all together and then clears it.
		/// </summary>
		protected Action createIndependentEffectDelegate;

		/// <summary>
		/// Last non-empty tag given to EnableElementEffect. It is kept so that a later call without
		/// a tag, such as from UndoDeathAnimation, shows the same element again.
		/// </summary>
		private string currentElementTag = string.Empty;
		
		protected CharacterAttackMotionData characterAttackMotionData;

		/// <summary>
		/// Both motion callbacks are set by animation events and polled by QueuedAnimationsRoutine,
		/// which resets them to null when it finishes.
		/// </summary>
		private Func<Coroutine> startMotionCallback;
		private Func<Coroutine> returnMotionCallback;

		/// <summary>
		/// While true, PlayQueuedAnimations does nothing, so only one QueuedAnimationsRoutine runs
		/// at a time.
		/// </summary>
		private bool isPlayingAnimation;
		/// <summary>
		/// Set true only at the end of a successful build. OnDestroy uses it to decide whether the
		/// controller handlers need to be removed.
		/// </summary>
		public bool isInitialized { get; set; }

		/// <summary>
		/// Requests the asset definition, waits for it, generates the character under this
		/// transform, then creates the element effect, the reticles and the status display. It
		/// throws a UnityException if the definition is null or has a null assetID, and in that
		/// case isInitialized stays false.
		/// </summary>
		public virtual IEnumerator BuildCharacterFromAssets(BattleStageView view, CardDefinitionInfo cdi, CombatCardState ccs, CharacterStatusOrg statusOrg, Action<string> finishedloadingCallback = null) {
			combatCardState = ccs;
			this.statusOrg = statusOrg;

			CharacterAssetDefinition assetDefinition = null;

			// The callbacks only capture the loaded definition into a local variable; it is read
			// once the handler reports ready.
			Action<UnityEngine.Object> completeCallback = (UnityEngine.Object definition) => {
				assetDefinition = (CharacterAssetDefinition)definition;
			};
			Action<float> progressCallback = (float progress) => {
				Debug.LogFormat("[{0}] Loading <color=orange>{1}</color> progress is <color=orange>{2:P0}</color>.", GetType().Name, cdi.cardDefinitionID, progress);
			};
			Action errorCallback = () => {
				Debug.LogErrorFormat("[{0}] Encountered an error during load of <color=orange>{1}</color>.", GetType().Name, cdi.cardDefinitionID);
			};

			// The handler is polled once per frame with no timeout, so the coroutine stays
			// suspended until isReady becomes true.
			var handler = view.assetsMgtService.GetCharacterAssetDefinition( cdi, completeCallback, progressCallback, errorCallback );
			while (!handler.isReady) {
				yield return null;
			}

			if (assetDefinition != null) {
				if(assetDefinition.assetID == null)
				{
					throw new UnityException(string.Format("CharacterDefinition for {0} was not assigned an assetID.", cdi.cardDefinitionID));
				}

				// The placeholder standee is removed before the generated asset is parented under
				// this transform.
				Destroy(standeeBody);
				gameObject.name = string.Format("BattleCharacter:{0}", assetDefinition.assetID);

				ICharacterAsset characterAsset = null;

				// The handler is subscribed before Generate so the completion notification raised
				// during generation reaches it. It is removed after the wait, so later uses of the
				// same constructor no longer call into this object.
				assetDefinition.assetConstructor.OnCompleteDelegate += OnCompleteAssetGeneration;

				characterAsset = assetDefinition.Generate(this.transform);

				yield return characterAsset.waitUntilComplete;

				assetDefinition.assetConstructor.OnCompleteDelegate -= OnCompleteAssetGeneration;

				// A rebuild reuses the existing element effect instance rather than creating a
				// second one.
				if ( elementEffectInstance == null ) {
					elementEffectInstance = Instantiate<CharacterElementEffect>(characterElementEffect, elementEffectAnchor );
					yield return elementEffectInstance.Initialize( view.assetsMgtService );
				}

				// Either lookup may return null; that case is only logged below, and the matching
				// reticle stays null.
				var reticlePlayerReference = view.assetsMgtService.GetAsset<GameObject>("Effect_ReticulePlayer_01", "effects01");
				var reticleEnemyReference = view.assetsMgtService.GetAsset<GameObject>("Effect_ReticuleEnemy_01", "effects01");

				if ( reticlePlayerReference != null ) {
					var reticlePlayer = reticlePlayerReference.GetComponent<IndependentEffectOrg>();
					playerTargetReticle = Instantiate<IndependentEffectOrg>( reticlePlayer, transform );
					playerTargetReticle.gameObject.name = "PlayerReticle";
				}

				if ( reticleEnemyReference != null ) {
					var reticleEnemy = reticleEnemyReference.GetComponent<IndependentEffectOrg>();
					enemyTargetReticle = Instantiate<IndependentEffectOrg>( reticleEnemy, transform );
					enemyTargetReticle.gameObject.name = "EnemyReticle";
				}

				// Both reticles start hidden; SelectAsPlayer and SelectAsEnemy turn them on later.
				if(playerTargetReticle != null ) {
					playerTargetReticle.EnableEffect( false );
				} else {
					Debug.LogError("Couldn't load playerTargetReticle.");
				}

				if(enemyTargetReticle != null ) {
					enemyTargetReticle.EnableEffect( false );
				} else {
					Debug.LogError("Couldn't load enemyTargetReticle.");
				}

			} else {
				throw new UnityException(string.Format("[{0}] Asset definition returned null for {1}. Aborting character contruction.", GetType().Name, cdi.cardDefinitionID));
			}

			// The status display is initialised only after the asset is built, using the view's
			// services.
			if ( view != null && this.statusOrg != null ) {
				this.statusOrg.Initialize(combatCardState, view.cardRulesService, view.assetsMgtService, view.battleOverlay);
			}

			isInitialized = true;
		}

		/// <summary>
		/// Stores the generated controller's animators and animation controller, then subscribes
		/// this object's handlers to its events. The cast throws InvalidCastException if the
		/// controller is not a BattleCharacterController.
		/// </summary>
		private void OnCompleteAssetGeneration(ICharacterController controller) {
			this.characterController = (BattleCharacterController) controller;
			this.animationController = characterController.animationController;

			this.characterAnimator = controller.characterAnimator;
			this.effectAnimator = controller.effectAnimator;

			animationController.playQueuedAnimationsDelegate += PlayQueuedAnimations;
			characterController.animationEventWrapper.onAttackContactDelegate += OnAttackContactEvent;
			characterController.animationEventWrapper.onStartMotionDelegate += OnStartMotionEvent;
			characterController.animationEventWrapper.endStartMotionDelegate += EndStartMotionEvent;
			characterController.animationEventWrapper.onReturnMotionDelegate += OnReturnMotionEvent;
			characterController.animationEventWrapper.endReturnMotionDelegate += EndStartMotionEvent;
		}

		/// <summary>
		/// Clears any live popcorn particles, then removes the handlers added in
		/// OnCompleteAssetGeneration. This is skipped before initialisation, when the controller
		/// fields may still be null.
		/// </summary>
		public virtual void OnDestroy() {
			if(popcornEmitter != null) {
				popcornEmitter.PurgeParticles();
			}

			if ( damagePopcornEmitter != null ) {
				damagePopcornEmitter.PurgeParticles();
			}

			if ( isInitialized ) {
				animationController.playQueuedAnimationsDelegate -= PlayQueuedAnimations;
				characterController.animationEventWrapper.onAttackContactDelegate -= OnAttackContactEvent;
				characterController.animationEventWrapper.onStartMotionDelegate -= OnStartMotionEvent;
				characterController.animationEventWrapper.endStartMotionDelegate -= EndStartMotionEvent;
				characterController.animationEventWrapper.onReturnMotionDelegate -= OnReturnMotionEvent;
				characterController.animationEventWrapper.endReturnMotionDelegate -= EndStartMotionEvent;
			}

			DestroyStatusOrg();
		}

		/// <summary>
		/// Hides the status component, destroys it and clears the field, so later UpdateBars,
		/// Popcorn or camera calls skip it and a repeated call does nothing.
		/// </summary>
		public void DestroyStatusOrg() {
			if ( statusOrg != null ) {
				statusOrg.Hide();
				Destroy( statusOrg );
				statusOrg = null;
			}
		}

		/// <summary>
		/// Fails fast if no element effect prefab is assigned, then deselects both reticles.
		/// </summary>
		public virtual void Start() {
			if(characterElementEffect == null) {
				throw new UnityException(string.Format("{0} requires a {1}.", this, typeof(CharacterElementEffect)));
			}

			SelectAsPlayer(false);
			SelectAsEnemy(false);
		}

		public virtual void UpdateBars() {
			if(statusOrg != null) {
				statusOrg.Refresh();
			}
		}

		public virtual void UpdateStatusIcons() {
			if ( statusOrg != null ) {
				statusOrg.UpdateStatusEffectIcons();
			}
		}
		
		/// <summary>
		/// Returns the target's position offset towards the attacker by attackerEngageDistance units.
		/// </summary>
		/// <param name="target">The character being engaged.</param>
		/// <returns>The world space engagement point, or zero without a target.</returns>
		private Vector3 GetMeleeEngagementPoint(BattleStageCharacterOrg target) {
			if(target == null) {
				return Vector3.zero;
			}

			// The offset is a unit vector scaled, so the stop point lies attackerEngageDistance
			// units from the target on the attacker's side, whatever the distance.
			var rootLess = (characterController.transform.position - target.transform.position).normalized;
			
			// Example: attacker at (0,0,5) and target at the origin give direction (0,0,1) and a
			// stop point of (0,0,1.5). If both positions coincide, normalized returns the zero
			// vector and the stop point is the target's own position.
			return target.transform.position + (rootLess * attackerEngageDistance);
		}

		/// <summary>
		/// The melee-all approach always moves to the world origin.
		/// </summary>
		private Vector3 GetCentralEngagementPoint() {
			return Vector3.zero;
		}

		/// <summary>
		/// A null camera is ignored. The two popcorn emitters are set without a null check, while
		/// statusOrg is checked.
		/// </summary>
		public virtual void SetBattleCamera(Camera referenceCamera) {
			if ( referenceCamera != null ) {
				popcornEmitter.SetCamera(referenceCamera);
				damagePopcornEmitter.SetCamera(referenceCamera);

				if ( statusOrg != null ) {
					statusOrg.SetCamera( referenceCamera, statusAnchor );
				}
			}
		}

		/// <summary>
		/// A non-empty tag replaces the stored one. Disabling hides the effect and sets it to None;
		/// enabling maps the stored tag, so "war" selects War and any unknown tag selects None.
		/// </summary>
		public void EnableElementEffect( bool enabled, string tag = null ) {
			if(elementEffectInstance == null) {
				return;
			}

			if ( !String.IsNullOrEmpty( tag ) ) {
				currentElementTag = tag;
			}
			
			if(elementEffectInstance == null) {
				return;
			}

			elementEffectInstance.gameObject.SetActive( enabled );

			if ( !enabled ) {
				elementEffectInstance.SetElement( CharacterElementEffect.SelectedElement.None );
				return;
			}

			switch(currentElementTag) {
				case "dark": elementEffectInstance.SetElement( CharacterElementEffect.SelectedElement.Dark ); break;
				case "magic": elementEffectInstance.SetElement( CharacterElementEffect.SelectedElement.Magic ); break;
				case "nature": elementEffectInstance.SetElement( CharacterElementEffect.SelectedElement.Nature ); break;
				case "war": elementEffectInstance.SetElement( CharacterElementEffect.SelectedElement.War ); break;
				default: elementEffectInstance.SetElement( CharacterElementEffect.SelectedElement.None ); break;
			}
		}

		/// <summary>
		/// The reticle GameObject is activated if needed and left active, so visibility afterwards
		/// depends on EnableEffect alone. SelectAsEnemy behaves the same way.
		/// </summary>
		public virtual void SelectAsPlayer(  bool selected ) {
			if ( playerTargetReticle != null ) {
				if(!playerTargetReticle.gameObject.activeSelf) {
					playerTargetReticle.gameObject.SetActive( true );
				}

				playerTargetReticle.EnableEffect( selected );
			}
		}

		public virtual void SelectAsEnemy( bool selected ) {
			if ( enemyTargetReticle != null ) {
				if(!enemyTargetReticle.gameObject.activeSelf) {
					enemyTargetReticle.gameObject.SetActive( true );
				}

				enemyTargetReticle.EnableEffect( selected );
			}
		}

		public virtual CombatCardState GetCombatCardState() {
			return combatCardState;
		}

		/// <summary>
		/// Reads the base layer (index 0) state hash. The death state also counts as idle. This
		/// needs characterAnimator, so it can only be called after the build.
		/// </summary>
		public virtual bool IsIdle() {
			AnimatorStateInfo info = characterAnimator.GetCurrentAnimatorStateInfo( 0 );

			return ( info.shortNameHash == MonocleSandboxConstants.ANIMATORSTATE_STANDINGIDLE
				|| info.shortNameHash == MonocleSandboxConstants.ANIMATORSTATE_WOUNDEDIDLE
				|| info.shortNameHash == MonocleSandboxConstants.ANIMATORSTATE_DEATH
				);
		}

		public virtual bool IsDead() {
			AnimatorStateInfo info = characterAnimator.GetCurrentAnimatorStateInfo( 0 );

			return info.shortNameHash == MonocleSandboxConstants.ANIMATORSTATE_DEATH;
		}

		/// <summary>
		/// Disables the element effect and hides the status display at once. The ISDEAD bool itself
		/// is set only when PlayQueuedAnimations flushes the queue.
		/// </summary>
		public virtual void DoDeathAnimation() {
			EnableElementEffect( false );

			Action stateChainToPlay = () => {
				characterAnimator.SetBool( MonocleSandboxConstants.ANIMATORPARAMETER_ISDEAD, true );
			};
			
			Action<int> effectChainToPlay = ( parameterHash ) => {
				effectAnimator.SetBool( parameterHash, true );
			};


			SetupAnimationPlayback( null, stateChainToPlay, effectChainToPlay, MonocleSandboxConstants.ANIMATORSTATE_DEATH );

			if ( statusOrg != null ) {
				statusOrg.Hide();
			}
		}

		/// <summary>
		/// Reverses DoDeathAnimation; EnableElementEffect(true) restores the element stored in
		/// currentElementTag.
		/// </summary>
		public virtual void UndoDeathAnimation() {
			EnableElementEffect( true );
			
			Action stateChainToPlay = () => {
				characterAnimator.SetBool( MonocleSandboxConstants.ANIMATORPARAMETER_ISDEAD, false );
			};
			
			Action<int> effectChainToPlay = ( parameterHash ) => {
				effectAnimator.SetBool( parameterHash, false );
			};


			SetupAnimationPlayback( null, stateChainToPlay, effectChainToPlay, MonocleSandboxConstants.ANIMATORSTATE_DEATH );

			if ( statusOrg != null ) {
				statusOrg.Show();
			}
		}

		/// <summary>
		/// The effect chain sets the effect animator's bool with the hash taken from the skill
		/// animation, if one was found.
		/// </summary>
		public virtual void DoWoundedAnimation() {
			Action stateChainToPlay = () => {
				characterAnimator.SetBool( MonocleSandboxConstants.ANIMATORPARAMETER_ISWOUNDED, true );
			};
			
			Action<int> effectChainToPlay = ( parameterHash ) => {
				effectAnimator.SetBool( parameterHash, true );
			};


			SetupAnimationPlayback( null, stateChainToPlay, effectChainToPlay, MonocleSandboxConstants.ANIMATORSTATE_WOUNDEDIDLE );
		}

		public virtual void UndoWoundedAnimation() {
			Action stateChainToPlay = () => {
				characterAnimator.SetBool( MonocleSandboxConstants.ANIMATORPARAMETER_ISWOUNDED, false );
			};
			
			Action<int> effectChainToPlay = ( parameterHash ) => {
				effectAnimator.SetBool( parameterHash, false );
			};


			SetupAnimationPlayback( null, stateChainToPlay, effectChainToPlay, MonocleSandboxConstants.ANIMATORSTATE_WOUNDEDIDLE );
		}


		#region Summon Motion

		/// <summary>
		/// The character animator is left untouched; only the effect animator is triggered, using
		/// the summon state's animation group. The two methods below work the same way.
		/// </summary>
		public virtual void DoSummonAnimation() {
			Action stateChainToPlay = () => {
			};
			
			Action<int> effectChainToPlay = ( parameterHash ) => {
				effectAnimator.SetTrigger( parameterHash );
			};

			SetupAnimationPlayback( null, stateChainToPlay, effectChainToPlay, MonocleSandboxConstants.ANIMATORSTATE_SUMMON );
		}

		public virtual void DoTagSummonAnimation() {
			Action stateChainToPlay = () => {
			};
			
			Action<int> effectChainToPlay = ( parameterHash ) => {
				effectAnimator.SetTrigger( parameterHash );
			};
			
			SetupAnimationPlayback( null, stateChainToPlay, effectChainToPlay, MonocleSandboxConstants.ANIMATORSTATE_SUMMON );
		}

		public virtual void DoTagUnsummonAnimation() {
			Action stateChainToPlay = () => {
			};
			
			Action<int> effectChainToPlay = ( parameterHash ) => {
				effectAnimator.SetTrigger( parameterHash );
			};
			
			SetupAnimationPlayback( null, stateChainToPlay, effectChainToPlay, MonocleSandboxConstants.ANIMATORSTATE_UNSUMMON );
		}
		#endregion

		/// <summary>
		/// The optional hit callback runs on the attack contact event or, for projectile
		/// animations, when each projectile reaches its target.
		/// </summary>
		public virtual void DoBasicAnimation(Action onAttackHitCallback = null, Skill skill = null, List<BattleStageCharacterOrg> targetContainers = null) {
			Action stateChainToPlay = () => {
				characterAnimator.SetTrigger( MonocleSandboxConstants.ANIMATORPARAMETER_DOBASIC );
			};
			
			Action<int> effectChainToPlay = ( parameterHash ) => {
				effectAnimator.SetTrigger( parameterHash );
			};

			SetupAnimationPlayback( onAttackHitCallback, stateChainToPlay, effectChainToPlay, MonocleSandboxConstants.ANIMATORSTATE_BASIC, skill, targetContainers );
		}

		public virtual void DoSpecialAnimation(Action onAttackHitCallback = null, Skill skill = null, List<BattleStageCharacterOrg> targetContainers = null) {
			Action stateChainToPlay = () => {
				characterAnimator.SetTrigger( MonocleSandboxConstants.ANIMATORPARAMETER_DOSPECIAL );
			};
			
			Action<int> effectChainToPlay = ( parameterHash ) => {
				effectAnimator.SetTrigger( parameterHash );
			};
			

			SetupAnimationPlayback( onAttackHitCallback, stateChainToPlay, effectChainToPlay, MonocleSandboxConstants.ANIMATORSTATE_SPECIAL, skill, targetContainers );
		}

		/// <summary>
		/// Sets the DOBUFF parameter but selects animations by the UNIQUE state hash.
		/// </summary>
		public virtual void DoUniqueAnimation(Action onAttackHitCallback = null, Skill skill = null, List<BattleStageCharacterOrg> targetContainers = null) {
			Action stateChainToPlay = () => {
				characterAnimator.SetTrigger( MonocleSandboxConstants.ANIMATORPARAMETER_DOBUFF );
			};
			
			Action<int> effectChainToPlay = ( parameterHash ) => {
				effectAnimator.SetTrigger( parameterHash );
			};
			

			SetupAnimationPlayback( onAttackHitCallback, stateChainToPlay, effectChainToPlay, MonocleSandboxConstants.ANIMATORSTATE_UNIQUE, skill, targetContainers );
		}

		public virtual void DoImpactAnimation() {
			Action stateChainToPlay = () => {
				characterAnimator.SetTrigger( MonocleSandboxConstants.ANIMATORPARAMETER_DOIMPACT );
			};
			
			Action<int> effectChainToPlay = ( parameterHash ) => {
				effectAnimator.SetTrigger( parameterHash );
			};


			SetupAnimationPlayback( null, stateChainToPlay, effectChainToPlay, MonocleSandboxConstants.ANIMATORSTATE_IMPACT );
		}

		public virtual void DoFlourishAnimation() {
			Action stateChainToPlay = () => {
				characterAnimator.SetTrigger( MonocleSandboxConstants.ANIMATORPARAMETER_DOFLOURISH );
			};
			
			Action<int> effectChainToPlay = ( parameterHash ) => {
				effectAnimator.SetTrigger( parameterHash );
			};


			SetupAnimationPlayback( null, stateChainToPlay, effectChainToPlay, MonocleSandboxConstants.ANIMATORSTATE_FLOURISH );
		}

		/// <summary>
		/// Over startMotionDuration seconds, moves the character from originalPosition to the melee
		/// engagement point and turns it from its original facing toward the target. It stops early
		/// with an error log if there is no usable first target.
		/// </summary>
		public IEnumerator StartMotionAsMelee(BattleSkillAnimation animation, List<BattleStageCharacterOrg> targetContainers, Vector3 originalPosition, Vector3 originalForward) {
			if(targetContainers == null || targetContainers.Count == 0) {
				Debug.LogErrorFormat("[{0}] <color=red>No targets provided</color> by this SkillAction resolution for {1}.", GetType().Name, animation);
				yield break;
			}

			if ( targetContainers.Count > 1 ) {
				Debug.LogWarningFormat( "[{0}] <color=yellow>More targets provided than expected</color> by this SkillAction resolution for {1}.", GetType().Name, animation );
			}

			var targetContainer = targetContainers[ 0 ];
			if ( targetContainer == null ) {
				Debug.LogErrorFormat( "[{0}] <color=red>No targets provided</color> by this SkillAction resolution for {1}.", GetType().Name, animation );
				yield break;
			}

			var eof = new WaitForEndOfFrame();

			// The look target is flattened to y = 0, so the character turns toward the target's
			// ground point.
			Vector3 lookAtTarget = new Vector3(targetContainer.transform.position.x, 0, targetContainer.transform.position.z);
			Vector3 targetEngagementPoint = GetMeleeEngagementPoint(targetContainer);
			
			float time = 0f;
			float duration = animation.startMotionDuration;


			// Example: a duration of 0.5 s at 0.1 s frames gives t = 0, 0.2, up to 1.0. After the
			// loop the position and facing are snapped to their end values, because the last t is
			// usually below 1.
			while(time <= duration) {
				float t = time / duration;
				characterController.transform.position = Vector3.Lerp( originalPosition, targetEngagementPoint, t );
				// Blending from a point straight ahead toward the target turns the facing
				// gradually instead of snapping it.
				var lookAtRotation = Vector3.Lerp(characterController.transform.position + originalForward, lookAtTarget, t);
				characterController.transform.LookAt(lookAtRotation, Vector3.up);

				time += Time.deltaTime;
				yield return eof;
			}

			characterController.transform.position = targetEngagementPoint;
			characterController.transform.LookAt(lookAtTarget, Vector3.up);
		}

		/// <summary>
		/// Same as StartMotionAsMelee, but it moves to the world origin and uses the first target
		/// only to set the facing.
		/// </summary>
		public IEnumerator StartMotionAsMeleeAll(BattleSkillAnimation animation, List<BattleStageCharacterOrg> targetContainers, Vector3 originalPosition, Vector3 originalForward) {
			if ( targetContainers == null || targetContainers.Count == 0 ) {
				Debug.LogErrorFormat( "[{0}] <color=red>No targets provided</color> by this SkillAction resolution for {1}.", GetType().Name, animation );
				yield break;
			}

			var targetContainer = targetContainers[ 0 ];
			if ( targetContainer == null ) {
				Debug.LogErrorFormat( "[{0}] <color=red>No targets provided</color> by this SkillAction resolution for {1}.", GetType().Name, animation );
				yield break;
			}

			var eof = new WaitForEndOfFrame();

			Vector3 lookAtTarget = new Vector3( targetContainer.transform.position.x, 0, targetContainer.transform.position.z );
			Vector3 targetEngagementPoint = GetCentralEngagementPoint();

			float time = 0f;
			float duration = animation.startMotionDuration;


			while ( time <= duration ) {
				float t = time / duration;
				characterController.transform.position = Vector3.Lerp( originalPosition, targetEngagementPoint, t );
				var lookAtRotation = Vector3.Lerp( characterController.transform.position + originalForward, lookAtTarget, t );
				characterController.transform.LookAt( lookAtRotation, Vector3.up );

				time += Time.deltaTime;

				yield return eof;
			}

			characterController.transform.position = targetEngagementPoint;
			characterController.transform.LookAt( lookAtTarget, Vector3.up );
		}

		/// <summary>
		/// Turns in place toward the first target over startMotionDuration; the position is not
		/// changed.
		/// </summary>
		public IEnumerator StartMotionAsRanged(BattleSkillAnimation animation, List<BattleStageCharacterOrg> targetContainers, Vector3 originalForward) {
			if ( targetContainers == null || targetContainers.Count == 0 ) {
				Debug.LogErrorFormat( "[{0}] <color=red>No targets provided</color> by this SkillAction resolution for {1}.", GetType().Name, animation );
				yield break;
			}

			var targetContainer = targetContainers[ 0 ];
			if ( targetContainer == null ) {
				Debug.LogErrorFormat( "[{0}] <color=red>No targets provided</color> by this SkillAction resolution for {1}.", GetType().Name, animation );
				yield break;
			}

			var eof = new WaitForEndOfFrame();

			Vector3 lookAtTarget = new Vector3(targetContainer.transform.position.x, 0, targetContainer.transform.position.z);
			
			float time = 0f;
			float duration = animation.startMotionDuration;


			while(time <= duration) {
				float t = time / duration;
				var lookAtRotation = Vector3.Lerp(characterController.transform.position + originalForward, lookAtTarget, t);
				characterController.transform.LookAt(lookAtRotation, Vector3.up);

				time += Time.deltaTime;
				yield return eof;
			}

			characterController.transform.LookAt(lookAtTarget, Vector3.up);
		}

		/// <summary>
		/// Ranged-all motion has no movement and ends immediately.
		/// </summary>
		public IEnumerator StartMotionAsRangedAll() {
			yield break;
		}

		/// <summary>
		/// Moves from wherever the character stands now back to originalPosition, and blends its
		/// forward back to originalForward, over returnMotionDuration, then snaps to both values.
		/// </summary>
		public IEnumerator ReturnMotionAsMelee(BattleSkillAnimation animation, Vector3 originalPosition, Vector3 originalForward) {
			var eof = new WaitForEndOfFrame();

			Vector3 engagementPosition = characterController.transform.position;
			Vector3 engagementDirection = characterController.transform.forward;

			float time = 0f;
			float duration = animation.returnMotionDuration;


			while(time <= duration) {
				float t = time / duration;
				characterController.transform.position = Vector3.Lerp( engagementPosition, originalPosition, t );
				characterController.transform.forward = Vector3.Lerp( engagementDirection, originalForward, t );

				time += Time.deltaTime;
				yield return eof;
			}

			characterController.transform.position = originalPosition;
			characterController.transform.forward = originalForward;
		}

		/// <summary>
		/// Runs the single-target return as a nested coroutine and waits for it to finish.
		/// </summary>
		public IEnumerator ReturnMotionAsMeleeAll(BattleSkillAnimation animation, Vector3 originalPosition, Vector3 originalForward) {
			yield return StartCoroutine(ReturnMotionAsMelee(animation, originalPosition, originalForward));
		}

		/// <summary>
		/// Only the facing is restored, since the ranged start motion never moved the character.
		/// </summary>
		public IEnumerator ReturnMotionAsRanged(BattleSkillAnimation animation, Vector3 originalForward) {
			var eof = new WaitForEndOfFrame();

			Vector3 motionStartDirection = originalForward;
			Vector3 engagementDirection = characterController.transform.forward;
			
			float time = 0f;
			float duration = animation.returnMotionDuration;


			while(time <= duration) {
				float t = time / duration;
				characterController.transform.forward = Vector3.Lerp( engagementDirection, motionStartDirection, t );

				time += Time.deltaTime;
				yield return eof;
			}

			characterController.transform.forward = motionStartDirection;
		}

		public IEnumerator ReturnMotionAsRangedAll() {
			yield break;
		}

		public void DamagePopcorn(string output, PopcornDisplay popcornDisplay = PopcornDisplay.None) {
			if(statusOrg != null) {
				statusOrg.ShowPopcorn(output, PopcornDisplay.Damaging);
			}
		}

		public void Popcorn(string output, PopcornDisplay popcornDisplay = PopcornDisplay.None) {
			if(statusOrg != null) {
				statusOrg.ShowPopcorn(output, popcornDisplay);
			}
		}

		/// <summary>
		/// Binds the hash into a parameterless action; -1 yields null, and adding null to a
		/// delegate leaves it unchanged.
		/// </summary>
		protected Action PlaybackEffectAnimation(Action<int> action, int hash) {
			if(hash != -1) {
				return () => {
					action.Invoke(hash);
				};
			}

			return null;
		}

		/// <summary>
		/// Logs and returns when the asset has not been built or the state has no animation group.
		/// Otherwise it records motion data first, so any audio queued there plays before
		/// doPlayback when the queue is flushed.
		/// </summary>
		protected virtual void SetupAnimationPlayback(Action hitCallback, Action doPlayback, Action<int> doEffectPlayback, int stateNameHash, Skill skill = null, List<BattleStageCharacterOrg> targetContainers = null) {
			if(animationController == null) {
				Debug.LogErrorFormat("[{0}] Requires animation definitions to play.", GetType().Name);
				return;
			}

			var grouping = animationController.GetAnimationPlayGroup(stateNameHash);
			if(grouping == null) {
				Debug.LogErrorFormat("[{0}] Something is wrong with getting the animation group.", GetType().Name);
				return;
			}

			CreateMotionDataForPlayback(grouping, hitCallback, doPlayback, doEffectPlayback, stateNameHash, skill, targetContainers);
			playAnimationsAtEndOfFrameDelegate += doPlayback;
		}

		/// <summary>
		/// Captures the current position and facing as the return point, picks a skill animation
		/// and wires its effects. A second call before playback replaces characterAttackMotionData,
		/// while the queued delegates from both calls accumulate.
		/// </summary>
		public void CreateMotionDataForPlayback(AnimationPlayGroup animationGrouping, Action hitCallback, Action doPlayback, Action<int> doEffectPlayback, int stateNameHash, Skill skill, List<BattleStageCharacterOrg> targetContainers) {
			var data = new CharacterAttackMotionData();

			data.startPosition = characterController.transform.position;
			data.startForward = characterController.transform.forward;
			data.targetContainers = targetContainers;
			data.battleSkillAnimation = GetSkillAnimationFromGrouping(animationGrouping, stateNameHash, skill);
			// A grouping that yields no animation leaves the hash at 0 and skips the effect setup below.
			data.effectPlaybackHash = data.battleSkillAnimation != null ? data.battleSkillAnimation.materialEffectAnimationParameter : 0;
			data.isValid = true;
			
			if(data.battleSkillAnimation != null) {
				// Impact effect instances are created now under each target; they are shown and
				// played when PlayTargetImpactEffect runs on hit.
				SetupTargetImpactEffect(data.battleSkillAnimation.hitTargetPrefab, data.targetContainers);

				// Timeline effects start when the effects queue is flushed, timed from this
				// character's transform.
				Action timelineEffects = () => {
					StartCoroutine(PlayTimelineEffects(characterController.transform, data.battleSkillAnimation, characterController));
				};

				playEffectsAtEndOfFrameDelegate += timelineEffects;
				playAnimationsAtEndOfFrameDelegate += data.battleSkillAnimation.PlayAudioFromPool;

				// With a projectile, the hit action launches projectiles that call hitCallback on
				// arrival. Without one, the contact event calls hitCallback and then plays the
				// impact effects. When there is no hit event, onAttackSendHitCallback is left as
				// it was.
				if(data.battleSkillAnimation.hasHitEvent) {
					if(data.battleSkillAnimation.projectileEffect != null) {
						Action startProj = () => { StartCoroutine(PlayProjectileEffectRoutine( data, hitCallback )); };
						onAttackSendHitCallback = startProj;
					} else {
						Action onHit = () => {
							if(hitCallback != null) {
								hitCallback();
							}
							PlayTargetImpactEffect();
						};

						onAttackSendHitCallback = onHit;
					}
				}
			}

			if(data.effectPlaybackHash != 0) {
				playEffectsAtEndOfFrameDelegate += PlaybackEffectAnimation(doEffectPlayback, data.effectPlaybackHash);
			}

			characterAttackMotionData = data;
		}

		/// <summary>
		/// Handles targets one after another: it spawns a projectile, waits for it to play, invokes
		/// the hit callback and impact effects, waits out the rest of the projectile's lifetime,
		/// destroys it and moves to the next target.
		/// </summary>
		public IEnumerator PlayProjectileEffectRoutine(CharacterAttackMotionData data, Action onHitCallback) {
			foreach( var targetContainer in data.targetContainers ) {
				var effectInstance = Instantiate<ProjectileEffectOrg>( data.battleSkillAnimation.projectileEffect );
				// Example: a recorded start at the origin and a target at (0,0,10) give a start of
				// (0,1.33,1), which is lifted and then moved one unit toward the target, and an
				// end of (0,1.33,10).
				effectInstance.moveProjectileDelegate += ( duration, position, startAnchor, endAnchor, projectileAnchor ) => {
					var data2 = data;
					var targetContainer2 = targetContainer;

					var startPosition = data2.startPosition;
					startPosition.y += 1.33f;

					var endPosition = targetContainer2.transform.position;
					endPosition.y += 1.33f;
					startPosition += (endPosition - startPosition).normalized;
					
					if ( startAnchor != null && endAnchor != null ) {
						startAnchor.position = startPosition;
						endAnchor.position = endPosition;
						projectileAnchor.position = startPosition;
					}

					return StartCoroutine( MoveProjectileEffectRoutine( startPosition, endPosition, duration, position, startAnchor, endAnchor, projectileAnchor ) );
				};

				var playingEffect = effectInstance.PlayProjectileEffect();
				yield return playingEffect;

				// Impact effects play only when a hit callback was supplied.
				if ( onHitCallback != null ) {
					onHitCallback();
					PlayTargetImpactEffect();
				}

				// Example: a destructionTime of 3 s and a durationToTarget of 1.2 s give a further
				// 1.8 s before destruction; a negative difference is clamped to 0.
				var destroyTimer = Mathf.Max( 0, effectInstance.destructionTime - effectInstance.durationToTarget );
				yield return new WaitForSeconds( destroyTimer );

				Destroy( effectInstance.gameObject );
			}
		}

		/// <summary>
		/// Moves projectileAnchor along the straight line, with the curve mapping normalised time
		/// to progress. The final correction uses the curve's value at 1, so the anchor ends at
		/// endPosition only if that value is 1.
		/// </summary>
		public IEnumerator MoveProjectileEffectRoutine( Vector3 startPosition, Vector3 endPosition, float duration, AnimationCurve animationCurve, Transform startAnchor, Transform endAnchor, Transform projectileAnchor ) {
			float time = 0;

			float totalDistance = Vector3.Distance( startPosition, endPosition );
			Debug.LogFormat( "[{0}] Playing projectile <b>between two points lengthed at {1} units for {2} seconds.</b>", GetType().Name, totalDistance, duration );

			if ( startAnchor != null && endAnchor != null ) {
				startAnchor.LookAt( endAnchor );
				projectileAnchor.forward = startAnchor.forward;
			}

			while ( time <= duration ) {
				projectileAnchor.position = Vector3.Lerp( startPosition, endPosition, animationCurve.Evaluate( time / duration ) );
				time += Time.deltaTime;

				yield return new WaitForEndOfFrame();
			}

			if ( projectileAnchor.position != endPosition ) {
				projectileAnchor.position = Vector3.Lerp( startPosition, endPosition, animationCurve.Evaluate( 1 ) );
			}
		}

		/// <summary>
		/// Default and Root resolve to the given transform. Otherwise the first socket entry
		/// matching the requested socket is looked up by path under "Character", and any failed
		/// lookup also falls back to the given transform.
		/// </summary>
		private Transform FindTargetFromSocket(Transform target, Sockets socket, ICharacterController targetCharacter) {
			if(socket == Sockets.Default) {
				return target;
			}
			
			if(socket == Sockets.Root) {
				return target;
			}

			Transform targetTransform = null;
			foreach(var socketPoint in targetCharacter.socketMap.socketPoints) {
				if(socketPoint.socketPoint == socket) {
					if(socketPoint.useProp) {
						// For a prop socket, the prop's own socket is resolved recursively first.
						// Example: base transform B, prop index 2 and target T give the path
						// Character/B/AttachedProp2/T.
						var propEntry = targetCharacter.propMap[socketPoint.propIndex];
						var baseTransform = FindTargetFromSocket( target, propEntry.socket, targetCharacter );

						// Technically, the second part of this is a failsafe in case we find the transform. AttachedProps are generated at the start of the character assembly. This should always be available.
						string propTargetPath = string.Format("{0}/{1}/{2}/{3}", "Character", baseTransform.name, string.Format( "AttachedProp{0}", socketPoint.propIndex), socketPoint.targetTransform.name);
						targetTransform = targetCharacter.gameObject.transform.Find(propTargetPath);
					} else {
						var path = string.Format( "{0}/{1}", "Character", socketPoint.targetTransform.name );
						targetTransform = targetCharacter.gameObject.transform.Find( path );
					}
					
					break;
				}
			}

			if(targetTransform == null) {
				return target;
			}
				
			return targetTransform;
		}

		/// <summary>
		/// Steps a clock in fixed-time increments up to clipDuration and spawns each timeline
		/// effect once the clock passes its fraction of the clip. Example: with a 2 s clip, an
		/// effect at 0.25 fires once the clock reaches 0.5 s.
		/// </summary>
		protected virtual IEnumerator PlayTimelineEffects(Transform target, BattleSkillAnimation animationData, ICharacterController characterController) {
			if(target == null || animationData == null || characterController == null) {
				Debug.LogWarning( "Null argument in PlayTimelineEffects method.");
				yield break;
			}
			
			// Have a frame or so to catch-up to animator. At the very least, use a coroutine.
			yield return new WaitForEndOfFrame();
			
			float time = 0;
			var effectQueue = new List<TimelineAnimationEffect>( animationData.animationEffectTimeline );

			while(time <= animationData.clipDuration) {
				// Iterating the original list while removing from the copy avoids changing the
				// collection being enumerated, and the Contains check keeps an effect from
				// spawning twice.
				foreach(var effect in animationData.animationEffectTimeline) {
					if(effectQueue.Contains(effect) && time >= effect.timePercentage * animationData.clipDuration) {
						effectQueue.Remove(effect);
						var attachTarget = FindTargetFromSocket( target, effect.targetSocket, characterController );
						StartCoroutine( DoTimelineAnimationEffect( attachTarget, effect, characterController ) );
					}
				}

				// The clock advances by fixedDeltaTime and waits for each physics step, so it
				// follows fixed updates rather than rendered frames.
				time += Time.fixedDeltaTime;
				yield return new WaitForFixedUpdate();
			}

			// Effects the loop did not reach, for example those with a fraction above 1, are
			// spawned together right after it ends.
			if(effectQueue.Count > 0) {
				foreach(var effect in effectQueue) {
					var attachTarget = FindTargetFromSocket(target, effect.targetSocket, characterController);
					StartCoroutine(DoTimelineAnimationEffect(attachTarget, effect, characterController));
				}
			}
		}

		/// <summary>
		/// A parented effect takes the overrides as local values. An unparented one is placed at
		/// the socket's world pose with the overrides added as offsets; having no parent, its local
		/// values are world values.
		/// </summary>
		protected virtual IEnumerator DoTimelineAnimationEffect(Transform target, TimelineAnimationEffect effectData, ICharacterController targetCharacter = null) {
			var effectInstance = effectData.parentToSocket ? 
				Instantiate<IndependentEffectOrg>( effectData.effectPrefab, target ) : Instantiate<IndependentEffectOrg>( effectData.effectPrefab, target.position, target.rotation );

			if(effectData.useCustomTransformValues) {
				if(effectData.parentToSocket) {
					effectInstance.transform.localPosition = effectData.positionOverride;
					effectInstance.transform.localRotation = effectData.rotationOverride;
					effectInstance.transform.localScale = effectData.scaleOverride;
				} else {
					effectInstance.transform.localPosition = target.position + effectData.positionOverride;
					effectInstance.transform.localRotation = target.rotation * effectData.rotationOverride;
					effectInstance.transform.localScale = target.localScale + effectData.scaleOverride;
				}
			}
			
			effectInstance.parentController = targetCharacter;
			
			// Example: a destructionTime of 1.2 s becomes 3 s, the minimum lifetime here.
			float destructionTime = effectInstance.destructionTime < 3 ? 3 : effectInstance.destructionTime;

			// Playback starts only after the end of the frame in which the instance was created.
			yield return new WaitForEndOfFrame();
			effectInstance.PlayEffect();

			yield return new WaitForSeconds(destructionTime);
			Destroy(effectInstance.gameObject);
			
			yield return null;
		}

		/// <summary>
		/// Null targets are skipped. Each remaining target gets its own instance, parented to it,
		/// and its own queued play action.
		/// </summary>
		protected virtual void SetupTargetImpactEffect(IndependentEffectOrg effectOrg, List<BattleStageCharacterOrg> targetContainers) {
			if(effectOrg == null || targetContainers == null) {
				return;
			}

			foreach(var target in targetContainers) {
				if(target == null) {
					continue;
				}
				
				var effect = Instantiate<IndependentEffectOrg>( effectOrg, target.transform );
				createIndependentEffectDelegate += CreateTargetImpactDelegate( effect );
			}
		}

		/// <summary>
		/// The returned action deactivates the instance and starts DoTargetImpactEffect, which
		/// activates and plays it.
		/// </summary>
		protected virtual Action CreateTargetImpactDelegate(IndependentEffectOrg effect) {
			return () => {
				effect.gameObject.SetActive(false);
				StartCoroutine(DoTargetImpactEffect(effect));
			};
		}

		/// <summary>
		/// A one-shot call: every queued impact effect fires at once, and later calls do nothing
		/// until new effects are set up.
		/// </summary>
		protected virtual void PlayTargetImpactEffect() {
			if(createIndependentEffectDelegate != null) {
				createIndependentEffectDelegate();
				createIndependentEffectDelegate = null;
			}
		}

		/// <summary>
		/// Example: an animation length of 0.8 s plus the 1 s padding destroys the instance after
		/// 1.8 s.
		/// </summary>
		protected virtual IEnumerator DoTargetImpactEffect(IndependentEffectOrg targetImpactEffect) {
			float fixedDurationPadding = 1f;
			float playbackDuration = targetImpactEffect.GetAnimationLengthTime();

			targetImpactEffect.gameObject.SetActive(true);
			targetImpactEffect.PlayEffect();

			yield return new WaitForSeconds(playbackDuration + fixedDurationPadding);
			Destroy(targetImpactEffect.gameObject);
		}

		/// <summary>
		/// Returns a function instead of starting the motion; QueuedAnimationsRoutine calls it and
		/// waits on the Coroutine it returns. It gives null for invalid data or the None rule, and
		/// for the non-ranged-all rules when there are no targets.
		/// </summary>
		public Func<Coroutine> StartMotionInitializer(CharacterAttackMotionData data) {
			if(!data.isValid) {
				return null;
			}

			Debug.LogFormat("<color=orange>{0}</color> Verified motion data.", gameObject.name);

			switch(data.battleSkillAnimation.actionMotionRule) {
				case BattleCharacterActionMotionRule.Melee:
					Debug.LogFormat("<color=orange>{0}</color> Selecting melee motion.", gameObject.name);
					if(data.targetContainers != null && data.battleSkillAnimation != null) {
						return () => {
							return StartCoroutine(StartMotionAsMelee(data.battleSkillAnimation, data.targetContainers, data.startPosition, data.startForward));
						};
					}
					break;
				case BattleCharacterActionMotionRule.MeleeAll:
					Debug.LogFormat("<color=orange>{0}</color> Selecting melee-all motion.", gameObject.name);
					if(data.targetContainers != null && data.battleSkillAnimation != null) {
						return () => {
							return StartCoroutine(StartMotionAsMeleeAll(data.battleSkillAnimation, data.targetContainers, data.startPosition, data.startForward));
						};
					}
					break;
				case BattleCharacterActionMotionRule.Ranged:
					Debug.LogFormat("<color=orange>{0}</color> Selecting ranged motion.", gameObject.name);
					if(data.targetContainers != null && data.battleSkillAnimation != null) {
						return () => {
							return StartCoroutine(StartMotionAsRanged(data.battleSkillAnimation, data.targetContainers, data.startForward));
						};
					}
					break;
				case BattleCharacterActionMotionRule.RangedAll:
					Debug.LogFormat("<color=orange>{0}</color> Selecting ranged-all motion.", gameObject.name);
					if(data.battleSkillAnimation != null) {
						return () => {
							return StartCoroutine(StartMotionAsRangedAll());
						};
					}
					break;
				default:
					Debug.LogFormat("<color=orange>{0}</color> Verified no motion is to be done.", gameObject.name);
					break;
			}

			return null;
		}

		/// <summary>
		/// Mirrors StartMotionInitializer, choosing the return coroutine for the same motion rule
		/// and passing the recorded start position and facing.
		/// </summary>
		public Func<Coroutine> ReturnMotionInitializer(CharacterAttackMotionData data) {
			if(!data.isValid) {
				return null;
			}

			Debug.LogFormat("<color=yellow>{0}</color> Verified motion data.", gameObject.name);

			switch(data.battleSkillAnimation.actionMotionRule) {
				case BattleCharacterActionMotionRule.Melee:
					Debug.LogFormat("<color=yellow>{0}</color> Returning from melee motion.", gameObject.name);
					if(data.targetContainers != null && data.battleSkillAnimation != null) {
						return () => {
							return StartCoroutine(ReturnMotionAsMelee(data.battleSkillAnimation, data.startPosition, data.startForward));
						};
					}
					break;
				case BattleCharacterActionMotionRule.MeleeAll:
					Debug.LogFormat("<color=yellow>{0}</color> Returning from melee-all motion.", gameObject.name);
					if(data.targetContainers != null && data.battleSkillAnimation != null) {
						return () => {
							return StartCoroutine(ReturnMotionAsMeleeAll(data.battleSkillAnimation, data.startPosition, data.startForward));
						};
					}
					break;
				case BattleCharacterActionMotionRule.Ranged:
					Debug.LogFormat("<color=yellow>{0}</color> Returning from ranged motion.", gameObject.name);
					if(data.targetContainers != null && data.battleSkillAnimation != null) {
						return () => {
							return StartCoroutine(ReturnMotionAsRanged(data.battleSkillAnimation, data.startForward));
						};
					}
					break;
				case BattleCharacterActionMotionRule.RangedAll:
					Debug.LogFormat("<color=yellow>{0}</color> Returning from ranged-all motion.", gameObject.name);
					if(data.battleSkillAnimation != null) {
						return () => {
							return StartCoroutine(ReturnMotionAsRangedAll());
						};
					}
					break;
				default:
					Debug.LogFormat("<color=yellow>{0}</color> Verified no motion is to be done.", gameObject.name);
					break;
			}

			return null;
		}

		/// <summary>
		/// Calls that arrive while a routine is running are ignored, and their queued delegates
		/// stay until a later call. Animator changes and audio are flushed before effects.
		/// </summary>
		protected void PlayQueuedAnimations() {
			if(!isPlayingAnimation) {
				isPlayingAnimation = true;

				if(playAnimationsAtEndOfFrameDelegate != null) {
					playAnimationsAtEndOfFrameDelegate();
					playAnimationsAtEndOfFrameDelegate = null;
				}

				if(playEffectsAtEndOfFrameDelegate != null) {
					playEffectsAtEndOfFrameDelegate();
					playEffectsAtEndOfFrameDelegate = null;
				}

				StartCoroutine(QueuedAnimationsRoutine());
			}
		}

		/// <summary>
		/// The waits have no timeout; each one ends only when the matching motion event has stored
		/// a non-null callback.
		/// </summary>
		private IEnumerator QueuedAnimationsRoutine() {
			if(IsValidMotionAnimation(characterAttackMotionData)) {
				while(startMotionCallback == null) {
					yield return new WaitForEndOfFrame();
				}

				 yield return startMotionCallback();

				 while(returnMotionCallback == null) {
					 yield return new WaitForEndOfFrame();
				 }

				 yield return returnMotionCallback();
			}

			// Resetting the data makes isValid false, so motion events that arrive before the next
			// setup produce nothing.
			characterAttackMotionData = new CharacterAttackMotionData();
			startMotionCallback = null;
			returnMotionCallback = null;
			isPlayingAnimation = false;
		}

		/// <summary>
		/// Special and unique states with a skill pick a fixed slot: Special1 or Unique1 gives
		/// index 0, and Special2 or Unique2 gives index 1. Any other state, a null skill or an
		/// unmapped skill type falls back to a random animation from the group.
		/// </summary>
		protected virtual BattleSkillAnimation GetSkillAnimationFromGrouping( AnimationPlayGroup grouping, int stateNameHash, Skill skill ) {
			int animationIndex = -1;

			if(stateNameHash == MonocleSandboxConstants.ANIMATORSTATE_SPECIAL ||
				stateNameHash == MonocleSandboxConstants.ANIMATORSTATE_UNIQUE) {
				if(skill != null) {
					Skill.SkillTypes skillType = skill.GetSkillType();
					if(skillType == Skill.SkillTypes.Special1 || skillType == Skill.SkillTypes.Unique1) {
						animationIndex = 0;
					} else if(skillType == Skill.SkillTypes.Special2 || skillType == Skill.SkillTypes.Unique2) {
						animationIndex = 1;
					} else {
						Debug.LogErrorFormat("Expecting a Special or Unique mapping.");
					}

					if(animationIndex != -1) {
						return grouping.GetSpecificAnimation(animationIndex);
					}
				}
			}

			return grouping.GetRandomAnimation(out animationIndex);
		}

		/// <summary>
		/// True only for set-up data whose skill animation exists and has a motion rule other than
		/// None.
		/// </summary>
		private bool IsValidMotionAnimation(CharacterAttackMotionData data) {
			if(!data.isValid) {
				return false;
			}

			if(data.battleSkillAnimation == null) {
				return false;
			}

			return (data.battleSkillAnimation.actionMotionRule != BattleCharacterActionMotionRule.None);
		}
		
		/// <summary>
		/// Invokes the pending hit callback, if any, and clears it.
		/// </summary>
		public virtual void OnAttackContactEvent() {
			if ( onAttackSendHitCallback != null ) {
				onAttackSendHitCallback();
				onAttackSendHitCallback = null;
			}
		}

		/// <summary>
		/// Stores the start motion factory for QueuedAnimationsRoutine; the factory can be null, in
		/// which case that routine keeps waiting.
		/// </summary>
		public virtual void OnStartMotionEvent() {
			if(animationController == null) {
				return;
			}

			if(IsValidMotionAnimation(characterAttackMotionData)) {
				startMotionCallback = StartMotionInitializer(characterAttackMotionData);
			}

		}

		public virtual void EndStartMotionEvent() {
			if(animationController == null) {
				return;
			}
		}

		/// <summary>
		/// Stores the return motion factory that QueuedAnimationsRoutine waits for after the start
		/// motion.
		/// </summary>
		public virtual void OnReturnMotionEvent() {
			if(animationController == null) {
				return;
			}
			
			if(IsValidMotionAnimation(characterAttackMotionData)) {
				returnMotionCallback = ReturnMotionInitializer(characterAttackMotionData);
			}
		}

		public virtual void EndReturnMotionEvent() {
			if(animationController == null) {
				return;
			}
		}

		/// <summary>
		/// A one-shot call: the sound action is cleared after it runs.
		/// </summary>
		public virtual void PlayAttackStartSound() {
			if(playAttackStartSoundEvent != null) {
				playAttackStartSoundEvent();
				playAttackStartSoundEvent = null;
			}
		}
		
	}
}
