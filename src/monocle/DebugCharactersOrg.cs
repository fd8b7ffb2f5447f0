/*
 * A debug panel that steps through each card definition and shows either the player's state for
 * that card or, if the card is unowned, only its shard progress. It also offers buttons to edit
 * that state. Show must be called first. It stores the parent DebugCommandsView, whose services
 * supply definitions, player data, rules and server access, and then draws card 0. Each edit
 * copies the live card state into a CardInfo, changes the copy and sends it through
 * UpdateCardsList. The local inventory is updated and the panel redrawn only after the server
 * reports success. Adding or removing a whole card uses separate server calls with the same
 * success-then-redraw pattern.
 */
using UnityEngine;
using System.Collections.Generic;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using System;
using UnityEngine.UI;
using System.Collections.ObjectModel;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.monocle;

namespace jalvabex.prirovex.monocle
{
    public class DebugCharactersOrg : MonoBehaviour
    {
        // data
        DebugCommandsView parentDebugCommandsView;
        /// <summary>
        /// An index into the list returned by GetCardDefinitions. The next and previous buttons
        /// keep it in range by wrapping around.
        /// </summary>
        int currentCardIndex;
        /// <summary>
        /// Cached by PopulateForCurrentCardIndex and read by every button handler to find which
        /// card to edit.
        /// </summary>
        CardDefinitionInfo currentCardDefinitionInfo;

        // owned card data
        [SerializeField]
        public GameObject ownedCardPanel;
        [SerializeField]
        public Text cardIdLabel;
        [SerializeField]
        public Text cardRatingLabel;
        [SerializeField]
        public Text cardLevelLabel;
        [SerializeField]
        CollectionCardStarOrg ownedCollectionCardStarOrg;
        [SerializeField]
        public Text ownedShardsLabel;
        [SerializeField]
        Image ownedShardProgressFill;
        [SerializeField]
        CardSkillListItemOrg[] cardSkillListItemOrgs;
        [SerializeField]
        EquipmentItemOrg[] equipmentItemOrgs;
        [SerializeField]
        public Text equipmentLevelLabel;
        [SerializeField]
        public Text infoTextLabel;

        // unowned card data
        [SerializeField]
        public GameObject unownedCardPanel;
        [SerializeField]
        public Text unownedShardsLabel;
        [SerializeField]
        CollectionCardStarOrg unownedCollectionCardStarOrg;
        [SerializeField]
        Image unownedShardProgressFill;

        /// <summary>
        /// Must run before any other method, because they all read parentDebugCommandsView. Showing
        /// always restarts at the first card.
        /// </summary>
        public void Show(DebugCommandsView parentView)
        {
            parentDebugCommandsView = parentView;
            this.gameObject.SetActive(true);
            currentCardIndex = 0;
            PopulateForCurrentCardIndex();
        }

