/*
 * Fills one effect row with an icon and a line of text, hiding the icon Image when no sprite is
 * given.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
    public class PlayerTooltipEffectOrg : MonoBehaviour
    {
        [SerializeField]
        private Image effectIcon;
        [SerializeField]
        private TMP_Text effectText;

        public void Populate( Sprite icon, string text )
        {
            // A null icon disables the Image but keeps its previous sprite. The text is always
            // written.
            if ( icon == null )
            {
                effectIcon.enabled = false;
            }
            else
            {
                effectIcon.sprite = icon;
                effectIcon.enabled = true;
            }
            effectText.text = text;
        }
    }

}
