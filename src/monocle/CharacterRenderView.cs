/*
 * Drives a 3D character preview. Show resets the camera, rotation and base visibility, starts
 * asset loading for the card, and turns the hologram effect on only for cards the player lacks.
 * Init must run first: Show restores the body camera to the position Init captured, and the
 * popcorn coroutine waits on the interval Init builds. RotateCharacter sets a per-frame spin that
 * Update applies and decays to zero. DisplayPopcornOnEquip shows localized stat boost texts one at
 * a time through the character's popcorn emitter.
 */
using UnityEngine;
using System.Collections;
using strange.extensions.mediation.impl;
using System;
using System.Collections.Generic;

namespace jalvabex.prirovex.monocle
{
    public class CharacterRenderView : View
    {
        [SerializeField] private RenderViewCharacterOrg renderViewCharacterOrg;

        [SerializeField] private Camera characterBodyRenderCamera;
        [SerializeField] private Camera characterHeadshotRenderCamera;

        [SerializeField] private GameObject characterBaseGO;
        [SerializeField] private GameObject characterAnchorGO;

        [SerializeField] private jalvabex.prirovex.sharedcomponents.MonocleHologramEffect holoEffect;
        [SerializeField] private Vector3 holoEffectCameraPositionCorrection;

        /// <summary>
        /// This is the number of seconds between popcorn texts. It is read only in Init, so later
        /// changes need another Init.
        /// </summary>
        [SerializeField] private float popcornTimeInterval = 0.66f;
        [Inject]
        public MonocleAssetsManagementService assetsMgtService { get; set; }

        [Inject]
        public CardDefinitionService cardDefinitionService { get; set; }

        [Inject]
        public EquipmentRulesService equipmentRulesService { get; set; }
        [Inject]
        public PlayerService playerService { get; set; }

        private WaitForSeconds pauseInterval;
        private float targetRotation;
        /// <summary>
        /// Show resets the camera to this position before adding any hologram offset, so the offset
        /// never accumulates across calls.
        /// </summary>
        private Vector3 cameraInitialPos;
        /// <summary>
        /// Show stores this callback and CharacterFinishedLoading invokes it; a later Show replaces
        /// it.
        /// </summary>
        private Action<string> finishedLoadingCallback;


        public virtual void Init()
        {
            this.pauseInterval = new WaitForSeconds(this.popcornTimeInterval);
            this.cameraInitialPos = this.characterBodyRenderCamera.transform.position;
        }

        public void Show(CharacterRenderViewParams viewParams)
        {

            gameObject.SetActive(viewParams.enabled);
            characterBodyRenderCamera.gameObject.SetActive(true);
            characterHeadshotRenderCamera.gameObject.SetActive(false);
            this.targetRotation = 0;
            this.characterAnchorGO.transform.rotation = Quaternion.identity;
            this.finishedLoadingCallback = viewParams.finishedLoadingCallback;

            // Loading starts only for an enabled view with a non-empty ID.
            if (viewParams.enabled && !string.IsNullOrEmpty(viewParams.cardDefinitionID))
            {
                BuildCharacterFromAssets(viewParams.cardDefinitionID, CharacterFinishedLoading);
            }

            characterBaseGO.SetActive(viewParams.showCharacterBase);

            characterBodyRenderCamera.transform.position = this.cameraInitialPos;

            // With a null ID, the hologram flag keeps its previous value, which still decides the
            // camera offset below.
            if (viewParams.cardDefinitionID != null)
            {
                if (this.playerService.PlayerHasCard(viewParams.cardDefinitionID) || viewParams.ignorePlayerInventory == true)
                {
                    this.holoEffect.enabled = false;
                }
                else
                {
                    this.holoEffect.enabled = true;
                }
            }

            if (this.holoEffect.enabled)
            {
                this.characterBodyRenderCamera.transform.position += this.holoEffectCameraPositionCorrection;
            }
        }

        public void CharacterFinishedLoading(string characterID)
        {
            if (this.finishedLoadingCallback != null)
            {
                this.finishedLoadingCallback(characterID);
            }
        }

        public void RotateCharacter(float rotateAmount)
        {
            // The input is inverted, then clamped to -10..10 degrees per frame; for example, an
            // input of -25 becomes 25 and then 10.
            this.targetRotation = -rotateAmount;
            this.targetRotation = Mathf.Clamp(this.targetRotation, -10.0f, 10.0f);
        }

        public void TapCharacter(bool wasAwakened)
        {
            if (this.renderViewCharacterOrg != null && this.renderViewCharacterOrg.isActiveAndEnabled == true)
            {
                if (wasAwakened == true)
                {
                    sharedcomponents.audiomanager.AudioManager.GetInstance().PlaySoundForUI(sharedcomponents.audiomanager.AudioManager.UISoundTypes.Character_Evo_Up);
                }

                // The flourish is delayed one second through a name-based Invoke, while the
                // optional sound plays at once; the flourish runs even when wasAwakened is false.
                Invoke("TriggerFlourish", 1.0f);
            }
        }

        void TriggerFlourish()
        {
            this.renderViewCharacterOrg.DoFlourishAnimation();
        }

        public void Update()
        {
            // Rotation is applied per frame rather than per second, then decays at 50 per second;
            // from 10 at 60 fps it drops about 0.83 each frame and reaches zero after about 12
            // frames.
            this.characterAnchorGO.transform.Rotate(0, this.targetRotation, 0);
            this.targetRotation = Mathf.MoveTowards(this.targetRotation, 0, Time.deltaTime*50.0f);
        }




        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void BuildCharacterFromAssets(string cardDefinitionID, Action<string> callback)
        {
            CardDefinitionInfo card = cardDefinitionService.GetCardDefinition(cardDefinitionID);
            this.renderViewCharacterOrg.BuildCharacterFromAssets(this.assetsMgtService, card, callback);
        }

        public void DisplayPopcornOnEquip(List<StatBoostDefinition> statsModfied)
        {

            List<string> contents = new List<string>();
            foreach (StatBoostDefinition statDef in statsModfied)
            {
                // Each text is "+", then the localized stat name, then the boost value; a stat
                // localized as Power with boost 3 gives "+Power 3".
                contents.Add(string.Format("+{0} {1}", jalvabex.prirovex.sharedcomponents.core.LocalizationManager.GetInstance().GetString("kLang_Stat." + statDef.stat), statDef.boost));
            }

            this.StartCoroutine(this.IteratePopcornEmission(contents.ToArray()));
        }

        public IEnumerator IteratePopcornEmission(string[] contents)
        {
           
            // Each text fires and then waits the cached interval. With 0.66 s and three texts, the
            // last one fires about 1.32 s after the first.
            foreach (string item in contents)
            {
                this.renderViewCharacterOrg.popcornEmitter.FirePopcorn(item, prirovex.monocle.popcorn.PopcornDisplay.None);
                yield return this.pauseInterval;
            }
        }


        #region Headshot Section

        public void TakeHeadshots()
        {
        }


        #endregion
    }
}
