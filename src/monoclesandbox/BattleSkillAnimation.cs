/*
 * Bundles the data for one skill in an asset: the clip to play, its motion rule, an audio pool,
 * effect prefabs for hit, miss and projectile outcomes, a material-effect animator parameter and a
 * timeline of extra effects. uniqueEffectAssetsUsed collects every non-null effect prefab across
 * those fields without repeats. PlayAudioFromPool plays one random clip from the pool through the
 * AudioManager singleton. The disabled debug fields hold -1 or false until set and show read-only
 * in the inspector.
 */
using jalvabex.prirovex.monocle.assets;
using jalvabex.prirovex.sharedcomponents;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using System.Collections.Generic;
using UnityEngine;

namespace jalvabex.prirovex.monoclesandbox
{
    /// <summary>
    /// Scriptable object that contains data for playing animations, playing character VFX, keeping track of all needed information for a given animation and those
    /// VFX. Scriptable object assets can be connected to a character asset object to mimic having animation data.
    /// </summary>
    [CreateAssetMenu(menuName = "Character Data/New BattleSkillAnimation", fileName = "BattleSkillAnimation", order = 11)]
    public class BattleSkillAnimation : ScriptableObject
    {
        [Header("Target Animation")]
        public AnimationClip animationClip;
        public BattleCharacterActionMotionRule actionMotionRule;
        public CharacterAudioPool animationAudioPool;

        [Header("Conditional Effects")]
        [Tooltip("This is the prefab used to play an effect on the target when this animation \"hits\" them.")]
        public IndependentEffectOrg hitTargetPrefab;
        [Tooltip("This is the prefab used to play an effect on the target when this animation \"misses\" them.")]
        public IndependentEffectOrg missTargetPrefab;
        [Tooltip("This is the prefab used to play an effect on the target when this animation uses a ranged projectile.")]
        public ProjectileEffectOrg projectileEffect;

        [Space]
        [Header("Character Material Effects")]
        [AnimatorParameterHash]
        public int materialEffectAnimationParameter;

        [DisableField] public bool hasHitEvent = false;
        [DisableField] public bool hasDuplicateEvents;

        [Header("Animation Effect Timeline")]
        [Reorderable]
        public List<TimelineAnimationEffect> animationEffectTimeline;

        [Space]
        [Header("Debug Clip Information")]
        [DisableField] public float startMotionDuration = -1;
        [DisableField] public float returnMotionDuration = -1;
        [DisableField] public float clipDuration = -1;
        [DisableField] public int uniqueEffectAssetCount = -1;

        /// <summary>
        /// Data on unique assets from this controller. No duplicates allowed.
        /// </summary>
        public List<IndependentEffectOrg> uniqueEffectAssetsUsed
        {
            // Builds a new list on every read, in the order hit, miss, projectile, then timeline
            // entries in list order. animationEffectTimeline must not be null here, or the foreach
            // throws.
            get
            {
                List<IndependentEffectOrg> list = new List<IndependentEffectOrg>();
                if (hitTargetPrefab != null && !list.Contains(hitTargetPrefab))
                {
                    list.Add(hitTargetPrefab);
                }
                if (missTargetPrefab != null && !list.Contains(missTargetPrefab))
                {
                    list.Add(missTargetPrefab);
                }
                if (projectileEffect != null && !list.Contains(projectileEffect))
                {
                    list.Add(projectileEffect);
                }
                // For example, hit = A, miss = A and a timeline of [B, A, null] yields [A, B].
                foreach (var item in animationEffectTimeline)
                {
                    if (item.effectPrefab != null && !list.Contains(item.effectPrefab))
                    {
                        list.Add(item.effectPrefab);
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// Plays any audio clip found in the chosen <see cref="CharacterAudioPool"/>
        /// </summary>
        public void PlayAudioFromPool()
        {
            // With no pool assigned nothing plays. An empty pool yields a null clip, which is
            // passed on as is.
            if (animationAudioPool != null)
            {
                AudioManager.GetInstance().PlayOneShotClip(animationAudioPool.GetAnyAudioClip());
            }
        }
    }
}
