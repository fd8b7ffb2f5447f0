/*
 * Disposes the asset bundle and localization managers, then loads the title scene 0.1 seconds
 * later through a string-named Invoke.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using AssetBundles;
using jalvabex.prirovex.sharedcomponents.core;

public class TransitionToTitleScene : MonoBehaviour
{
    void Start()
    {
        AssetBundleManager.Destroy();
        LocalizationManager.Destroy();
        Invoke("SwitchScenes", 0.1f);
    }
	
    void SwitchScenes()
    {
        SceneManager.LoadScene("TitleScene");
    }
}
