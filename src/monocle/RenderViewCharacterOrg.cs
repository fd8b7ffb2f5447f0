/*
 * Builds a character model under this object from a card definition and replaces any model shown
 * before. The public entry starts an asset-loading coroutine, or restarts it if a build is already
 * running. The coroutine waits for the asset definition, drops the result if a different character
 * was requested in the meantime, then generates the model and receives its controller through a
 * completion delegate. Overrides for status icons and selection do nothing, and IsIdle returns
 * true.
 */
using System;
using System.Collections;
using UnityEngine;
using jalvabex.prirovex.sharedcomponents;
using jalvabex.prirovex.monocle.assets;
using jalvabex.prirovex.monocle.combat;
using jalvabex.prirovex.monoclesandbox;
using jalvabex.prirovex.monocle;

namespace jalvabex.prirovex.monocle
{
    public class RenderViewCharacterOrg : BattleStageCharacterOrg
    {
        /// <summary>
        /// Set to the newest request at the start of each build and compared with
        /// lastLoadedCharacter to tell whether a finished load is still the one wanted.
        /// </summary>
        CardDefinitionInfo currentlySelectedCharacter;
        CardDefinitionInfo lastLoadedCharacter;

        /// <summary>
        /// Root object of the last built model, taken from its controller; hidden when a new build
        /// starts and destroyed once the next definition is ready.
        /// </summary>
        GameObject characterReferenceObject;

        MonocleAssetsManagementService assetsMgtService;
        /// <summary>
        /// True from the start of a build until it finishes or is abandoned; while set, a new
        /// request restarts the build and DoFlourishAnimation does nothing.
        /// </summary>
        bool isConstructingAsset = false;

        Coroutine currentConstructionRoutine;
        /// <summary>
        /// Definition whose completion delegate this object is subscribed to, kept so that a
        /// restarted build can unsubscribe it.
        /// </summary>
        CharacterAssetDefinition subscribedAssetDefinition;

        /// <summary>
        /// The service is stored only on the first call and kept afterwards, even if a later call
        /// passes a different one.
        /// </summary>
        public void BuildCharacterFromAssets(MonocleAssetsManagementService assetsMgtService, CardDefinitionInfo cdi, Action<string> callback)
        {
            if (this.assetsMgtService == null) this.assetsMgtService = assetsMgtService;

            if (!isConstructingAsset)
            {
                isConstructingAsset = true;
                // Children whose names contain "Character:" are removed before a fresh build;
                // Destroy takes effect at the end of the frame, so the loop over the transform is
                // not disturbed.
                foreach (Transform t in transform)
                {
                    if (t.name.Contains("Character:"))
                    {
                        Destroy(t.gameObject);
                    }
                }

                // The coroutine overload is started with no parent view and no combat card state,
                // so combatCardState is cleared.
                currentConstructionRoutine = StartCoroutine(BuildCharacterFromAssets(null, cdi, null, callback));
            }
            else
            {
                // When a request arrives mid-build, the running coroutine is stopped and its
                // delegate unsubscribed, then the flag is cleared so the recursive call below
                // takes the first branch and starts over.
                if (currentConstructionRoutine != null) StopCoroutine(currentConstructionRoutine);
                if (subscribedAssetDefinition != null)
                {
                    subscribedAssetDefinition.assetConstructor.OnCompleteDelegate -= OnCompleteCharacterConstruction;
                    subscribedAssetDefinition = null;
                }

                isConstructingAsset = false;
                BuildCharacterFromAssets(assetsMgtService, cdi, callback);
            }
        }

        public IEnumerator BuildCharacterFromAssets(BattleStageView parentView, CardDefinitionInfo cdi, CombatCardState ccs, Action<string> finishedloadingCallback = null)
        {
            combatCardState = ccs;
            currentlySelectedCharacter = cdi;

            CharacterAssetDefinition assetDefinition = null;

            // The previous model is only hidden here; it is destroyed later, once a new definition
            // has loaded and is still wanted.
            if (characterReferenceObject != null) characterReferenceObject.SetActive(false);

            // The completion callback records which card actually finished loading, and the check
            // after the wait depends on that.
            Action<UnityEngine.Object> completeCallback = definition =>
            {
                assetDefinition = definition as CharacterAssetDefinition;
                lastLoadedCharacter = cdi;
            };

            Action<float> progressCallback = progress =>
            {
                Debug.LogFormat("[{0}] Loading <color=orange>{1}</color> progress is <color=orange>{2:P0}</color>.", this.GetType().Name, cdi.cardDefinitionID, progress);
            };

            Action errorCallback = () =>
            {
                Debug.LogErrorFormat("[{0}] Encountered an error during load of <color=orange>{1}</color>.", this.GetType().Name, cdi.cardDefinitionID);
            };

            ManagedAssetHandlerData assetDefinitionHandler = assetsMgtService.GetCharacterAssetDefinition(cdi, completeCallback, progressCallback, errorCallback);
            while (!assetDefinitionHandler.isReady) yield return null;

            // The caller hears that the card finished loading before the staleness and null
            // checks, so it is told even about loads that are then dropped.
            if (finishedloadingCallback != null) finishedloadingCallback(cdi.cardDefinitionID);

            // For example, if a call for card B runs while card A's load is pending, A's routine
            // finds B selected and A loaded and exits without building.
            if (currentlySelectedCharacter != lastLoadedCharacter)
            {
                isConstructingAsset = false;
                yield break;
            }

            if (assetDefinition != null)
            {
                if (characterReferenceObject != null) Destroy(characterReferenceObject);

                gameObject.name = string.Format("RenderCharacter:{0}", assetDefinition.assetID);

                // Subscribing before Generate lets OnCompleteCharacterConstruction receive the new
                // controller; the subscription lasts only until the asset reports completion.
                assetDefinition.assetConstructor.OnCompleteDelegate += OnCompleteCharacterConstruction;
                subscribedAssetDefinition = assetDefinition;
                ICharacterAsset asset = assetDefinition.Generate(transform);
                yield return asset.waitUntilComplete;
                assetDefinition.assetConstructor.OnCompleteDelegate -= OnCompleteCharacterConstruction;
                subscribedAssetDefinition = null;
            }
            else
            {
                // The flag is cleared before throwing so the object is not left marked as
                // constructing.
                isConstructingAsset = false;
                throw new UnityException(string.Format("[{0}] Asset definition returned null for {1}. Aborting character contruction.", this.GetType().Name, cdi.cardDefinitionID));
            }

            isInitialized = true;
            isConstructingAsset = false;
        }

