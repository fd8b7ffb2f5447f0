using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.monocle.combat;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
	/// <summary>
	/// Guild member leaderboard row for the org UI variant.
	/// Displays rank, name, power, score, and the member's cards.
	/// Selecting the item opens that player's details popup.
	/// </summary>
	public class GuildMemberLeaderboardItemOrg : MonoBehaviour
	{
		[SerializeField]
		private TMP_Text nameLabel;

		[SerializeField]
		private TMP_Text powerLabel;

		[SerializeField]
		private TMP_Text rankLabel;

		[SerializeField]
		private TMP_Text scoreLabel;

		[SerializeField]
		private PvPOpponentCharacterOrg[] opponentCharOrgs;

		public Action<PlayerInfo> onBattleButtonPressed;

		private GuildMemberLeaderboardEntryInfo leaderboardEntryInfo;
		/// <summary>
		/// Stored so OnInfoSelected can reach the popup signal; it is set even when the entry is
		/// null.
		/// </summary>
		private GuildView parentPvPView;

		/// <summary>
		/// Called by GuildView to populate the item with data about one guild member’s leaderboard entry.
		/// </summary>
		public void Populate(GuildView parentView, GuildMemberLeaderboardEntryInfo player)
		{
			parentPvPView = parentView;

			if (player != null)
			{
				// Rank
				List<string> locParams = new List<string>();
				// Rank zero or below counts as unranked and is shown as "-".
				if (player.rank > 0L)
				{
					locParams.Add(player.rank.ToString());
				}
				else
				{
					locParams.Add("-");
				}
				rankLabel.text = LocalizationManager.GetInstance().GetString("kLang_PvP.RankWithValue", locParams);

				// Name
				nameLabel.text = player.playerInfo.name;

				// Power (sum of individual card ratings)
				int totalPowerScore = 0;
				// player.cards and player.playerInfo are used without null checks, so a non-null
				// entry must carry both.
				for (int i = 0; i < player.cards.Count; i++)
				{
					CardInfo cardInfo = player.cards[i];
					CardStateInfo csi = new CardStateInfo();
					CardDefinitionInfo cdi = parentPvPView.cardDefinitionService.GetCardDefinition(cardInfo.cardID);
					var statOverrides = parentPvPView.equipmentRulesService.GetStatModifersFromEquipment(cardInfo, cdi.equipmentProgressionDefID);

					csi.PopulateFromCardInfo(
						cardInfo,
						cdi,
						parentPvPView.cardRulesService.GetLevelForXP(cardInfo.xp),
						statOverrides,
						string.Empty
					);
					// Power is the sum of each card's rating with equipment, so it counts every
					// card, including those beyond the visible slots.
					totalPowerScore += csi.GetRatingWithEquipment();
				}
				powerLabel.text = LocalizationManager.GetInstance().GetString("kLang_Stat.Rating")
								  + ": " + MonocleGameConstants.FormatLargeNumber(totalPowerScore);

				// Score
				scoreLabel.text = (LocalizationManager.GetInstance().GetString("kLang_HUD.Score") + " " + player.score);

				// Set only for a non-null entry, so after Populate(null) OnInfoSelected still
				// refers to the earlier entry, or fails if there was none.
				leaderboardEntryInfo = player; // store

				// Display the cards in the available sub-slots
				for (int i = 0; i < opponentCharOrgs.Length; i++)
				{
					// Slots beyond the card count are hidden, and cards beyond the slot count are
					// not shown but still add to power.
					if (i >= player.cards.Count)
					{
						opponentCharOrgs[i].gameObject.SetActive(false);
						continue;
					}
					opponentCharOrgs[i].gameObject.SetActive(true);

					CardInfo ci = player.cards[i];
					int level = parentPvPView.cardRulesService.GetLevelForXP(ci.xp);
					CardDefinitionInfo cdi = parentPvPView.cardDefinitionService.GetCardDefinition(ci.cardID);

					opponentCharOrgs[i].SetCardStateInfo(
						parentPvPView.assetsMgtService,
						cdi,
						level,
						ci.evoLevel
					);
				}
			}
		}

		/// <summary>
		/// Opens the details popup for this entry's player.
		/// </summary>
		public void OnInfoSelected()
		{
			// Needs a prior Populate with a non-null entry; otherwise leaderboardEntryInfo is null
			// here.
			Debug.Log("OnInfoSelected:" + leaderboardEntryInfo.playerInfo.name);
			parentPvPView.showPlayerDetailsPopupViewSignal.Dispatch(leaderboardEntryInfo.playerInfo);
		}
	}
}
