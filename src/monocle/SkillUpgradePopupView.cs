/*
 * A Unity popup view that shows the upgrade panel for one skill and card state, and keeps that
 * pair so the panel can be redrawn. PopulateAndShow stores the pair, fills the panel, plays the
 * open sound and activates the object. OnPlayerModelUpdated refills the panel from the stored
 * pair, but only while the popup is active. Hide and the back-button handler close it.
 */
using strange.extensions.mediation.impl;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using jalvabex.prirovex.sharedcomponents;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using jalvabex.prirovex.monocle;

namespace jalvabex.prirovex.monocle
{
    public class SkillUpgradePopupView : View
    {
        [SerializeField]
        private CardSkillUpgradePanelOrg cardSkillUpgradePanelOrg;

        /// <summary>
        /// The last skill and card state that were shown, kept for OnPlayerModelUpdated. Both stay
        /// null until PopulateAndShow first runs.
        /// </summary>
        SkillDefinitionInfo currentSkillDefinitionInfo;
        CardStateInfo currentCardStateInfo;

        [Inject]
        public CardDefinitionService cardDefinitionService { get; set; }

        [Inject]
        public EquipmentRulesService equipmentRulesService { get; set; }

        [Inject]
        public CardRulesService cardRulesService { get; set; }

        [Inject]
        public PlayerService playerService { get; set; }

        [ Inject ] public UpgradeSkillSignal < UpgradeSkillParams > upgradeSkillSignal { get; set; }
        [ Inject ] public ShowInventoryItemDetailsPopupViewSignal < ShowInventoryItemDetailsParams > showInventoryItemDetailsPopupViewSignal {get; set; }
        
        [ Inject ] public MonocleAssetsManagementService assetsMgtService {get; set; }


        protected override void Awake()
        {
            base.Awake();
        }
        
        private void Update()
        {
        }

        public virtual void Init()
        {
        }

        /// <summary>
        /// Show(false) deactivates the popup without the close sound that Hide plays.
        /// </summary>
        public void Show(bool v)
        {
            gameObject.SetActive(v);
        }

        public void Hide()
        {
            // The close sound plays only when the popup was visible, so hiding an already hidden
            // popup stays silent.
            if (gameObject.activeSelf)
            {
                AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_CloseTab);
            }

            gameObject.SetActive(false);
        }

        public void PopulateAndShow(SkillDefinitionInfo skill, CardStateInfo cardStateInfo)
        {
            currentSkillDefinitionInfo = skill;
            currentCardStateInfo = cardStateInfo;

            // The card state may be null; then only the log is skipped, and the panel still
            // receives null.
            if (cardStateInfo != null)
            {
                Debug.Log(cardStateInfo.cardDefinitionID + ":" + skill.skillId);
            }

            cardSkillUpgradePanelOrg.Show(this, skill, cardStateInfo);

            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_OpenTab);
            Show(true);
        }

        public bool OnNavBackButtonTriggered()
        {
            Hide();
            // Returning true marks the back press as handled by this popup.
            return true;
        }

        public void OnPlayerModelUpdated()
        {
            // While the popup is hidden, no redraw happens; the next PopulateAndShow call fills
            // the panel with fresh data.
            if (gameObject.activeSelf)
            {
                cardSkillUpgradePanelOrg.Show(this, currentSkillDefinitionInfo, currentCardStateInfo);
            }
        }
    }
}
