/*
 * Holds the UI references of an equipment thumbnail (badge text, button, images, badge objects)
 * for other code to set.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
    public class EquipmentThumbnailOrg: MonoBehaviour
    {
        public TMP_Text badgeTxt;
        public Button button;
        public Image thumbImg;
        public Image shardOverlayImage;
        public GameObject firstTimeBadge;
        public Image equipmentNeededBadge;
    }
}
