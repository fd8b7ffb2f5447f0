/*
 * Shows the defeat screen after a lost battle and offers to send the player off to upgrade heroes.
 * Show narrows the battle's player cards to those the player service reports as upgradeable and
 * records an analytics event. It then fills either the center row or the top and bottom rows with
 * card items, or switches to the no-upgrade panel when no card qualifies. OnBackButton and
 * OnOkButton each record whether the redirect was followed, hide the panel and ask the parent view
 * to shut the scene down. Show must run first, because both buttons read the parent view and the
 * list it stores.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.audiomanager;

namespace jalvabex.prirovex.monocle
{
    public class BattleResultsFailurePanelOrg : MonoBehaviour
	{
        public GameObject upgradePanel;
        public GameObject noUpgradePanel;
        public TMP_Text resultsText;
        public CharacterCarouselItem characterCarouselItemPrefab;
        public Transform centerRowParent;
        public Transform topRowParent;
        public Transform bottomRowParent;

        private BattleStageView parentBattleStageView;
        private List<string> upgradeableCardDefinitionIds;


        public void Show(BattleStageView parentView, string resultsString)
        {
            gameObject.SetActive(true);
            this.parentBattleStageView = parentView;

            this.resultsText.text = resultsString;

            this.upgradeableCardDefinitionIds = this.parentBattleStageView.playerService.GetUpgradeableCardsList();
            // The second assignment keeps the order of the battle's player list and keeps only its
            // ids that also appear in the upgradeable list. For example, battle ids [A,B,C] with
            // upgradeable [C,A] give [A,C]. A card listed twice in the battle would appear twice
            // here.
            this.upgradeableCardDefinitionIds = parentBattleStageView.battleStateData.viewParams.playerList.Select(l => l.cardDefinitionID).Where(id => this.upgradeableCardDefinitionIds.Contains(id)).ToList();

            MissionDefinitionInfo missionInfo = this.parentBattleStageView.battleStateData.viewParams.missionInfo;

            // A null missionInfo is recorded under the id "pvp".
            string missionID = (missionInfo == null ? "pvp" : missionInfo.id);
            ServerManager serverManager = this.parentBattleStageView.serverService.GetServerManager();
            // Both analytics callbacks are empty, so the success or failure of the recording has
            // no effect on the panel.
            serverManager.RecordAnalytics("battleDefeatShown", this.parentBattleStageView.timeService.s.time, new List<object>()
            { "missionID", missionID, "upgradableHeroes", string.Join(",", this.upgradeableCardDefinitionIds.ToArray()) },
            () => 
            { },
            (string err, ErrorResponse herr) =>
            {
            });

            if (this.upgradeableCardDefinitionIds.Count > 0)
            {
                // Unity's Destroy only removes objects at the end of the frame, so childCount
                // stays the same while these loops run and every old child is reached by its
                // index.
                for (int i = 0; i < this.centerRowParent.transform.childCount; i++)
                {
                    Destroy(this.centerRowParent.transform.GetChild(i).gameObject);
                }
                for (int i = 0; i < this.topRowParent.transform.childCount; i++)
                {
                    Destroy(this.topRowParent.transform.GetChild(i).gameObject);
                }
                for (int i = 0; i < this.bottomRowParent.transform.childCount; i++)
                {
                    Destroy(this.bottomRowParent.transform.GetChild(i).gameObject);
                }
                // With four or more cards, at most five are shown: indices 0 and 1 go to the top
                // row and indices 2 to 4 go to the bottom row. For example, seven upgradeable
                // cards give two on top and three below, and the last two are not shown.
                if (this.upgradeableCardDefinitionIds.Count > 3)
                {
                    int maxCards = Mathf.Min(this.upgradeableCardDefinitionIds.Count, 5);

                    for (int i=0;i< maxCards; i++)
                    {
                        if(i < 2)
                            AddCardToParent(this.topRowParent, this.upgradeableCardDefinitionIds[i]);
                        else
                            AddCardToParent(this.bottomRowParent, this.upgradeableCardDefinitionIds[i]);
                    }
                }
                else
                {
                    // One to three cards all go into the center row.
                    for (int i = 0; i < this.upgradeableCardDefinitionIds.Count; i++)
                    {
                        AddCardToParent(this.centerRowParent, this.upgradeableCardDefinitionIds[i]);
                    }
                }

                this.upgradePanel.gameObject.SetActive(true);
                this.noUpgradePanel.gameObject.SetActive(false);
            }
            else
            {
                this.upgradePanel.gameObject.SetActive(false);
                this.noUpgradePanel.gameObject.SetActive(true);
            }
        }
        /// <summary>
        /// Creates one carousel item under the given row and fills it with the card's definition,
        /// the player's state for that card and its number of available upgrades. The trailing
        /// boolean flags are passed to SetCardStateInfo as they stand.
        /// </summary>
        private void AddCardToParent(Transform parentTransform, string cardDefinitionID)
        {
            var cardDefinition = this.parentBattleStageView.cardDefinitionService.GetCardDefinition(cardDefinitionID);
            var cardState = this.parentBattleStageView.playerService.GetCardStateInfo(cardDefinitionID);

            CharacterCarouselItem item = Instantiate(this.characterCarouselItemPrefab, parentTransform);

            int numAvailableUpgrades = this.parentBattleStageView.playerService.GetNumUpgradesAvailableForCard(cardDefinitionID);
            item.SetCardStateInfo(this.parentBattleStageView.assetsMgtService, this.parentBattleStageView.cardRulesService, this.parentBattleStageView.equipmentRulesService, cardDefinition, cardState, numAvailableUpgrades, false, true, false);
        }
        public void Hide()
        {
            gameObject.SetActive(false);
        }
        /// <summary>
        /// Records the decline event, hides the panel and shuts the scene down with no target scene
        /// and no parameters.
        /// </summary>
        public void OnBackButton()
        {
            MissionDefinitionInfo missionInfo = this.parentBattleStageView.battleStateData.viewParams.missionInfo;

            string missionID = (missionInfo == null ? "pvp" : missionInfo.id);
            ServerManager serverManager = this.parentBattleStageView.serverService.GetServerManager();
            serverManager.RecordAnalytics("battleDefeatRedirectNotFollowed", this.parentBattleStageView.timeService.s.time, new List<object>()
            { "missionID", missionID, "upgradableHeroes", string.Join(",", this.upgradeableCardDefinitionIds.ToArray()) },
            () =>
            { },
            (string err, ErrorResponse herr) =>
            {
            });
            this.Hide();
            this.parentBattleStageView.StartSceneShutdown(null, null);
            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
        }
        public void OnOkButton()
        {
            // When nothing is upgradeable, the OK button behaves like the back button and records
            // the not-followed event instead.
            if(this.upgradeableCardDefinitionIds.Count <= 0)
            {
                this.OnBackButton();
                return;
            }

            MissionDefinitionInfo missionInfo = this.parentBattleStageView.battleStateData.viewParams.missionInfo;

            string missionID = (missionInfo == null ? "pvp" : missionInfo.id);
            ServerManager serverManager = this.parentBattleStageView.serverService.GetServerManager();
            serverManager.RecordAnalytics("battleDefeatRedirectFollowed", this.parentBattleStageView.timeService.s.time, new List<object>()
            { "missionID", missionID, "upgradableHeroes", string.Join(",", this.upgradeableCardDefinitionIds.ToArray()) },
            () =>
            { },
            (string err, ErrorResponse herr) =>
            {
            });
            this.Hide();
            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
            CardDetailsViewParams cdvp = new CardDetailsViewParams();
            // A copy of the list is passed, so later changes to this field do not reach the card
            // details scene, which opens at the first upgradeable hero.
            cdvp.filteredCardList = new List<string>(this.upgradeableCardDefinitionIds);
            cdvp.currentListIndex = 0;
            this.parentBattleStageView.StartSceneShutdown("cardDetails", cdvp);
        }
    }
}
