/*
 * Builds and plays a reward reveal. Populate starts a coroutine that reads the awarded items and
 * cards from its parameters. It creates a hidden basic row for each plain item and loads and
 * generates a hidden character for each shard and each card, then sets a ready flag.
 * PlayRewardSequence will not start until that flag is set, and then runs three phases in order:
 * basic rows animate into a scrolling list, shards are shown one by one with a progress panel, and
 * cards are shown with summon and flourish animations. The shared card display fades between
 * entries. ShowHideButtons sets the end-of-sequence buttons, and the parameters' finished callback
 * closes the sequence. Populate never clears what an earlier call prepared, so Reset has to run
 * between uses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using jalvabex.prirovex.monocle.assets;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.monoclesandbox;
using jalvabex.prirovex.sharedcomponents;
using jalvabex.prirovex.sharedcomponents.core;
using TMPro;

namespace jalvabex.prirovex.monocle
{
	/// <summary>
	/// Populate accepts the generic organizer parameter and casts it to RewardItemDisplayOrgParams
	/// when the coroutine starts.
	/// </summary>
	public class RewardItemDisplayOrg : MonoBehaviour, IViewOrganizer

	{
		#region UI

		/// <summary>
		/// Cloned under rewardItemOrgLayout for each awarded item that is not a card and was not
		/// built as a shard character.
		/// </summary>
		[SerializeField]
		private RewardItemBasicOrg rewardItemBasicOrgPrefab;

		/// <summary>
		/// Parent of the basic rows; Reset destroys every child here.
		/// </summary>
		[SerializeField]
		private Transform rewardItemOrgLayout;

		/// <summary>
		/// Snapped back to the top each time a basic row animates in.
		/// </summary>
		[SerializeField]
		private ScrollRect rewardScrollRect;

		/// <summary>
		/// Shown only in the card phase, set to each card's first evolution level.
		/// </summary>
		public CollectionCardStarOrg collectionCardStarOrg;

		/// <summary>
		/// Shown during the shard and card phases; its text is replaced with the localized name of
		/// whichever character is on screen.
		/// </summary>
		public GameObject cardDisplayNameContainer;

		public TextMeshProUGUI cardDisplayNameText;

		/// <summary>
		/// Shown for each shard, hidden again when the card phase starts.
		/// </summary>
		public RewardItemShardOrg rewardItemShardOrg;

        public TextMeshProUGUI debugRewardOutputText;


        #endregion

        #region Variables

        /// <summary>
        /// False from the start of PopulateRoutine (and after Reset) until every asset has loaded;
        /// PlayRewardSequence checks it.
        /// </summary>
        bool assetsAreLoaded = false;

		/// <summary>
		/// Last parameters passed to Populate; Reset, ShowHideButtons and the sequence all read
		/// from it.
		/// </summary>
		RewardItemDisplayOrgParams orgParams;
		/// <summary>
		/// Basic rows in award order, each inactive until the sequence begins.
		/// </summary>
		List<RewardItemBasicOrg> preparedRewardItemsList = new List<RewardItemBasicOrg>();
		/// <summary>
		/// Maps each shard's display data to its generated character; the same controller is also
		/// stored inside the key, which is what the sequence uses.
		/// </summary>
		Dictionary<RewardItemCharacterShardData, BattleCharacterController> preparedShardItemsList = new Dictionary<RewardItemCharacterShardData, BattleCharacterController>();
		/// <summary>
		/// Same pairing as for shards, built from cardsAwarded.
		/// </summary>
		Dictionary<RewardItemCharacterCardData, BattleCharacterController> preparedCardItemsList = new Dictionary<RewardItemCharacterCardData, BattleCharacterController>();

		#endregion

		#region Public

		public bool AreAssetsReady()
		{
			return assetsAreLoaded;
		}

		/// <summary>
		/// Returns the organizer to an empty state so that a later Populate starts without rows,
		/// characters or displays left over from the previous one.
		/// </summary>
		public void Reset()
		{
			assetsAreLoaded = false;

			preparedRewardItemsList.Clear();
			preparedShardItemsList.Clear();
            preparedCardItemsList.Clear();

            // Unity defers Destroy to the end of the frame, so enumerating the children while
            // destroying them does not skip any.
            foreach (Transform child in rewardItemOrgLayout.transform)
			{
				Destroy(child.gameObject);
			}

            // Enabling fires RewardItemShardOrg.OnEnable, which calls its Reset, and the explicit
            // Reset covers a panel that was already active; the panel is hidden again further
            // down.
            if (rewardItemShardOrg != null)
            {
                rewardItemShardOrg.gameObject.SetActive(true);
                rewardItemShardOrg.Reset();
            }

            // Clears the shared card display that the shard and card phases fade in and out.
            if (orgParams.rewardRoomOrg != null
                && orgParams.rewardRoomOrg.rewardCardDisplayOrg != null)
                orgParams.rewardRoomOrg.rewardCardDisplayOrg.Reset();

            collectionCardStarOrg.gameObject.SetActive(false);
			rewardItemShardOrg.gameObject.SetActive(false);
            cardDisplayNameContainer.SetActive(false);
			cardDisplayNameText.text = string.Empty;
            debugRewardOutputText.gameObject.SetActive(false);

        }

		public void HideShardCount()
		{
			if (rewardItemShardOrg != null)
			{
				rewardItemShardOrg.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Returns immediately; callers poll AreAssetsReady to learn when loading has finished.
		/// </summary>
		public void Populate(IViewOrganizerParameter p)
		{
			// Data loading
			StartCoroutine(PopulateRoutine(p));
		}

		#endregion
		#region Protected

		/// <summary>
		/// Loads one asset at a time, yielding while each load or generation runs, so the total
		/// time grows with the number of shards plus cards.
		/// </summary>
		protected IEnumerator PopulateRoutine(IViewOrganizerParameter p)
		{
			assetsAreLoaded = false;

			// Passing any other parameter type throws InvalidCastException here.
			orgParams = (RewardItemDisplayOrgParams)p;

			// Without a reward room nothing is prepared and the ready flag stays false, so
			// PlayRewardSequence will log an error and refuse to run.
			if (orgParams.rewardRoomOrg == null)
				yield break;

			if (orgParams.rewards.itemsAwarded != null)
			{
				foreach (InventoryInfo inventoryInfo in orgParams.rewards.itemsAwarded)
				{
					MonocleAssetInfo assetInfo;
					// Besides the sprite, GetIcon fills assetInfo, which decides whether the item
					// is a shard, a card or a basic row.
					Sprite image = orgParams.assetsMgtService.GetIcon(inventoryInfo.itemName, out assetInfo);
					// Shards get a built character; cards in itemsAwarded are skipped here because
					// cardsAwarded drives the card sequence. A shard of an unknown card shows as a
					// basic item.
					if (assetInfo.isShard && assetInfo.cardDefinitionInfo != null)
					{
						// Filled by the callback; if it is still null after loading, this shard is
						// dropped without any row.
						IAssetDefinition assetDefinition = null;
						Action<UnityEngine.Object> onCompleteGetDefinition = delegate (UnityEngine.Object d)
						{
							assetDefinition = (CharacterAssetDefinition)d;
						};
						ManagedAssetHandlerData asyncLoader = orgParams.assetsMgtService.GetCharacterAssetDefinition(assetInfo.cardDefinitionInfo.cardDefinitionID, onCompleteGetDefinition, null, null);
						// Polls once per frame until the definition request completes.
						while (!asyncLoader.isReady)
							yield return null;

						if (assetDefinition != null)
						{
							BattleCharacterController characterController = null;
							OnCompleteAssetConstructDelegate onCompleteAssetConstruct = null;
							// The handler is attached before Generate so that it captures the
							// controller built during generation, and it is detached afterwards so
							// later Generate calls on the same definition do not write into this
							// closure.
							onCompleteAssetConstruct = delegate (ICharacterController c)
							{
								characterController = (BattleCharacterController)c;
							};

							assetDefinition.assetConstructor.OnCompleteDelegate += onCompleteAssetConstruct;

							// Characters are built under the card display's anchor, which is where
							// the sequence later shows them.
							ICharacterAsset asset = assetDefinition.Generate(orgParams.rewardRoomOrg.rewardCardDisplayOrg.characterAnchor);

							yield return asset.waitUntilComplete;

							assetDefinition.assetConstructor.OnCompleteDelegate -= onCompleteAssetConstruct;

							// Passed as the shard total to the next level; RewardItemShardOrg
							// treats zero or less as already at the maximum.
							int shardCountRequired = orgParams.playerService.GetNumNeededShardsForCard(assetInfo.cardDefinitionInfo.cardDefinitionID);

							RewardItemCharacterShardData shardData = new RewardItemCharacterShardData(characterController, null, image, inventoryInfo, shardCountRequired);

							preparedShardItemsList.Add(shardData, characterController);

							// Kept hidden until the sequence reaches this shard.
							characterController.gameObject.SetActive(false);
						}

					}
					else if (!assetInfo.isCard)
					{
						RewardItemBasicOrg itemOrg = Instantiate(rewardItemBasicOrgPrefab, rewardItemOrgLayout);
						itemOrg.Populate(image, inventoryInfo);

						// Hidden until the sequence activates every row together.
						itemOrg.gameObject.SetActive(false);

						preparedRewardItemsList.Add(itemOrg);
					}
				}
			}

			// Each card goes through the same load-and-generate steps as a shard, without a shard
			// count.
			if (orgParams.rewards.cardsAwarded != null)
			{
				foreach (CardInfo cardInfo in orgParams.rewards.cardsAwarded)
				{
					IAssetDefinition assetDefinition = null;
					Action<UnityEngine.Object> onCompleteGetDefinition = delegate (UnityEngine.Object d)
					{
						assetDefinition = (CharacterAssetDefinition)d;
					};
					ManagedAssetHandlerData asyncLoader = orgParams.assetsMgtService.GetCharacterAssetDefinition(cardInfo.cardID, onCompleteGetDefinition, null, null);
					while (!asyncLoader.isReady)
						yield return null;

					if (assetDefinition != null)
					{
						BattleCharacterController characterController = null;
						OnCompleteAssetConstructDelegate onCompleteAssetConstruct = null;
						onCompleteAssetConstruct = delegate (ICharacterController c)
						{
							characterController = (BattleCharacterController)c;
						};

						assetDefinition.assetConstructor.OnCompleteDelegate += onCompleteAssetConstruct;

						ICharacterAsset asset = assetDefinition.Generate(orgParams.rewardRoomOrg.rewardCardDisplayOrg.characterAnchor);
						yield return asset.waitUntilComplete;

						assetDefinition.assetConstructor.OnCompleteDelegate -= onCompleteAssetConstruct;

						RewardItemCharacterCardData cardData = new RewardItemCharacterCardData(characterController, null, cardInfo);

						preparedCardItemsList.Add(cardData, characterController);

						// Kept hidden until the sequence reaches this card.
						characterController.gameObject.SetActive(false);

					}
				}
			}

			// Only reached after every loop above has finished; any earlier yield break would
			// leave the flag false.
			assetsAreLoaded = true;
		}

		public void PlayRewardSequence()
		{
			// Guards against playing before PopulateRoutine has built the characters, which the
			// sequence dereferences.
			if (!AreAssetsReady())
			{
				Debug.LogErrorFormat("[{0}] Can't play the reward sequence unless the assets are finished and loaded.", GetType().Name);
				return;
			}
			StartCoroutine(PlayRewardSequenceRoutine());
		}

		/// <summary>
		/// With isSkipVisible true, only the skip button can show. With it false, the finished
		/// button shows and buy-again can show. Buy-again needs a store definition, a callback, at
		/// least one cost option whose first currency is not a coupon, no mandatory tutorial phase,
		/// and a lifetime count below any cap.
		/// </summary>
		public void ShowHideButtons(bool isSkipVisible)
		{
            if (orgParams.ccyGroup != null)
            {
                if (orgParams.rewards.storeDefinitionInfo != null)
                {
					// The buy-again cost options depend on how many times the player bought this
					// today.
					int purchasesMadeToday = orgParams.playerService.GetAmountPurchasedToday(orgParams.rewards.storeDefinitionInfo);
					List<CostOptionInfo> buyAgainCostOptions = orgParams.rewards.storeDefinitionInfo.GetBuyAgainCostOptions(purchasesMadeToday);

                    orgParams.ccyGroup.gameObject.SetActive(
							!isSkipVisible
							&& orgParams.rewards.buyAgainCallback != null
							&& buyAgainCostOptions != null
							&& buyAgainCostOptions.Count > 0
							&& !MonocleGameConstants.ItemIsCoupon(buyAgainCostOptions[0].currency));
				}
                else
                {
                    orgParams.ccyGroup.gameObject.SetActive(false);
                }
            }

			if (orgParams.finishedButton != null)
			{
				orgParams.finishedButton.gameObject.SetActive(!isSkipVisible);
			}

			if (orgParams.buyAgainButton != null)
			{
				bool showButton = false;
				if (orgParams.rewards.storeDefinitionInfo != null)
				{
					int purchasesMadeToday = orgParams.playerService.GetAmountPurchasedToday(orgParams.rewards.storeDefinitionInfo);
					List<CostOptionInfo> buyAgainCostOptions = orgParams.rewards.storeDefinitionInfo.GetBuyAgainCostOptions(purchasesMadeToday);

                    if (!isSkipVisible
						&& orgParams.rewards.buyAgainCallback != null
						&& !orgParams.ftueManagerService.IsInMandatoryFlowPhase()
						&& buyAgainCostOptions != null
						&& buyAgainCostOptions.Count > 0
						&& !MonocleGameConstants.ItemIsCoupon(buyAgainCostOptions[0].currency))
					{
						showButton = true;
					}

					// A lifetime cap always wins. Example: cap 3 and 3 lifetime purchases gives 3
					// >= 3, so the button stays hidden even if every earlier test passed.
					if (orgParams.rewards.storeDefinitionInfo.maxLifetimePurchaseCount != null
						&&orgParams.playerService.GetNumberOfLifetimePurchases(orgParams.rewards.storeDefinitionInfo) >= orgParams.rewards.storeDefinitionInfo.maxLifetimePurchaseCount)
					{
						showButton = false;
					}
				}

				orgParams.buyAgainButton.gameObject.SetActive(showButton);
			}

			if (orgParams.skipButton != null)
			{
				// Even while skip is allowed, the button stays hidden during the mandatory
				// tutorial phase.
				orgParams.skipButton.gameObject.SetActive(isSkipVisible && !orgParams.ftueManagerService.IsInMandatoryFlowPhase());
			}

		}

		// temporary sumon skill animation for demo feedback
		private void DoSummonAnimation(BattleCharacterController controller)
		{

			// Fires only the material effect of the first animation in the summon play group, on
			// the controller's effect animator; the character animator is not triggered here.
			CharacterAnimationController characterAnimationController = controller.animationController;
			AnimationPlayGroup animationPlayGroup = characterAnimationController.GetAnimationPlayGroup(MonocleSandboxConstants.ANIMATORSTATE_SUMMON);
			controller.effectAnimator.SetTrigger(animationPlayGroup.animations[0].materialEffectAnimationParameter);

        }

		// temporary flourish skill animation for demo feedback
		private void DoFlourishAnimation(BattleCharacterController controller)
		{
			// Sets the flourish trigger on the character animator, then fires one material effect
			// from the flourish play group.
			CharacterAnimationController characterAnimationController = controller.animationController;
			if (characterAnimationController != null
				&& characterAnimationController.characterAnimator != null)
			{
				Animator characterAnimator = characterAnimationController.characterAnimator;
				characterAnimator.SetTrigger(MonocleSandboxConstants.ANIMATORPARAMETER_DOFLOURISH);

				// effects shown!
				AnimationPlayGroup animationPlayGroup = characterAnimationController.GetAnimationPlayGroup(MonocleSandboxConstants.ANIMATORSTATE_FLOURISH);
				if (animationPlayGroup != null)
				{
					// The return after the first trigger means at most one effect fires; if
					// effectAnimator is null, the loop runs through without triggering anything.
					foreach (BattleSkillAnimation skillAnimation in animationPlayGroup.animations)
					{
						// hard-coded to only run the first effects in the animations on the cards
						int matEffectTrigger = skillAnimation.materialEffectAnimationParameter;
						if (characterAnimationController.effectAnimator != null)
						{
							characterAnimationController.effectAnimator.SetTrigger(matEffectTrigger);
							return;
						}
					}
				}
			}
		}

		#endregion
		#region Private

		/// <summary>
		/// currentCharacter persists across the shard and card phases, so the last shard shown is
		/// hidden when the first card appears.
		/// </summary>
		private IEnumerator PlayRewardSequenceRoutine()
		{
			GameObject currentCharacter = null;
			if (preparedRewardItemsList.Count > 0)
			{
				foreach (RewardItemBasicOrg itembasic in preparedRewardItemsList)
				{
					// All rows become visible together; the loop below staggers only their
					// animations.
					itembasic.gameObject.SetActive(true);
				}
				foreach (RewardItemBasicOrg rewardItem in preparedRewardItemsList)
				{
					rewardItem.Animate();

					rewardScrollRect.verticalNormalizedPosition = 1.0f;

					// Example: 10 rows take about 0.6 s to animate in, then the buttons are shown
					// and the list is held for 2 s.
					yield return new WaitForSeconds(0.06f);

				}

				ShowHideButtons(false);

				yield return new WaitForSeconds(2.0f);
			}

			if (preparedShardItemsList.Keys.Count > 0)
			{
				// Basic rows are hidden before the first shard so that only the character display
				// remains.
				cardDisplayNameContainer.SetActive(true);
				foreach (RewardItemBasicOrg itembasic in preparedRewardItemsList)
				{
					itembasic.gameObject.SetActive(false);
				}

				orgParams.rewardRoomOrg.rewardCardDisplayOrg.SetFadeImmediate(true);
				orgParams.rewardRoomOrg.rewardCardDisplayOrg.SetState(RewardCardDisplayOrg.RewardCardDisplayState.Shard);

				// Snapshot of the keys, used both to iterate and to tell which entry is last.
				List<RewardItemCharacterShardData> shardDataItems = preparedShardItemsList.Keys.ToList();

				foreach (RewardItemCharacterShardData rewardItemData in shardDataItems)
				{
					// hide the previous one if we have one
					if (currentCharacter != null)
					{
						currentCharacter.SetActive(false);
					}

					rewardItemShardOrg.gameObject.SetActive(true);

					currentCharacter = rewardItemData.controller.gameObject;
					currentCharacter.SetActive(true);

					DoSummonAnimation(rewardItemData.controller);
					// The card id is derived from the shard item name, only to look up the
					// localized display name.
					string cardID = MonocleGameConstants.GetCardIdFromShardItemName(rewardItemData.inventoryInfo.itemName);
					CardDefinitionInfo cdi = orgParams.playerService.cardDefinitionService.GetCardDefinition(cardID);
					cardDisplayNameText.text = LocalizationManager.GetInstance().GetString(cdi.GetLocKeyForName());
					rewardItemShardOrg.Populate(rewardItemData.sprite, rewardItemData.inventoryInfo, rewardItemData.shardTotalToNextLevel);
					yield return orgParams.rewardRoomOrg.rewardCardDisplayOrg.SetFading(false);

					yield return new WaitForSeconds(2.0f);

					// Fades out after each shard except the last one, which stays on screen when
					// no cards follow. Example: 2 shards and no cards fade only after the first
					// shard.
					if (shardDataItems[shardDataItems.Count - 1] != rewardItemData || preparedCardItemsList.Keys.Count > 0)
					{
						yield return orgParams.rewardRoomOrg.rewardCardDisplayOrg.SetFading(true);
					}

				}
			}

			if (preparedCardItemsList.Keys.Count > 0)
			{
				// Hides any rows still visible, which matters when there were no shards to hide
				// them.
				foreach(RewardItemBasicOrg itembasic in preparedRewardItemsList)
				{
					if (itembasic.gameObject.activeSelf)
						itembasic.gameObject.SetActive(false);
				}

				cardDisplayNameContainer.SetActive(true);
				rewardItemShardOrg.gameObject.SetActive(false);

				orgParams.rewardRoomOrg.rewardCardDisplayOrg.SetFadeImmediate(true);
				orgParams.rewardRoomOrg.rewardCardDisplayOrg.SetState(RewardCardDisplayOrg.RewardCardDisplayState.Card);

				List<RewardItemCharacterCardData> cardDataItems = preparedCardItemsList.Keys.ToList();

				foreach (RewardItemCharacterCardData rewardItemData in cardDataItems)
				{
					// hide the previous one if we have one
					if (currentCharacter != null)
					{
						currentCharacter.SetActive(false);
					}

					currentCharacter = rewardItemData.controller.gameObject;
					currentCharacter.SetActive(true);

					DoSummonAnimation(rewardItemData.controller);
					CardDefinitionInfo cdi = orgParams.playerService.cardDefinitionService.GetCardDefinition(rewardItemData.cardInfo.cardID);
					cardDisplayNameText.text = LocalizationManager.GetInstance().GetString(cdi.GetLocKeyForName());
					collectionCardStarOrg.gameObject.SetActive(true);
					collectionCardStarOrg.SetEvoLevel(cdi.firstEvoLevel, false);
					yield return orgParams.rewardRoomOrg.rewardCardDisplayOrg.SetFading(false);

					// 1 s after fading in, the flourish plays, and the card is held for another
					// 2.5 s.
					yield return new WaitForSeconds(1.0f);

					DoFlourishAnimation(rewardItemData.controller);

					yield return new WaitForSeconds(2.5f);

					// The last card is not faded out, so it stays on screen behind the final
					// buttons.
					if (cardDataItems[cardDataItems.Count - 1] != rewardItemData)
					{
						yield return orgParams.rewardRoomOrg.rewardCardDisplayOrg.SetFading(true);
					}
				}
			}

            // Shows the end state (finished and possibly buy-again) once every phase is done.
            ShowHideButtons(false);

			// Tells the owner that the presentation has ended.
			orgParams.presentationFinishedCallback();
		}

		#endregion
	}
}
