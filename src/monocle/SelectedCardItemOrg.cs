/*
 * Shows one party slot. With a card, it fills the title, the equipment-inclusive rating, the
 * character portrait and up to four non-leader skill icons; without one, it hides these and shows
 * a prompt. The public Populate stores its parameter object before drawing, and Update, skill
 * filling and the detail and button handlers all read from it. Update keeps the empty prompt in
 * step with how many characters the scroll panel still offers. A button press plays a click and
 * hands the current card, possibly null, to the stored callback.
 */
using System;
using System.Text;
using jalvabex.prirovex.monocle.combat;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using jalvabex.prirovex.sharedcomponents.core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{

    /// <summary>
    /// Per-slot input. The party panel reuses one instance across slots and sets csi, cdi, callback
    /// and isLeader on each call.
    /// </summary>
    public class SelectedCardItemOrgParams : IViewOrganizerParameter
    {

        public MonocleAssetsManagementService assetsMgtService;
        public CardRulesService cardRulesService;
        public CardDefinitionService cardDefinitionService;
        public EquipmentRulesService equipmentRulesService;
        public MissionDefinitionInfo currentMissionInfo;
        public CardStateInfo csi;
        public CardDefinitionInfo cdi;
        public Action<CardStateInfo> callback;
        public bool isLeader;
        public CharcterScrollPanelOrg availableSelectionOrg;
        public ShowCardDetailsViewSignal<CardDetailsViewParams> showCardDetailsViewSignal;
        public string targetedElementTag;
    }
    public class SelectedCardItemOrg : MonoBehaviour, IViewOrganizer
    {
        [SerializeField]
        Button unitButton;
        [SerializeField]
        TMP_Text titleText;
        [SerializeField]
        TMP_Text ratingText;
        [SerializeField]
        CharacterCarouselItem characterCarouselItem;
        [SerializeField]
        TMP_Text emptyText;
        [SerializeField]
        CharacterAbilitiesOrg[] abilitiesOrg;
        [SerializeField]
        LeaderSkillsOrg leaderSkillsOrg;

        protected CardStateInfo selectedCardStateInfo;
        protected Action<CardStateInfo> onSelectedCallback;

        protected bool isLeader;

        LeaderSkillsOrgParams _LeaderSkillsOrgParams;
        /// <summary>
        /// Starts at -1 so the first Update normally writes the prompt text.
        /// </summary>
        int lastAvaiableCount = -1;
        private SelectedCardItemOrgParams p;
        /// <summary>
        /// Returns one cached object and refreshes its three service fields from p on every call,
        /// so p must already be set.
        /// </summary>
        protected LeaderSkillsOrgParams GetLeaderSkillsOrgParams()
        {
            if (_LeaderSkillsOrgParams == null)
            {
                _LeaderSkillsOrgParams = new LeaderSkillsOrgParams();
            }
            _LeaderSkillsOrgParams.cardDefinitionService = p.cardDefinitionService;
            _LeaderSkillsOrgParams.currentMissionInfo = p.currentMissionInfo;
            _LeaderSkillsOrgParams.equipmentRulesService = p.equipmentRulesService;
            return _LeaderSkillsOrgParams;
        }

        /// <summary>
        /// Reference comparison; passing null asks whether the slot is empty.
        /// </summary>
        public bool HasCardStateInfo(CardStateInfo csi)
        {
            return selectedCardStateInfo == csi;
        }

        public CardStateInfo GetCardStateInfo()
        {
            return selectedCardStateInfo;
        }

        public void Populate(IViewOrganizerParameter parameters)
        {
            // p is stored first because the protected overload and PopulateSkills read services,
            // the tag and skill data from it rather than from their arguments.
            p = (SelectedCardItemOrgParams)parameters;
            Populate(p.csi, p.cdi, p.callback, p.isLeader);
        }
        protected void Populate(CardStateInfo csi, CardDefinitionInfo cdi, Action<CardStateInfo> callback, bool isLeader)
        {
            // The prompt is hidden up front and shown again only in the empty branch below.
            if (emptyText != null)
            {
                emptyText.gameObject.SetActive(false);
            }
            this.isLeader = isLeader;
            selectedCardStateInfo = csi;
            this.onSelectedCallback = callback;
            if (selectedCardStateInfo != null)
            {
                characterCarouselItem.gameObject.SetActive(true);
                titleText.gameObject.SetActive(true);
                // A non-null card needs a non-null cdi here, since the name key comes from it.
                titleText.text = LocalizationManager.GetInstance().GetString(cdi.GetLocKeyForName());
                ratingText.gameObject.SetActive(true);
                // Joins the localized rating label, ": " and the formatted equipment-inclusive
                // rating.
                ratingText.text = LocalizationManager.GetInstance().GetString("kLang_Stat.Rating") + ": " + MonocleGameConstants.FormatLargeNumber(selectedCardStateInfo.GetRatingWithEquipment());
                characterCarouselItem.SetCardStateInfo(p.assetsMgtService, p.cardRulesService, p.equipmentRulesService, cdi, csi, 0, false, true, false);
                characterCarouselItem.PopulateElement(p.targetedElementTag, cdi, p.assetsMgtService);
                if (abilitiesOrg != null && abilitiesOrg.Length > 0)
                {
                    // The skill row is shown through the parent of the first ability widget.
                    abilitiesOrg[0].transform.parent.gameObject.SetActive(true);
                    PopulateSkills();
                }
            }
            else
            {
                titleText.gameObject.SetActive(false);
                ratingText.gameObject.SetActive(false);
                if (emptyText != null)
                {
                    emptyText.gameObject.SetActive(true);
                }
                characterCarouselItem.gameObject.SetActive(false);
            }
        }

        public void Update()
        {
            // Runs every frame but rewrites the prompt only when the available count changes. A
            // positive count gives the add prompt; zero or less gives the unavailable one.
            if (lastAvaiableCount != p.availableSelectionOrg.CountAvailableLegends())
            {
                lastAvaiableCount = p.availableSelectionOrg.CountAvailableLegends();
                if (lastAvaiableCount > 0)
                {
                    emptyText.text = LocalizationManager.GetInstance().GetString("kLang_SquadSelect.Add");
                }
                else
                {
                    emptyText.text = LocalizationManager.GetInstance().GetString("kLang_SquadSelect.AddUnavailable");
                }
            }
        }

        protected void PopulateSkills()
        {
            int i = 0;
            // Needs at least four ability widgets; all four are hidden before refilling.
            for (int j = 0; j < 4; j++)
            {
                abilitiesOrg[j].gameObject.SetActive(false);
            }
            // j scans the definition's skills in order and i counts filled widgets. Leader skills
            // are skipped, and once four widgets are filled further skills change nothing. For
            // skills Leader, A, B, C, D, E, widgets 0 to 3 show A to D and E is dropped.
            for (int j = 0; j < p.cdi.skillsList.Count; j++)
            {
                if (i < 4)
                {
                    if (!p.cdi.skillsList[j].skillType.Equals(Skill.SkillTypes.Leader.ToString()))
                    {

                        abilitiesOrg[i].gameObject.SetActive(true);
                        abilitiesOrg[i].Populate(CreateSkillSprite(p.cdi.skillsList[j].skillIconName), p.csi.GetSkillLevel(p.cdi.skillsList[j]));
                        i++;
                    }
                }
            }
        }

        protected Sprite CreateSkillSprite(string iconName)
        {
            // Loads from the already loaded icons bundle. A non-empty assetPath out value is
            // treated as an error: it is logged and the method returns null.
            string assetbundleName = "icons";
            if (!string.IsNullOrEmpty(iconName))
            {
                var assetPath = string.Empty;
                var bundle = AssetBundles.AssetBundleManager.GetLoadedAssetBundle(assetbundleName, out assetPath);
                if (!string.IsNullOrEmpty(assetPath))
                {
                    Debug.LogError("CardSkillUpgradePanelOrg:" + assetPath);
                    return null;
                }

                var skillSprite = bundle.m_AssetBundle.LoadAsset(iconName, typeof(Sprite)) as Sprite;
                if (skillSprite != null)
                {
                    return skillSprite;
                }
            }
            // Empty icon names and icons missing from the bundle also give null.
            return null;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("unitText " + titleText.text);
            sb.Append(base.ToString());
            return sb.ToString();
        }

        /// <summary>
        /// Opens details for a single card: a one-item list starting at index 0, sent through the
        /// signal from the parameters.
        /// </summary>
        public void ShowCardDetails(string cardDefinitionID)
        {
            var cardDetailsViewParams = new CardDetailsViewParams();
            cardDetailsViewParams.filteredCardList.Add(cardDefinitionID);
            cardDetailsViewParams.currentListIndex = 0;
            p.showCardDetailsViewSignal.Dispatch(cardDetailsViewParams);
        }
        public void OnButtonPressed()
        {
            Debug.Log("OnButtonPressed+++");
            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
            // On an empty slot the callback receives null.
            onSelectedCallback(selectedCardStateInfo);
        }
    }
}