        /// <summary>
        /// Redraws the whole panel for currentCardIndex. It also serves as the success callback
        /// after every server edit, so it re-reads player state each time instead of keeping it. At
        /// least one card definition must exist, because the index is used without a bounds check.
        /// </summary>
        void PopulateForCurrentCardIndex()
        {
            ReadOnlyCollection<CardDefinitionInfo> cardDefList = parentDebugCommandsView.cardDefinitionService.GetCardDefinitions();
            // The list is fetched again on every redraw and indexed directly.
            currentCardDefinitionInfo = cardDefList[currentCardIndex];

            // The label holds the localized name, then a second line with each tag followed by a
            // space.
            cardIdLabel.text = LocalizationManager.GetInstance().GetString(currentCardDefinitionInfo.GetLocKeyForName());
            cardIdLabel.text += "\n";
            foreach(string tag in currentCardDefinitionInfo.tags)
            {
                cardIdLabel.text += tag + " ";
            }  
            // Shard counts are read before the ownership test because both branches show them.
            int numShardsForCard = parentDebugCommandsView.playerService.GetNumShardsForCard(currentCardDefinitionInfo.cardDefinitionID);
            int numNeededShardsForCard = parentDebugCommandsView.playerService.GetNumNeededShardsForCard(currentCardDefinitionInfo.cardDefinitionID);
            // A null CardStateInfo marks the card as not owned and selects the unowned branch
            // below.
            CardStateInfo cardStateInfo = parentDebugCommandsView.playerService.GetCardStateInfo(currentCardDefinitionInfo.cardDefinitionID);

            if(cardStateInfo != null)
            {
                // owned
                ownedCardPanel.SetActive(true);
                unownedCardPanel.SetActive(false);

                // Only one star widget is visible at a time: the owned one here, and the unowned
                // one in the other branch.
                unownedCollectionCardStarOrg.gameObject.SetActive(false);
                cardLevelLabel.text = "Level:" + cardStateInfo.level;
                ownedCollectionCardStarOrg.SetEvoLevel(cardStateInfo.evoLevel, false);
                // The rating includes equipment bonuses and is formatted by FormatLargeNumber.
                cardRatingLabel.text = LocalizationManager.GetInstance().GetString("kLang_Stat.Rating") + ": " + MonocleGameConstants.FormatLargeNumber(cardStateInfo.GetRatingWithEquipment()); 

                ownedShardsLabel.text = "SHARDS: " + numShardsForCard;
                // The required count is appended only when it is positive. For example, 3 of 10
                // shows "SHARDS: 3/10", while a zero requirement shows just "SHARDS: 3".
                if(numNeededShardsForCard > 0)
                {
                    ownedShardsLabel.text += "/" + numNeededShardsForCard;
                }
                // The fill is the owned/needed ratio capped at 1. For example, 3 of 10 gives 0.3
                // and 12 of 10 gives 1. With zero needed, the float division gives infinity or
                // NaN, and Mathf.Min returns 1 in both cases.
                ownedShardProgressFill.fillAmount = Mathf.Min(((float)numShardsForCard / (float)numNeededShardsForCard), 1f);

                // card skills
                int cardSkillListOrgIndex = 0;
                // The index is declared outside the loop so that the clearing loop below continues
                // where the card's skills end. Skills beyond the number of UI slots are not
                // displayed.
                for(; cardSkillListOrgIndex < currentCardDefinitionInfo.skillsList.Count; cardSkillListOrgIndex++)
                {
                    SkillDefinitionInfo skillDefInfo = currentCardDefinitionInfo.skillsList[cardSkillListOrgIndex];
                    if(cardSkillListOrgIndex < cardSkillListItemOrgs.Length)
                    { 
                        cardSkillListItemOrgs[cardSkillListOrgIndex].Populate(null, skillDefInfo, cardStateInfo.GetSkillLevel(skillDefInfo.skillId), parentDebugCommandsView.cardRulesService.IsSkillUnlockedForCard(skillDefInfo, cardStateInfo), 0);
                    }
                }

                // Leftover slots are reset with null data so they do not keep the previous card's
                // skills. For example, 3 skills and 5 slots clears slots 3 and 4.
                for(; cardSkillListOrgIndex < cardSkillListItemOrgs.Length; cardSkillListOrgIndex++)
                {
                    cardSkillListItemOrgs[cardSkillListOrgIndex].Populate(null, null, 0, false, 0);
                }

                // equipment
                equipmentLevelLabel.text = "Equipment Level: " + cardStateInfo.equipmentLevel;
                string equipmentEvoFormationID = cardStateInfo.GetEquipmentProgressionID();
                // Each UI slot index doubles as the equipment slot index. The equipment ID depends
                // on the progression ID, the card's equipment level and the slot.
                for( int i = 0; i < equipmentItemOrgs.Length; i++)
                {
                    bool isEquipmentInSlot = cardStateInfo.HasEquipmentAtSlot(i);
                    string equipmentID = parentDebugCommandsView.equipmentRulesService.GetEquipmentID(equipmentEvoFormationID, cardStateInfo.GetEquipmentLevel(), i);
                    EquipmentDefinition equipDefinition = parentDebugCommandsView.equipmentRulesService.GetEquipmentDefinition(equipmentID);

                    // The level check is passed to the item for display. OnEquipmentButton repeats
                    // the same comparison before it allows a toggle.
                    bool reqLevelMet = cardStateInfo.level >= equipDefinition.requiredLevel;
                    equipmentItemOrgs[i].Populate(equipDefinition, isEquipmentInSlot, true, false, reqLevelMet);
                }

                // stats
                infoTextLabel.text = string.Empty;
                // The stats text is rebuilt from empty on each redraw. Every line is a localized
                // label, a colon and a value that includes equipment and ongoing effects,
                // formatted by FormatLargeNumber. The last line has no trailing newline.
                if(cardStateInfo != null)
                {
                    infoTextLabel.text += LocalizationManager.GetInstance().GetString("kLang_Stat.Power") + ": " + MonocleGameConstants.FormatLargeNumber(cardStateInfo.GetPowerWithEquipmentAndOngoingEffects()) + "\n";
                    infoTextLabel.text += LocalizationManager.GetInstance().GetString("kLang_Stat.Agility") + ": " + MonocleGameConstants.FormatLargeNumber(cardStateInfo.GetAgilityWithEquipmentAndOngoingEffects()) + "\n";  
                    infoTextLabel.text += LocalizationManager.GetInstance().GetString("kLang_Stat.Wits") + ": " + MonocleGameConstants.FormatLargeNumber(cardStateInfo.GetWitsWithEquipmentAndOngoingEffects()) + "\n";   
                    infoTextLabel.text += LocalizationManager.GetInstance().GetString("kLang_Stat.Speed") + ": " + MonocleGameConstants.FormatLargeNumber(cardStateInfo.GetSpeedWithEquipmentAndOngoingEffects()) + "\n";   
                    infoTextLabel.text += LocalizationManager.GetInstance().GetString("kLang_Stat.Persistence") + ": " + MonocleGameConstants.FormatLargeNumber(cardStateInfo.GetPersistenceWithEquipmentAndOngoingEffects()) + "\n";

                    infoTextLabel.text += LocalizationManager.GetInstance().GetString("kLang_Stat.Resistance") + ": " + MonocleGameConstants.FormatLargeNumber(cardStateInfo.GetResistanceWithEquipmentAndOngoingEffects()) + "\n";   
                    infoTextLabel.text += LocalizationManager.GetInstance().GetString("kLang_Stat.MaxHealth") + ": " + MonocleGameConstants.FormatLargeNumber(cardStateInfo.GetMaxHealthWithEquipmentAndOngoingEffects()) + "\n";

                    infoTextLabel.text += LocalizationManager.GetInstance().GetString("kLang_Stat.NormAttack") + ": " + MonocleGameConstants.FormatLargeNumber(cardStateInfo.GetNormalAttackWithEquipmentAndOngoingEffects()) + "\n";
                    infoTextLabel.text += LocalizationManager.GetInstance().GetString("kLang_Stat.NormCritRate") + ": " + MonocleGameConstants.FormatLargeNumber(cardStateInfo.GetNormalCritRateWithEquipmentAndOngoingEffects()) + "\n";
                    infoTextLabel.text += LocalizationManager.GetInstance().GetString("kLang_Stat.SpecCritRate") + ": " + MonocleGameConstants.FormatLargeNumber(cardStateInfo.GetSpecialCritRateWithEquipmentAndOngoingEffects()) + "\n";

                    infoTextLabel.text += LocalizationManager.GetInstance().GetString("kLang_Stat.NormDefense") + ": " + MonocleGameConstants.FormatLargeNumber(cardStateInfo.GetNormalDefenseWithEquipmentAndOngoingEffects()) + "\n";   
                    infoTextLabel.text += LocalizationManager.GetInstance().GetString("kLang_Stat.NormEvasion") + ": " + MonocleGameConstants.FormatLargeNumber(cardStateInfo.GetNormalEvasionValueWithEquipmentAndOngoingEffects()) + "\n";  

                    infoTextLabel.text += LocalizationManager.GetInstance().GetString("kLang_Stat.SpecAttack") + ": " + MonocleGameConstants.FormatLargeNumber(cardStateInfo.GetSpecialAttackWithEquipmentAndOngoingEffects()) + "\n";  
                    infoTextLabel.text += LocalizationManager.GetInstance().GetString("kLang_Stat.SpecDefense") + ": " + MonocleGameConstants.FormatLargeNumber(cardStateInfo.GetSpecialDefenseWithEquipmentAndOngoingEffects()) + "\n";  
                    infoTextLabel.text += LocalizationManager.GetInstance().GetString("kLang_Stat.SpecEvasion") + ": " + MonocleGameConstants.FormatLargeNumber(cardStateInfo.GetSpecialEvasionValueWithEquipmentAndOngoingEffects()); 
                }
            }
            else
            {
                // unowned
                ownedCardPanel.SetActive(false);
                unownedCardPanel.SetActive(true);

                // The rating is cleared so the previous card's value does not remain while an
                // unowned card is shown.
                cardRatingLabel.text = string.Empty;
                unownedCollectionCardStarOrg.gameObject.SetActive(true);
                // An unowned card shows the definition's starting evolution level.
                unownedCollectionCardStarOrg.SetEvoLevel(currentCardDefinitionInfo.firstEvoLevel, false);

                // Unlike the owned branch, the required count is always shown here, even when it
                // is zero.
                unownedShardsLabel.text = "SHARDS: " + numShardsForCard +"/" + numNeededShardsForCard;
                // This uses the same capped ratio as the owned branch: 4 of 8 gives 0.5.
                unownedShardProgressFill.fillAmount = Mathf.Min(((float)numShardsForCard / (float)numNeededShardsForCard), 1f);
            }
        }


