/*
 * Fills one row of a skill level list: the icon, a current-or-next border, a level label and a
 * built-up description. The description may start with the skill name and cooldown. For Unique1
 * and Unique2 skills it then lists each triggered action group whose actions can proc at this
 * level, with localized trigger text. Other skill types list their plain actions, with an
 * environment or conduit restriction added first in battle tooltips. The Skill's current level
 * drives every level-dependent value, so callers set it before calling.
 */
using jalvabex.prirovex.monocle.combat;
using jalvabex.prirovex.sharedcomponents.core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
    public class SkillLevelInfoOrg : MonoBehaviour
    {
        public Image borderImage;
        public Image skillImage;
        public GameObject nextLevelBorder;
        public GameObject currentLevelBorder;
        public TMP_Text skillLevelLabel;
        public TMP_Text skillDescLabel;

        /// <summary>
        /// Called with three arguments from CardSkillUpgradePanelOrg, so the upgrade list always
        /// takes the non-battle path.
        /// </summary>
        public void Populate(MonocleAssetsManagementService assetsMgtService, Skill currentSkill, bool isCurrent, bool isBattleTooltip = false)
        {
            SkillDefinitionInfo skill = currentSkill.GetSkillDefinitionInfo();
            string skillIconName = skill.skillIconName;
            string bundleName = "icons";
            // Only the current row sets its icon; other rows keep the prefab's sprite.
            if (isCurrent)
            {
                skillImage.sprite = assetsMgtService.GetAsset<Sprite>(skillIconName, bundleName);
            }

            nextLevelBorder.gameObject.SetActive(!isCurrent);
            currentLevelBorder.gameObject.SetActive(isCurrent);

            skillLevelLabel.text = LocalizationManager.GetInstance().GetString("kLang_CardDetails.SkillLevel", currentSkill.GetSkillLevel().ToString());
            skillDescLabel.text = string.Empty;
            bool isCooldownReady = false;
            // Starts from the configured cooldown at the skill's current level.
            int skillCooldown = currentSkill.GetCooldownAmount(currentSkill.GetSkillLevel());
            if (isBattleTooltip)
            {
                skillDescLabel.text += LocalizationManager.GetInstance().GetString(skill.GetLocKeyForSkillName()) + "\n";
                // In a battle tooltip, a positive cooldown from the owner replaces the configured
                // one and selects the "ReadyIn" wording. For example, configured 3 and owner value
                // 2 gives ReadyIn 2, while an owner value of 0 gives Cooldown 3.
                int actualCooldown = currentSkill.GetOwner().GetCooldownTime(currentSkill);
                if (actualCooldown > 0)
                {
                    isCooldownReady = true;
                    skillCooldown = actualCooldown;
                }
            }

            // A cooldown of zero or less adds no cooldown line.
            if (skillCooldown > 0)
            {
                if(isBattleTooltip && isCooldownReady)
                {
                    skillDescLabel.text += LocalizationManager.GetInstance().GetString("kLang_CardDetails.ReadyIn", skillCooldown.ToString()) + "\n";
                }
                else
                {
                    skillDescLabel.text += LocalizationManager.GetInstance().GetString("kLang_CardDetails.Cooldown", skillCooldown.ToString()) + "\n";
                }
            }

            if (currentSkill.GetSkillType() == Skill.SkillTypes.Unique1 ||
                currentSkill.GetSkillType() == Skill.SkillTypes.Unique2)
            {
                // The "as" cast relies on Unique1 and Unique2 skills being UniqueSkill instances.
                UniqueSkill currUniqueSkill = currentSkill as UniqueSkill;
                foreach (UniqueSkill.TriggeredSkillActions triggers in currUniqueSkill.triggeredSkillActions)
                {
                    // A trigger group whose actions all have a proc chance of 0 at this level is
                    // left out entirely, trigger text included.
                    bool hasProc = false;
                    foreach (SkillAction act in triggers.triggeredSkillActions)
                    {
                        if (act.GetProcPctAtSkillLevel(currentSkill.GetSkillLevel()) > 0)
                        {
                            hasProc = true;
                        }
                    }

                    if(!hasProc)
                    {
                        continue;
                    }

                    // Earlier blocks end in a newline, so this adds a blank line between sections.
                    if(!string.IsNullOrEmpty(skillDescLabel.text))
                    {
                        skillDescLabel.text += "\n";
                    }

                    string skillTrigger = string.Empty;
                    // Required tags are localized and joined with ", ", then passed to the "Tag"
                    // variant of the trigger key. For example, two tags give
                    // "kLang_SkillsDesc_Trigger.<trigger>Tag" with "A, B".
                    if (skill.skillTriggerRequiredTags != null && skill.skillTriggerRequiredTags.Count > 0)
                    {
                        string tags = string.Empty;
                        for(int i=0; i< skill.skillTriggerRequiredTags.Count; i++)
                        {
                            if(i != 0)
                            {
                                tags += ", ";
                            }

                            tags += LocalizationManager.GetInstance().GetString("kLang_Tag." + skill.skillTriggerRequiredTags[i]);
                        }

                        skillTrigger = LocalizationManager.GetInstance().GetString("kLang_SkillsDesc_Trigger." + triggers.trigger + "Tag", tags);
                    }
                    else
                    {
                        skillTrigger = LocalizationManager.GetInstance().GetString("kLang_SkillsDesc_Trigger." + triggers.trigger);
                    }

                    skillDescLabel.text += LocalizationManager.GetInstance().GetString("kLang_CardDetails.Trigger", skillTrigger);
                    skillDescLabel.text += "\n";
                    foreach (SkillAction actions in triggers.triggeredSkillActions)
                    {
                        skillDescLabel.text += actions.GetSkillActionsString();
                        skillDescLabel.text += "\n";
                    }
                }
            }
            else
            {
                // Restriction notes appear only in battle tooltips. Environment skills need at
                // least one environment tag, since index 0 is read.
                if(isBattleTooltip)
                {
                    if (currentSkill.GetSkillType() == Skill.SkillTypes.Environment)
                    {
                        string environment = LocalizationManager.GetInstance().GetString("kLang_Tag." + skill.environmentTags[0]);
                        skillDescLabel.text += LocalizationManager.GetInstance().GetString("kLang_CardDetails.EnvironmentRestriction", environment);
                    }
                    else if (currentSkill.GetSkillType() == Skill.SkillTypes.Leader)
                    {
                        skillDescLabel.text += LocalizationManager.GetInstance().GetString("kLang_CardDetails.ConduitRestriction");                        
                    }
                }

                foreach (SkillAction act in currentSkill.GetSkillActionsList())
                {
                    // A newline goes before each action only when text already exists, so the
                    // label never starts with a blank line.
                    if (!string.IsNullOrEmpty(skillDescLabel.text))
                    {
                        skillDescLabel.text += "\n";
                    }

                    skillDescLabel.text += act.GetSkillActionsString();
                }
            }
        }
    }
}
