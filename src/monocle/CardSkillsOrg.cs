/*
 * Runs two card screens: a skill row that shows one skill and reports taps to its parent details
 * panel, and a training panel where the player moves training items between an owned grid and an
 * assigned grid before paying gold to train. The training panel reads its services and card ID
 * from the parameter object passed to Populate, rebuilds both grids from the player's per-tier
 * item counts, and after every move recomputes the projected XP, level and gold cost. Both grids
 * are padded with empty filler cells so each shows at least MAX_EMPTY_ITEMS cells. Item clicks and
 * most buttons are ignored or restricted while the tutorial flow is in its mandatory phase.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.ComponentModel.Design;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using AssetBundles;

namespace jalvabex.prirovex.monocle
{
    #region Parameters

    /// <summary>
    /// Parameter bundle that CardTrainingPanelOrg.Populate casts its argument to; every member is
    /// read through the panel's p field.
    /// </summary>
    public class CardTrainingPanelOrgParams : IViewOrganizerParameter
    {
        public string cardID;
        public MonocleAssetsManagementService assetsMgtService;
        public CardDefinitionService cardDefinitionService;
        public PlayerService playerService;
        public CardRulesService cardRulesService;
        public FtueManagerService ftueManagerService;
        public ShowPopup1ChoiceSignal<Panel1ChoiceInfo> showPopup1Signal;
        /// <summary>
        /// Invoked by OnTrainButton with the assigned item views and the gold cost; the list is
        /// cleared right after the call returns, so a receiver that keeps the reference sees it
        /// empty.
        /// </summary>
        public Action<List<TrainingItemOrg>,int> OnUseTrainingItems;
    }

    #endregion

    /// <summary>
    /// One row in a skill list; Populate fills it and OnSkillButton forwards taps to the details
    /// panel that filled it.
    /// </summary>
    public class CardSkillListItemOrg : MonoBehaviour
    {
        #region Members
        [SerializeField] private Image skillImage;
        [SerializeField] private Image lockImage;
        [SerializeField] private TMPro.TMP_Text skillNameLabel;
        [SerializeField] private TMPro.TMP_Text skillTypeLabel;
        [SerializeField] private TMPro.TMP_Text skillLevelLabel;
        [SerializeField] private ButtonBadgeOrg buttonBadgeOrg;

        private SkillDefinitionInfo skillDefinitionInfo;

        /// <summary>
        /// Set by Populate; when it is null, taps on the row go nowhere.
        /// </summary>
        private CardSkillDetailsPanelOrg parentOrg;
        #endregion

        public SkillDefinitionInfo GetSkillDefinitionInfo()
        {
            return skillDefinitionInfo;
        }

        /// <summary>
        /// Passing a null skill definition hides the whole row, so the same row can be reused as an
        /// empty slot. The name label, image and badge are optional and null-checked, while the
        /// type and level labels are assumed to be assigned.
        /// </summary>
        public void Populate(CardSkillDetailsPanelOrg parent = null, SkillDefinitionInfo sdi = null, int skillLevel = 0, bool isUnlocked = false, int numberOfSkillUpgradesAvailable = 0)
        {
            parentOrg = parent;
            skillDefinitionInfo = sdi;
            if (skillDefinitionInfo != null)
            {
                gameObject.SetActive(true);

                if(skillNameLabel != null)
                {
                    skillNameLabel.gameObject.SetActive(true);
                }
                skillTypeLabel.gameObject.SetActive(true);
                skillLevelLabel.gameObject.SetActive(true);

                if (skillNameLabel != null)
                {
                    skillNameLabel.text = LocalizationManager.GetInstance().GetString(skillDefinitionInfo.GetLocKeyForSkillName());
                }

                // The first environment tag takes priority over the skill type for the type
                // label's localization key.
                if (skillDefinitionInfo.environmentTags.Count > 0)
                {
					skillTypeLabel.text = LocalizationManager.GetInstance().GetString("kLang_Tag." + skillDefinitionInfo.environmentTags[0]);
                } 
                else 
                { 
					skillTypeLabel.text = LocalizationManager.GetInstance().GetString("kLang_SkillTypes." + skillDefinitionInfo.skillType);
                }

                // A level of zero or less leaves the label blank instead of showing a level.
                if(skillLevel <= 0)
                {
                    skillLevelLabel.text = string.Empty;
                }
                else
                {
                    skillLevelLabel.text = LocalizationManager.GetInstance().GetString("kLang_CardDetails.SkillLevel", skillLevel.ToString());
                }

                if(skillImage != null)
                {
                    skillImage.gameObject.SetActive(true);
                    string skillIconName = skillDefinitionInfo.skillIconName;
                    string skillIconAssetBundle = "icons";

                    if (!string.IsNullOrEmpty(skillIconName))
                    {
                        string error = string.Empty;
                        // Skill icons come from the already loaded "icons" bundle; on error it is
                        // logged and the previous sprite stays, and a missing sprite also keeps
                        // the previous one.
                        LoadedAssetBundle assetBundle = AssetBundleManager.GetLoadedAssetBundle(skillIconAssetBundle, out error);
                        if (!string.IsNullOrEmpty(error))
                        {
                            Debug.LogError("CardSkillListItemOrg:" + error);
                        }
                        else
                        {
                            Sprite image = assetBundle.m_AssetBundle.LoadAsset(skillIconName, typeof (Sprite)) as Sprite;
                            if (image != null)
                            {
                                skillImage.sprite = image;
                            }
                        }
                    }

                    // Locked skills show the lock overlay and a grey tint; this only happens when
                    // a skill image is assigned.
                    if(isUnlocked)
                    {
                        lockImage.gameObject.SetActive(false);
                        skillImage.color = Color.white;
                    }
                    else
                    {
                        lockImage.gameObject.SetActive(true);
                        skillImage.color = Color.grey;
                    }
                }

                if(buttonBadgeOrg != null)
                {
                    buttonBadgeOrg.SetValue(numberOfSkillUpgradesAvailable);
                }
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        public void OnSkillButton()
        {
            if(skillDefinitionInfo != null)
            {
                Debug.Log("OnSkillButton");
                if(parentOrg != null)
                {
                    parentOrg.OnSkillButton(skillDefinitionInfo);
                }
            }
        }
    }

    /// <summary>
    /// Training screen: unassigned items sit under contentParent, assigned items under
    /// assignedItemsContentParent, and filler cells in both are tracked separately in bufferObjects
    /// so they can be replaced without touching real items.
    /// </summary>
    public class CardTrainingPanelOrg : MonoBehaviour, IViewOrganizer
    {
        #region Members
        public Image collectionImage;
        public Button trainButton;
        public TMPro.TMP_Text trainButtonLabel;
        public Button assignAllButton;
        public TMPro.TMP_Text costLabel;
        public Image currencyImage;
        public Transform currencyGroup;
        public TMPro.TMP_Text cardNameLabel;

        public GameObject contentParent;
        public GameObject assignedItemsContentParent;

        public TrainingItemOrg trainingItemPrefab;
        public AnimatedXPBarOrg animatedXPBarOrg;

        protected CardStateInfo cardStateInfo;
        /// <summary>
        /// Written by UpdateCharacterStats and read by OnTrainButton, so it always reflects the
        /// last stats refresh.
        /// </summary>
        protected int goldCost;

        protected List<TrainingItemOrg> unassignedTrainingItems = new List<TrainingItemOrg>();
        protected List<TrainingItemOrg> assignedTrainingItems = new List<TrainingItemOrg>();
        /// <summary>
        /// Filler cells only; UpdateBuffer destroys and recreates all of them on each call.
        /// </summary>
        private List<GameObject> bufferObjects = new List<GameObject> ();
        
        /// <summary>
        /// Minimum number of cells each grid shows; fillers make up the difference.
        /// </summary>
        protected int MAX_EMPTY_ITEMS = 8;

        /// <summary>
        /// Must be set through Populate(IViewOrganizerParameter) before any other member runs, as
        /// nearly all of them dereference it.
        /// </summary>
        protected CardTrainingPanelOrgParams p;
        #endregion

        #region IViewOrganizer
        public void Populate(IViewOrganizerParameter parameters)
        {
            p = (CardTrainingPanelOrgParams)parameters;
            Populate ();
        }
        #endregion

        /// <summary>
        /// Rebuilds the panel from the player's current inventory, dropping any unsaved
        /// assignments; OnResetButton reuses it for that reason.
        /// </summary>
        protected void Populate()
        {
            cardStateInfo = p.playerService.GetCardStateInfo(p.cardID);
            Sprite cardIconImageSprite = p.assetsMgtService.GetIcon (p.cardID);
            if (cardIconImageSprite != null) 
            {
                collectionImage.sprite = cardIconImageSprite;
            }

            // Destroy is deferred to the end of the frame, so childCount does not shrink during
            // these loops and every child, fillers included, gets destroyed.
            for (int i = 0; i < contentParent.transform.childCount; i++)
            {
                Destroy (contentParent.transform.GetChild (i).gameObject);
            }

            for (int i = 0; i < assignedItemsContentParent.transform.childCount; i++) 
            {
                Destroy (assignedItemsContentParent.transform.GetChild(i).gameObject);
            }
            // bufferObjects is cleared here because its objects were already destroyed above;
            // UpdateBuffer would otherwise destroy them again.
            unassignedTrainingItems.Clear ();
            assignedTrainingItems.Clear();
            bufferObjects.Clear ();

            // Tiers are added from highest to lowest and each new item becomes the first sibling,
            // so the grid ends up ordered from tier 0 upward.
            for (int i = p.cardRulesService.GetMaxTrainingItemTiers () - 1; i >= 0; --i) 
            {
                int amount = p.playerService.GetNumTrainingItemsForTier (i);
                if (amount > 0) 
                {
                    AddUnassigedItemToGrid (i, amount);
                }
            }

            // Fillers are added after the real items, so they follow them in the grid.
            UpdateBuffer ();

            UpdateCharacterStats (false);
            assignAllButton.interactable = true;
        }

        /// <summary>
        /// Projects the result of training: base XP plus the XP of every assigned stack, clamped to
        /// the XP of the maximum level, then converted to a level. With animation the XP bar tweens
        /// to the new values; without it, it is set directly.
        /// </summary>
        public void UpdateCharacterStats(bool shouldAnimateValues)
        {
            if (cardStateInfo == null) 
            {
                return;
            }
            int maxCharLevel = p.playerService.GetMaxCharacterLevel ();
            int xp = cardStateInfo.xp;
            foreach (TrainingItemOrg assignedTI in assignedTrainingItems) 
            {
                xp += p.cardRulesService.GetXpForTrainingItemAtTier (assignedTI.tierIndex) * assignedTI.amount;
            }
            // Example: base 100 XP, two tier items of 50 XP assigned gives 200; if the maximum
            // level needs 180 XP, xp becomes 180.
            xp = Mathf.Clamp (xp, 0, p.cardRulesService.GetXPForLevel (maxCharLevel));
            int level = p.cardRulesService.GetLevelForXP (xp);
            level = Mathf.Clamp (level, 0, maxCharLevel);

            // Once the projected level reaches the maximum, every cell in the owned grid, fillers
            // included, becomes non-interactive so no more items can be assigned.
            for (int i = 0; i < contentParent.transform.childCount; i++)
            {
                contentParent.transform.GetChild (i).gameObject.GetComponent<Button> ().interactable = 
                    level < p.playerService.GetMaxCharacterLevel();
            }

            // Create copy of current character's state
            CardStateInfo updatedCardState = cardStateInfo.Clone();

            if(shouldAnimateValues)
            {
                animatedXPBarOrg.AnimateValues(level, xp, updatedCardState);
            }
            else
            {
                animatedXPBarOrg.PopulateValues(level, maxCharLevel, xp, updatedCardState, p.cardRulesService);   
            }
               
            if(currencyGroup != null && assignedTrainingItems.Count > 0)
            {
                currencyGroup.gameObject.SetActive(true);
            }
            else if(currencyGroup != null)
            {
                // The group is hidden while no items are assigned.
                currencyGroup.gameObject.SetActive(false);
            }

            // Gold is charged only for the XP actually gained after clamping; with the example
            // above, xpToAdd is 80.
            int xpToAdd = xp - cardStateInfo.xp;
            goldCost = p.cardRulesService.GetGoldCostToTrain(xpToAdd);
            costLabel.text = goldCost.ToString("N0");

            // A zero cost disables training; the label then switches to the max-level text only
            // when the projected level is already at the maximum.
            if(goldCost > 0)
            {
                trainButtonLabel.text = LocalizationManager.GetInstance().GetString("kLang_TrainingView.TrainButton");
                trainButton.interactable = true;
            }
            else
            {
                trainButton.interactable = false;

                if (level < p.playerService.GetMaxCharacterLevel())
                {
                    trainButtonLabel.text = LocalizationManager.GetInstance().GetString("kLang_TrainingView.TrainButton");
                }
                else
                {
                    trainButtonLabel.text = LocalizationManager.GetInstance().GetString("kLang_TrainingView.MaxTrainButton");
                }
            }
                
            CardDefinitionInfo cdi = p.cardDefinitionService.GetCardDefinition(cardStateInfo.cardDefinitionID);
            if (cdi != null)
            {
                cardNameLabel.text = LocalizationManager.GetInstance().GetString(cdi.GetLocKeyForName());
            }
        }

        /// <summary>
        /// Filler cell: parented to the given grid, reset to unit scale after reparenting, and
        /// registered for UpdateBuffer to remove later.
        /// </summary>
        public void AddEmptyItemToGrid(GameObject container)
        {
            TrainingItemOrg newTrainingItemGO = Instantiate (trainingItemPrefab);
            newTrainingItemGO.transform.SetParent (container.transform);
            newTrainingItemGO.transform.localScale = Vector3.one;           
            newTrainingItemGO.PopulateEmpty ();

            bufferObjects.Add (newTrainingItemGO.gameObject);
        }

        /// <summary>
        /// Creates a view for an owned stack at the front of the owned grid; clicking it moves one
        /// unit to the assigned grid.
        /// </summary>
        public void AddUnassigedItemToGrid(int tierIndex, int amount)
        {
            TrainingItemOrg newTrainingItemGO = Instantiate (trainingItemPrefab);
            newTrainingItemGO.transform.SetParent (contentParent.transform);
            newTrainingItemGO.transform.localScale = Vector3.one;     
            newTrainingItemGO.transform.SetAsFirstSibling ();

            newTrainingItemGO.Populate (p.playerService, tierIndex, amount);

            // The lambda captures this specific view, so each click acts on the stack that was
            // clicked.
            newTrainingItemGO.button.onClick.AddListener(() => 
                {
                    if(!p.ftueManagerService.IsInMandatoryFlowPhase())
                    {
                        AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
                        OnUnassignedItemSelected(newTrainingItemGO);
                    }
                });
            unassignedTrainingItems.Add(newTrainingItemGO);
        }

        /// <summary>
        /// Same as AddUnassigedItemToGrid but for the assigned grid; clicking moves the whole stack
        /// back.
        /// </summary>
        public void AddAssigedItemToGrid(int tierIndex, int amount)
        {
            TrainingItemOrg newTrainingItemGO = Instantiate (trainingItemPrefab);
            newTrainingItemGO.transform.SetParent (assignedItemsContentParent.transform);
            newTrainingItemGO.transform.localScale = Vector3.one;     
            newTrainingItemGO.transform.SetAsFirstSibling ();

            newTrainingItemGO.Populate (p.playerService, tierIndex, amount);

            newTrainingItemGO.button.onClick.AddListener(() =>
                {
                    if(!p.ftueManagerService.IsInMandatoryFlowPhase())
                    {
                        AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
                        OnAssignedItemSelected(newTrainingItemGO);
                    }
                });
            assignedTrainingItems.Add(newTrainingItemGO);
        }

        public void OnStatsButton()
        {
        }

        /// <summary>
        /// Greedily assigns items from the highest tier down without passing the maximum-level XP
        /// more than the final pick allows. In the mandatory tutorial phase it proceeds only when
        /// the auto-assign button is the highlighted element.
        /// </summary>
        public void OnAssignAllButton()
        {
            //Sort the training items from highest tier to lowest, only include the amount your qualified to use
            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
            if(p.ftueManagerService.IsInMandatoryFlowPhase())
            {
                FtueSequenceStepHighlight.HighlightElements currentHighlightedElement = p.ftueManagerService.GetHighlightedElement();
                if(currentHighlightedElement != FtueSequenceStepHighlight.HighlightElements.TrainView_AutoAssignButton)
                {
                    return;
                }
                else
                {
                    p.ftueManagerService.HandleHighlightedElementTriggered(FtueSequenceStepHighlight.HighlightElements.TrainView_AutoAssignButton);
                }
            }

            // Disabled before the empty check, so it stays off until OnAssignedItemSelected or
            // Populate turns it back on.
            assignAllButton.interactable = false;

            if(unassignedTrainingItems.Count <= 0)
            {
                return;
            }

            // Descending by tier, so each pass tries the most valuable item first.
            unassignedTrainingItems.Sort(delegate(TrainingItemOrg x, TrainingItemOrg y)
            {
                return y.tierIndex.CompareTo(x.tierIndex);
            });

            bool breakLoop = false;
            // Each pass recomputes XP and assigns at most one unit, then restarts; the loop ends
            // when a pass assigns nothing or the owned list empties.
            while(unassignedTrainingItems.Count > 0 && breakLoop == false)
            {
                //Determine how many xp they have left
                int xp = cardStateInfo.xp;
                foreach (TrainingItemOrg assignedTI in assignedTrainingItems) 
                {
                    xp += p.cardRulesService.GetXpForTrainingItemAtTier (assignedTI.tierIndex) * assignedTI.amount;
                }
                // Despite its name, this holds the XP needed for the maximum level, and every
                // comparison below uses it as an XP threshold.
                int maxCharLevel = p.cardRulesService.GetXPForLevel(p.playerService.GetMaxCharacterLevel());
                xp = Mathf.Clamp (xp, 0, maxCharLevel);

                bool hasAssigned = false;

                for (int i = 0; i < unassignedTrainingItems.Count; i++)
                {
                    TrainingItemOrg currentItem = unassignedTrainingItems[i];
                    int xpForItem = p.cardRulesService.GetXpForTrainingItemAtTier(currentItem.tierIndex);

                    //Check if these can add this one item to not go over the max level, if so assign it and start over
                    if(xp + xpForItem < maxCharLevel)
                    {
                        // Assigning one unit can destroy and remove the view from the list, which
                        // is why the scan breaks immediately instead of continuing with a shifted
                        // index.
                        OnUnassignedItemSelected(currentItem, false);
                        hasAssigned = true;
                        break;
                    }
                    else //Check if these can add the rest of the items and not go over the max level, if so assign it and start over
                    {
                        //Determine xp from the rest of the items
                        int remainingItemXp = 0;
                        // Sums the full stacks after the current item; for the last item this is
                        // zero, so it is assigned whenever XP is still below the threshold.
                        // Example: threshold 1000, 950 XP, last item worth 50: 1000 is not below
                        // 1000, but 950 plus 0 is, so it is assigned and XP reaches 1000.
                        for(int j = i + 1; j < unassignedTrainingItems.Count; j++)
                        {
                            TrainingItemOrg item = unassignedTrainingItems[j];
                            remainingItemXp += p.cardRulesService.GetXpForTrainingItemAtTier(item.tierIndex) * item.amount;
                        }

                        if(xp + remainingItemXp < maxCharLevel)
                        {
                            OnUnassignedItemSelected(currentItem, false);
                            hasAssigned = true;
                            break;
                        }
                    }
                }

                //Could not find any items to assign from the flow above, we are done
                if(hasAssigned == false)
                {
                    // Also reached when items remain but none fit, leaving them unassigned.
                    breakLoop = true;
                }

            }

            // Items were moved with buffer set to false, so fillers are rebuilt once here instead
            // of after each unit.
            UpdateBuffer ();
            p.ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.TrainViewAutoAssignButtonUsed);
        }

        /// <summary>
        /// Trains with the assigned items when the player can pay; in the mandatory tutorial phase
        /// only the highlighted train button works.
        /// </summary>
        public void OnTrainButton()
        {
            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
            if(p.ftueManagerService.IsInMandatoryFlowPhase())
            {
                FtueSequenceStepHighlight.HighlightElements currentHighlightedElement = p.ftueManagerService.GetHighlightedElement();
                if(currentHighlightedElement != FtueSequenceStepHighlight.HighlightElements.TrainView_TrainButton)
                {
                    return;
                }
                else
                {
                    p.ftueManagerService.HandleHighlightedElementTriggered(FtueSequenceStepHighlight.HighlightElements.TrainView_TrainButton);
                }
            }
                 
            // The cost compared here is the one from the last UpdateCharacterStats call.
            if(p.playerService.GetGold() >= goldCost)
            {
                p.OnUseTrainingItems(assignedTrainingItems, goldCost);
                for (int i = 0; i < assignedItemsContentParent.transform.childCount; i++)
                {
                    Destroy (assignedItemsContentParent.transform.GetChild (i).gameObject);
                }
                assignedTrainingItems.Clear();
                UpdateBuffer();
            }
            else
            {
				Panel1ChoiceInfo popupInfo = new Panel1ChoiceInfo();
				popupInfo.titleText = "Missing Resource";
				popupInfo.descriptionText = "You don't have enough gold.";
				popupInfo.confirmButtonText = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");

				p.showPopup1Signal.Dispatch(popupInfo);
            }
        }

        public void OnResetButton()
        {
            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
            if(p.ftueManagerService.IsInMandatoryFlowPhase())
            {
                return;
            }
            
            Debug.Log("OnResetButton +++/---");
            // Rebuilding from player data puts every assigned item back in the owned grid.
            Populate();
        }

        /// <summary>
        /// Moves one unit of the clicked owned stack into the assigned grid, merging with an
        /// existing stack of the same tier or creating one. The emptied owned view is destroyed,
        /// and stats are refreshed with animation. Callers that move many units pass buffer as
        /// false and rebuild fillers once afterwards.
        /// </summary>
        public void OnUnassignedItemSelected(TrainingItemOrg tio, bool buffer = true)
        {
            Debug.Log("Unassigning " + tio.tierIndex);
            int tierIndex = tio.tierIndex;
            tio.Populate (p.playerService, tierIndex, tio.amount - 1);
            if (tio.amount <= 0) 
            {
                unassignedTrainingItems.Remove (tio);
                Destroy (tio.gameObject);
            }
            bool hasAssigned = false;
            foreach (TrainingItemOrg assigned in assignedTrainingItems) 
            {
                if (assigned.tierIndex == tierIndex) 
                {
                    assigned.Populate (p.playerService, tierIndex, assigned.amount + 1);
                    hasAssigned = true;
                }
            }
            if(!hasAssigned)
            {
                AddAssigedItemToGrid (tierIndex, 1);
            }
            if (buffer) 
            {
                UpdateBuffer ();
            }
            UpdateCharacterStats (true);
        }

        /// <summary>
        /// Returns the whole assigned stack to the owned grid, merging by tier, and re-enables
        /// auto-assign since there are items to assign again.
        /// </summary>
        public void OnAssignedItemSelected(TrainingItemOrg tio, bool buffer = true)
        {
            int tierIndex = tio.tierIndex;
            int amount = tio.amount;
            assignedTrainingItems.Remove (tio);
            Destroy (tio.gameObject);
            bool hasUnassigned = false;
            foreach (TrainingItemOrg unassigned in unassignedTrainingItems) 
            {
                if( unassigned.tierIndex == tierIndex) 
                {
                    unassigned.Populate (p.playerService, tierIndex, unassigned.amount + amount);
                    hasUnassigned = true;
                }
            }
            if(!hasUnassigned)
            {
                AddUnassigedItemToGrid (tierIndex, amount);
            }
            if (buffer) 
            {
                UpdateBuffer ();
            }
            UpdateCharacterStats (true);
            assignAllButton.interactable = true;
        }

        /// <summary>
        /// The filler list is copied and cleared before destroying so the list is empty while
        /// AddEmptyItemToGrid refills it. Each grid gets MAX_EMPTY_ITEMS minus its item count
        /// fillers, e.g. 3 assigned stacks give 5 fillers; eight or more give none.
        /// </summary>
        protected void UpdateBuffer()
        {
            List<GameObject> objsToDestroy = new List<GameObject> (bufferObjects);
            bufferObjects.Clear ();                   
            objsToDestroy.ForEach (delegate(GameObject go) 
                {
                    Destroy (go);
                });
            objsToDestroy.Clear ();
            for (int i = 0; i < MAX_EMPTY_ITEMS - assignedTrainingItems.Count; i++)
            {
                AddEmptyItemToGrid (assignedItemsContentParent);
            }
            for (int i = 0; i < MAX_EMPTY_ITEMS - unassignedTrainingItems.Count; i++)
            {
                AddEmptyItemToGrid (contentParent);
            }
        }
    }
}
