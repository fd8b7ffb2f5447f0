/*
 * Holds a named set of basic and critical BattleSkillAnimation entries plus two hashes, and hands
 * out entries by index or at random. Each getter that picks an entry with a clip raises
 * OnOverrideAnimationEvent with nameHash and that clip, so subscribers can swap the clip in.
 * Critical getters fall back to the basic list when useCriticalAnimations is false. An index past
 * the end of a list is redirected to 0. GetAnimationEffectAssets gathers the distinct effect
 * assets used across both lists.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using jalvabex.prirovex.sharedcomponents;
using jalvabex.prirovex.monoclesandbox;

namespace jalvabex.prirovex.monocle.assets
{
    /// <summary>
    /// Animation play group. Contains an array of animations.
    /// </summary>
    [CreateAssetMenu(fileName = "ExampleAnimationPlayGroup", menuName = "Character Data/Examples/Create Example AnimationPlayGroup")]
    public class AnimationPlayGroup : ScriptableObject
    {
        public delegate void OverrideAnimationDelegate(int nameHash, AnimationClip animationClip);

        [DisableField]
        public string groupName;
        [DisableField]
        public int nameHash;
        [DisableField]
        public int parameterHash;
        [DisableField]
        public AnimationClip targetReplacableClip;
        public bool useCriticalAnimations;

        [Reorderable]
        public List<BattleSkillAnimation> animations = new List<BattleSkillAnimation>();

        [Reorderable]
        public List<BattleSkillAnimation> criticalAnimations = new List<BattleSkillAnimation>();

        public static AnimationPlayGroup CreateInstance(string name, int nameHash, int parameterHash, bool useCriticalAnimations = false)
        {
            AnimationPlayGroup instance = ScriptableObject.CreateInstance<AnimationPlayGroup>();
            // Spaces are stripped for the asset name, so "Heavy Slash" becomes
            // "AnimGroupHeavySlash", while groupName keeps the original text.
            instance.name = "AnimGroup" + name.Replace(" ", string.Empty);
            instance.groupName = name;
            instance.nameHash = nameHash;
            instance.parameterHash = parameterHash;
            
            instance.useCriticalAnimations = useCriticalAnimations;

            return instance;
        }

        /// <summary>
        /// The empty default lets the getters raise this event with no subscribers. Destroy sets it
        /// to null, and the getters raise it without a null check, so they belong before Destroy.
        /// </summary>
        public event OverrideAnimationDelegate OnOverrideAnimationEvent = (a, b) => { };

        public void Destroy()
        {
            OnOverrideAnimationEvent = null;
        }

        public BattleSkillAnimation GetSpecificAnimation(int index)
        {
            // Only the upper bound is checked: with 3 entries, index 5 becomes 0. On an empty list
            // index 0 is also out of range, so the indexer throws.
            if(index >= animations.Count)
            {
                Debug.LogWarningFormat("[{0}] {1} does not have an animation at index {2}. Falling back to 0.", GetType().Name, groupName, index);
                index = 0;
            }

            var battleSkillAnimation = animations[index];

            // A null entry, or an entry without a clip, is returned without raising the event.
            if(battleSkillAnimation != null && battleSkillAnimation.animationClip != null)
            {
                OnOverrideAnimationEvent(nameHash, battleSkillAnimation.animationClip);
            }

            return battleSkillAnimation;
        }

        public BattleSkillAnimation GetSpecificCriticalAnimation(int index)
        {
            if(!useCriticalAnimations)
            {
                Debug.LogWarningFormat("[{0}] {1}'s critical animations are not enabled; falling back to the basic list.", GetType().Name, groupName);

                return GetSpecificAnimation(index);
            }

            if(index >= criticalAnimations.Count)
            {
                Debug.LogWarningFormat("[{0}] {1} does not have a critical animation at index {2}.", GetType().Name, groupName, index);
                index = 0;
            }

            var battleSkillAnimation = criticalAnimations[index];

            if(battleSkillAnimation != null && battleSkillAnimation.animationClip != null)
            {
                OnOverrideAnimationEvent(nameHash, battleSkillAnimation.animationClip);
            }

            return battleSkillAnimation;
        }

        public BattleSkillAnimation GetRandomAnimation()
        {
            // Random.Range with int arguments excludes the maximum, giving an index from 0 to
            // Count - 1.
            var randomIndex = Random.Range(0, animations.Count);

            return GetSpecificAnimation(randomIndex);
        }

        public BattleSkillAnimation GetRandomAnimation(out int randomIndex)
        {
            randomIndex = Random.Range(0, animations.Count);

            return GetSpecificAnimation(randomIndex);
        }

        public BattleSkillAnimation GetRandomCriticalAnimation()
        {
            if(!useCriticalAnimations)
            {
                Debug.LogWarningFormat("[{0}] {1}'s critical animations are not enabled; falling back to the basic list.", GetType().Name, groupName);

                return GetRandomAnimation();
            }

            // The range comes from the basic list's count. With 4 basic and 2 critical entries, a
            // draw of 3 is redirected to critical index 0.
            var randomIndex = Random.Range(0, animations.Count);

            return GetSpecificCriticalAnimation(randomIndex);
        }

        public BattleSkillAnimation GetRandomCriticalAnimation(out int randomIndex)
        {
            if(!useCriticalAnimations)
            {
                Debug.LogWarningFormat("[{0}] {1}'s critical animations are not enabled; falling back to the basic list.", GetType().Name, groupName);

                return GetRandomAnimation(out randomIndex);
            }

            // randomIndex reports the raw draw, which can differ from the index of the entry
            // returned after a redirect to 0.
            randomIndex = Random.Range(0, animations.Count);

            return GetSpecificCriticalAnimation(randomIndex);
        }

        public List<IndependentEffectOrg> GetAnimationEffectAssets()
        {
            List<BattleSkillAnimation> animationList = new List<BattleSkillAnimation>();

            // Either list may be null, and a null list is skipped.
            if(animations != null)
            {
                animationList.AddRange(animations);
            }
                
            if(criticalAnimations != null)
            {
                animationList.AddRange(criticalAnimations);
            }

            List<IndependentEffectOrg> uniqueEffectList = new List<IndependentEffectOrg>();

            foreach(var animation in animationList)
            {
                // Null list entries are skipped.
                if(animation == null)
                {
                    continue;
                }

                // Effects already in uniqueEffectList are filtered out, so the result keeps
                // first-seen order with no repeats across animations. Each Contains call is a
                // linear scan.
                uniqueEffectList.AddRange(animation.uniqueEffectAssetsUsed.Where(x => !uniqueEffectList.Contains(x)));
            }

            return uniqueEffectList;
        }
    }
}