        public void OnNextButton()
        {
            // Wraps to the first card after the last. With 5 definitions, index 4 becomes 5 and
            // then 0.
            currentCardIndex++;
            if(currentCardIndex >= parentDebugCommandsView.cardDefinitionService.GetCardDefinitions().Count)
            {
                currentCardIndex = 0;
            }
            PopulateForCurrentCardIndex();
        }

        public void OnPrevButton()
        {
            currentCardIndex--;
            // Wraps to the last card before the first. With 5 definitions, 0 becomes -1 and then
            // 4.
            if(currentCardIndex < 0)
            {
                currentCardIndex = parentDebugCommandsView.cardDefinitionService.GetCardDefinitions().Count - 1;
            }
            PopulateForCurrentCardIndex();
        }

        public void OnAddShardButton()
        {
            // Shards are granted as currency whose item name is derived from the card ID.
            // PopulateForCurrentCardIndex is passed as the callback so the panel redraws.
            parentDebugCommandsView.DebugAddCurrency(MonocleGameConstants.GetShardItemName(currentCardDefinitionInfo.cardDefinitionID), 1, PopulateForCurrentCardIndex);
        }

        public void OnRemoveShardButton()
        {
            // Removal only goes ahead when at least one shard is owned, so this button never asks
            // for a count below zero.
            if(parentDebugCommandsView.playerService.GetNumShardsForCard(currentCardDefinitionInfo.cardDefinitionID) > 0)
            {
                parentDebugCommandsView.DebugAddCurrency(MonocleGameConstants.GetShardItemName(currentCardDefinitionInfo.cardDefinitionID), -1, PopulateForCurrentCardIndex);
            }
        }

