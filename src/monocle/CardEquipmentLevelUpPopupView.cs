/*
 * Shows a popup that reports a card's new equipment level and the stat boosts it grants. Show
 * fills the labels from the injected services and then activates the popup's object. It also tells
 * the FTUE service that the popup is open. OnOkButton clears that flag and deactivates the object.
 * The object is kept for reuse, so each Show overwrites everything the previous one set.
 */
using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.UI;
using jalvabex.prirovex.sharedcomponents.core;
using System.Collections.Generic;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using TMPro;

namespace jalvabex.prirovex.monocle
{
    public class CardEquipmentLevelUpPopupView : View
    {
        #region Attributes
        [SerializeField]
        private CollectionCardStarOrg collectionCardStarOrg;
        [SerializeField]
        private Image characterImage;
        [SerializeField]
        private TMP_Text characterNameLabel;
        [SerializeField]
        private TMP_Text characterLevelLabel;
        [SerializeField]
        private TMP_Text upgradeResultsLabel;
        [SerializeField]
        private TMP_Text newEquipmentLevelLabel;
        #endregion


        #region SERVICES
        /// <summary>
        /// The injection container sets these properties, and Show calls several of them, so they
        /// must be set before Show runs.
        /// </summary>
        [Inject]
        public MonocleAssetsManagementService assetsMgtService { get; set; }

        [Inject]
        public CardDefinitionService cardDefinitionService { get; set; }

        [Inject]
        public PlayerService playerService { get; set; }

        [Inject]
        public CardRulesService cardRulesService { get; set; }

        [Inject]
        public EquipmentRulesService equipmentRulesService { get; set; }
        #endregion

        #region FTUE REFERENCES
        [Inject]
        public FtueManagerService ftueManagerService { get; set; }
        #endregion

        #region Lifecycle
        protected override void Awake()
        {
            base.Awake();
        }

        // Update is called once per frame
        void Update()
        {
        }

        public virtual void Init()
        {
        }
        #endregion

        #region UI Handling
        public void Show(CardInfo newCardState)
        {
            // Within this class only OnOkButton sets this flag back to false, so calling Hide
            // directly leaves it true.
            ftueManagerService.LevelUpPopupIsShowing(true);

            CardDefinitionInfo cardDefinition = cardDefinitionService.GetCardDefinition(newCardState.cardID);

            characterNameLabel.text = LocalizationManager.GetInstance().GetString(cardDefinition.GetLocKeyForName());

            // The level is worked out from the card's XP by the rules service rather than read
            // from the card.
            int cardLevel = cardRulesService.GetLevelForXP(newCardState.xp);
            int evochardLevel = newCardState.evoLevel;
            characterLevelLabel.text = cardLevel.ToString();

            collectionCardStarOrg.SetEvoLevel(evochardLevel, false);

            newEquipmentLevelLabel.text = LocalizationManager.GetInstance().GetString("kLang_CardEquipmentLevelUp.NewEquipmentLevel", new List<string> { newCardState.equipmentLevel.ToString() });
            // The label must be emptied because the loop below appends to it. Otherwise boosts
            // from the previous Show would remain.
            upgradeResultsLabel.text = string.Empty;
            List<StatBoostDefinition> stats = equipmentRulesService.GetStatBoostsForEquipmentLevel(cardDefinition.equipmentProgressionDefID, newCardState.equipmentLevel);
            for(int i = 0; i < stats.Count; i++)
            {
                // Each boost adds one line ending in a newline. Two boosts therefore give two
                // lines plus a trailing newline.
                upgradeResultsLabel.text += stats[i].stat + ": +" + stats[i].boost + "\n";
            }

            Sprite characterSprite = assetsMgtService.GetIcon(cardDefinition.cardDefinitionID);
            // If no icon is found, the sprite from the previous Show stays on screen.
            if (characterSprite != null)
            {
                characterImage.sprite = characterSprite;
            }

            // The object is activated only after every label has been filled.
            this.gameObject.SetActive(true);

            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_OpenTab);
        }

        public void Hide()
        {
            // view is single instanced, don't destroy
            this.gameObject.SetActive(false);
        }

        public void OnOkButton()
        {
            ftueManagerService.LevelUpPopupIsShowing(false);
            Hide();

            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_CloseTab);
        }
        #endregion
    }
}
