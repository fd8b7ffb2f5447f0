/*
 * Level-up popup. ShowLevelUpResult activates it, sets the title, and builds a description that
 * lists the rewards for the new level taken from the player rules. It then stores the close
 * callback, fires a tutorial trigger and plays the level-up sound. The OK button fires a
 * navigation trigger, calls the stored callback if there is one and hides the popup.
 */
using System;
using UnityEngine;
using TMPro;
using strange.extensions.mediation.impl;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using jalvabex.prirovex.monocle.server.Requests;

namespace jalvabex.prirovex.monocle
{
    public class PlayerLevelUpPopupView : View
    {
        [Inject]
        public PlayerRulesService playerRulesService { get; set; }
        [Inject]
        public FtueManagerService ftueManagerService { get; set; }

        [SerializeField]
        private TMP_Text titleText;
        [SerializeField]
        private TMP_Text descriptionText;
        [SerializeField]
        private TMP_Text confirmButtonText;

        private Action closeCallback;

        public PlayerLevelUpPopupView()
        {
        }

        public void Hide ()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Each reward adds one line. Card and shard items are named by the card ID taken from the
        /// item name, and other items by their item name. Example: two rewards at level 5 give
        /// "Player is now level 5" followed by two lines of the form "&lt;name&gt;
        /// +&lt;quantity&gt;".
        /// </summary>
        public void ShowLevelUpResult(LevelUpResponse resp, Action popupClosedCallback)
        {
            gameObject.SetActive(true);

			titleText.text = "Level Up!";

            // Show and generate the rewards to player received for leveling up
            string rewards = string.Empty;
            var levelUpRewards = playerRulesService.GetLevelUpRewards(resp.newLevel);
            foreach (LootTableEntryInfo info in levelUpRewards)
            {
                if (MonocleGameConstants.ItemIsCard(info.itemName) || MonocleGameConstants.ItemIsShard(info.itemName))
                {
                    rewards += "\n" + LocalizationManager.GetInstance().GetString("kLang_Card." + MonocleGameConstants.GetCardIdFromCardItemName(info.itemName)) + " +" + info.itemQuantity;
                }
                else
                {
                    rewards += "\n" + LocalizationManager.GetInstance().GetString("kLang_InventoryItem." + info.itemName) + " +" + info.itemQuantity;
                }
            }

            descriptionText.text = "Player is now level " + resp.newLevel + rewards;

            confirmButtonText.text = LocalizationManager.GetInstance().GetString("kLang_Button.Ok");

            // Replaced on every show, so only the latest caller's callback runs on OK.
            closeCallback = popupClosedCallback;

            ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.PlayerLevelUpShown);

            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Player_Level_Up);
        }

        /// <summary>
        /// The callback runs before Hide, so it executes while the popup is still active.
        /// </summary>
        public void OnOkButton()
        {
            ftueManagerService.SendTriggerForFtue(FtueSequenceData.TriggerNames.AnyNavigationEvent);

            if (closeCallback != null)
            {
                closeCallback();
            }

            Hide();
        }
    }
}
