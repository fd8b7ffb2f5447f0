/*
 * Shows one equipment slot of a collection card: Populate takes an equipment definition (or null
 * for an empty slot) and four flags, then switches the slot's images, badge and background alpha
 * to match. When a definition is present, Populate picks one of three layouts: equipped, with the
 * icon shown; ownable or craftable; or still to be found. Of the four state images, Populate
 * leaves at most one active, and it sets the ownsOrCanCraftEquipment flag for callers to read.
 * Awake caches the background Image that Populate dims, so Awake must run before Populate for the
 * dimming to apply. The equipped icon is read from an "icons" asset bundle that must already be
 * loaded through AssetBundleManager.
 */
using UnityEngine;
using UnityEngine.UI;
using jalvabex.prirovex.monocle;

public class EquipmentItemOrg : MonoBehaviour
{
    [SerializeField]
    private Image buttonImage;

    [SerializeField]
    private Image equipmentImage;

    [SerializeField]
    private Image equipmentScrimImage;

    [SerializeField]
    private Image equipmentStateOwnedImage;

    [SerializeField]
    private Image equipmentStateOwnedGatedImage;

    [SerializeField]
    private Image equipmentStateFindImage;

    [SerializeField]
    private Image equipmentStateFindGatedImage;

    [SerializeField]
    private ButtonBadgeOrg badgeOrg;

    /// <summary>
    /// Image on this same GameObject, cached in Awake; it stays null if there is none, and every
    /// use checks it, so dimming is then skipped.
    /// </summary>
    private Image backgroundImage;
    /// <summary>
    /// Set by Populate and returned by GetEquipmentDefinition; null when the slot was populated
    /// without a definition.
    /// </summary>
    private EquipmentDefinition currentEquipmentDefinition;

    /// <summary>
    /// Example: equipped gives false even when owned; not equipped with owns true but level not met
    /// gives false; not equipped with canCraft true and level met gives true.
    /// </summary>
    public bool ownsOrCanCraftEquipment;

    private void Awake()
    {
        backgroundImage = gameObject.GetComponent<Image>();
    }

    public EquipmentDefinition GetEquipmentDefinition()
    {
        return currentEquipmentDefinition;
    }

