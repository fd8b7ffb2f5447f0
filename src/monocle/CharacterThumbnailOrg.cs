/*
 * Holds the UI references of a character thumbnail, plus a read-only flag that swaps the thumbnail
 * image between a greyscale material and its default one.
 */
using jalvabex.prirovex.sharedcomponents.core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
    public class CharacterThumbnailOrg: MonoBehaviour
    {
        [SerializeField]
        public Text badgeTxt;

        [SerializeField]
        public TMP_Text label;

        [SerializeField]
        public Button button;

        [SerializeField]
        public GameObject badge;

        [SerializeField]
        public Image thumbImg;

        [SerializeField]
        public Image characterEquipmentTierImage;

        [SerializeField]
        public GameObject foreground;

        [SerializeField]
        public GameObject background;

        [SerializeField]
        public Material greyScaleMaterial;

        private bool _isReadOnly;

        public bool isReadOnly
        {
            get
            {
                return _isReadOnly;
            }
            set
            {
                // The flag is stored before the image check, so it still reads back correctly when
                // no thumbnail image is assigned.
                _isReadOnly = value;

                if(thumbImg == null)
                {
                    return;
                }

                // Greyscale is used only when the item is read-only and a material is assigned. In
                // every other case the image's default material is restored, so clearing the flag
                // removes the grey.
                if (_isReadOnly == true && greyScaleMaterial != null)
                {
                    thumbImg.material = greyScaleMaterial;
                }
                else
                {
                    thumbImg.material = thumbImg.defaultMaterial;
                }
            }
        }
    }
}
