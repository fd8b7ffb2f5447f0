/*
 * Applies one element rule from a rules asset to a node's visuals: the icon sprite, mesh tint,
 * particle colour and rate, and whether the orb is shown. SetElementRule is the single path that
 * does this, and random picks, inspector edits and the context-menu items all call it. It stores
 * the target sprite and colours in fields first, then UpdateVertexColors pushes them to the
 * renderers in one pass. Initialize must supply the assets service before any rule with an icon
 * name is applied, because the icon lookup goes through it.
 */
namespace jalvabex.prirovex.monocle
{
    using System;
    using jalvabex.prirovex.sharedcomponents;
    using jalvabex.prirovex.sharedcomponents.core;
    using UnityEngine;

    public class PVPNodeOrg : MonoBehaviour
    {
        [Header("Rules")]
        public PVPElementAssetRules currentRules;
        [SerializeField]
        [DisableField]
        Sprite targetSprite;
        [SerializeField]
        [DisableField]
        Color32 targetColor;
        [SerializeField]
        [DisableField]
        Color32 targetParticleColor;

        [Space]
        [Header("Renderers")]
        public MeshRenderer centerRenderer;
        public MeshRenderer orbRenderer;
        public MeshRenderer arenaRenderer;
        public SpriteRenderer elementRenderer;
        public ParticleSystem particle;

        public ElementRuleType currentElement = ElementRuleType.Dark;
        Vector3 defaultSpriteScale = new Vector3(0.34f, 0.34f, 0.34f);

        MonocleAssetsManagementService assetsMgtService;


        void Awake()
        {

            // In play mode the serialized element is reset to None at startup, so currentElement
            // only holds a real rule after SetElementRule runs.
            if (Application.isPlaying)
            {
                currentElement = ElementRuleType.None;
            }
        }

        void OnValidate()
        {
            // Inspector edits made during play mode reapply the chosen element right away.
            if (Application.isPlaying)
            {
                SetElementRule(currentElement);
            }
        }

        public void Initialize(MonocleAssetsManagementService assetsMgtService)
        {
            this.assetsMgtService = assetsMgtService;
        }

        public void SetRandomRule(bool includeNone=false)
        {

            // The random index itself is cast to the enum rather than read from values. This gives
            // the matching member only when the enum's underlying values run 0..Length-1.
            var values = Enum.GetValues(typeof(ElementRuleType));
            var startIndx = includeNone ? 0 : 1;
            var maxIndex = values.Length;
            // The int overload of Random.Range excludes its maximum. With 5 enum values and
            // includeNone false, it returns 1 to 4, so index 0 is never picked.
            var randomIndex = UnityEngine.Random.Range(startIndx, maxIndex);
            SetElementRule((ElementRuleType)randomIndex);
        }

        public void SetDifficultyEffect(float difficulty, bool enabled)
        {
            // The emission module is a struct handle that writes straight through to the particle
            // system. rateOverTime takes the difficulty value directly as particles per second.
            var settings = particle.emission;
            settings.enabled = enabled;
            settings.rateOverTime = difficulty;
        }

        public void EnableOrb(bool enabled)
        {
            if (orbRenderer != null)
                orbRenderer.gameObject.SetActive(enabled);
        }