        public void OnAddEquipmentLevelButton()
        {
            // Assumes the card is owned. The state is read fresh from the player service, not
            // taken from the last redraw.
            CardStateInfo cardStateInfo = parentDebugCommandsView.playerService.GetCardStateInfo(currentCardDefinitionInfo.cardDefinitionID);
            string equipEvoFormation = cardStateInfo.GetEquipmentProgressionID();
            int maxPossibleEquipLevel = parentDebugCommandsView.equipmentRulesService.GetMaxPossibleEquipmentLevel(equipEvoFormation);
            // Capped at the progression's maximum. For example, level 3 with a maximum of 3 does
            // nothing.
            if(cardStateInfo.equipmentLevel < maxPossibleEquipLevel)
            {
                // Edits go on a CardInfo copy. The live CardStateInfo stays unchanged until the
                // server confirms and UpdateCardsList writes the result back.
                CardInfo newCardInfo = cardStateInfo.CopyToCardInfo();
                newCardInfo.equipmentLevel++;

                // clear out all of the equipment
                for(int i = 0; i < newCardInfo.equipmentAtSlots.Count; i++)
                {
                    newCardInfo.equipmentAtSlots[i] = false;
                }

                // give any new skills
                foreach(SkillDefinitionInfo skillDefInfo in cardStateInfo.cardDefinitionInfo.skillsList)
                {
                    // Each skill that the higher equipment level newly unlocks is added at level
                    // 1. The unlock test runs against the edited copy, and skills already present
                    // keep their level.
                    if(!newCardInfo.skillLevels.ContainsKey(skillDefInfo.skillId) && parentDebugCommandsView.cardRulesService.IsSkillUnlockedForCard(skillDefInfo, newCardInfo))
                    {
                        newCardInfo.skillLevels.Add(skillDefInfo.skillId, 1);
                    }
                }

                // Only the one changed card is sent.
                List<CardInfo> cardsList = new List<CardInfo>();
                cardsList.Add(newCardInfo);
                UpdateCardsList(cardsList);
            }
        }

