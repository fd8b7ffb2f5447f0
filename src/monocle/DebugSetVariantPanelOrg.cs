using System.Collections.Generic;
using UnityEngine;
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.monocle.server.Requests;
using TMPro;

namespace jalvabex.prirovex.monocle
{
    /// <summary>
    /// Panel with three dropdowns for FTUE, store and config variants. Confirming saves changed
    /// choices as PlayerPrefs overrides, then asks the parent view to unlink the account or restart
    /// the game.
    /// </summary>
    public class DebugSetVariantPanelOrg : MonoBehaviour
    {
        public TMP_Dropdown ftueVariantDropdown;
        public TMP_Dropdown storeVariantDropdown;
        public TMP_Dropdown configVariantDropdown;

        // Reference to the parent DebugCommandsView component.
        private DebugCommandsView parentDebugCommandsView;

        /// <summary>
        /// This must run before any button handler, because every handler goes through
        /// parentDebugCommandsView.
        /// </summary>
        public void Show(DebugCommandsView parentView)
        {
            parentDebugCommandsView = parentView;

            // The panel only becomes visible once the server call succeeds, because Populate
            // activates it.
            GetConfigurationVariants();
        }

        private void GetConfigurationVariants()
        {
            // DebugGetConfigVariants returns the list of Configuration Variant IDs available for debug.
            parentDebugCommandsView.serverService.GetServerManager().DebugGetConfigVariants(
                delegate (DebugGetVariantsResponse response) {
                    // if the DebugGetConfigVariants server call was successful
                    Populate(response.variants);
                }, delegate (string httpError, ErrorResponse errorResponse) {
                    // if the DebugGetConfigVariants server call failed log an error
                    // and close the panel
                    Debug.LogError("DebugGetConfigVariants failed");
                    // On failure the dropdowns keep their previous options, and the panel is
                    // hidden rather than shown half filled.
                    Hide();
                });
        }

        private void Populate(List<string> configVariantsList)
        {
            // Activation happens here, not in Show, so the panel never appears before the config
            // variant list has arrived.
            gameObject.SetActive(true);

            // Clear all the options before repopulating the dropdowns.
            ftueVariantDropdown.ClearOptions();
            storeVariantDropdown.ClearOptions();
            configVariantDropdown.ClearOptions();

            // Populate FTUE variants dropdown with the list from the FtueRulesService
            List<string> ftueVariantList = parentDebugCommandsView.ftueRulesService.GetFtueVariantsList();
            ftueVariantDropdown.AddOptions(ftueVariantList);

            // Search through the ftueVariantDropdown list for the index of the currently applied variant.
            string currentFtueVariant = parentDebugCommandsView.ftueManagerService.GetFtueVariant();
            // If no option matches the applied variant, the loop selects nothing.
            for (int i = 0; i < ftueVariantDropdown.options.Count; i++)
            {
                if (ftueVariantDropdown.options[i].text.Equals(currentFtueVariant))
                {
                    ftueVariantDropdown.value = i;
                    break;
                }
            }

            // Populate store variants dropdown with the list from the StoreService
            List<string> storeVariantList = parentDebugCommandsView.storeService.GetStoreVariantsList();
            // Add an "None" option at the beginning of the list.
            storeVariantList.Insert(0, "None");
            // "None" always sits at index 0, which is why the clear handlers reset the dropdown
            // value to 0.
            storeVariantDropdown.AddOptions(storeVariantList);

            // Search through the storeVariantDropdown list for the index of the currently applied store variant.
            StoreDefinitionListInfo storeVariant = parentDebugCommandsView.storeService.GetCurrentStoreVariant();
            if (storeVariant != null)
            {
                for (int i = 0; i < storeVariantDropdown.options.Count; i++)
                {
                    if (storeVariantDropdown.options[i].text.Equals(storeVariant.variantID))
                    {
                        storeVariantDropdown.value = i;
                        break;
                    }
                }
            }

            // Add an "None" to the top of the list.
            // This is for users who don't want to apply the debug variant field
            // inside their configuration file response.
            configVariantsList.Insert(0, "None");
            // fill the config variant dropdown menu with the config variants returned from the server.
            configVariantDropdown.AddOptions(configVariantsList);

            // A null or empty ID means no config variant is applied, and that state is shown by
            // the "None" option at index 0.
            string currentConfigVariant = parentDebugCommandsView.serverService.GetServerManager().CurrentConfigurationVariantID;
            if (!string.IsNullOrEmpty(currentConfigVariant))
            {
                // if a config variant is already enabled search through the options
                // and mark the current variant as selected in the dropdown menu.
                for (int i = 0; i < configVariantDropdown.options.Count; i++)
                {
                    if (configVariantDropdown.options[i].text.Equals(currentConfigVariant))
                    {
                        configVariantDropdown.value = i;
                        break;
                    }
                }
            }
        }

