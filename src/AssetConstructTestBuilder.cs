/*
 * Asks an asset definition to generate under this component's transform and relays its
 * constructor's begin and complete callbacks as this component's own events. Each relay handler
 * unsubscribes itself after firing, so it runs at most once per generation call.
 */
using System;
using UnityEngine;
using jalvabex.prirovex.monocle.assets;

public class AssetConstructTestBuilder : MonoBehaviour
{
    public event Action onBeginDelegate = () => { };
    public event OnCompleteAssetConstructDelegate onCompleteDelegate = (a) => { };

    IAssetDefinition assetDefinition;

    public void GenerateFromDefinition(IAssetDefinition assetDefinition)
    {
        this.assetDefinition = assetDefinition;
        // Subscribing before Generate catches callbacks raised during generation.
        assetDefinition.assetConstructor.OnBeginDelegate += OnBegin;
        assetDefinition.assetConstructor.OnCompleteDelegate += OnComplete;
        assetDefinition.Generate(transform);
    }

    protected void OnBegin()
    {
        onBeginDelegate();

        Debug.LogFormat("[{0}] Starting construction!", GetType().Name);

        assetDefinition.assetConstructor.OnBeginDelegate -= OnBegin;
    }

    void OnComplete(ICharacterController controller)
    {
        onCompleteDelegate(controller);

        Debug.LogFormat("[{0}] Completed construction!", GetType().Name);

        assetDefinition.assetConstructor.OnCompleteDelegate -= OnComplete;
    }

    public void DestroyChild()
    {
        // Unity defers Destroy to the end of the frame, so this loop over the children stays
        // valid.
        foreach (Transform child in transform)
        {
            Destroy(child.gameObject);
        }
    }

    void OnApplicationQuit()
    {
    }
}
