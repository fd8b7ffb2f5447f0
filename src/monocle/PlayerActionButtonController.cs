/*
 * Turns presses on skill buttons into either a skill use or a skill tooltip on the battle view.
 * Each OnPress method records which kind of button is held and resets a timer. While a press is
 * held, Update decides when the tooltip should appear and requests it once. OnRelease hides any
 * tooltip and, for a short tap on a manual skill, uses that skill.
 */
using jalvabex.prirovex.monocle.combat;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
    public class PlayerActionButtonController : MonoBehaviour
    {
        [SerializeField]
        BattleStageView view;
        [SerializeField]
        PlayerActionPanelOrg playerActionPanelOrg;


        /// <summary>
        /// None marks that no button is held; Update throws if a press is active with this value.
        /// </summary>
        public enum PlayerActionButtonSkillType
        {
            None,
            Manual,
            Unique1,
            Unique2,
            Leader,
        }

        PlayerActionButtonSkillType currentPabst = PlayerActionButtonSkillType.None;

        bool isPressed = false;
        bool isEnabled = false;
        int skillIndex = 0;
        /// <summary>
        /// Seconds the current press has been held; cleared on each press, on release and on every
        /// frame where nothing is pressed.
        /// </summary>
        float currentTime = 0;
        /// <summary>
        /// Hold threshold in seconds: at 60 fps about 30 frames of holding a manual button bring up
        /// its tooltip, and letting go sooner counts as a tap.
        /// </summary>
        float holdTime = 0.5f;


        void Start()
        {
            // Checked in Start so that a missing view reference fails as soon as the object
            // starts.
            if (view == null)
            {
                throw new UnityException(this + " requires a BattleStageView reference.");
            }
        }

        void Update()
        {
            if (isPressed)
            {
                // Cooldown is checked on every held frame, so a manual skill that is cooling down
                // shows its tooltip on the first frame instead of after holdTime.
                bool isManualOnCooldown = false;
                var currentSkill = playerActionPanelOrg.GetSkillFromIndex(skillIndex);
                var currentCCS = playerActionPanelOrg.GetActiveCombatCardState();
                int cooldownTime = currentCCS.GetCooldownTime(currentSkill);
                if (cooldownTime > 0)
                {
                    isManualOnCooldown = true;
                }

                bool isEnabling = false;
                // The timer advances before the threshold check, so the frame that crosses
                // holdTime already shows the tooltip.
                currentTime += Time.deltaTime;
                if (currentTime >= holdTime)
                {
                    isEnabling = true;
                }

                //if a manual is on cooldown, we don't want to wait for holdTime to elapse to display the tooltip
                if ( currentPabst == PlayerActionButtonSkillType.Manual )
                {
                    if (isManualOnCooldown)
                    {
                        isEnabling = true;
                    }
                }
                else //always need to enable the tooltip if not a manual button
                    isEnabling = true;

                //if the timer hasn't exceeded holdTime, break out
                if (!isEnabling)
                {
                    return;
                }

                //if we're in the enabling state but the tooltip hasn't been enabled
                if (!isEnabled)
                {
                    // Setting isEnabled first means the tooltip is requested once per press even
                    // though this block runs on every held frame.
                    isEnabled = true;

                    if ( currentPabst == PlayerActionButtonSkillType.Manual ) 
                    {
                        view.OnUseManualSkillTooltip(currentSkill); 
                        view.input.isShowingSkillTooltip = true;
                    }
                    if ( currentPabst == PlayerActionButtonSkillType.Unique1 ) 
                    {
                        view.OnUseUniqueSkillTooltip(0);  
                        view.input.isShowingSkillTooltip = true;
                    }
                    if ( currentPabst == PlayerActionButtonSkillType.Unique2 )
                    {
                        view.OnUseUniqueSkillTooltip(1); 
                        view.input.isShowingSkillTooltip = true;
                    }
                    if ( currentPabst == PlayerActionButtonSkillType.Leader )
                    {
                        view.OnUseLeaderSkillTooltip();  
                        view.input.isShowingSkillTooltip = true;
                    }

                    // Reached on the first held frame when no type is set, because every
                    // non-manual type, None included, enables at once.
                    if (currentPabst == PlayerActionButtonSkillType.None)
                    {
                        throw new UnityException(
                            string.Format("No {0} is set on {1}. Check your {2} settings.", typeof(PlayerActionButtonSkillType), this, typeof(Button))
                        );
                    }
                }
            }
            else
            {
                currentTime = 0;
            }
        }

        /// <summary>
        /// A second press while already pressed acts as a cancel, closing any tooltip and
        /// clearing the skill type.
        /// </summary>
        public void OnPressUnique1()
        {
            if (isPressed)
            {
                isPressed = false;
                isEnabled = false;
                view.OnEndTooltip();
                currentPabst = PlayerActionButtonSkillType.None;
                return;
            }
            currentPabst = PlayerActionButtonSkillType.Unique1;
            isPressed = true;
            isEnabled = false;
            currentTime = 0;
        }
        public void OnPressUnique2()
        {
            if (isPressed)
            {
                isPressed = false;
                isEnabled = false;
                view.OnEndTooltip();
                currentPabst = PlayerActionButtonSkillType.None;
                return;
            }
            currentPabst = PlayerActionButtonSkillType.Unique2;
            isPressed = true;
            isEnabled = false;
            currentTime = 0;
        }
        public void OnPressLeader()
        {
            if (isPressed)
            {
                isPressed = false;
                isEnabled = false;
                view.OnEndTooltip();
                currentPabst = PlayerActionButtonSkillType.None;
                return;
            }
            currentPabst = PlayerActionButtonSkillType.Leader;
            isPressed = true;
            isEnabled = false;
            currentTime = 0;
        }
        /// <summary>
        /// skillIndex is stored only on a press that starts a hold; Update and OnRelease use it to
        /// look up the skill on the action panel.
        /// </summary>
        public void OnPressManual(int index)
        {
            if (isPressed)
            {
                isPressed = false;
                isEnabled = false;
                view.OnEndTooltip();
                currentPabst = PlayerActionButtonSkillType.None;
                return;
            }
            currentPabst = PlayerActionButtonSkillType.Manual;
            isPressed = true;
            isEnabled = false;
            currentTime = 0;
			skillIndex = index;
        }

        public void OnRelease()
        {
            isPressed = false;

            //if the tooltip was enabled, make sure we turn it off
            if (isEnabled)
            {
                isEnabled = false;
                view.OnEndTooltip();
            }

            // Only manual buttons act on a tap: released after 0.3s the skill is used, while after
            // 0.6s only the tooltip was shown; other button types never use a skill here.
            if (currentTime < holdTime && currentPabst == PlayerActionButtonSkillType.Manual)
            {
                Skill s= playerActionPanelOrg.GetSkillFromIndex(skillIndex);
                view.OnUseManualSkillButton(s);
            }

            // Clearing the type and timer readies the controller for the next press.
            currentPabst = PlayerActionButtonSkillType.None;
            currentTime = 0;
        }

    }
}
