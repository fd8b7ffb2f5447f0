/*
 * Shows one PvP leaderboard opponent as a row with rank, name, total equipment-adjusted rating and
 * one portrait per squad card, plus a battle button whose label is rebuilt from the player's
 * attempt inventory. Populate stores the parent PvPView, whose services supply both the card data
 * and the attempt state, then refreshes once. Update then refreshes about once a second. Pressing
 * the button hands the stored entry to onBattleButtonPressed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;

using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.monocle.combat;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
	public class PvPOpponentsItemOrg : MonoBehaviour
	{
		[SerializeField]
		TMP_Text nameLabel;
		[SerializeField]
		TMP_Text powerLabel;
		[SerializeField]
		TMP_Text rankLabel;
		[SerializeField]
		PvPOpponentCharacterOrg[] opponentCharOrgs;
		[SerializeField]
		TMP_Text battleButtonText;

		public System.Action<PvpLeaderboardEntryInfo> onBattleButtonPressed;

		//================
		// Data
		//================
		PvpLeaderboardEntryInfo leaderboardEntryInfo;
		PvPView parentPvPView;
		/// <summary>
		/// Seconds left until the next label refresh; Populate resets it to 0 and Update sets it
		/// back to 1 after each refresh.
		/// </summary>
		float updateTimer;

		// Methods
		public void Populate(PvPView parent, PvpLeaderboardEntryInfo player)
		{
			parentPvPView = parent;

			if (player != null)
			{
				rankLabel.text = LocalizationManager.GetInstance().GetString("kLang_PvP.RankWithValue", new List<string>()
					{ player.rank.ToString() });
				nameLabel.text = player.playerInfo.name;
				int overallRating = 0;
				// Builds a fresh CardStateInfo per card from its definition, its level for its XP
				// and its equipment stat modifiers, then sums the ratings; for example, ratings of
				// 1200 and 800 are shown as 2000 through FormatLargeNumber.
				for (int i = 0; i < player.cards.Count; i++)
				{
					CardInfo playerCard = player.cards[i];
					CardStateInfo cardStateInfo = new CardStateInfo();
					CardDefinitionInfo cardDefinition = parent.cardDefinitionService.GetCardDefinition(playerCard.cardID);
					Dictionary<SkillAction.Stats, float> equipmentModifiers = parent.equipmentRulesService.GetStatModifersFromEquipment(playerCard, cardDefinition.equipmentProgressionDefID);
					cardStateInfo.PopulateFromCardInfo(playerCard, cardDefinition, parent.cardRulesService.GetLevelForXP(playerCard.xp), equipmentModifiers, string.Empty);
					overallRating += cardStateInfo.GetRatingWithEquipment();
				}
				powerLabel.text = LocalizationManager.GetInstance().GetString("kLang_Stat.Rating") + ": " + MonocleGameConstants.FormatLargeNumber(overallRating);

				leaderboardEntryInfo = player;

				for (int i = 0; i < opponentCharOrgs.Length; i++)
				{
					// Slots past the opponent's card count are hidden, so three cards and five
					// slots show slots 0 to 2 and hide 3 and 4.
					if (i >= player.cards.Count)
						opponentCharOrgs[i].gameObject.SetActive(false);
					else
					{
						opponentCharOrgs[i].gameObject.SetActive(true);

						CardInfo card = player.cards[i];
						int level = parentPvPView.cardRulesService.GetLevelForXP(card.xp);

						CardDefinitionInfo def = parentPvPView.cardDefinitionService.GetCardDefinition(card.cardID);

						opponentCharOrgs[i].SetCardStateInfo(parentPvPView.assetsMgtService, def, level, card.evoLevel);
					}
				}
			}

			// With a null player the labels and slots keep their earlier contents, but the button
			// label is still refreshed.
			updateTimer = 0;
			RefreshData();
		}

		public void Update()
		{
			if (updateTimer > 0)
			{
				updateTimer -= Time.deltaTime;
			}
			else
			{
				RefreshData();
				updateTimer = 1;
			}
		}

		private void RefreshData()
		{
			if (parentPvPView != null)
			{
				if (parentPvPView.playerService.HasReachedDailyPvPAttemptLimit())
				{
					battleButtonText.text = "BUY MORE ATTEMPTS";
				}
				else
				{
					InventoryStateInfo pvpAttempts = parentPvPView.playerService.GetPvPInventoryStateInfo();
					int secondsToAttemptRefresh = 0;
					// With no recharge time recorded the countdown stays 0, which falls through to
					// showing the attempt count.
					if (pvpAttempts.lastRechargeTime != null)
					{
						var timeElapsedSince = parentPvPView.timeService.s.time - pvpAttempts.lastRechargeTime.Value;
						// Regen interval minus whole elapsed seconds; a 600 s interval with 135 s
						// elapsed leaves 465 s.
						secondsToAttemptRefresh = parentPvPView.pvpRulesService.GetRegenIntervalInSeconds() - (int)timeElapsedSince.TotalSeconds;
					}
					// The countdown is shown only while time is still left and the attempts item
					// quantity is not above zero.
					if (secondsToAttemptRefresh <= 0 || pvpAttempts.itemQuantity > 0)
					{
						int remainingAttempts = parentPvPView.playerService.GetRemainingPvpAttempts();
						battleButtonText.text = "BATTLE (" + remainingAttempts + ")";
					}
					else
					{
						// Integer division and remainder split the countdown, so 465 s reads as 7m
						// 45s.
						battleButtonText.text = "BATTLE IN\n" + secondsToAttemptRefresh / 60 + "m " + secondsToAttemptRefresh % 60 + "s";
					}
				}
			}
		}

		// Callbacks
		public void OnBattleButton()
		{
			if (onBattleButtonPressed != null)
				onBattleButtonPressed(leaderboardEntryInfo);
		}
	}
}
