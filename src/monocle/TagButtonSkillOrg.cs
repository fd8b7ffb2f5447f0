/*
 * Shows one skill's icon on a button and, each frame, that skill's remaining cooldown on the bound
 * combat card. Populate must run first to set the card and skill, and until then Update does
 * nothing.
 */
using jalvabex.prirovex.monocle.combat;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
    public class TagButtonSkillOrg : MonoBehaviour
    {
        #region public members
        [SerializeField]
        public Image skillIcon;

        [SerializeField]
        public TMPro.TMP_Text cooldownTimeLabel;
        #endregion

        public Skill currentSkill = null;

        public CombatCardState currentCombatCardState = null;

        public void Populate(MonocleAssetsManagementService assetsMgtService, CombatCardState combatCardState, Skill skill) {
            
            currentCombatCardState = combatCardState;

            currentSkill = skill;

            skillIcon.sprite = assetsMgtService.GetIcon(currentSkill.GetSkillDefinitionInfo().skillIconName);
        }

        public void Update() {
            if (currentCombatCardState != null) {

                var cooldownTime = currentCombatCardState.GetCooldownTime(currentSkill);

                // A cooldown of 0 or less hides the label instead of showing a number.
                if (cooldownTime > 0) {
                    
                    cooldownTimeLabel.text = cooldownTime.ToString();

                    cooldownTimeLabel.enabled = true;
                } else {
                    
                    cooldownTimeLabel.enabled = false;
                }
            }
         }
    }
}