        public void OnClearFtueVariantsButton()
        {
            // clear out the stored ftue variant override
            PlayerPrefs.DeleteKey("FTUE_VARIANT_OVERRIDE_KEY");

            // When changing ftue variant we need to unlink their account.
            // This resets the game and allows the new variant to take affect.
            parentDebugCommandsView.OnUnlinkAccountButton();
        }

        public void OnClearStoreVariantButton()
        {
            // Do the following to clear out the store variant.

            // clear out the stored variant override
            PlayerPrefs.DeleteKey("STORE_VARIANT_OVERRIDE_KEY");

            // The selected store variant is now "None" so select the default choice.
            storeVariantDropdown.value = 0;

            // Clearing out the Store variant is different than the FTUE variant (above).
            // We can just restart the game without a full account unlink.
            parentDebugCommandsView.OnRestartButton();
        }

        public void OnClearConfigVariantButton()
        {
            // clear out the stored config variant override
            PlayerPrefs.DeleteKey("CONFIG_VARIANT_OVERRIDE_KEY");

            // The selected config variant is now "None" so select the default choice.
            configVariantDropdown.value = 0;

            // Changing Configuration variant only affects the current
            // game session. We can simply restart the game.
            parentDebugCommandsView.OnRestartButton();
        }

        public void OnConfirmButton()
        {
            // A flag to track if the FTUE variant needs an account reset.
            System.Boolean restartAccountNeeded = false;
            // A flag to track if any of the variants changed and require a standard game restart
            System.Boolean restartGameNeeded = false;

            // Get the chosen drop down option and see if it is different than the currently used ftue variant.
            string chosenFtueVariant = ftueVariantDropdown.options[ftueVariantDropdown.value].text;
            string currentFtueVariant = parentDebugCommandsView.ftueManagerService.GetFtueVariant();
            if (!chosenFtueVariant.Equals(currentFtueVariant))
            {
                // Override the ftue variant.
                PlayerPrefs.SetString("FTUE_VARIANT_OVERRIDE_KEY", chosenFtueVariant);
                restartAccountNeeded = true;
            }

            // Get the chosen store variant from the dropdown and see if it is different
            // than the currently used variant
            string chosenStoreVariant = storeVariantDropdown.options[storeVariantDropdown.value].text;
            StoreDefinitionListInfo storeVariant = parentDebugCommandsView.storeService.GetCurrentStoreVariant();
            // With no current store variant, every choice counts as a change, "None" included. For
            // example, current null and chosen "None" still writes "None" and restarts the game.
            if (storeVariant == null ||
                !storeVariant.variantID.Equals(chosenStoreVariant))
            {
                // Override the store variant.
                PlayerPrefs.SetString("STORE_VARIANT_OVERRIDE_KEY", chosenStoreVariant);
                restartGameNeeded = true;
            }
            
            // Get the chosen config variant from the drop down and see if it is different
            // than the currently used config variant.
            string chosenConfigVariant = configVariantDropdown.options[configVariantDropdown.value].text;
            string currentConfigVariant = parentDebugCommandsView.serverService.GetServerManager().CurrentConfigurationVariantID;
            // With no config variant applied, only a choice other than "None" is a change. With
            // one applied, any different text is a change, and choosing "None" writes "None" as
            // the override. For example, current "" and chosen "None" writes nothing.
            if (string.IsNullOrEmpty(currentConfigVariant)
                ? !chosenConfigVariant.Equals("None")
                : !currentConfigVariant.Equals(chosenConfigVariant))
            {
                // Override the config variant.
                PlayerPrefs.SetString("CONFIG_VARIANT_OVERRIDE_KEY", chosenConfigVariant);
                restartGameNeeded = true;
            }

            // The unlink takes precedence over the restart. Any store or config overrides were
            // already saved above, so no separate restart is issued for them.
            if (restartAccountNeeded)
            {
                // if the FTUE variant changed we need to unlink the account.
                parentDebugCommandsView.OnUnlinkAccountButton();
            }
            else if (restartGameNeeded)
            {
                // if a store or config variant changed we can simply restart the game.
                parentDebugCommandsView.OnRestartButton();
            }
        }

        public void Hide()
        {
            // Deactivate the game object associated with this panel.
            gameObject.SetActive(false);
        }
    }
}
