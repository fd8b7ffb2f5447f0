/*
 * Manages one row of the collection grid, holding a fixed number of card tiles. Initialize stores
 * the parent CollectionView and resets each tile. It also wires each tile's Button so a click
 * sends that tile's card ID to the parent's OnCardButton. SetItemDetails fills a tile in grid mode
 * using the parent's services, and ClearUnusedItems blanks the trailing tiles. Initialize must run
 * before the other methods, since they read parentCollectionView.
 */
namespace jalvabex.prirovex.monocle
{
    using UnityEngine;
    using UnityEngine.UI;

    public class CollectionRowItemOrg : MonoBehaviour
    {
        /// <summary>
        /// Static, so shared by every row; the loops use this count rather than the array length,
        /// so the array needs at least this many entries.
        /// </summary>
        public static int itemCount = 4;

        [SerializeField]
        public CollectionItemOrg[] collectionItemsList;

        private CollectionView parentCollectionView;

        public void Initialize(CollectionView parentView)
        {
            // A mismatch is only logged; the loop below still runs to itemCount and fails on a
            // shorter array.
            if (itemCount != collectionItemsList.Length)
            {
                Debug.LogError("CollectionRowItemOrg size mismatch");
            }

            parentCollectionView = parentView;

            for (int j = 0; j < itemCount; ++j)
            {
                CollectionItemOrg cio = collectionItemsList[j];
                cio.Initialize();
                // Clearing first keeps repeated Initialize calls from stacking duplicate click
                // handlers.
                cio.GetComponent<Button>().onClick.RemoveAllListeners();
                // cio is declared inside the loop, so each delegate captures its own tile.
                cio.GetComponent<Button>().onClick.AddListener(delegate {
                    OnCollectionItemSelected(cio);
                });
            }
        }

        public void SetItemDetails(int itemIndex, CardDefinitionInfo cdi, CardStateInfo csi)
        {
            collectionItemsList[itemIndex].SetCardStateInfo(
                parentCollectionView.assetsMgtService, parentCollectionView.cardRulesService,
                parentCollectionView.playerService, parentCollectionView.equipmentRulesService,
                cdi, csi, COLLECTION_ITEM_MODE.GRID);
        }

        /// <summary>
        /// Example: a row holding 2 cards calls this with 2, resetting tiles 2 and 3.
        /// </summary>
        public void ClearUnusedItems(int startIndex)
        {
            for (int k = startIndex; k < itemCount; ++k)
            {
                collectionItemsList[k].Initialize();
            }
        }

        public void OnCollectionItemSelected(CollectionItemOrg cio)
        {
            Debug.Log("OnCollectionItemSelected:" + cio);
            // A tile reset by Initialize has an empty ID, so clicking it passes an empty string to
            // the parent.
            parentCollectionView.OnCardButton(cio.currentCardDefinitionID);
        }
    }
}
