/*
 * Builds a rewards popup by filling a content container with one item view per reward, then waits
 * for the OK button to close it. Show clears the old items, adds a generic reward item for each
 * entry in the min/max amount map, and adds either a card carousel item or a generic reward item
 * for each entry in the rewards list. Every item routes clicks to OnItemSelected, which dispatches
 * a signal carrying the clicked item name to open a details popup. Show stores the caller's close
 * callback, and OnOkButton hides the popup before invoking that callback and playing a click
 * sound.
 */
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.mediation.impl;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using UnityEngine.EventSystems;

namespace jalvabex.prirovex.monocle
{
	public class MissionRewardsPopupView : View
	{
        [SerializeField]
        private TextMeshProUGUI rewardLabel;

        [SerializeField]
        private TextMeshProUGUI buttonText;

        [SerializeField]
        private Transform contentParent;

		[SerializeField]
		private CharacterCarouselItem characterCarouselItemPrefab;

		[SerializeField]
        private SimulateRewardsItemOrg rewardsItemPrefab;

        [Inject]
        public MonocleAssetsManagementService assetsMgtService { get; set; }

        [Inject]
        public PlayerService playerService { get; set; }

	    [Inject]
	    public FtueManagerService ftueManagerService { get; set; }

        [Inject]
        public ShowInventoryItemDetailsPopupViewSignal<ShowInventoryItemDetailsParams> showInventoryItemDetailsPopupViewSignal { get; set; }

		[Inject]
		public CardDefinitionService cardDefinitionService { get; set; }

		[Inject]
		public CardRulesService cardRulesService { get; set; }

		[Inject]
		public EquipmentRulesService equipmentRulesService { get; set; }

		/// <summary>
		/// Set by each Show call and read by OnOkButton, so it always holds the callback from the
		/// most recent Show.
		/// </summary>
		private Action onCloseCallback;

        protected override void Awake()
        {
            base.Awake();
        }

        private void Update()
        {

        }

        public virtual void Init()
        {

        }

	    public void Show(MissionRewardsPopupViewParams popupParams)
	    {
            // Unity's Destroy is deferred to the end of the frame, so the children stay in place
            // while this loop walks them by index, and the items added below in the same call are
            // not touched.
            for (int i = 0; i < contentParent.childCount; i++)
            {
                Destroy(contentParent.GetChild(i).gameObject);
            }

            gameObject.SetActive(true);

            if(popupParams.itemsAmountsList != null)
            {
                foreach(KeyValuePair<string,MinMaxAmounts> itemAmounts in popupParams.itemsAmountsList)
                {
                    RewardsItemOrgParams itemParamsSoft = new RewardsItemOrgParams();

                    itemParamsSoft.assetsMgtService = assetsMgtService;
                    itemParamsSoft.cardDefinitionService = cardDefinitionService;
                    itemParamsSoft.itemName = itemAmounts.Key;

                    // When the two bounds differ, the quantity is shown as a text range instead of
                    // a number. For example, min 5 and max 10 give the two formatted values joined
                    // by a hyphen. When the bounds are equal, the single numeric quantity is used.
                    if(itemAmounts.Value.minAmount != itemAmounts.Value.maxAmount)
                    {
                        itemParamsSoft.itemQuantityString = MonocleGameConstants.FormatLargeNumberWithUnits(itemAmounts.Value.minAmount) + "-" + MonocleGameConstants.FormatLargeNumberWithUnits(itemAmounts.Value.maxAmount);
                    }
                    else
                    {
                        itemParamsSoft.itemQuantity = itemAmounts.Value.minAmount;
                    }

                    itemParamsSoft.playerService = playerService;
                    itemParamsSoft.buttonCallback = OnItemSelected;

                    itemParamsSoft.showFindPanel = false;

                    var itemSoftView = Instantiate(rewardsItemPrefab, contentParent);
                    itemSoftView.Populate(itemParamsSoft);
                }
            }

            if(popupParams.rewardsList != null)
            {
                for(int i = 0; i < popupParams.rewardsList.Count; i++)
                {
					// Card and shard rewards are shown as character carousel items built from the
					// card definition. All other rewards use the generic reward item.
					if (MonocleGameConstants.ItemIsCard(popupParams.rewardsList[i].itemName) || MonocleGameConstants.ItemIsShard(popupParams.rewardsList[i].itemName))
					{
						// The segment after the first colon of the item name is taken as the card
						// id.
						string[] cardIdsSplit = popupParams.rewardsList[i].itemName.Split(':');

                        string card_id = cardIdsSplit[1];

						CardDefinitionInfo cardInfo = cardDefinitionService.GetCardDefinition(card_id);

						var characterCarousel = Instantiate(characterCarouselItemPrefab, contentParent);
						characterCarousel.SetCardStateInfo(assetsMgtService, cardRulesService, equipmentRulesService, cardInfo, null, 0, true, true, false);
						characterCarousel.SetDetailText(popupParams.rewardsList[i].itemQuantity.ToString());

						// The name is copied into a local so that each listener captures its own
						// value. A lambda reading rewardsList[i] would instead see i at its final
						// value when clicked.
						string itemName = popupParams.rewardsList[i].itemName;
						characterCarousel.button.onClick.AddListener(() => { OnItemSelected(itemName); });

					}
                    else
                    {
						RewardsItemOrgParams reward = new RewardsItemOrgParams();

						reward.assetsMgtService = assetsMgtService;
						reward.cardDefinitionService = cardDefinitionService;
						reward.itemName = popupParams.rewardsList[i].itemName;
						reward.itemQuantity = popupParams.rewardsList[i].itemQuantity;
						reward.playerService = playerService;
						reward.buttonCallback = OnItemSelected;

						reward.showFindPanel = false;

						var rewardView = Instantiate(rewardsItemPrefab, contentParent);
						rewardView.Populate(reward);
					}
                }

            }

            rewardLabel.text = LocalizationManager.GetInstance().GetString("kLang_RewardsPopup.Rewards");
            buttonText.text = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");

            onCloseCallback = popupParams.closeCallback;
                
	    }

        public void OnItemSelected(string itemName)
        {
			ShowInventoryItemDetailsParams showInventoryItemDetailsParams = new ShowInventoryItemDetailsParams();
			showInventoryItemDetailsParams.itemId = itemName;

			showInventoryItemDetailsPopupViewSignal.Dispatch(showInventoryItemDetailsParams);
		}

	    public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void OnOkButton()
	    {
	        Hide();

	        // The popup is hidden before the callback runs. The callback is skipped when the last
	        // Show received no close callback.
	        if (onCloseCallback != null)
	            onCloseCallback();

	        AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
	    }
	}

}