        public void OnRemoveEquipmentLevelButton()
        {
            CardStateInfo cardStateInfo = parentDebugCommandsView.playerService.GetCardStateInfo(currentCardDefinitionInfo.cardDefinitionID);
            // The floor is 1. Lowering the level also empties every slot, just as raising it does,
            // but skills are left alone.
            if(cardStateInfo.equipmentLevel > 1)
            {
                CardInfo newCardInfo = cardStateInfo.CopyToCardInfo();
                newCardInfo.equipmentLevel--;
                // clear out all of the equipment
                for(int i = 0; i < newCardInfo.equipmentAtSlots.Count; i++)
                {
                    newCardInfo.equipmentAtSlots[i] = false;
                }

                List<CardInfo> cardsList = new List<CardInfo>();
                cardsList.Add(newCardInfo);
                UpdateCardsList(cardsList);

            }
        }

        public void OnEquipmentButton(int index)
        {
            CardStateInfo cardStateInfo = parentDebugCommandsView.playerService.GetCardStateInfo(currentCardDefinitionInfo.cardDefinitionID);
            // The definition comes from the item widget filled during the last redraw, so index
            // must be a valid slot.
            EquipmentDefinition equipDef = equipmentItemOrgs[index].GetEquipmentDefinition();
            if(cardStateInfo != null)
            {
                CardInfo newCardInfo = cardStateInfo.CopyToCardInfo();
                // Toggling is allowed when the card meets the required level or when the slot is
                // already equipped, so unequipping is never blocked. For example, a level 5 card
                // against a requirement of 8 can remove the item but not add it.
                if(cardStateInfo.level >= equipDef.requiredLevel || newCardInfo.equipmentAtSlots[index])
                {
                    newCardInfo.equipmentAtSlots[index] = !newCardInfo.equipmentAtSlots[index];
                    List<CardInfo> cardsList = new List<CardInfo>();
                    cardsList.Add(newCardInfo);
                    UpdateCardsList(cardsList);
                }
                else
                {
                    // dispatch popup
                    Panel1ChoiceInfo popup = new Panel1ChoiceInfo();
                    popup.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
                    popup.titleText = LocalizationManager.GetInstance().GetString("kLang_CardDetails.EquipmentReqLevelTitle");
                    List<string> strings = new List<string>();
                    strings.Add(equipDef.requiredLevel.ToString());
                    // The required level is the only argument substituted into the localized
                    // description.
                    popup.descriptionText = LocalizationManager.GetInstance().GetString("kLang_CardDetails.EquipmentReqLevelDesc", strings);

                    // Popups are raised through the parent's signal instead of being created here.
                    parentDebugCommandsView.showPopup1Signal.Dispatch(popup);
                }
            }
        }

