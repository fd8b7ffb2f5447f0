/*
 * Fills one trophy-leaderboard row for a player with rank, name, level, guild, the summed
 * equipment-adjusted rating of the entry's cards, and carousel portraits for the player's PvP
 * squad. All card data comes from the services on the PvPViewPopups passed to Populate. The row
 * keeps the entry's PlayerInfo so that OnInfoButton can hand it to onInfoButtonPressed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.monocle.combat;
using jalvabex.prirovex.monocle.server.Requests;

namespace jalvabex.prirovex.monocle
{
	public class PvPPlayerItemOrg : MonoBehaviour
	{
		[SerializeField]
		TMP_Text rankLabel;
		[SerializeField]
		TMP_Text nameLabel;
		[SerializeField]
		TMP_Text levelLabel;
		[SerializeField]
		TMP_Text guildLabel;
		[SerializeField]
		TMP_Text ratingsLabel;

		//Squad characters
		[SerializeField]
		CharacterCarouselItem[] characterCarouselItems;

		//Trophy
		[SerializeField]
		Image trophyBackground;
		[SerializeField]
		TMP_Text trophyValueLabel;

		public System.Action<PlayerInfo> onInfoButtonPressed;

		// Data
		PlayerInfo playerInfo;

		public void Clear()
		{
			for (int i = 0; i < characterCarouselItems.Length; i++)
				characterCarouselItems[i].gameObject.SetActive(false);
		}

		// Methods
		public void Populate(PvPViewPopups pvPViewPopups, IslandPvpTrophyLeaderboardEntryInfo player)
		{
			// A null entry leaves the row and the stored playerInfo unchanged.
			if (player != null)
			{
				nameLabel.text = player.playerInfo.name;
				// The level value is wrapped in a rich-text color tag before it goes into the
				// localized string.
				levelLabel.text = LocalizationManager.GetInstance().GetString("kLang_PvP.Level", new List<string>()
					{ " <color=#ffcc00>" + player.playerInfo.level.ToString() + "</color>" });
				rankLabel.text = player.rank.ToString();
				// The guild label is cleared first so that it ends up empty, rather than keeping
				// earlier text, when this player has no guild name.
				guildLabel.text = string.Empty;
				int overallRating = 0;
				// The rating sums the entry's cards list, while the portraits below come from
				// playerInfo.pvpSquad, a separate list.
				for (int i = 0; i < player.cards.Count; i++)
				{
					CardInfo playerCard = player.cards[i];
					CardStateInfo cardStateInfo = new CardStateInfo();
					CardDefinitionInfo cardDefinition = pvPViewPopups.cardDefinitionService.GetCardDefinition(playerCard.cardID);
					Dictionary<SkillAction.Stats, float> equipmentModifiers = pvPViewPopups.equipmentRulesService.GetStatModifersFromEquipment(playerCard, cardDefinition.equipmentProgressionDefID);
					cardStateInfo.PopulateFromCardInfo(playerCard, cardDefinition, pvPViewPopups.cardRulesService.GetLevelForXP(playerCard.xp), equipmentModifiers, string.Empty);
					overallRating += cardStateInfo.GetRatingWithEquipment();
				}
				ratingsLabel.text = LocalizationManager.GetInstance().GetString("kLang_Stat.Rating") + " <color=#ffcc00>" + MonocleGameConstants.FormatLargeNumber(overallRating) + "</color>";

				if (!string.IsNullOrEmpty(player.playerInfo.guildName))
					guildLabel.text = player.playerInfo.guildName;

				playerInfo = player.playerInfo;

				// Every slot is hidden first and only slots matched by a squad card are shown
				// again, so a null or empty squad leaves all of them hidden.
				for (int i = 0; i < characterCarouselItems.Length; i++)
					characterCarouselItems[i].gameObject.SetActive(false);

				List<CardInfo> playersquad = playerInfo.pvpSquad;
				for (int i = 0; i < characterCarouselItems.Length; i++)
				{
					if (playersquad != null && i < playersquad.Count)
					{
						CardInfo playerCard = playersquad[i];
						CardStateInfo cardStateInfo = new CardStateInfo();
						CardDefinitionInfo cardDefinition = pvPViewPopups.cardDefinitionService.GetCardDefinition(playerCard.cardID);
						Dictionary<SkillAction.Stats, float> equipmentModifiers = pvPViewPopups.equipmentRulesService.GetStatModifersFromEquipment(playerCard, cardDefinition.equipmentProgressionDefID);
						cardStateInfo.PopulateFromCardInfo(playerCard, cardDefinition, pvPViewPopups.cardRulesService.GetLevelForXP(playerCard.xp), equipmentModifiers, string.Empty);

						characterCarouselItems[i].gameObject.SetActive(true);

						// Each portrait gets its own CardStateInfo, built the same way as in the
						// rating sum; the trailing 0 and false arguments are passed as they stand.
						characterCarouselItems[i].SetCardStateInfo(pvPViewPopups.assetsMgtService, pvPViewPopups.cardRulesService, pvPViewPopups.equipmentRulesService, cardDefinition, cardStateInfo, 0, false, false, false);
					}
				}
			}
		}

		public void OnInfoButton()
		{
			if (onInfoButtonPressed != null)
				onInfoButtonPressed(playerInfo);
		}
	}
}