        void OnCompleteCharacterConstruction(ICharacterController controller)
        {
            // The cast expects the generated controller to be a BattleCharacterController;
            // animation references are then copied from it and from the interface.
            characterController = (BattleCharacterController)controller;

            animationController = characterController.animationController;
            characterAnimator = controller.characterAnimator;
            effectAnimator = controller.effectAnimator;

            this.characterReferenceObject = controller.gameObject;

            DoSummonAnimation();
            // Layer 9 is applied to this object and all of its descendants, including the newly
            // generated model.
            SetCharacterLayer(this.transform, 9, true);
        }

        /// <summary>
        /// A recursive call with evaluateParent false sets only children, since each child's own
        /// layer was already set in its parent's loop, so every descendant is assigned once.
        /// </summary>
        protected void SetCharacterLayer(Transform target, int layer, bool evaluateParent = true)
        {
            if (target != null)
            {
                if (evaluateParent) target.gameObject.layer = layer;

                foreach (Transform t in target)
                {
                    if (t != null)
                    {
                        t.gameObject.layer = layer;
                        SetCharacterLayer(t, layer, false);
                    }
                }
            }
        }

        public override void DoSummonAnimation()
        {
            if (this.animationController != null && this.animationController.characterAnimator != null)
            {
                AnimationPlayGroup summoningAnim = this.animationController.GetAnimationPlayGroup(MonocleSandboxConstants.ANIMATORSTATE_SUMMON);

                if (summoningAnim != null)
                {
                    // Only the first animation in the summon group is used: its effect trigger is
                    // set and the method returns; with no effect animator nothing is triggered.
                    foreach (BattleSkillAnimation skillAnimation in summoningAnim.animations)
                    {
                        var fx = skillAnimation.materialEffectAnimationParameter;
                        if (this.animationController.effectAnimator != null)
                        {
                            this.animationController.effectAnimator.SetTrigger(fx);
                            return;
                        }
                    }
                }
            }
        }

        public override void DoFlourishAnimation()
        {
            // During a build the animator references can still point at the previous model,
            // because they are replaced only when construction completes.
            if (this.isConstructingAsset) return;

            if (this.animationController != null && this.animationController.characterAnimator != null)
            {
                // The body flourish trigger is set even if the group lookup below finds nothing;
                // the effect trigger uses only the first animation in the group.
                this.animationController.characterAnimator.SetTrigger(MonocleSandboxConstants.ANIMATORPARAMETER_DOFLOURISH);

                AnimationPlayGroup flourishAnim = this.animationController.GetAnimationPlayGroup(MonocleSandboxConstants.ANIMATORSTATE_FLOURISH);

                if (flourishAnim != null)
                {
                    foreach (BattleSkillAnimation skillAnimation in flourishAnim.animations)
                    {
                        var fx = skillAnimation.materialEffectAnimationParameter;
                        if (this.animationController.effectAnimator != null)
                        {
                            this.animationController.effectAnimator.SetTrigger(fx);
                            return;
                        }
                    }
                }
            }
        }


        public override void Start()
        {
            // The standee body is removed when this object starts, before any model is built.
            if (standeeBody != null) UnityEngine.Object.Destroy(standeeBody);
        }

        public override void SetBattleCamera(Camera referenceCamera)
        {
            if (referenceCamera != null)
            {
                // A null camera leaves the popcorn emitter's camera unchanged.
                popcornEmitter.SetCamera(referenceCamera);
            }
        }

        /// <summary>
        /// Status icons, selection highlights and busy state are not used for this character, so
        /// these overrides do nothing and IsIdle returns true.
        /// </summary>
        public override void UpdateStatusIcons()
        {
            // Do nothing.
        }

        public override void SelectAsPlayer(bool selected)
        {
            // Do nothing.
        }

        public override void SelectAsEnemy(bool selected)
        {
            // Do nothing.
        }

        public override bool IsIdle()
        {
            return true;
        }
    }
}