        public void OnAddSkillButton(int index)
        {
            CardStateInfo cardStateInfo = parentDebugCommandsView.playerService.GetCardStateInfo(currentCardDefinitionInfo.cardDefinitionID);
            // A null skill makes the press do nothing.
            SkillDefinitionInfo skillDefInfo = cardSkillListItemOrgs[index].GetSkillDefinitionInfo();

            if(skillDefInfo != null)
            {
                // There are three cases. Below the cap for the current character level, the skill
                // goes up by one. Below the absolute maximum, a popup names the character level
                // needed. Otherwise the skill is at max. For example, skill level 2 with caps 2
                // and 5 shows the required-level popup.
                if(cardStateInfo.GetSkillLevel(skillDefInfo.skillId) < parentDebugCommandsView.cardRulesService.GetMaxSkillLevelAtCharacterLevel(skillDefInfo, cardStateInfo.level))
                {
                    CardInfo newCardInfo = cardStateInfo.CopyToCardInfo();
                    // The increment indexes the dictionary directly, so the skill must already
                    // have an entry in the card's skill levels.
                    newCardInfo.skillLevels[skillDefInfo.skillId]++;

                    List<CardInfo> cardsList = new List<CardInfo>();
                    cardsList.Add(newCardInfo);
                    UpdateCardsList(cardsList);
                }
                else if(cardStateInfo.GetSkillLevel(skillDefInfo.skillId) < parentDebugCommandsView.cardRulesService.GetMaxSkillLevel(skillDefInfo))
                {
                    Panel1ChoiceInfo popup = new Panel1ChoiceInfo();
                    popup.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
                    popup.titleText = "Nope!";
                    // The level shown is the one required to upgrade from the skill's current
                    // level.
                    popup.descriptionText = string.Format("This requires character level {0}", parentDebugCommandsView.cardRulesService.GetSkillUpgradeRequiredCharacterLevel(skillDefInfo, cardStateInfo.GetSkillLevel(skillDefInfo.skillId)));

                    parentDebugCommandsView.showPopup1Signal.Dispatch(popup);
                }
                else
                { 
                    Panel1ChoiceInfo popup = new Panel1ChoiceInfo();
                    popup.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");
                    popup.titleText = "Nope!";
                    popup.descriptionText = "Skill at Max";
                    parentDebugCommandsView.showPopup1Signal.Dispatch(popup);
                }
            }
        }

        public void OnRemoveSkillButton(int index)
        {
            CardStateInfo cardStateInfo = parentDebugCommandsView.playerService.GetCardStateInfo(currentCardDefinitionInfo.cardDefinitionID);
            SkillDefinitionInfo skillDefInfo = cardSkillListItemOrgs[index].GetSkillDefinitionInfo();

            // The floor is 1, so a skill never drops to zero or loses its entry.
            if(skillDefInfo != null && cardStateInfo.GetSkillLevel(skillDefInfo.skillId) > 1)
            {
                CardInfo newCardInfo = cardStateInfo.CopyToCardInfo();
                newCardInfo.skillLevels[skillDefInfo.skillId]--;

                List<CardInfo> cardsList = new List<CardInfo>();
                cardsList.Add(newCardInfo);
                UpdateCardsList(cardsList);
            }
        }