        public void SetElementRule(ElementRuleType element)
        {
            // Without a rules asset, nothing changes at all, including currentElement.
            if (currentRules == null)
            {
                return;
            }
            var nextRule = currentRules.GetRule(element);
            // Element sprite
            if (string.IsNullOrEmpty(nextRule.iconName))
            {
                targetSprite = null;
            }
            else if(targetSprite == null)
            {
                // This is the first icon after having none. Its scale resets to defaultSpriteScale
                // (0.34 on each axis) instead of being derived from a previous sprite.
                targetSprite = assetsMgtService.GetIcon(nextRule.iconName);
                elementRenderer.transform.localScale = defaultSpriteScale;
            }
            else
            {
                // The renderer's bounds and scale are read before the lookup. The new scale is the
                // old scale times the ratio of the bounds width before the lookup to the width
                // after it.
                var originalSize = elementRenderer.bounds;
                var originalScale = elementRenderer.transform.localScale;
                targetSprite = assetsMgtService.GetIcon(nextRule.iconName);
                var newScale = originalScale * (originalSize.size.x / elementRenderer.bounds.size.x);
                elementRenderer.transform.localScale = newScale;
            }
            // Only fields change here; the renderers are updated in UpdateVertexColors at the end.
            targetColor = nextRule.color;
            targetParticleColor = nextRule.particleColor;

            // Orb
            EnableOrb(nextRule.orbEnabled);

            // Difficulty Level
            SetDifficultyEffect(nextRule.difficultyLevel,nextRule.difficultyEnabled);
            // currentElement is recorded before repainting, so the toggle and reset menu items
            // read the rule that was just applied.
            currentElement = element;
            UpdateVertexColors();
        }


        void UpdateVertexColors()
        {
            if (centerRenderer != null)
            {

                // MeshFilter.mesh returns a per-object mesh instance, so the tint affects only
                // this node's meshes and not the shared asset.
                ApplyVertexColor(centerRenderer.GetComponent<MeshFilter>().mesh, targetColor);
            }
            if (orbRenderer != null)
            {
                ApplyVertexColor(orbRenderer.GetComponent<MeshFilter>().mesh, targetColor);

            }
            if (arenaRenderer != null)
            {
                ApplyVertexColor(arenaRenderer.GetComponent<MeshFilter>().mesh, targetColor);
            }
            // The particle system and element renderer are not null-checked, so both must be
            // assigned.
            SetParticleStartColor(particle, targetParticleColor);
            elementRenderer.sprite = targetSprite;

        }

        void ApplyVertexColor(Mesh mesh, Color32 color, bool markAsNonReadable = false)
        {
            if(mesh == null)
            {
                return;
            }
            // MarkDynamic hints that the mesh will be rewritten often, since every rule change
            // rewrites its colours.
            mesh.MarkDynamic();
            // Apply color to each vertex
            var colors = new Color32[mesh.vertexCount];
            // Every vertex gets the same colour, so the mesh is tinted in one flat colour.
            for (int i = 0; i < mesh.vertexCount; i++)
            {
                colors[i] = color;
            }
            mesh.colors32 = colors;
            // With the default false, the CPU copy stays readable, so later rule changes can write
            // the colours again.
            mesh.UploadMeshData(markAsNonReadable);
        }

        void SetParticleStartColor(ParticleSystem particleSystem, Color32 color)
        {
            var main = particleSystem.main;
            // Color32 converts implicitly to Color, mapping channels 0–255 to 0–1.
            Color particleColor = color;
            main.startColor = particleColor;
        }

        [ContextMenu("Set Random Rule")]
        public void SetRandomRuleContextItem()
        {
            if (!Application.isPlaying)
            {
                return;
            }

            SetRandomRule();
        }

        [ContextMenu("Toggle Particles")]
        public void ToggleParticleEffect()
        {
            if (!Application.isPlaying)
            {
                return;
            }
            // currentRules must be set here; unlike SetElementRule, this path has no null guard.
            var rule = currentRules.GetRule(currentElement);

            var settings = particle.emission;
            // It flips the current emission state and restores the rule's own rate, so toggling on
            // does not keep an earlier rate.
            SetDifficultyEffect(rule.difficultyLevel, !settings.enabled);
        }

        [ContextMenu("Toggle Orb")]
        public void ToggleOrb()
        {
            if (!Application.isPlaying)
            {
                return;
            }

            // When there is no orb renderer, false is passed, and EnableOrb then does nothing.
            EnableOrb(orbRenderer != null ? !orbRenderer.gameObject.activeSelf : false);
        }

        [ContextMenu("Reset Vertex Colors")]
        void ResetVertexColors()
        {
            // This reapplies the current element, which rebuilds the vertex colours from the
            // stored rule. Unlike the other menu items, it has no play-mode check.
            SetElementRule(currentElement);
        }
    }
}
