/*
 * Keeps a row of character carousel items in sync with a filtered list of card IDs. Populate keeps
 * one item per card ID across calls and creates and wires an item only the first time its ID
 * appears. It hides items for cards no longer listed, orders the visible ones to match the list,
 * and can top the row up with empty buffer items. A click marks the clicked item alone as selected
 * and forwards its card ID to the callback in the params.
 */
namespace jalvabex.prirovex.monocle
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;
	using strange.extensions.injector.api;
	using jalvabex.prirovex.sharedcomponents.audiomanager;
	using jalvabex.prirovex.sharedcomponents.core;
	using UnityEngine.UI;

	public class CharcterScrollPanelOrg : MonoBehaviour
	{
		[SerializeField]
		private CharacterCarouselItem characterCarouselItemPrefab;

		public GameObject contentParent;

		protected CharcterScrollPanelOrgParams p;
		private bool initialized;

		/// <summary>
		/// One item per card definition ID for the panel's lifetime; an item is hidden rather than
		/// destroyed when its card leaves the list.
		/// </summary>
		private Dictionary<string, CharacterCarouselItem> createdCollectionItems = new Dictionary<string, CharacterCarouselItem>();
		/// <summary>
		/// Items shown by the latest Populate, in list order; selection, CountAvailableLegends and
		/// GetCollectionItems use only these.
		/// </summary>
		private List<CharacterCarouselItem> items = new List<CharacterCarouselItem>();
		/// <summary>
		/// Target row length when buffer images are on: empty items fill the row up to this count.
		/// </summary>
		private int EMPTY_ITEMS_BUFFER_SIZE = 15;
		private List<CharacterCarouselItem> bufferItems = new List<CharacterCarouselItem>();

		public void Populate(IViewOrganizerParameter parameters)
		{
			p = (CharcterScrollPanelOrgParams)parameters;

			items.Clear();

			// Clearing the authored children happens only on the first Populate; the buffer is
			// built by the first Populate that asks for it.
			if (!initialized)
			{
				// Removes the children authored in the scene. Destroy is deferred to the end of
				// the frame, so childCount stays fixed while the loop runs.
				for (int i = 0; i < contentParent.transform.childCount; i++)
				{
					Destroy(contentParent.transform.GetChild(i).gameObject);
				}

				initialized = true;
			}

			// Buffer items are created once, the first time a Populate asks for buffer images, and
			// stay inactive until the top-up below.
			if(p.useBufferImages && bufferItems.Count == 0) {
				for (int i = 0; i < EMPTY_ITEMS_BUFFER_SIZE; i++) {
					CharacterCarouselItem item = GameObject.Instantiate(characterCarouselItemPrefab, contentParent.transform) as CharacterCarouselItem;
					item.transform.localScale = Vector3.one;
					item.gameObject.SetActive(false);
					item.InitializeEmpty();
					bufferItems.Add(item);
				}
			}

			//turn off all other items
			foreach (KeyValuePair<String, CharacterCarouselItem> kvp in createdCollectionItems)
			{
				kvp.Value.gameObject.SetActive(false);
			}

			for (int i = 0; i < p.filteredCardList.Count; i++)
			{
				string enlistedCardDefinitionId = p.filteredCardList[i];

				CardStateInfo cardStateInfo = p.playerService.GetCardStateInfo(enlistedCardDefinitionId);
				CardDefinitionInfo cardDef = p.cardDefinitionService.GetCardDefinition(enlistedCardDefinitionId);
				int numberOfTrainableUpgrades = 0;
			
				// figure out what will get badged on this card..
				if (p.onlyBadgeForTraining)
				{
					numberOfTrainableUpgrades = p.playerService.CountLevelsTrainableForCard(cardDef.cardDefinitionID);
				}
				else
				{
					numberOfTrainableUpgrades = p.playerService.GetNumUpgradesAvailableForCard(cardDef.cardDefinitionID);
				}

				CharacterCarouselItem collectionItemOrgToUse = null;
				// A known card ID reuses its item and refreshes its state; the click listener
				// attached at creation stays, so it is not added again.
				if (createdCollectionItems.ContainsKey(cardDef.cardDefinitionID))
				{
					collectionItemOrgToUse = createdCollectionItems[cardDef.cardDefinitionID];
					collectionItemOrgToUse.gameObject.SetActive(true);
					collectionItemOrgToUse.SetCardStateInfo(p.assetsMgtService, p.cardRulesService, p.equipmentRulesService, cardDef, cardStateInfo, numberOfTrainableUpgrades, false, false, false);
				}
				else
				{
					// otherwise create it
					collectionItemOrgToUse = GameObject.Instantiate(characterCarouselItemPrefab, contentParent.transform) as CharacterCarouselItem;
					collectionItemOrgToUse.transform.localScale = Vector3.one;

					createdCollectionItems.Add(cardDef.cardDefinitionID, collectionItemOrgToUse);
					collectionItemOrgToUse.SetCardStateInfo(p.assetsMgtService, p.cardRulesService, p.equipmentRulesService, cardDef, cardStateInfo, numberOfTrainableUpgrades, false, false, false);

					// The lambda captures this iteration's item, so each button reports its own
					// card.
					collectionItemOrgToUse.button.onClick.AddListener(() => {
						AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
						OnScrollCharCallback(collectionItemOrgToUse);
					});
				}

				// now apply initial characteristics on the collection item
				if(p.highlightElementCompatibility) {
					collectionItemOrgToUse.PopulateElement(p.targetedElementTag, cardDef, p.assetsMgtService);
				}
				// Moves the item to position i so the on-screen order follows the filtered list,
				// reused items included.
				collectionItemOrgToUse.transform.SetSiblingIndex(i);

				items.Add(collectionItemOrgToUse);
			}

			// Top-up: every buffer item is hidden, then enough are shown to reach the buffer size.
			// For example, 4 cards show 11 buffer items, and 15 or more cards show none.
			if(p.useBufferImages) {
				for (int i = 0; i < EMPTY_ITEMS_BUFFER_SIZE; i++) {
					bufferItems[i].gameObject.SetActive(false);
				}

				if (items.Count < EMPTY_ITEMS_BUFFER_SIZE) {
					int leftOver = EMPTY_ITEMS_BUFFER_SIZE - items.Count;
					for (int i = 0; i < leftOver; i++) {
						bufferItems[i].gameObject.SetActive(true);
					}
				}
			}
		}

		public int CountAvailableLegends() {
			return items.Count;
		}

		/// <summary>
		/// Selects only the item whose card ID matches and deselects all the others.
		/// </summary>
		public void SelectInitialCard(string cardDefitionId) {
			foreach (CharacterCarouselItem item in items) {
				item.SetSelectedState(item.cardDefinitionID.Equals(cardDefitionId));
			}
		}

		/// <summary>
		/// On Scroll Char Callback.
		/// </summary>
		public void OnScrollCharCallback(CharacterCarouselItem carouselItem)
		{
			// Clicks are ignored during the FTUE mandatory flow; otherwise only the clicked item
			// is selected and its ID is passed to the params callback.
			if (p.ftueManagerService.IsInMandatoryFlowPhase()) {
				return;
			}

			foreach (CharacterCarouselItem item in items) {
				item.SetSelectedState(carouselItem == item);
			}
			
			p.onScrollCharCallback(carouselItem.cardDefinitionID);
		}

		public List<CharacterCarouselItem> GetCollectionItems() {
			return items;
		}
	}
}
