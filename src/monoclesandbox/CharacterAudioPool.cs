/*
 * Stores a serialized list of audio clips and hands back one chosen uniformly at random, or null
 * when the list is empty or missing.
 */
using jalvabex.prirovex.sharedcomponents;
using System.Collections.Generic;
using UnityEngine;

namespace jalvabex.prirovex.monoclesandbox
{
    /// <summary>
    /// Contains any number of clips wherein one is chosen randomly.
    /// </summary>
    [CreateAssetMenu(fileName = "CharacterAudioPool", menuName = "Character Data/CharacterAudioPool", order = 2)]
    public class CharacterAudioPool : ScriptableObject
    {
        [Reorderable]
        [SerializeField] private List<AudioClip> audioClips = new List<AudioClip>();

        /// <summary>
        /// Returns the asset's own list, so changes made by the caller alter the asset.
        /// </summary>
        public List<AudioClip> GetAudioClips()
        {
            return audioClips;
        }

        public AudioClip GetAnyAudioClip()
        {
            if (audioClips == null || audioClips.Count == 0)
            {
                return null;
            }

            // Select random
            int randomIndex = 0;
            // Integer Random.Range excludes its maximum, so three clips give index 0, 1 or 2. A
            // single clip skips the draw.
            if (audioClips.Count > 1)
            {
                randomIndex = UnityEngine.Random.Range(0, audioClips.Count);
            }

            return audioClips[randomIndex];
        }
    }
}