        public void OnAddLevelButton()
        {
            CardStateInfo cardStateInfo = parentDebugCommandsView.playerService.GetCardStateInfo(currentCardDefinitionInfo.cardDefinitionID);
            // The level is not set directly. Instead, xp is set to the amount GetXPForLevel gives
            // for the next level.
            if(cardStateInfo.level < parentDebugCommandsView.cardRulesService.GetMaxLevel())
            { 
                CardInfo newCardInfo = cardStateInfo.CopyToCardInfo();
                newCardInfo.xp = parentDebugCommandsView.cardRulesService.GetXPForLevel(cardStateInfo.level + 1);

                // give any new skills
                List<CardInfo> updateCardsList = new List<CardInfo>();
                foreach(SkillDefinitionInfo skillDefInfo in cardStateInfo.cardDefinitionInfo.skillsList)
                {
                    // The unlock test uses the copy with its raised xp, so skills unlocked by the
                    // new level are added at level 1. Existing skills keep their level.
                    if(!newCardInfo.skillLevels.ContainsKey(skillDefInfo.skillId) && parentDebugCommandsView.cardRulesService.IsSkillUnlockedForCard(skillDefInfo, newCardInfo))
                    {
                        newCardInfo.skillLevels.Add(skillDefInfo.skillId, 1);
                    }
                }
                updateCardsList.Add(newCardInfo);
                UpdateCardsList(updateCardsList);
            }
        }

        public void OnRemoveLevelButton()
        {
            CardStateInfo cardStateInfo = parentDebugCommandsView.playerService.GetCardStateInfo(currentCardDefinitionInfo.cardDefinitionID);
            // The floor is character level 1.
            if(cardStateInfo.level > 1)
            {
                CardInfo newCardInfo = cardStateInfo.CopyToCardInfo();
                newCardInfo.xp = parentDebugCommandsView.cardRulesService.GetXPForLevel(cardStateInfo.level - 1);

                // remove any skill levels out of bounds
                foreach(SkillDefinitionInfo skillDefInfo in currentCardDefinitionInfo.skillsList)
                {
                    // Each skill above the cap for the lower level drops by exactly one per press.
                    // For example, a skill at 5 with a new cap of 3 goes to 4.
                    if(cardStateInfo.GetSkillLevel(skillDefInfo.skillId) > parentDebugCommandsView.cardRulesService.GetMaxSkillLevelAtCharacterLevel(skillDefInfo, cardStateInfo.level - 1))
                    {
                        newCardInfo.skillLevels[skillDefInfo.skillId]--;
                    }
                }

                List<CardInfo> cardsList = new List<CardInfo>();
                cardsList.Add(newCardInfo);
                UpdateCardsList(cardsList);
            }
        }

        public void OnAddEvoLevelButton()
        {
            CardStateInfo cardStateInfo = parentDebugCommandsView.playerService.GetCardStateInfo(currentCardDefinitionInfo.cardDefinitionID);
            // The evolution level stays between 1 and the rules' maximum.
            if(cardStateInfo.evoLevel < parentDebugCommandsView.cardRulesService.GetMaxEvoLevel())
            {
                CardInfo newCardInfo = cardStateInfo.CopyToCardInfo();
                newCardInfo.evoLevel++;

                List<CardInfo> cardsList = new List<CardInfo>();
                cardsList.Add(newCardInfo);
                UpdateCardsList(cardsList);
            }
        }

        public void OnRemoveEvoLevelButton()
        {
            CardStateInfo cardStateInfo = parentDebugCommandsView.playerService.GetCardStateInfo(currentCardDefinitionInfo.cardDefinitionID);
            if(cardStateInfo.evoLevel > 1)
            {
                CardInfo newCardInfo = cardStateInfo.CopyToCardInfo();
                newCardInfo.evoLevel--;

                List<CardInfo> cardsList = new List<CardInfo>();
                cardsList.Add(newCardInfo);
                UpdateCardsList(cardsList);
            }
        }

