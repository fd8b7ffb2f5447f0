/*
 * Shows one opponent row in the territory panel: the name, the level with a summed card rating, a
 * background colour, a battle button and a guild marker. Populate sets everything that stays fixed
 * for the entry and stores the parent view. RefreshData then rewrites the battle button label from
 * the local player's attempt state, once during Populate and about once a second from Update.
 */
using jalvabex.prirovex.monocle.server.Requests;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using jalvabex.prirovex.monocle.combat;
using jalvabex.prirovex.sharedcomponents.core;
using System;

namespace jalvabex.prirovex.monocle
{
    public class PvPIslandTerritoryOpponentItem : MonoBehaviour
    {

        public void Populate(PvPView parent, PvpLeaderboardEntryInfo player, Color playerColor, bool canBeAttacked)
        {
            parentPvPView = parent;

            playerNameLabel.text = player.playerInfo.name;

            //get rating:
            int playerRating = 0;
            // The rating is the sum over all the entry's cards. Each card's rating with equipment
            // is built from its definition, its level derived from XP and its equipment stat
            // modifiers, so an entry with no cards rates 0.
            for (int i = 0; i < player.cards.Count; i++)
            {
                CardInfo ci = player.cards[i];
                CardDefinitionInfo cdi = parent.cardDefinitionService.GetCardDefinition(ci.cardID);
                CardStateInfo csi = new CardStateInfo();
                Dictionary<SkillAction.Stats, float> equipmentStats = parent.equipmentRulesService.GetStatModifersFromEquipment(ci, cdi.equipmentProgressionDefID);
                csi.PopulateFromCardInfo(ci, cdi, parent.cardRulesService.GetLevelForXP(ci.xp), equipmentStats, string.Empty);
                playerRating += csi.GetRatingWithEquipment();
            }

            playerDetailsLabel.text = LocalizationManager.GetInstance().GetString("kLang_PvP.Level", new List<string>{ player.playerInfo.level.ToString() })
                                            + " " + LocalizationManager.GetInstance().GetString("kLang_Stat.Rating")
                                            +": "+ MonocleGameConstants.FormatLargeNumber(playerRating);

            // The battle button shows only on an attackable hex, and never on the local player's
            // own row, which gets playerColor as its background; every other row is grey.
            if (canBeAttacked)
            {
				if(player.playerInfo.id.Equals(parent.playerService.GetPlayerID()))
				{
					battleButton.gameObject.SetActive(false);
                    backgroundImage.color = playerColor;
                } else {
                    battleButton.gameObject.SetActive(true);
					backgroundImage.color = Color.grey;
				}
            }
            else
            {
                battleButton.gameObject.SetActive(false);
                backgroundImage.color = Color.grey;
            }
			// The guild marker appears only when both the local player and the entry have a guild
			// and the two IDs are equal.
			if(parent.playerService.GetPlayerGuildInfo() != null && player.playerInfo.guildID != null && player.playerInfo.guildID.Equals(parent.playerService.GetPlayerGuildInfo().id))
			{
				guildImage.gameObject.SetActive(true);
			}else{
				guildImage.gameObject.SetActive(false);
			}
            // Starting at 1 with an immediate refresh makes the label correct now, and it is next
            // rewritten after about a second.
            updateTimer = 1;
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
            if(parentPvPView != null)
            {
                // The checks run in order: a reached daily limit wins over remaining attempts, and
                // the regen countdown shows only when neither applies.
                if(parentPvPView.playerService.HasReachedDailyPvPAttemptLimit() == true)
                {
                    battleButtonText.text = "BUY MORE ATTEMPTS";
                }
                else if (parentPvPView.playerService.HasAvailablePvPAttempt())
                {
                    int remainingAttempts = parentPvPView.playerService.GetRemainingPvpAttempts();
                    battleButtonText.text = "BATTLE (" + remainingAttempts + ")";
                }
                else
                {
                    int countdown = parentPvPView.playerService.GetRemainingTimeTillPvPAttemptRegen();
                    // The countdown is split with integer division, so 125 reads "2m 5s".
                    battleButtonText.text = "BATTLE IN\n" + countdown / 60 + "m " + countdown % 60 + "s";
                }
            }
        }

        [SerializeField] TMP_Text playerNameLabel;
        [SerializeField] TMP_Text playerDetailsLabel;
        [SerializeField] Image backgroundImage;
        [SerializeField] Button battleButton;
        [SerializeField] TMP_Text battleButtonText;
		[SerializeField] Image guildImage;


        /// <summary>
        /// Null until Populate runs, so RefreshData does nothing before then.
        /// </summary>
        PvPView parentPvPView;
        float updateTimer;
    }
}
