/*
 * Loads four element effect prefabs by their serialized names from "effects01" through the asset
 * management service and instantiates each one as a child of this object. Callers then show at
 * most one of them at a time. Initialize must be called, and its coroutine must finish, before
 * SetElement is used, because SetElement calls into the four instances created at the end of
 * loading. Loading ends by selecting None, so all four effects start switched off.
 */
using jalvabex.prirovex.monocle;
using jalvabex.prirovex.monocle.assets;
using jalvabex.prirovex.sharedcomponents;
using System.Collections;
using UnityEngine;

namespace jalvabex.prirovex.monoclesandbox
{
    public class CharacterElementEffect : MonoBehaviour
    {
        public enum SelectedElement
        {
            None,
            Dark,
            Magic,
            Nature,
            War
        }

        [SerializeField] private IndependentEffectOrg elementDark;
        [SerializeField] private IndependentEffectOrg elementMagic;
        [SerializeField] private IndependentEffectOrg elementNature;
        [SerializeField] private IndependentEffectOrg elementWar;

        /// <summary>
        /// These are the asset names sent to the service. Given the casts and GetComponent calls
        /// below, each loaded asset must be a GameObject carrying an IndependentEffectOrg.
        /// </summary>
        [SerializeField] private string elementDarkName;
        [SerializeField] private string elementMagicName;
        [SerializeField] private string elementNatureName;
        [SerializeField] private string elementWarName;

        private IndependentEffectOrg darkInstance;
        private IndependentEffectOrg magicInstance;
        private IndependentEffectOrg natureInstance;
        private IndependentEffectOrg warInstance;

        /// <summary>
        /// Returns the started coroutine so a caller can yield on it until all four instances
        /// exist.
        /// </summary>
        public Coroutine Initialize(MonocleAssetsManagementService assetsMgtService)
        {
            return StartCoroutine(LoadEffectAssetsAsync(assetsMgtService));
        }

        private IEnumerator LoadEffectAssetsAsync(MonocleAssetsManagementService assetsMgtService)
        {
            GameObject darkAssetReference = null;
            GameObject magicAssetReference = null;
            GameObject natureAssetReference = null;
            GameObject warAssetReference = null;

            // All four requests start before any wait, so the loads can overlap. Each callback
            // stores its result in a local variable captured by the lambda.
            ManagedAssetHandlerData darkHandler = assetsMgtService.GetAssetAsync(
                elementDarkName,
                "effects01",
                (UnityEngine.Object asset) => { darkAssetReference = (GameObject)asset; });

            ManagedAssetHandlerData magicHandler = assetsMgtService.GetAssetAsync(
                elementMagicName,
                "effects01",
                (UnityEngine.Object asset) => { magicAssetReference = (GameObject)asset; });

            ManagedAssetHandlerData natureHandler = assetsMgtService.GetAssetAsync(
                elementNatureName,
                "effects01",
                (UnityEngine.Object asset) => { natureAssetReference = (GameObject)asset; });

            ManagedAssetHandlerData warHandler = assetsMgtService.GetAssetAsync(
                elementWarName,
                "effects01",
                (UnityEngine.Object asset) => { warAssetReference = (GameObject)asset; });

            // Wait for iterations
            while (!darkHandler.isReady)
            {
                yield return null;
            }
            // Waiting on the handlers in turn still ends only when all four are ready. A handler
            // that is already ready costs no extra frame.
            while (!magicHandler.isReady)
            {
                yield return null;
            }
            while (!natureHandler.isReady)
            {
                yield return null;
            }
            while (!warHandler.isReady)
            {
                yield return null;
            }

            // Instantiate instance on itself
            darkInstance = Instantiate(darkAssetReference, transform).GetComponent<IndependentEffectOrg>();
            magicInstance = Instantiate(magicAssetReference, transform).GetComponent<IndependentEffectOrg>();
            natureInstance = Instantiate(natureAssetReference, transform).GetComponent<IndependentEffectOrg>();
            warInstance = Instantiate(warAssetReference, transform).GetComponent<IndependentEffectOrg>();

            // Switching every effect off leaves the component in a known state before any caller
            // picks an element.
            SetElement(SelectedElement.None);
        }

        /// <summary>
        /// Each element case enables exactly one instance and disables the other three, so going
        /// from Dark to War turns Dark off and War on. Values outside the enum hit default and
        /// change nothing.
        /// </summary>
        public void SetElement(SelectedElement element)
        {
            switch (element)
            {
                case SelectedElement.None:
                    SetEnabled(false, false, false, false);
                    break;
                case SelectedElement.Dark:
                    SetEnabled(true, false, false, false);
                    break;
                case SelectedElement.Magic:
                    SetEnabled(false, true, false, false);
                    break;
                case SelectedElement.Nature:
                    SetEnabled(false, false, true, false);
                    break;
                case SelectedElement.War:
                    SetEnabled(false, false, false, true);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Every instance gets a call, even one already in the wanted state. An instance with
        /// playSoundOnStart set, or with no animator, plays its audio on each call.
        /// </summary>
        private void SetEnabled(bool darkEnabled, bool magicEnabled, bool natureEnabled, bool warEnabled)
        {
            darkInstance.EnableEffect(darkEnabled);
            magicInstance.EnableEffect(magicEnabled);
            natureInstance.EnableEffect(natureEnabled);
            warInstance.EnableEffect(warEnabled);
        }
    }
}
