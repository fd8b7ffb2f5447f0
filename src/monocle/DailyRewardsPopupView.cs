/*
 * Builds and drives a popup that lists the current month's daily rewards and shows details of one
 * selected reward. Show clears old entries, creates one item per reward from the rules service,
 * marks items before the player's claimed count as claimed, picks today's item and fills the
 * details panel. PopulateItemDetails sets the name, description and icon or card view, moves the
 * highlight, and sets the claim button and a "claim in N days" label. Item clicks go through
 * OnItemSelected, which acts only when browsing is allowed. Claiming dispatches a signal whose
 * callback hides the popup, and centering waits for Update through the centerItem flag.
 */
using System.Collections.Generic;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using jalvabex.prirovex.sharedcomponents.core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace jalvabex.prirovex.monocle
{
    public class DailyRewardsPopupView : strange.extensions.mediation.impl.View
    {
        [Inject]
        public CardDefinitionService cardDefinitionService { get; set; }

        [Inject]
        public PlayerService playerService { get; set; }

        [Inject]
        public FtueManagerService ftueManagerService { get; set; }

        [Inject]
        public CardRulesService cardRulesService { get; set; }

        [Inject]
        public EquipmentRulesService equipmentRulesService { get; set; }

        [Inject]
        public DailyRewardsRulesService dailyRewardsRulesService { get; set; }

        [Inject]
        public ClaimDailyRewardSignal<ClaimDailyRewardParams> claimDailyRewardSignal { get; set; }

        [Inject]
        public TimeService timeService { get; set; }

        [Inject]
        public MonocleAssetsManagementService assetsMgtService { get; set; }

        [SerializeField]
        private Button claimButton;

        [SerializeField]
        private TMP_Text claimButtonLabel;

        [SerializeField]
        private TMP_Text cantClaimLabel;

        [SerializeField]
        private Button closeButton;

        [SerializeField]
        private Transform rewardsGridParent;

        [SerializeField]
        private ScrollRect rewardsScrollRect;
        [SerializeField]
        private RectTransform rewardsScrollRectTransform;
        [SerializeField]
        private RectTransform contentRectTransform;

        [SerializeField]
        private DailyRewardsItemOrg dailyRewardsItemPrefab;

        [SerializeField]
        private TMP_Text itemNameLabel;

        [SerializeField]
        private TMP_Text itemDescLabel;

        [SerializeField]
        private Image itemImage;

        [SerializeField]
        private CharacterCarouselItem characterCarouselItem;

        /// <summary>
        /// Kept in the same order as the month's rewards, so an item's index here is its day index
        /// and is compared against the claimed count.
        /// </summary>
        protected List<DailyRewardsItemOrg> dailyRewardsItemsList = new List<DailyRewardsItemOrg>();

        /// <summary>
        /// Set in Show: the last claimed item when nothing is pending, otherwise the next unclaimed
        /// one.
        /// </summary>
        protected DailyRewardsItemOrg todaysItem;

        protected DailyRewardsItemOrg selectedItem;

        /// <summary>
        /// Raised at the end of Show and consumed by Update on a later frame, so centering runs
        /// once for each time the flag is set.
        /// </summary>
        public bool centerItem;

        /// <summary>
        /// False while a reward is pending, which keeps the player on today's item until it is
        /// claimed.
        /// </summary>
        protected bool canSelectOtherItems = true;

        protected override void Awake()
        {
            base.Awake();
        }

        void Update()
        {
            // The flag is cleared before centering so it runs only once, and it relies on
            // selectedItem having been set by PopulateItemDetails before the flag was raised.
            if(centerItem)
            {
                centerItem = false;
                CenterToItem(selectedItem.GetComponent<RectTransform>());
            }
        }

        public virtual void Init()
        {
            
        }

        public void Show()
        {
            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_OpenTab);
            this.gameObject.SetActive(true);

            //Clean up any daily rewards item org first
            for (int i = 0; i < rewardsGridParent.childCount; i++)
            {
                // Destroy takes effect at the end of the frame, so childCount does not shrink
                // during this loop and every old child is visited.
                Destroy(rewardsGridParent.GetChild(i).gameObject);
            }
            dailyRewardsItemsList.Clear();

            // Count of rewards already taken from the start of the month's list; item i counts as
            // claimed when i is below it, so with 3 claimed, items 0 to 2 are claimed.
            int dailyRewardsClaimed = playerService.GetNumberOfDailyRewardsClaimed();
            List<LootTableInfo> theRewards = dailyRewardsRulesService.GetRewardsForMonth(timeService.s.time.Month);
            for (int i = 0; i < theRewards.Count; i++)
            {
                LootTableInfo theReward = theRewards[i];
                DailyRewardsItemOrg dailyRewardsItemOrg = GameObject.Instantiate(dailyRewardsItemPrefab, rewardsGridParent);
                dailyRewardsItemOrg.transform.localScale = Vector3.one; //Since the instantiate is messing up the scale when parented to Content of Scroll View
                DailyRewardsItemOrgParams param = new DailyRewardsItemOrgParams();
                param.parentDailyRewardsPopupView = this;
                // Only the first entry of the first entry group is shown for each reward.
                List<LootTableEntryInfo> lootItems = theReward.entries[0];
                param.itemName = lootItems[0].itemName;
                param.itemQuantity = lootItems[0].itemQuantity;
                param.hasBeenClaimed = i < dailyRewardsClaimed;
                param.buttonCallback = this.OnItemSelected;
                dailyRewardsItemOrg.Populate(param);
                dailyRewardsItemsList.Add(dailyRewardsItemOrg);
            }

            // With 3 claimed and none pending, today's item is index 2, the close button shows,
            // browsing is allowed and claiming is hidden. With one pending it is index 3, close is
            // hidden and browsing is blocked. The first case relies on at least one claim, since
            // it indexes the count minus one.
            if(!playerService.HasDailyRewardToClaim())
            {
                this.todaysItem = dailyRewardsItemsList[dailyRewardsClaimed - 1];
                this.closeButton.gameObject.SetActive(true);
                this.canSelectOtherItems = true;
                this.claimButton.gameObject.SetActive(false);
            }
            else
            {
                this.todaysItem = dailyRewardsItemsList[dailyRewardsClaimed];
                this.closeButton.gameObject.SetActive(false);
                this.canSelectOtherItems = false;
                this.claimButton.gameObject.SetActive(true);
            }

            PopulateItemDetails(this.todaysItem);
            this.centerItem = true;
        }
        public void CenterToItem(RectTransform obj)
        {
            // A vertical normalized position of 1 is the top of a ScrollRect; the given item's
            // transform does not change this.
            rewardsScrollRect.verticalNormalizedPosition = 1.0f;
        }
        public void PopulateItemDetails(DailyRewardsItemOrg itemOrg)
        {
            this.selectedItem = itemOrg;
            string itemName = itemOrg.GetCurrentItemName();

            MonocleAssetInfo monocleAssetInfo;
            // The asset info comes back through the out parameter; a null icon leaves the previous
            // sprite on the image.
            Sprite icon = assetsMgtService.GetIcon(itemName, out monocleAssetInfo);

            if (icon != null)
            {
                this.itemImage.sprite = icon;
            }

            // Cards and shards both show the carousel view in place of the image and take their
            // text from the card definition. They differ only in the id parsing helper and in the
            // seventh argument, false for cards and true for shards.
            if (monocleAssetInfo.isCard)
            {
                string cardId = MonocleGameConstants.GetCardIdFromCardItemName(itemName);
                CardDefinitionInfo cardDef = cardDefinitionService.GetCardDefinition(cardId);
                itemNameLabel.text = LocalizationManager.GetInstance().GetString(cardDef.GetLocKeyForName());
                itemDescLabel.text = LocalizationManager.GetInstance().GetString(cardDef.GetLocKeyForShortDescription());
                characterCarouselItem.gameObject.SetActive(true);
                this.itemImage.gameObject.SetActive(false);
                characterCarouselItem.SetCardStateInfo(assetsMgtService, cardRulesService, equipmentRulesService, cardDef, null, 0, false, true, false);
            }
            else if (monocleAssetInfo.isShard)
            {
                string cardId = MonocleGameConstants.GetCardIdFromShardItemName(itemName);
                CardDefinitionInfo cardDef = cardDefinitionService.GetCardDefinition(cardId);
                itemNameLabel.text = LocalizationManager.GetInstance().GetString(cardDef.GetLocKeyForName());
                itemDescLabel.text = LocalizationManager.GetInstance().GetString(cardDef.GetLocKeyForShortDescription());
                characterCarouselItem.gameObject.SetActive(true);
                this.itemImage.gameObject.SetActive(false);
                characterCarouselItem.SetCardStateInfo(assetsMgtService, cardRulesService, equipmentRulesService, cardDef, null, 0, true, true, false);
            }
            else
            {
                // Other items build their localization keys from the item name.
                itemNameLabel.text = LocalizationManager.GetInstance().GetString("kLang_InventoryItem." + itemName);
                itemDescLabel.text = LocalizationManager.GetInstance().GetString("kLang_InventoryItem_Desc." + itemName);
                characterCarouselItem.gameObject.SetActive(false);
                this.itemImage.gameObject.SetActive(true);
            }

            // All highlights are cleared first so that only the selected item ends up highlighted.
            foreach (DailyRewardsItemOrg tempItemOrg in this.dailyRewardsItemsList)
            {
                tempItemOrg.SetIsHighlight(false);
            }
            itemOrg.SetIsHighlight(true);

            int dailyRewardsClaimed = playerService.GetNumberOfDailyRewardsClaimed();
            bool claimed = false;
            // Today's item is claimed exactly when nothing is pending, because it is then the last
            // claimed item; other items are claimed when their index is below the claimed count.
            if (this.todaysItem == itemOrg)
            {
                if (playerService.HasDailyRewardToClaim())
                {
                    claimed = false;
                }
                else
                {
                    claimed = true;
                }
            }
            else
            {
                claimed = this.dailyRewardsItemsList.IndexOf(itemOrg) < dailyRewardsClaimed;
            }

            if (claimed)
            {
                this.claimButton.interactable = false;
                this.claimButtonLabel.text = LocalizationManager.GetInstance().GetString("kLang_DailyRewards.Claimed");
                this.cantClaimLabel.text = string.Empty;
            }
            else
            {
                this.claimButtonLabel.text = LocalizationManager.GetInstance().GetString("kLang_DailyRewards.Claim");
                if (this.todaysItem == itemOrg)
                {
                    this.claimButton.interactable = true;
                    this.cantClaimLabel.text = string.Empty;
                }
                else
                {
                    this.claimButton.interactable = false;
                    int index = this.dailyRewardsItemsList.IndexOf(itemOrg);
                    // With 3 claimed and one pending, index 5 gives 5 - 3 = 2 days. With none
                    // pending, index 3 only becomes claimable tomorrow, so index 5 gives 2 + 1 = 3
                    // days.
                    if (index >= dailyRewardsClaimed)
                    {
                        int numDays = index - dailyRewardsClaimed;
                        if (!playerService.HasDailyRewardToClaim())
                        {
                            numDays++;
                        }

                        this.cantClaimLabel.text = LocalizationManager.GetInstance().GetString("kLang_DailyRewards.ClaimInDays", new List<string>() { numDays.ToString() });
                    }
                }
            }
        }

        public void Hide()
        {
            this.gameObject.SetActive(false);
        }

        public void OnItemSelected(DailyRewardsItemOrg itemOrg)
        {
            // Every item was given this method as its button callback in Show, so this check gates
            // all clicks on items.
            if (this.canSelectOtherItems)
            {
                AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Select);
                PopulateItemDetails(itemOrg);
            }
        }

        public void OnCloseButton()
        {
            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Dismiss);
            this.Hide();
        }

        public void OnClaimButton()
        {
            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Quest_Claim);
            // The button is hidden at once so it cannot be pressed again while the claim is
            // handled; the Hide callback closes the popup afterwards.
            this.claimButton.gameObject.SetActive(false);
            ClaimDailyRewardParams param = new ClaimDailyRewardParams();
            param.callback = this.Hide;
            claimDailyRewardSignal.Dispatch(param);
        }
    }
}
