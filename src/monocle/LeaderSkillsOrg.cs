/// <summary>
/// LeaderSkillsOrg populates view elements on a detail screen related to the leader skill of the currently viewed
/// character.
/// </summary>
namespace jalvabex.prirovex.monocle
{
    using jalvabex.prirovex.sharedcomponents.core;
    using UnityEngine;

    using UnityEngine.UI;
    using TMPro;
    using jalvabex.prirovex.monocle.combat;
    /// <summary>
    /// Inputs for LeaderSkillsOrg; only cardDefinitionService and cardStateInfo are read by it.
    /// </summary>
    public class LeaderSkillsOrgParams : IViewOrganizerParameter
    {
        public MissionDefinitionInfo currentMissionInfo;
        public CardDefinitionService cardDefinitionService;
        public EquipmentRulesService equipmentRulesService;

        public CardStateInfo cardStateInfo;
    }
    public class LeaderSkillsOrg : MonoBehaviour, IViewOrganizer
    {
        /// <summary>
        /// Object encapsulating the leader skills label text.
        /// </summary>
        [SerializeField]
        TMP_Text leaderSkillLabel;
        /// <summary>
        /// Object encapsulating the leader skills image.
        /// </summary>
        [SerializeField]
        Image leaderSkillImg;

        [SerializeField]
        TMP_Text leaderSkillLevel;

        /// <summary>
        /// This is the Leader Skill for the currently viewed character. If there isn't a leader skill,
        /// this will be null.
        /// </summary>
        protected Skill currentLeaderSkill;

        protected LeaderSkillsOrgParams p;

        /// <summary>
        /// Populate populates elements associated with the leader skills into
        /// the view element assigned to the inspector.
        /// </summary>
        public void Populate(IViewOrganizerParameter parameters)
        {
            // Throws InvalidCastException if handed a parameter object of any other type; p is
            // kept because CreateSkillGameObject reads its card service.
            p = (LeaderSkillsOrgParams)parameters;
            PopulateLeaderSkills(p.cardStateInfo);
        }

        /// <summary>
        /// Clear all of the data and the GameObjects associated with a view organizer. Note that it should not
        /// clear the UI elements already assigned in the inspector.
        /// </summary>
        public void Clear()
        {
            // Destroy is deferred to the end of the frame, so the child object still exists
            // briefly after this returns.
            if (currentLeaderSkill != null)
            {
                UnityEngine.Object.Destroy(currentLeaderSkill.gameObject);
                currentLeaderSkill = null;
            }
            leaderSkillLabel.text = string.Empty;
            leaderSkillImg.sprite = null;
            // Hides the image's parent container, not just the image, matching the "none" state in
            // PopulateLeaderSkills.
            leaderSkillImg.transform.parent.gameObject.SetActive(false);
        }

        /// <summary>
        /// GetLeaderSkillLabel is used by the Onboarding tutorial system to retrieve the Leader Skill label text.
        /// </summary>
        public string GetLeaderSkillLabel()
        {
            return leaderSkillLabel.text;
        }

        /// <summary>
        /// PopulateLeaderSkills actually sets the UI elements with the content in the character's leader skill.
        /// </summary>
        protected void PopulateLeaderSkills(CardStateInfo csi)
        {
            Debug.Log("PopulateLeaderSkills+++");

            // Must run before the branch below, since it replaces or clears currentLeaderSkill
            // that the branch reads.
            CreateSkillGameObject(csi);

            if (currentLeaderSkill == null)
            {
                // Level text is cleared here, while Clear does not touch it.
                leaderSkillLabel.text = "Leader Skill: none";
                leaderSkillLevel.text = string.Empty;
                leaderSkillImg.sprite = null;
                leaderSkillImg.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                leaderSkillLabel.text = LocalizationManager.GetInstance().GetString(
                    currentLeaderSkill.GetSkillDefinitionInfo().GetLocKeyForSkillName());
                // Indexing skillLevels by skillId assumes the character's state holds an entry for
                // this skill; a missing key throws instead of showing a level.
                leaderSkillLevel.text = "Level " + csi.skillLevels[currentLeaderSkill.skillId].ToString("N0");
                leaderSkillImg.sprite = currentLeaderSkill.CreateSkillImageSprite();
                leaderSkillImg.transform.parent.gameObject.SetActive(true);
            }

            Debug.Log("PopulateLeaderSkills---");
        }

        /// <summary>
        /// CreateSkillGameObject instantiates the object and populates it with the skill components.
        /// </summary>
        protected void CreateSkillGameObject(CardStateInfo csi)
        {
            // Destroy any skill left from an earlier call so repeated population does not pile up
            // child objects.
            if (currentLeaderSkill != null)
            {
                UnityEngine.Object.Destroy(currentLeaderSkill.gameObject);
                currentLeaderSkill = null;
            }

            // A null card state leaves currentLeaderSkill null, so the panel shows "none".
            if (csi != null)
            {
                CardDefinitionInfo cardDefinitionInfo = p.cardDefinitionService.GetCardDefinition(csi.cardDefinitionID);

                SkillDefinitionInfo leaderSkillInfo = null;
                // Only the first skill whose type string matches Leader is used; later matches are
                // ignored, and none leaves the skill null.
                foreach (SkillDefinitionInfo sdi in cardDefinitionInfo.skillsList)
                {
                    if (sdi.skillType.Equals(Skill.SkillTypes.Leader.ToString()))
                    {
                        leaderSkillInfo = sdi;
                        break;
                    }
                }

                if (leaderSkillInfo != null)
                {
                    var component = new GameObject(leaderSkillInfo.skillName);
                    component.name = leaderSkillInfo.skillName;
                    component.transform.SetParent(this.gameObject.transform);
                    // The skill is a component on a new child object of this organizer, so
                    // destroying that child is what disposes the skill.
                    this.currentLeaderSkill = Skill.AddSkillComponent(leaderSkillInfo, component);
                    this.currentLeaderSkill.PopulateFromSkillDefinitionInfo(null, leaderSkillInfo, p.cardDefinitionService);

                    if (csi != null)
                    {
                        this.currentLeaderSkill.SetSkillLevel(csi.GetSkillLevel(leaderSkillInfo));
                    }
                }
            }
        }
    }
}
