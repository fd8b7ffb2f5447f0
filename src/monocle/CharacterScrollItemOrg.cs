/*
 * Scroll list entry that only writes the given character name into its serialized label.
 */
using AssetBundles;
using jalvabex.prirovex.sharedcomponents.core;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
    public class CharacterScrollItemOrg : MonoBehaviour
    {
        #region Members
        [SerializeField] private Text charNameLabel;
        #endregion

        #region Interface
        public void Initialize(string charName)
        {
            this.charNameLabel.text = charName;
        }
        #endregion
    }
}
