/*
 * Fills in and reveals a reward item tooltip. ShowTooltip activates the object and writes the
 * icon, quantity, header, content and description in one call. HideTooltip only deactivates it, so
 * the old values stay until the next show.
 */
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
    public class BattleRewardsItemTooltipOrg : MonoBehaviour
    {
        [Header( "Tooltip" )]
        [SerializeField]
        public Text itemHeader;
        [SerializeField]
        public Image itemImage;
        [SerializeField]
        public Text itemQtyText;
        [SerializeField]
        public Text itemContent;
        [SerializeField]
        public Text itemDescription;

        public void ShowTooltip(Sprite icon, string qty, string header, string content, string description)
        {
            gameObject.SetActive(true);
            itemImage.sprite = icon;
            itemQtyText.text = qty;
            itemHeader.text = header;
            itemContent.text = content;
            itemDescription.text = description;
        }

        public void HideTooltip()
        {
            gameObject.SetActive(false);
        }
    }
}
