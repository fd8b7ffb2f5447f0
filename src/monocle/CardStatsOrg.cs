/*
 * Shows a card's localized name and evolution level on a Unity panel, and hides the panel again
 * when closed.
 */
using UnityEngine;
using jalvabex.prirovex.sharedcomponents.core;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
    public class CardStatsOrg : MonoBehaviour
    {
        public Text nameLabel;
        public CollectionCardStarOrg collectionCardStarOrg;

        /// <summary>
        /// Activates the panel before filling it, so a closed panel reappears; the two public
        /// fields must be set beforehand.
        /// </summary>
        public void Show(CardStateInfo csi, CardDefinitionInfo cdi)
        {
            gameObject.SetActive(true);
            nameLabel.text = LocalizationManager.GetInstance().GetString(cdi.GetLocKeyForName());
            collectionCardStarOrg.SetEvoLevel(csi.evoLevel, false);

        }

        /// <summary>
        /// Only deactivates the object; the label and stars keep their last values until the next
        /// Show overwrites them.
        /// </summary>
        public void OnCloseButton()
        {
            gameObject.SetActive(false);
        }

    }
}
