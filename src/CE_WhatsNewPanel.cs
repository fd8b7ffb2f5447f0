/*
 * Shows this panel once per version value, using PlayerPrefs to remember which version was last
 * seen.
 */
using UnityEngine;

public class CE_WhatsNewPanel : MonoBehaviour {
    const string CE_VERISON_KEY = "CE_VERISON_KEY";

    public int version = 80;

    public void Initialize() {
        bool willBeVisible = true;

        if (PlayerPrefs.HasKey(CE_VERISON_KEY) && PlayerPrefs.GetInt(CE_VERISON_KEY) == version) {
            willBeVisible = false;
        }

        // This is written whether or not the panel shows, so the next Initialize with the same
        // version hides it.
        PlayerPrefs.SetInt(CE_VERISON_KEY, version);
        gameObject.SetActive(willBeVisible);
    }

    public void OnCloseButton() {
        gameObject.SetActive(false);
    }
}
