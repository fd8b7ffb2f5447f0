/*
 * Shows the upgrade details of one skill for a card: a restriction note, the requirements and
 * costs for the next level, and a scrolling list of level descriptions. Show stores the parent
 * popup, the skill definition and the card state, and builds a child Skill object. It then sets
 * the restriction text, cost slots, requirement text and button state before UpdatePanelDetails
 * rebuilds the level list. Rule checks and inventory counts come from services held by the parent
 * SkillUpgradePopupView. Pressing upgrade dispatches the parent's upgrade signal, and a successful
 * reply repopulates the shared CardStateInfo in place.
 */
using System.Collections.Generic;
using jalvabex.prirovex.monocle.server.Requests;
using TMPro;
using jalvabex.prirovex.monocle.combat;
using jalvabex.prirovex.sharedcomponents.core;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
    public class CardSkillUpgradePanelOrg : MonoBehaviour
    {
        public TMP_Text skillNameLabel;
        public TMP_Text goldCostLabel;
        public Button upgradeButton;
        public TMP_Text canUpgradeText;
        public TMP_Text restrictionText;
        public ScrollRect scrollRect;

        public SkillLevelInfoOrg skillLevelInfoOrgPrefab;
        public Transform scrollContentParent;

        /// <summary>
        /// Parent popup that supplies every service used here (card rules, player, definitions,
        /// equipment, assets) and the signals to dispatch.
        /// </summary>
        private SkillUpgradePopupView skillUpgradeViewParent;
        private SkillDefinitionInfo skillDefinitionInfo;
        private CardStateInfo cardStateInfo;
        /// <summary>
        /// Skill component on a child GameObject; it is rebuilt on each Show and reused by
        /// UpdatePanelDetails to describe each level.
        /// </summary>
        private Skill currentSkill;
        [SerializeField]
        private SkillUpgradeCostItemOrg[] skillUpgradeCostItems;

        public void Show(SkillUpgradePopupView parent, SkillDefinitionInfo skill, CardStateInfo csi)
        {
            skillUpgradeViewParent = parent;
            skillDefinitionInfo = skill;
            cardStateInfo = csi;

            // Must run before the type checks below, because they read the freshly created
            // currentSkill.
            CreateSkillGameObject();
            if(currentSkill.GetSkillType() == Skill.SkillTypes.Environment)
            {
                // Environment skills need at least one entry in environmentTags, since index 0 is
                // read without a check.
                string environment = LocalizationManager.GetInstance().GetString("kLang_Tag." + skillDefinitionInfo.environmentTags[0]);
                restrictionText.text = LocalizationManager.GetInstance().GetString("kLang_CardDetails.EnvironmentRestriction", environment);
            }
            else if (currentSkill.GetSkillType() == Skill.SkillTypes.Leader)
            {
                restrictionText.text = LocalizationManager.GetInstance().GetString("kLang_CardDetails.ConduitRestriction");
            }
            else
            {
                restrictionText.text = string.Empty;
            }

            if (cardStateInfo != null)
            {
                int currentSkillLevel = cardStateInfo.GetSkillLevel(skill);
                // A locked skill counts as level 0, so the requirements and costs shown are those
                // for reaching level 1.
                if(!parent.cardRulesService.IsSkillUnlockedForCard(skill, csi))
                {
                    currentSkillLevel = 0;
                }

                // At or above the max level there is nothing to upgrade, so the cost slots and
                // requirement text are hidden; button visibility is settled later in
                // UpdatePanelDetails.
                if (currentSkillLevel >= skillUpgradeViewParent.cardRulesService.GetMaxSkillLevel(skill))
                {
                    for (int i = 0; i < skillUpgradeCostItems.Length; i++)
                    {
                        skillUpgradeCostItems[i].gameObject.SetActive(false);
                    }
                    canUpgradeText.gameObject.SetActive(false);
                }
                else
                {
                    string displayRequirementsText = string.Empty;
                    // Both gates compare the card's current value with the requirement for the
                    // next level; for example, level 12 against a requirement of 15 fails the
                    // character check.
                    int playerLevel = skillUpgradeViewParent.cardRulesService.GetLevelForXP(csi.xp);
                    int characterLevelRequirement = skillUpgradeViewParent.cardRulesService.GetSkillUpgradeRequiredCharacterLevel(skill, currentSkillLevel);
                    bool canUpgradeChar = playerLevel >= characterLevelRequirement;
                    int equipLevel = cardStateInfo.GetEquipmentLevel();
                    int equipLevelRequirement = skillUpgradeViewParent.cardRulesService.GetSkillUpgradeRequiredEquipmentLevel(skill, currentSkillLevel);
                    bool canUpgradeEquip = equipLevel >= equipLevelRequirement;

                    // A null list leaves goldCost at 0 and fills no cost slots.
                    List<CostOptionInfo> skillUpgradeCostList = skillUpgradeViewParent.cardRulesService.GetSkillUpgradeCosts(skill, currentSkillLevel);
                    bool missingSkillItems = false;
                    int skillCostsIndex = 0;

                    int goldCost = 0;
                    if (skillUpgradeCostList != null)
                    {
                        for (int j = 0; j < skillUpgradeCostList.Count; j++)
                        {
                            CostOptionInfo costInfo = skillUpgradeCostList[j];
                            // A Gold entry sets the gold cost, and a later Gold entry overwrites
                            // an earlier one. Currencies that are neither gold nor skill items are
                            // ignored.
                            if (costInfo.currency.Equals("Gold"))
                            {
                                goldCost = costInfo.quantity;
                            }
                            else if (MonocleGameConstants.ItemIsSkill(costInfo.currency))
                            {
                                // Any skill item held in fewer than the required number blocks the
                                // upgrade, but it is still shown in a slot with its owned count.
                                int numInInventory = skillUpgradeViewParent.playerService.GetNumSkillItems(costInfo.currency);
                                if (numInInventory < costInfo.quantity)
                                {
                                    missingSkillItems = true;
                                }

                                skillUpgradeCostItems[skillCostsIndex].gameObject.SetActive(true);
                                skillUpgradeCostItems[skillCostsIndex].Populate(skillUpgradeViewParent.playerService, costInfo, numInInventory);
                                // A slot's click reports its item id back here so the item details
                                // popup can open.
                                skillUpgradeCostItems[skillCostsIndex].onButtonCallback = OnCostItemSelected;
                                skillCostsIndex++;
                            }
                        }
                    }

                    if (!canUpgradeChar)
                    {
                        displayRequirementsText += "Requires Character Level " + characterLevelRequirement.ToString() + "\n";
                    }
                    else if (!canUpgradeEquip)
                    {
                        displayRequirementsText += "Requires Equipment Level " + equipLevelRequirement.ToString() + "\n";
                    }
                    else if(missingSkillItems)
                    {
                        displayRequirementsText += "Missing Skill Items";
                    }

                    // Builds "current/required" with the current value coloured. Level 12 against
                    // 15 gives "<color=red>12</color>/15"; level 15 gives green.
                    string colorString = "<color=red>";
                    if(canUpgradeChar)
                    {
                        colorString = "<color=green>";
                    }
                    string charColorText = colorString + playerLevel.ToString() + "</color>/" + characterLevelRequirement.ToString();
                    colorString = "<color=red>";
                    if (canUpgradeEquip)
                    {
                        colorString = "<color=green>";
                    }
                    string equipColorText = colorString + equipLevel.ToString() + "</color>/" + equipLevelRequirement.ToString();

                    canUpgradeText.gameObject.SetActive(true);
                    // The localized text takes the next level number (current + 1, so 3 for level
                    // 2), then the character and equipment fractions.
                    canUpgradeText.text = LocalizationManager.GetInstance().GetString("kLang_CardDetails.SkillUpgradeRequirments", new List<string>() { (currentSkillLevel + 1).ToString(), charColorText, equipColorText});

                    goldCostLabel.text = LocalizationManager.GetInstance().GetString("kLang_Button.Upgrade") + " " + goldCost.ToString();

                    // Hides the slots left over from a previous Show that this skill's costs did
                    // not use.
                    for(int k = skillCostsIndex; k < skillUpgradeCostItems.Length; k++)
                    {
                        skillUpgradeCostItems[k].gameObject.SetActive(false);
                    }

                    // When no Gold entry exists, goldCost stays 0, so gold never blocks the
                    // upgrade.
                    bool hasEnoughGold = skillUpgradeViewParent.playerService.GetGold() >= goldCost;
                    // The button is interactable only when all four checks pass.
                    if(canUpgradeChar && canUpgradeEquip && !missingSkillItems && hasEnoughGold)
                    {
                        upgradeButton.interactable = true;
                    }
                    else
                    {
                        upgradeButton.interactable = false;
                    }
                }
            }
            else
            {
                // Without card state there is no upgrade to offer, so the button, requirement text
                // and cost slots are all hidden.
                upgradeButton.gameObject.SetActive(false);
                canUpgradeText.gameObject.SetActive(false);
                for (int i = 0; i < skillUpgradeCostItems.Length; i++)
                {
                    skillUpgradeCostItems[i].gameObject.SetActive(false);
                }
            }

            // Runs in both branches, so the name and level list are always refreshed.
            UpdatePanelDetails();
        }

        /// <summary>
        /// Assigned to each cost slot in Show; opens the item details popup for the clicked item
        /// through the parent's signal.
        /// </summary>
        public void OnCostItemSelected(string itemID)
        {
            ShowInventoryItemDetailsParams invParams = new ShowInventoryItemDetailsParams();
            invParams.itemId = itemID;
            skillUpgradeViewParent.showInventoryItemDetailsPopupViewSignal.Dispatch(invParams);
        }

        /// <summary>
        /// Destroys any earlier Skill object so repeated Show calls leave only one. A new child
        /// GameObject named after the skill gets a Skill component populated from the definition.
        /// Its level comes from the card state, or 1 when there is none.
        /// </summary>
        private void CreateSkillGameObject()
        {
            if(currentSkill != null)
            {
                Destroy(currentSkill.gameObject);
                currentSkill = null;
            }

            GameObject gameObj = new GameObject(skillDefinitionInfo.skillName);
            gameObj.name = skillDefinitionInfo.skillName;
            gameObj.transform.SetParent(gameObject.transform);
            currentSkill = Skill.AddSkillComponent(skillDefinitionInfo, gameObj);
            currentSkill.PopulateFromSkillDefinitionInfo(null, skillDefinitionInfo, skillUpgradeViewParent.cardDefinitionService);
            if(cardStateInfo != null)
            {
                currentSkill.SetSkillLevel(cardStateInfo.GetSkillLevel(skillDefinitionInfo));
            }
            else
            {
                currentSkill.SetSkillLevel(1);
            }
        }

        /// <summary>
        /// Sets the skill name and rebuilds the level list from the card's stored level up to the
        /// max. It also decides whether the upgrade button is visible and scrolls back to the top.
        /// </summary>
        private void UpdatePanelDetails()
        {
            skillNameLabel.text = LocalizationManager.GetInstance().GetString(skillDefinitionInfo.GetLocKeyForSkillName());

            // Unity's Destroy takes effect at the end of the frame, so the children stay in place
            // while this index loop runs.
            for (int i = 0; i < scrollContentParent.childCount; i++)
            {
                Destroy(scrollContentParent.GetChild(i).gameObject);
            }

            // Uses the stored level without the unlock check applied in Show, so a locked skill
            // with a stored level starts its list there.
            int currentSkillLevel = 0;
            if (cardStateInfo != null)
            {
                currentSkillLevel = cardStateInfo.GetSkillLevel(skillDefinitionInfo);
            }

            // For level 2 with a max of 5, rows are added for levels 2, 3, 4 and 5, and level 2 is
            // marked current. Level 0 is skipped, so a card at 0, or no card, lists 1 to max with
            // no row marked current. SetSkillLevel changes the shared currentSkill, which is left
            // at the max level afterwards.
            for (int i=currentSkillLevel; i<=skillUpgradeViewParent.cardRulesService.GetMaxSkillLevel(skillDefinitionInfo); i++)
            {
                if(i > 0)
                {
                    currentSkill.SetSkillLevel(i);
                    SkillLevelInfoOrg skillInfo = Instantiate(skillLevelInfoOrgPrefab, scrollContentParent);
                    skillInfo.Populate(skillUpgradeViewParent.assetsMgtService, currentSkill, i == currentSkillLevel);
                }
            }

            // The button is shown only between level 1 and max − 1; with no card state the level
            // is 0, so it stays hidden.
            if (currentSkillLevel > 0 && currentSkillLevel < skillUpgradeViewParent.cardRulesService.GetMaxSkillLevel(skillDefinitionInfo))
            {
                upgradeButton.gameObject.SetActive(true);
            }
            else
            {
                upgradeButton.gameObject.SetActive(false);
            }

            // A value of 1 puts a ScrollRect at the top of its content.
            scrollRect.verticalNormalizedPosition = 1f;
        }

        public void OnCloseButton()
        {
            skillUpgradeViewParent.Hide();
        }

        /// <summary>
        /// Reads cardStateInfo, which Show leaves non-null whenever the button can be visible.
        /// </summary>
        public void OnUpgradeButton()
        {
            UpgradeSkillParams upgradeParams = new UpgradeSkillParams();
            upgradeParams.cardDefID = cardStateInfo.cardDefinitionID;
            upgradeParams.skillDefinitionInfo = skillDefinitionInfo;
            upgradeParams.successCallback = OnUpgradeSuccess;
            skillUpgradeViewParent.upgradeSkillSignal.Dispatch(upgradeParams);
        }

        /// <summary>
        /// Recomputes the level from XP and looks up the card definition and equipment stat
        /// modifiers. It then repopulates the shared cardStateInfo in place, without rebuilding
        /// this panel.
        /// </summary>
        public void OnUpgradeSuccess(CardInfo updatedCard)
        {
            int updatedLevel = skillUpgradeViewParent.cardRulesService.GetLevelForXP(updatedCard.xp);
            CardDefinitionInfo cardDef = skillUpgradeViewParent.cardDefinitionService.GetCardDefinition(updatedCard.cardID);
            Dictionary<SkillAction.Stats, float> equipStatModifiers = skillUpgradeViewParent.equipmentRulesService.GetStatModifersFromEquipment(updatedCard, cardDef.equipmentProgressionDefID);
            cardStateInfo.PopulateFromCardInfo(updatedCard, cardDef, updatedLevel, equipStatModifiers, string.Empty);
        }
    }
}
