/*
 * Populate shows one ability: the sprite goes into the image, and the level goes into the text
 * using N0 digit grouping.
 */
namespace jalvabex.prirovex.monocle
{
    using UnityEngine;
    using UnityEngine.UI;

    public class CharacterAbilitiesOrg : MonoBehaviour
    {
        [SerializeField]
        Image abilityImg;

        [SerializeField]
        TMPro.TMP_Text abilityTxt;

        public void Populate(Sprite s, int level)
        {
            abilityImg.sprite = s;
            abilityTxt.text = level.ToString("N0");
        }
    }
}
