using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using jalvabex.prirovex.monocle.popcorn;

namespace jalvabex.prirovex.monocle.combat
{
    /// <summary>
    /// The overlay that follows a combatant on screen: its health bar, the icons of its ongoing
    /// status effects and its popcorn texts.
    /// </summary>
    public class CharacterStatusOrg : MonoBehaviour
    {
        [SerializeField] private Image healthFill;
        [SerializeField] private Image[] statusEffectIcons;
        [SerializeField] private PopcornEmitter popcornEmitter;

        private CombatCardState combatCardState;
        private CardRulesService cardRulesService;
        private MonocleAssetsManagementService assetsMgtService;
        private GameObject anchor;

        /// <summary>
        /// Attaches the overlay to the battle overlay and shows the combatant's current state.
        /// </summary>
        public void Initialize(CombatCardState combatCardState, CardRulesService cardRulesService, MonocleAssetsManagementService assetsMgtService, GameObject overlay)
        {
            this.combatCardState = combatCardState;
            this.cardRulesService = cardRulesService;
            this.assetsMgtService = assetsMgtService;

            if (overlay != null)
            {
                transform.SetParent(overlay.transform, false);
            }

            Refresh();
            UpdateStatusEffectIcons();
        }

        /// <summary>
        /// The overlay follows the anchor; popcorn faces the camera.
        /// </summary>
        public void SetCamera(Camera referenceCamera, GameObject anchor)
        {
            this.anchor = anchor;
            if (popcornEmitter != null)
            {
                popcornEmitter.SetCamera(referenceCamera);
            }
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Health bar from the combatant's current and maximum health.
        /// </summary>
        public void Refresh()
        {
            if (combatCardState == null || healthFill == null)
            {
                return;
            }
            int maxHealth = combatCardState.GetMaxHealth();
            healthFill.fillAmount = maxHealth > 0 ? Mathf.Clamp01(combatCardState.health / maxHealth) : 0f;
        }

        /// <summary>
        /// One icon per ongoing, used status effect that has an icon, in order; the other icon
        /// slots are hidden.
        /// </summary>
        public void UpdateStatusEffectIcons()
        {
            if (combatCardState == null || statusEffectIcons == null)
            {
                return;
            }

            List<Sprite> icons = new List<Sprite>();
            foreach (SkillActionResult effect in combatCardState.ongoingSkillActionEffects)
            {
                if (effect == null || !effect.isUsed)
                {
                    continue;
                }
                string iconName = cardRulesService.GetIconForStatusEffect(effect.skillActionResultFlag, effect.affectedBuffStat);
                if (!string.IsNullOrEmpty(iconName))
                {
                    icons.Add(assetsMgtService.GetIcon(iconName));
                }
            }

            for (int i = 0; i < statusEffectIcons.Length; i++)
            {
                bool used = i < icons.Count;
                statusEffectIcons[i].gameObject.SetActive(used);
                if (used)
                {
                    statusEffectIcons[i].sprite = icons[i];
                }
            }
        }

        public void ShowPopcorn(string text, PopcornDisplay popcornDisplay)
        {
            if (popcornEmitter != null)
            {
                popcornEmitter.FirePopcorn(text, popcornDisplay);
            }
        }

        void LateUpdate()
        {
            if (anchor != null)
            {
                transform.position = anchor.transform.position;
            }
        }
    }
}