    /// <summary>
    /// Each call fully restyles the slot, so the same object can be repopulated as card state
    /// changes.
    /// </summary>
    public void Populate(EquipmentDefinition ed, bool hasEquipmentEquipped, bool ownsEquipment, bool canCraftEquipment, bool meetsLevelRequirement)
    {
        currentEquipmentDefinition = ed;

        if (hasEquipmentEquipped)
        {
            ownsOrCanCraftEquipment = false;
        }
        else
        {
            ownsOrCanCraftEquipment = (ownsEquipment || canCraftEquipment) && meetsLevelRequirement;
        }

        // Stays empty when ed is null, which skips the icon load further down.
        string iconName = string.Empty;
        if (ed != null)
        {
            iconName = ed.iconName;
        }

        // The badge is reset to 0 on every call, so only the ownable-and-level-met path below
        // leaves it at 1.
        if (badgeOrg != null)
        {
            badgeOrg.SetValue(0, true);
        }
        // A null definition hides all four state images and dims the background, whatever the
        // flags say.
        if (currentEquipmentDefinition == null)
        {
            if (equipmentStateOwnedImage != null)
            {
                equipmentStateOwnedImage.gameObject.SetActive(false);
            }
            if (equipmentStateFindImage != null)
            {
                equipmentStateFindImage.gameObject.SetActive(false);
            }
            if (equipmentStateOwnedGatedImage != null)
            {
                equipmentStateOwnedGatedImage.gameObject.SetActive(false);
            }
            if (equipmentStateFindGatedImage != null)
            {
                equipmentStateFindGatedImage.gameObject.SetActive(false);
            }

            //hide item
            if (equipmentImage)
            {
                equipmentImage.gameObject.SetActive(false);
            }
            if (backgroundImage)
            {
                // A zero duration applies the alpha at once, and true makes the fade ignore
                // Time.timeScale.
                backgroundImage.CrossFadeAlpha(0.5f, 0.0f, true);
            }
        }
        else
        {
            if (hasEquipmentEquipped)
            {
                if (equipmentStateOwnedImage != null)
                {
                    equipmentStateOwnedImage.gameObject.SetActive(false);
                }
                if (equipmentStateFindImage != null)
                {
                    equipmentStateFindImage.gameObject.SetActive(false);
                }
                if (equipmentStateOwnedGatedImage != null)
                {
                    equipmentStateOwnedGatedImage.gameObject.SetActive(false);
                }
                if (equipmentStateFindGatedImage != null)
                {
                    equipmentStateFindGatedImage.gameObject.SetActive(false);
                }

                if (equipmentScrimImage)
                {
                    equipmentScrimImage.gameObject.SetActive(false);
                }

                // Full alpha undoes a dim left by an earlier Populate on this object.
                if (backgroundImage)
                {
                    backgroundImage.CrossFadeAlpha(1.0f, 0.0f, true);
                }

                if (equipmentImage)
                {
                    equipmentImage.gameObject.SetActive(true);
                }
                if (buttonImage != null)
                {
                    buttonImage.enabled = true;
                }

                // The icon is only loaded for equipped items; the other layouts hide
                // equipmentImage, so its sprite is not needed there.
                if (string.IsNullOrEmpty(iconName) == false)
                {
                    string errorMessage = string.Empty;
                    // Failure is reported through errorMessage rather than an exception; on an
                    // error the message is logged and the previous sprite is kept.
                    AssetBundles.LoadedAssetBundle loadedAssetBundle = AssetBundles.AssetBundleManager.GetLoadedAssetBundle("icons", out errorMessage);
                    if (string.IsNullOrEmpty(errorMessage) == false)
                    {
                        Debug.LogError("EquipmentItemOrg: " + errorMessage);
                    }
                    else
                    {
                        Sprite newSprite = loadedAssetBundle.m_AssetBundle.LoadAsset(iconName, typeof(Sprite)) as Sprite;
                        // If the bundle has no sprite with this name, the image keeps whatever
                        // sprite it had before.
                        if (newSprite != null)
                        {
                            equipmentImage.sprite = newSprite;
                        }
                    }
                }

            }
            else
            {
                //Dark the background
                if (backgroundImage)
                {
                    // Half alpha marks an item that is not equipped, matching the empty-slot case.
                    backgroundImage.CrossFadeAlpha(0.5f, 0.0f, true);
                }

                //hide_item
                if (equipmentImage)
                {
                    equipmentImage.gameObject.SetActive(false);
                }
                if (buttonImage != null)
                {
                    buttonImage.enabled = false;
                }

                // Both branches below set the scrim inactive again, so after this path it ends up
                // hidden.
                if (equipmentScrimImage)
                {
                    equipmentScrimImage.gameObject.SetActive(true);
                }
                else
                {
                    equipmentImage.gameObject.SetActive(false);
                }

                // Owning or being able to craft selects the owned images; the level requirement
                // then decides between the plain and the gated one, and only the plain one sets
                // the badge to 1.
                if (ownsEquipment || canCraftEquipment)
                {
                    if (meetsLevelRequirement)
                    {
                        if (badgeOrg != null)
                        {
                            badgeOrg.SetValue(1, true);
                        }
                        if (equipmentStateOwnedImage != null)
                        {
                            equipmentStateOwnedImage.gameObject.SetActive(true);
                        }

                        if (equipmentStateOwnedGatedImage != null)
                        {
                            equipmentStateOwnedGatedImage.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        if (equipmentStateOwnedImage != null)
                        {
                            equipmentStateOwnedImage.gameObject.SetActive(false);
                        }

                        if (equipmentStateOwnedGatedImage != null)
                        {
                            equipmentStateOwnedGatedImage.gameObject.SetActive(true);
                        }
                    }

                    if (equipmentStateFindImage != null)
                    {
                        equipmentStateFindImage.gameObject.SetActive(false);
                    }
                    if (equipmentStateFindGatedImage != null)
                    {
                        equipmentStateFindGatedImage.gameObject.SetActive(false);
                    }

                    if (equipmentScrimImage)
                    {
                        equipmentScrimImage.gameObject.SetActive(false);
                    }
                }
                else
                {
                    //You need to find the idol!
                    if (equipmentStateOwnedImage != null)
                    {
                        equipmentStateOwnedImage.gameObject.SetActive(false);
                    }
                    if (equipmentStateOwnedGatedImage != null)
                    {
                        equipmentStateOwnedGatedImage.gameObject.SetActive(false);
                    }
                    if (equipmentScrimImage)
                    {
                        equipmentScrimImage.gameObject.SetActive(false);
                    }

                    // Here the item is neither owned nor craftable; the level requirement picks
                    // the plain or the gated find image.
                    if (meetsLevelRequirement)
                    {
                        if (equipmentStateFindGatedImage != null)
                        {
                            equipmentStateFindGatedImage.gameObject.SetActive(false);
                        }
                        if (equipmentStateFindImage != null)
                        {
                            equipmentStateFindImage.gameObject.SetActive(true);
                        }
                    }
                    else
                    {
                        if (equipmentStateFindGatedImage != null)
                        {
                            equipmentStateFindGatedImage.gameObject.SetActive(true);
                        }
                        if (equipmentStateFindImage != null)
                        {
                            equipmentStateFindImage.gameObject.SetActive(false);
                        }
                    }
                }
            }
        }
    }
}
