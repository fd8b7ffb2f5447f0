/*
 * Shows a tooltip panel over a battle character. ShowTooltip first places the panel: it turns the
 * character's world position into a canvas position, puts the panel above or below the character
 * and keeps it below the canvas top. It then fills the type label, card display, health and turn
 * bars and a row of effect slots from the character's combat state. It returns early, with the
 * panel placed but not filled, if the card state or card definition is missing. HideTooltip resets
 * the position and hides the panel, and Start hides the panel while keeping this object active.
 */
using jalvabex.prirovex.monocle;
using jalvabex.prirovex.monocle.combat;
using jalvabex.prirovex.sharedcomponents.core;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
    public class PlayerTooltipPanelOrg : MonoBehaviour
    {
        [SerializeField] public RectTransform tooltipPanel;

        [SerializeField] private TMPro.TMP_Text characterTypeLabel;

        [SerializeField] private CharacterCarouselItem characterCarouselItem;

        [SerializeField] private PlayerTooltipEffectOrg[] playerTooltipEffects;

        [SerializeField] private TMPro.TMP_Text characterNameLabel;

        [SerializeField] private SegmentedBarOrg bars;

        private RectTransform canvasRect;

        /// <summary>
        /// Size of the vertical gap between the character and the panel. ShowTooltip rewrites its
        /// sign on each call, so only the absolute value counts.
        /// </summary>
        private float panelPositionOffset = 200.0f;

        private Vector3 screenPosition = Vector2.zero;

        private Vector2 anchoredPosition = Vector2.zero;

        private Vector2 pivot = Vector2.zero;

        public void Start()
        {
            gameObject.SetActive(true);

            tooltipPanel.gameObject.SetActive(false);
        }

        public void ShowTooltip(Canvas canvas, Camera camera, BattleStageCharacterOrg character, BattleStageView parentView)
        {
            canvasRect = canvas.GetComponent<RectTransform>();

            tooltipPanel.gameObject.SetActive(true);

            screenPosition = camera.WorldToViewportPoint(character.transform.position);

            // Characters in the upper half of the viewport (y above 0.5) get the panel below them,
            // and lower ones get it above, e.g. y = 0.7 gives -200.
            panelPositionOffset = Mathf.Abs(panelPositionOffset) * (screenPosition.y > 0.5f ? -1 : 1);

            // Maps the viewport range 0..1 to canvas units around the middle, e.g. x = 0.25 on an
            // 800-wide canvas gives 200 - 400 = -200.
            anchoredPosition.x = ((screenPosition.x * canvasRect.sizeDelta.x) - (canvasRect.sizeDelta.x * 0.5f));
            anchoredPosition.y = ((screenPosition.y * canvasRect.sizeDelta.y) - (canvasRect.sizeDelta.y * 0.5f)) + panelPositionOffset;

            // pivot.y stays 0, so the panel's bottom sits at anchoredPosition.y and its top is y
            // plus the height. A top of 380 on an 800-high canvas (maxTop 350) moves the panel
            // down by 30.
            float top = anchoredPosition.y + tooltipPanel.rect.height;
            float maxTop = (canvasRect.rect.height / 2) - 50f;

            if ( top > maxTop ) {
                anchoredPosition.y -= (top - maxTop);
            }


            // The result is that pivot.x equals screenPosition.x, e.g. 0.2 gives a pivot of 0.2.
            // The panel therefore grows away from the screen edge the character is nearer to.
            var centeredX = (screenPosition.x - 0.5f) * 2f;
            pivot.x = 0.5f + (centeredX * 0.5f);

            tooltipPanel.anchoredPosition = anchoredPosition;
            tooltipPanel.pivot = pivot;

            
            
            if (character == null) {
                return;
            }

            var cardSelectedState = character.GetCombatCardState();
            if (cardSelectedState == null) {
                return;
            }

            var cardInfoSelected = cardSelectedState.cardDefinitionInfo;
            if (cardInfoSelected == null) {
                return;
            }
            
            // Player-owned cards are labelled Ally first, then boss mission enemies are labelled
            // Boss, and everything else is labelled Enemy.
            if (cardSelectedState.cardOwner == CombatCardState.CardOwnerTypes.Player) {
                characterTypeLabel.text = LocalizationManager.GetInstance().GetString("kLang_Battle.Ally");
            }
            else if (cardSelectedState.cardStateInfo.missionEnemyType == MissionEnemyInfo.MissionEnemyTypes.Boss) {
                characterTypeLabel.text = LocalizationManager.GetInstance().GetString("kLang_Battle.Boss");
            }
            else {
                characterTypeLabel.text = LocalizationManager.GetInstance().GetString("kLang_Battle.Enemy");
            }

            characterCarouselItem.SetCardStateInfo(parentView.assetsMgtService, parentView.cardRulesService, parentView.equipmentRulesService, cardInfoSelected, cardSelectedState.cardStateInfo, 0, false, false, false); 
            bars.SetCardState(cardSelectedState);
            
            string charName = LocalizationManager.GetInstance().GetString(cardInfoSelected.GetLocKeyForName());


            // Counts every used effect, even those beyond the slot count, and drives both the
            // clearing loop and the no-effects message.
            int effectIndex2 = 0;

            foreach (var sar in cardSelectedState.ongoingSkillActionEffects) {

                if (sar.isUsed) {

                    // Used effects past the last slot are counted but not shown.
                    if ((playerTooltipEffects != null) && (effectIndex2 < playerTooltipEffects.Length)) 
                    {
                        // We default iconStr to the status effect
                        string iconStr = string.Empty;

                        // If the skill source is an environemnt effect then we use ElementalTag
                        if ((sar.skillSource.GetSkillType()==Skill.SkillTypes.Environment) &&
                            (parentView.battleStateData.activeSetDefinition.tags != null) &&
                            (parentView.battleStateData.activeSetDefinition.tags.Count > 0))
                        {
                            // Environment effects show an element icon built from the active set's
                            // first tag instead of a status-effect icon.
                            iconStr = "icon_element_" + parentView.battleStateData.activeSetDefinition.tags[0];
                        }
                        else {
                            iconStr = parentView.cardRulesService.GetIconForStatusEffect(sar.skillActionResultFlag, sar.affectedBuffStat);
                        }

                        Sprite iconSprite = parentView.assetsMgtService.GetIcon(iconStr);

                        playerTooltipEffects[effectIndex2].Populate(iconSprite, GetSkillActionResultString(sar));
                    }

                    effectIndex2++;
                }
            }

            var playerTooltipEffectsCount = playerTooltipEffects.Length;
            
            // Blanks slots left over from an earlier tooltip. When there are more effects than
            // slots, this loop does nothing.
            for (int i = effectIndex2; i < playerTooltipEffectsCount; i++) {
                playerTooltipEffects[i].Populate(null, string.Empty);
            }

            // With no used effects, the first slot, already blanked above, gets the no-effects
            // message.
            if (effectIndex2 == 0) {
                playerTooltipEffects[0].Populate(null, LocalizationManager.GetInstance().GetString("kLang_Battle.NoEffects"));
            }

            characterNameLabel.text = charName;
        }

        /// <summary>
        /// Builds one effect's text: a localized stat name with its amount for buffs and debuffs, a
        /// fixed key for damage over time, or a key built from the flag name otherwise, followed by
        /// a turn suffix. Gives an empty string for unused effects.
        /// </summary>
        private string GetSkillActionResultString(SkillActionResult sar) {
            string str = string.Empty;

            if (sar.isUsed) {

                switch (sar.skillActionResultFlag) {
                    case SkillActionResult.SkillActionResultFlag.BuffStat:
                        str = LocalizationManager.GetInstance().GetString("kLang_Stat." + sar.affectedBuffStat.ToString());

                        // A non-zero flat amount wins. Otherwise the percent amount is shown, even
                        // when that is 0, which gives "+0%".
                        if (sar.statAddAmount != 0f) {
                            str += " +" + sar.statAddAmount;
                        }
                        else {
                            // To deal with a specific edge-case where we ahve a BUFF ACCURACY effect that is 0% that is used on Dionysus 330031500 - 120216_2

                            str += " +" + sar.statAddPctAmount + "%";
                        }
                        break;
                    case SkillActionResult.SkillActionResultFlag.DebuffStat:
                        str = LocalizationManager.GetInstance().GetString("kLang_Stat." + sar.affectedBuffStat.ToString());
                        if (sar.statAddAmount != 0f) {
                            // No sign is added here, so the amount is printed exactly as stored.
                            str += " " + sar.statAddAmount;
                        }
                        else {
                            // To deal with a specific edge-case where we ahve a DEBUFF ENDURAN SPEED effect that is 0% that is used on Aquarider 311011100 - 120216_2
                            str += " " + sar.statAddPctAmount + "%";
                        }
                        break;
                    case SkillActionResult.SkillActionResultFlag.DamageOverTime:
                        str = LocalizationManager.GetInstance().GetString("kLang_Battle_Status.DOT");
                        break;
                    default:
                        string flag = "kLang_Battle_Status." + sar.skillActionResultFlag;
                        str = LocalizationManager.GetInstance().GetString(flag);
                        break;
                }

                // The suffix is added only for timed effects that are not permanent and not leader
                // skills and have at least one turn left. A duration of 1 uses the singular key,
                // and 3 uses ForTurns with "3".
                if (!sar.isPermanant && !sar.isLeaderSkill && sar.hasDuration && sar.duration > 0) {
                    if (sar.duration == 1) {
                        str += LocalizationManager.GetInstance().GetString("kLang_SkillsDesc.ForTurn", sar.duration.ToString());
                    }
                    else {
                        str += LocalizationManager.GetInstance().GetString("kLang_SkillsDesc.ForTurns", sar.duration.ToString());
                    }
                }
            }
               
            return str;
        }

        /// <summary>
        /// Puts the panel back at its anchor and hides it. The host object stays active for the
        /// next ShowTooltip.
        /// </summary>
        public void HideTooltip() {
            
            tooltipPanel.anchoredPosition = Vector2.zero;
           
            tooltipPanel.gameObject.SetActive(false);
        }
    }
}
