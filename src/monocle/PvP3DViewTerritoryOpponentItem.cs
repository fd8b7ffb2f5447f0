/*
 * Fills a panel for one opponent leaderboard entry: name, level, combined card rating, squad
 * portraits and battle button visibility. Lookups go through the services exposed by the
 * PvPViewPopups passed to Populate. After Populate, Update refreshes the battle button text about
 * once a second from the local player's PvP attempt state. OnButton reports the stored entry back
 * to the parent.
 */
namespace jalvabex.prirovex.monocle
{
    using System;
    using UnityEngine;
    using TMPro;
    using UnityEngine.UI;
    using jalvabex.prirovex.sharedcomponents.core;
    using jalvabex.prirovex.monocle.server.Requests;
    using jalvabex.prirovex.monocle.combat;
    using jalvabex.prirovex.monocle.server;
    using System.Collections.Generic;

    public class PvP3DViewTerritoryOpponentItem : MonoBehaviour
    {
        [SerializeField] TMP_Text playerNameLabel;
        [SerializeField] TMP_Text playerLevelLabel;
        [SerializeField] TMP_Text playerDetailsLabel;
        [SerializeField] Button battleButton;

        [SerializeField] TMP_Text battleButtonText;

        [SerializeField] Image guildImage;
        [SerializeField] CharacterCarouselItem[] characterCarouselItems;

        private PvPViewPopups parentPvPViewPopups;

        private PvpLeaderboardEntryInfo playerEntryInfo;

        private float updateTimer;

        public void Populate(PvPViewPopups parent, PvpLeaderboardEntryInfo player, Color playerColor, bool canBeAttacked, string elementTag)
        {
            parentPvPViewPopups = parent;
            playerEntryInfo = player;

            playerNameLabel.text = player.playerInfo.name;

            // The level number is wrapped in a rich-text colour tag and passed as a substitution
            // argument to the localized string.
            playerLevelLabel.text = LocalizationManager.GetInstance().GetString("kLang_PvP.Level", new List<string> { " <color=#ffcc00>" + player.playerInfo.level.ToString() + "</color>" });

            // The rating sums every card in player.cards, not just the squad. Each card's state is
            // rebuilt from its definition, its level derived from XP, and its equipment modifiers.
            int numCardsRating = 0;
            for (int i = 0; i < player.cards.Count; i++)
            {
                CardInfo ci = player.cards[i];
                var cardState = new CardStateInfo();
                CardDefinitionInfo cdi = parent.cardDefinitionService.GetCardDefinition(ci.cardID);
                var statsFromGear = parent.equipmentRulesService.GetStatModifersFromEquipment(ci, cdi.equipmentProgressionDefID);
                cardState.PopulateFromCardInfo(ci, cdi, parent.cardRulesService.GetLevelForXP(ci.xp), statsFromGear, string.Empty);
                numCardsRating += cardState.GetRatingWithEquipment();
            }

            playerLevelLabel.text += "\n" + LocalizationManager.GetInstance().GetString("kLang_Stat.Rating") + " <color=#ffcc00>" + MonocleGameConstants.FormatLargeNumber(numCardsRating) + "</color>";

            // All slots are hidden first, so slots past the squad size, or every slot when the
            // squad is null, stay hidden.
            for (int i = 0; i < characterCarouselItems.Length; i++)
            {
                characterCarouselItems[i].gameObject.SetActive(false);
            }

            List<CardInfo> pvpSquad = player.playerInfo.pvpSquad;
            for (int i = 0; i < characterCarouselItems.Length; i++)
            {
                // Squad members fill slots in order; members beyond the number of carousel items
                // are not shown.
                if (pvpSquad != null && i < pvpSquad.Count)
                {
                    CardInfo ci = pvpSquad[i];
                    var cardState = new CardStateInfo();
                    CardDefinitionInfo cdi = parent.cardDefinitionService.GetCardDefinition(ci.cardID);
                    var statsFromGear = parent.equipmentRulesService.GetStatModifersFromEquipment(ci, cdi.equipmentProgressionDefID);
                    cardState.PopulateFromCardInfo(ci, cdi, parent.cardRulesService.GetLevelForXP(ci.xp), statsFromGear, string.Empty);

                    characterCarouselItems[i].gameObject.SetActive(true);
                    characterCarouselItems[i].SetCardStateInfo(parent.assetsMgtService, parent.cardRulesService, parent.equipmentRulesService, cdi, cardState, 0, false);
                    characterCarouselItems[i].PopulateElement(elementTag, cdi, parentPvPViewPopups.assetsMgtService);
                }
            }

            // The battle button is shown only when the entry can be attacked and is not the local
            // player.
            if (canBeAttacked)
            {
                if (player.playerInfo.id.Equals(parent.playerService.GetPlayerID()))
                {
                    battleButton.gameObject.SetActive(false);
                }
                else
                {
                    battleButton.gameObject.SetActive(true);
                }
            }
            else
            {
                battleButton.gameObject.SetActive(false);
            }

            guildImage.gameObject.SetActive(false);

            // Refreshing immediately means the button text is correct without waiting for the
            // first one-second tick.
            updateTimer = checkUpdateTimer;
            RefreshData();
        }

        private const float checkUpdateTimer = 1.0f;
        public void Update()
        {
            // Before Populate, RefreshData is still called each second but does nothing, because
            // the parent is null.
            if (updateTimer > 0)
            {
                updateTimer -= Time.deltaTime;
            }
            else
            {
                RefreshData();
                updateTimer = checkUpdateTimer;
            }
        }

        public RectTransform GetBattleButtonRect()
        {
            return battleButton.GetComponent<RectTransform>();
        }

        void RefreshData()
        {
            if (parentPvPViewPopups != null)
            {
                // Text priority: a reached daily limit shows the buy prompt; otherwise available
                // attempts show the remaining count; otherwise a countdown to the next regenerated
                // attempt is shown.
                if (parentPvPViewPopups.playerService.HasReachedDailyPvPAttemptLimit())
                {
                    battleButtonText.text = LocalizationManager.GetInstance().GetString("kLang_PvP.BuyAttempts");
                }
                else
                {
                    if (parentPvPViewPopups.playerService.HasAvailablePvPAttempt())
                    {
                        int numBattles = parentPvPViewPopups.playerService.GetRemainingPvpAttempts();
                        battleButtonText.text = LocalizationManager.GetInstance().GetString("kLang_PvP.BattlesRemaining", numBattles.ToString());
                    }
                    else
                    {
                        int secs = parentPvPViewPopups.playerService.GetRemainingTimeTillPvPAttemptRegen();
                        // For example, 125 seconds gives "2m 5s"; the seconds are not zero-padded.
                        var timeString = ((int)(secs / 60)) + "m " + ((int)(secs % 60)) + "s";
                        battleButtonText.text = LocalizationManager.GetInstance().GetString("kLang_PvP.BattleIn", timeString);
                    }
                }
            }
        }

        public void OnButton()
        {
            Debug.Log("PvP3DViewTerritoryOpponentItem:OnButton");
            // Populate must have run first, since the parent and entry are set only there.
            parentPvPViewPopups.OnBattleSelected(playerEntryInfo);
        }
    }
}
