/*
 * Keeps a UI badge for an opponent positioned over an object in a 3D view. SetData stores the
 * camera, canvas, follow target, labels, portrait and click callback. Update then maps the
 * target's world position through the camera's viewport onto the canvas every frame. Until SetData
 * supplies a camera, Update does nothing.
 */
namespace jalvabex.prirovex.monocle
{
    using System;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;
    using TMPro;
    using jalvabex.prirovex.monocle.combat;
    using jalvabex.prirovex.monocle.server.Requests;
    using jalvabex.prirovex.sharedcomponents.core;

    public class PvP3DViewOpponentIcon : MonoBehaviour 
    {
        [SerializeField]private Image characterImage;
        [SerializeField] TMP_Text playerNameLabel;
        [SerializeField] TMP_Text playerLevelLabel;

        public Button button;
        public Action<string> onButtonPressed;
        public string cardDefinitionID;


        bool isPeakDifficulty;

        Canvas pvpCanvas;
        Camera pvp3DViewCamera;
        // Object to follow
        GameObject followTarget;
        Action buttonCallback;
        // Offset to fix anchor point of the image
        [SerializeField] Vector2 anchoredPositionOffset = Vector2.zero;
        [SerializeField] float multiplierForPeak=2.0f;

        public RectTransform myRectTransform;

        void Update()
        {
            // Update the position of the UI element to match the object's position in the 3D world
            if (pvp3DViewCamera != null)
            {
                // Viewport coordinates run from 0 to 1 across the camera view, regardless of
                // screen resolution.
                Vector3 objectScreenPos = pvp3DViewCamera.WorldToViewportPoint(followTarget.gameObject.transform.position);
                var parentRect = pvpCanvas.GetComponent<RectTransform>();

                // This converts to coordinates centred on the canvas. For example, with viewport
                // (0.75, 0.5) on a 1920×1080 canvas, x = 1440 − 960 = 480 and y = 540 − 540 = 0.
                var newPos = new Vector2(objectScreenPos.x * parentRect.sizeDelta.x - (parentRect.sizeDelta.x * 0.5f), objectScreenPos.y * parentRect.sizeDelta.y - (parentRect.sizeDelta.y * 0.5f));

                    // At peak difficulty the offset is multiplied by multiplierForPeak (2 by
                    // default), pushing the badge further from the target.
                    myRectTransform.anchoredPosition = newPos + (anchoredPositionOffset * (isPeakDifficulty ? multiplierForPeak: 1.0f));
            }
        }

        public void OnButton()
        {
            Debug.Log("OnButton");
            // OnButton does nothing until SetData has stored a callback.
            if (buttonCallback != null)
            {
                buttonCallback();
            }
        }
      
        public void SetData(MonocleAssetsManagementService assetsMgtService,
            CardDefinitionInfo cdi,
            Camera myCamera,
            Canvas myCanvas, GameObject myTarget,
            Action callback, bool peakDifficulty, string playerName, int playerLevel)
        {
            playerNameLabel.text = playerName;
            playerLevelLabel.text = playerLevel.ToString();
            isPeakDifficulty = peakDifficulty;
            buttonCallback = callback;
            // The RectTransform is fetched from this object, replacing any reference assigned in
            // the inspector.
            myRectTransform = gameObject.GetComponent<RectTransform>();

            pvp3DViewCamera = myCamera;
            pvpCanvas = myCanvas;
            followTarget = myTarget;

            cardDefinitionID = cdi.cardDefinitionID;


            // The portrait is looked up by card definition id. If no icon is found, the image
            // keeps its previous sprite.
            Sprite icon = assetsMgtService.GetIcon(cdi.cardDefinitionID);
            if (icon != null)
            {
                characterImage.sprite = icon;
            }
        }
    }
}
