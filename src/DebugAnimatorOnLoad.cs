/*
 * A debug panel that starts hidden, can be toggled on and off, and puts an animator controller
 * from an asset bundle onto an assigned Animator when its button is pressed. OnButtonPress asks
 * AssetBundleManager for the "animation" bundle. It logs the bundle's asset names, loads one named
 * controller, logs that controller's clips and then assigns it.
 */
using System;
using UnityEngine;

public class DebugAnimatorOnLoad : MonoBehaviour
{
    private bool isEnabled;
    /// <summary>
    /// Every log line starts with the type name in Unity rich-text color tags, so these messages
    /// are easy to pick out in the console.
    /// </summary>
    private readonly string kLogHeader = string.Format("<color=yellow>{0}</color>", typeof(DebugAnimatorOnLoad));

    public Animator debugAnimator;

#region unityMethods
    public void Awake()
    {
        // Awake hides the object at start, so that isEnabled and the active state agree before
        // TogglePanel flips them.
        this.isEnabled = false;
        this.gameObject.SetActive(isEnabled);
    }
#endregion

#region TogglePanel
    public void TogglePanel()
    {
        this.isEnabled = !this.isEnabled;
        this.gameObject.SetActive(isEnabled);
    }
#endregion
#region IncrementAnimation
    public void OnButtonPress()
    {
        Debug.LogFormat("{0} Attempting to find animator...", kLogHeader);

        if(!debugAnimator)
        {
            Debug.LogFormat("{0} attach an Animator reference to this component and try again.", kLogHeader);
            return;
        }

        AssetBundles.LoadedAssetBundle loadedAssetBundle = null;

        string assetBundleName = "animation";
        string loadedBundleError = String.Empty;

        // Errors come back through the out string, not as an exception. An empty string means the
        // lookup worked.
        loadedAssetBundle = AssetBundles.AssetBundleManager.GetLoadedAssetBundle(assetBundleName, out loadedBundleError);


        if(!String.IsNullOrEmpty(loadedBundleError))
        {
            Debug.LogErrorFormat("{0} Error detected when attempting to get AssetBundle: {1}", kLogHeader, loadedBundleError);
            return;
        }

        Debug.LogFormat("{0} <b>Loaded:</b> {1}", kLogHeader, assetBundleName);      
        // Every asset name in the bundle is listed, which helps you check the controller name used
        // below when that load fails.
        foreach( string name in loadedAssetBundle.m_AssetBundle.GetAllAssetNames())
        {
            Debug.LogFormat("{0} <b>Included Assets:</b> {1}", kLogHeader, name);      
        }

        string animationControllerName = "rig_template_00.controller";
        // A null result means the bundle has no RuntimeAnimatorController under this exact asset
        // name.
        RuntimeAnimatorController defaultDebugRig = loadedAssetBundle.m_AssetBundle.LoadAsset<RuntimeAnimatorController>(animationControllerName);
        if(!defaultDebugRig)
        {
            Debug.LogFormat("{0} Cannot find RuntimeAnimatorController in {1} at filename {2}.", kLogHeader, assetBundleName, animationControllerName);
            return;
        }
        Debug.LogFormat("{0} <b>Controller Name:</b> {1}", kLogHeader, defaultDebugRig.name);
        foreach(AnimationClip clip in defaultDebugRig.animationClips)
        {
            Debug.LogFormat("{0} <b>Clip:</b> {1}", kLogHeader, clip.name);

        }

        debugAnimator.runtimeAnimatorController = defaultDebugRig;
    }
#endregion
}