        /// <summary>
        /// Sends the edited cards to the server's debug card-state call. Only on success are they
        /// written into the local inventory and the panel redrawn, so the display follows the state
        /// the server accepted. On failure nothing local changes and the error is logged.
        /// </summary>
        void UpdateCardsList(List<CardInfo> cardsList)
        {
            parentDebugCommandsView.serverService.GetServerManager().DebugSetCardState(cardsList, () =>
                {
                    foreach(CardInfo cardInfo in cardsList)
                    {
                        parentDebugCommandsView.playerService.UpdateCardInPlayerInventory(cardInfo);
                    }
                    PopulateForCurrentCardIndex();
                }, 
                delegate (string httpError, ErrorResponse errResp) 
                { 
                    Debug.LogErrorFormat(this.gameObject, string.Format("Http Error: {0}, ErrResp: {1}", httpError, (errResp == null) ? "<none>" : errResp.err));
                });
        }

        public void OnRemoveCharacterButton()
        {
            // Removes the card by definition ID. On success the local inventory drops it and the
            // redraw switches to the unowned view.
            parentDebugCommandsView.serverService.GetServerManager().DebugRemoveCard(currentCardDefinitionInfo.cardDefinitionID, () =>
                {
                    // The callback reads whichever card is current when the reply arrives.
                    if(currentCardDefinitionInfo != null)
                    {
                        parentDebugCommandsView.playerService.RemoveCardFromPlayerInventory(currentCardDefinitionInfo.cardDefinitionID);
                        PopulateForCurrentCardIndex();
                    }
                }, 
                delegate (string httpError, ErrorResponse errResp) 
                { 
                    Debug.LogErrorFormat(this.gameObject, string.Format("Http Error: {0}, ErrResp: {1}", httpError, (errResp == null) ? "<none>" : errResp.err));
                });
        }

        public void OnAddCharacterButton()
        {
            // After the server adds the card, a matching local CardInfo is built here instead of
            // being fetched.
            parentDebugCommandsView.serverService.GetServerManager().DebugAddCard(currentCardDefinitionInfo.cardDefinitionID, () =>
                {
                    if(currentCardDefinitionInfo != null)
                    {
                        List<CardInfo> cardsList = new List<CardInfo>();
                        // The local card starts with zero xp, every skill at level 1, the
                        // definition's first evolution level, equipment level 1 and empty
                        // equipment slots.
                        CardInfo cardInfo = new CardInfo();
                        cardInfo.cardID = currentCardDefinitionInfo.cardDefinitionID;
                        cardInfo.xp = 0;
                        cardInfo.skillLevels = new Dictionary<string, int>();
                        foreach(SkillDefinitionInfo skillDefInfo in currentCardDefinitionInfo.skillsList)
                        { 
                            cardInfo.skillLevels.Add(skillDefInfo.skillId, 1);
                        }
                        cardInfo.evoLevel = currentCardDefinitionInfo.firstEvoLevel;
                        cardInfo.equipmentLevel = 1;

                        // Six empty slots are created here, however many equipment widgets the
                        // panel has.
                        cardInfo.equipmentAtSlots = new List<bool>(6) { false, false, false, false, false, false };
                        cardsList.Add(cardInfo);
                        parentDebugCommandsView.playerService.AddCardsToPlayerInventory(cardsList);
                        PopulateForCurrentCardIndex();
                    }
                }, 
                delegate (string httpError, ErrorResponse errResp) 
                { 
                    Debug.LogErrorFormat(this.gameObject, string.Format("Http Error: {0}, ErrResp: {1}", httpError, (errResp == null) ? "<none>" : errResp.err));
                });
        }
    }
}
