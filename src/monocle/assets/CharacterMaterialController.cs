/*
 * Drives shader effects on a character's renderers. Initialize collects every Renderer under the
 * parent and splits them into prop targets (name starts with the prop prefix) and base targets. It
 * seeds the two property components from the first material in each group and gives each target
 * its own copy of its material. Each frame, Update copies the property components into
 * CharacterMaterialData snapshots and passes them to the targets, which rewrite their material
 * only when the snapshot differs from the last one applied. Cleanup runs on disable and at the
 * start of Initialize, and puts the original shared materials back. Initialize must run before
 * Update, because the target lists and the animator are set only there.
 */
using System;
using System.Collections.Generic;
using jalvabex.prirovex.monocle.assets;
using jalvabex.prirovex.sharedcomponents;
using UnityEngine;

namespace jalvabex.prirovex.monocle.assets {

	public class CharacterMaterialController : MonoBehaviour {

		/// <summary>
		/// Renderer name prefix that puts a target into the prop group rather than the base group.
		/// </summary>
		private const string kPrefixProp = "AttachedProp";

		private Animator m_animator;
		[HideInInspector]
		public CharacterMaterialProperties baseMaterialProperties;
		[HideInInspector]
		public CharacterMaterialProperties propMaterialProperties;
		[Space]
		public bool splitPropEffectControls = false;

		[SerializeField]
		[Reorderable]
		private List<CharacterMaterialTarget> m_allTargets = new List<CharacterMaterialTarget>();
		private List<CharacterMaterialTarget> m_baseTargets;
		private List<CharacterMaterialTarget> m_propTargets;

		/// <summary>
		/// Snapshots handed to targets; reused objects, refreshed in place each frame by
		/// UpdateData.
		/// </summary>
		private CharacterMaterialData m_baseData = new CharacterMaterialData();
		private CharacterMaterialData m_propData = new CharacterMaterialData();

		[ContextMenu("Debug: Reinitialize")]
		public void Initialize() {
			// Must come first: restoring the default materials means the new targets built below
			// capture the original sharedMaterial, not the modified copy still on the renderer.
			Cleanup();
			
			// Requires an Animator on this object; m_animator is assigned nowhere else.
			m_animator = GetComponent<Animator>();
			// Each property component is added only when missing, so a second Initialize
			// reuses the ones already on the object.
			if (baseMaterialProperties == null) {
				baseMaterialProperties = gameObject.AddComponent<CharacterMaterialProperties>();
			}
			if (propMaterialProperties == null) {
				propMaterialProperties = gameObject.AddComponent<CharacterPropMaterialProperties>();
			}
			m_animator.Rebind();
			InitializeMaterialTargets();

			// Verification only logs warnings for missing shader properties and does not stop
			// initialization.
			VerifyMaterialsOnTargets();
			
			// Depends on the target lists built just above.
			PopulateControllerProperties();
			
			foreach (var target in m_allTargets) {
				// Every target, prop ones included, starts from base data; they are all marked
				// dirty, so the first Update writes the real values either way.
				target.Initialize(m_baseData);
			}
		}

		private void VerifyMaterialsOnTargets() {
			foreach (var target in m_allTargets) {
				target.VerifyMaterial();
			}
		}

		/// <summary>
		/// Copies material values into the inspector fields, so the controls start at what the
		/// first material of each group already shows; an empty group leaves its component's values
		/// as they were.
		/// </summary>
		private void PopulateControllerProperties() {
			if (m_baseTargets.Count > 0) {
				baseMaterialProperties.Populate(m_baseTargets[0]);
			}

			if (m_propTargets.Count > 0) {
				propMaterialProperties.Populate(m_propTargets[0]);
			}
		}

		/// <summary>
		/// Requires a parent transform; renderers on the parent, this object and siblings are all
		/// collected.
		/// </summary>
		public void InitializeMaterialTargets() {
			m_allTargets.Clear();
			var _parent = transform.parent;
			// The true argument includes renderers on inactive objects.
			var _renderers = _parent.GetComponentsInChildren<Renderer>(true);

			foreach (var renderer in _renderers) {
				var _target = new CharacterMaterialTarget(renderer);
				m_allTargets.Add(_target);
			}

			m_propTargets = new List<CharacterMaterialTarget>();
			foreach (var target in m_allTargets) {
				// StartsWith here uses the current culture's comparison.
				if (target.renderer.name.StartsWith(kPrefixProp)) {
					m_propTargets.Add(target);
				}
			}

			m_baseTargets = new List<CharacterMaterialTarget>();
			foreach (var target in m_allTargets) {
				// Contains compares references, so each target lands in exactly one group.
				if (!m_propTargets.Contains(target)) {
					m_baseTargets.Add(target);
				}
			}
		}

		/// <summary>
		/// Prop data is refreshed only when split, because otherwise no target reads it.
		/// </summary>
		private void UpdateData() {
			m_baseData.Update(baseMaterialProperties);
			if (splitPropEffectControls) {
				m_propData.Update(propMaterialProperties);
			}
		}

		private void Cleanup() {
			foreach (var target in m_allTargets) {
				target.Cleanup();
			}
		}

		private void OnDisable() {
			Cleanup();
		}

		private void Update() {
			// The check keeps enabled from being written every frame.
			if (propMaterialProperties.enabled != splitPropEffectControls) {
				propMaterialProperties.enabled = splitPropEffectControls;
			}

			UpdateData();

			if (splitPropEffectControls) {
				foreach (var target in m_baseTargets) {
					target.Update(m_baseData);
				}

				foreach (var target in m_propTargets) {
					target.Update(m_propData);
				}
			} else {
				foreach (var target in m_allTargets) {
					target.Update(m_baseData);
				}
			}
		}

		/// <summary>
		/// When enabled, prepares the battle character for the INTRO sequence--this sequence occurs (typically) when the card flip effect happens within battle.
		/// Disable when the sequence beings.
		/// </summary>
		public void EnableStartupStateEvent() {
			// Needs m_animator, so Initialize must have run.
			m_animator.SetBool("IsStartup", true);
			m_animator.SetFloat("IdleVisibility", 0f);
		}

		/// <summary>
		/// When disabled, the of the character within the idle state is set to normal from the reset state from the INTRO sequence (see above)
		/// </summary>
		public void DisableStartupStateEvent() {
			m_animator.SetBool("IsStartup", false);
			m_animator.SetFloat("IdleVisibility", 1f);
		}
	}

	//NOTE: Serializable so that when assigned a value, can remember when exiting and returning battle.
	[Serializable]
	public class CharacterMaterialData {

		/// <summary>
		/// Stored from a rounded float; any integer outside 0..2 becomes an unnamed value that
		/// UpdateShader treats as the default case.
		/// </summary>
		public enum EffectSetting {
			Off	= 0,
			Dissolve,
			Threshold,
		}

		public enum ThresholdOffsetAxis {
			X = 0,
			Y,
			Z,
		}

		public enum CullingDirection {
			Positive = 0,
			Negative,
		}

		public bool enableEffectModifier;
		public EffectSetting effectSetting;
		public float compositeWhiteout;
		public float activeEmissiveAlpha;
		public Color32 uniformEmissiveColor;
		public Texture2D dissolveTexture;
		public Color32 dissolveFillColor;
		public Color32 dissolveEmissive;
		public float dissolveSize;
		public float dissolveIntensity;
		public float dissolvePosition;
		public ThresholdOffsetAxis thresholdOffsetAxis;
		public float thresholdOffsetPosition;
		public CullingDirection thresholdCullingDirection;
		public float thresholdPosition;

		public bool rendererEnabled;

		public CharacterMaterialData() { }
		/// <summary>
		/// Makes a snapshot; the texture reference is shared, not duplicated.
		/// </summary>
		public CharacterMaterialData(CharacterMaterialData source) {
			enableEffectModifier = source.enableEffectModifier;
			effectSetting = source.effectSetting;
			compositeWhiteout = source.compositeWhiteout;
			activeEmissiveAlpha = source.activeEmissiveAlpha;
			uniformEmissiveColor = source.uniformEmissiveColor;
			dissolveTexture = source.dissolveTexture;
			dissolveFillColor = source.dissolveFillColor;
			dissolveEmissive = source.dissolveEmissive;
			dissolveSize = source.dissolveSize;
			dissolveIntensity = source.dissolveIntensity;
			dissolvePosition = source.dissolvePosition;
			thresholdOffsetAxis = source.thresholdOffsetAxis;
			thresholdOffsetPosition = source.thresholdOffsetPosition;
			thresholdCullingDirection = source.thresholdCullingDirection;
			thresholdPosition = source.thresholdPosition;
			rendererEnabled = source.rendererEnabled;
		}

		/// <summary>
		/// Colors are compared per byte channel and the texture by reference; floats use exact
		/// equality, so any slider movement counts as a change.
		/// </summary>
		public bool Match(CharacterMaterialData data) {
			return this.enableEffectModifier == data.enableEffectModifier &&
				this.effectSetting == data.effectSetting &&
				this.compositeWhiteout == data.compositeWhiteout &&
				this.activeEmissiveAlpha == data.activeEmissiveAlpha &&
				this.uniformEmissiveColor.r == data.uniformEmissiveColor.r && this.uniformEmissiveColor.g == data.uniformEmissiveColor.g && this.uniformEmissiveColor.b == data.uniformEmissiveColor.b &&
				this.uniformEmissiveColor.a == data.uniformEmissiveColor.a &&
				this.dissolveTexture == data.dissolveTexture &&
				this.dissolveFillColor.r == data.dissolveFillColor.r && this.dissolveFillColor.g == data.dissolveFillColor.g && this.dissolveFillColor.b == data.dissolveFillColor.b && this.dissolveFillColor.a == data.dissolveFillColor.a &&
				this.dissolveEmissive.r == data.dissolveEmissive.r && this.dissolveEmissive.g == data.dissolveEmissive.g && this.dissolveEmissive.b == data.dissolveEmissive.b && this.dissolveEmissive.a == data.dissolveEmissive.a &&
				this.dissolveSize == data.dissolveSize &&
				this.dissolveIntensity == data.dissolveIntensity &&
				this.dissolvePosition == data.dissolvePosition &&
				this.thresholdOffsetAxis == data.thresholdOffsetAxis &&
				this.thresholdOffsetPosition == data.thresholdOffsetPosition &&
				this.thresholdCullingDirection == data.thresholdCullingDirection &&
				this.thresholdPosition == data.thresholdPosition &&
				this.rendererEnabled == data.rendererEnabled;
		}

		/// <summary>
		/// Pulls every field from the component. The float selectors are rounded, e.g.
		/// effectSettings 1.6 becomes 2 (Threshold) and 0.4 becomes 0 (Off).
		/// </summary>
		public void Update(CharacterMaterialProperties properties) {
			if (enableEffectModifier != properties.enableEffectModifier) {
				enableEffectModifier = properties.enableEffectModifier;
			}
			if (effectSetting != (EffectSetting)Mathf.RoundToInt(properties.effectSettings)) {
				effectSetting = (EffectSetting)Mathf.RoundToInt(properties.effectSettings);
			}
			if (compositeWhiteout != properties.compositeWhiteout) {
				compositeWhiteout = properties.compositeWhiteout;
			}
			if (activeEmissiveAlpha != properties.activeEmissiveAlpha) {
				activeEmissiveAlpha = properties.activeEmissiveAlpha;
			}
			// Assigning a Color to a Color32 field quantizes each channel to a byte.
			if (!uniformEmissiveColor.Equals(properties.uniformEmissiveColor)) {
				uniformEmissiveColor = properties.uniformEmissiveColor;
			}
			if (dissolveTexture != properties.dissolveTexture) {
				dissolveTexture = properties.dissolveTexture;
			}
			if (!dissolveFillColor.Equals(properties.dissolveFillColor)) {
				dissolveFillColor = properties.dissolveFillColor;
			}
			if (!dissolveEmissive.Equals(properties.dissolveEmissive)) {
				dissolveEmissive = properties.dissolveEmissive;
			}
			if (dissolveSize != properties.dissolveSize) {
				dissolveSize = properties.dissolveSize;
			}
			if (dissolveIntensity != properties.dissolveIntensity) {
				dissolveIntensity = properties.dissolveIntensity;
			}
			if (dissolvePosition != properties.dissolvePosition) {
				dissolvePosition = properties.dissolvePosition;
			}
			if (thresholdOffsetAxis != (ThresholdOffsetAxis)Mathf.RoundToInt(properties.thresholdOffsetAxis)) {
				thresholdOffsetAxis = (ThresholdOffsetAxis)Mathf.RoundToInt(properties.thresholdOffsetAxis);
			}
			if (thresholdOffsetPosition != properties.thresholdOffsetPosition) {
				thresholdOffsetPosition = properties.thresholdOffsetPosition;
			}
			if (thresholdCullingDirection != (CullingDirection)Mathf.RoundToInt(properties.thresholdCullingDirection)) {
				thresholdCullingDirection = (CullingDirection)Mathf.RoundToInt(properties.thresholdCullingDirection);
			}
			if (thresholdPosition != properties.thresholdPosition) {
				thresholdPosition = properties.thresholdPosition;
			}
			if (rendererEnabled != properties.rendererEnabled) {
				rendererEnabled = properties.rendererEnabled;
			}
		}
	}

	/// <summary>
	/// Component whose public fields are the editable source for CharacterMaterialData;
	/// effectSettings, thresholdOffsetAxis and thresholdCullingDirection are floats that Update
	/// rounds to the matching enum.
	/// </summary>
	public class CharacterMaterialProperties : MonoBehaviour {

		public bool enableEffectModifier;
		public float effectSettings;
		[Range(0, 1)]
		public float compositeWhiteout;
		[Range(0, 1)]
		public float activeEmissiveAlpha;
		public Color uniformEmissiveColor = Color.red;
		public Texture2D dissolveTexture;
		public Color dissolveFillColor = new Color(0, 0, 0, 0.5f);
		public Color dissolveEmissive = Color.red;
		[Range(0, 10)]
		public float dissolveSize = 0.5f;
		[Range(0, 255)]
		public float dissolveIntensity = 20.0f;
		[Range(0, 1)]
		public float dissolvePosition;
		/// <summary>
		/// 1.0 rounds to Y in the data enum.
		/// </summary>
		public float thresholdOffsetAxis = 1.0f;
		[Range(-1.2f, 1.2f)]
		public float thresholdOffsetPosition;
		public float thresholdCullingDirection = 0.0f;
		[Range(-1.2f, 1.2f)]
		public float thresholdPosition = 0.0f;
		public bool rendererEnabled = true;

		[SerializeField]
		[HideInInspector]
		private string m_propertyGroupName = "Character Material Properties";

		/// <summary>
		/// Virtual so the prop subclass can report its own name from a separate serialized field.
		/// </summary>
		public virtual string propertyGroupName {
			get {
				return m_propertyGroupName;
			}
			set {
				m_propertyGroupName = value;
			}
		}

		/// <summary>
		/// Reads from the target's shared material. The effect selector, axis, culling direction,
		/// enableEffectModifier and rendererEnabled are not read and keep their current values.
		/// </summary>
		public void Populate(CharacterMaterialTarget target) {
			compositeWhiteout = PopulateFloat(target, "_CompositeWhiteout");
			activeEmissiveAlpha = PopulateFloat(target, "_ElementAlpha");
			uniformEmissiveColor = PopulateColor(target, "_EmissiveColor");
			dissolveTexture = PopulateTexture(target, "_DissolveTex");
			dissolveFillColor = PopulateColor(target, "_DissolveFillColor");
			dissolveEmissive = PopulateColor(target, "_DissolveEmissive");
			dissolveSize = PopulateFloat(target, "_DissolveGap");
			dissolveIntensity = PopulateFloat(target, "_DissolveIntensity");
			dissolvePosition = PopulateFloat(target, "_DissolvePos");
			thresholdOffsetPosition = PopulateFloat(target, "_OffsetLocalPos");
			thresholdPosition = PopulateFloat(target, "_Threshold");
		}

		/// <summary>
		/// Missing properties yield NaN, black or the white texture instead of failing, after a
		/// warning.
		/// </summary>
		private float PopulateFloat(CharacterMaterialTarget target, string materialProperty) {
			if (target.renderer.sharedMaterial.HasProperty(materialProperty)) {
				return target.renderer.sharedMaterial.GetFloat(materialProperty);

			} else {
				Debug.LogWarningFormat("[{0}] <color=yellow>{1}</color> does not have property <color>{2}</color>!", this.GetType().Name, target.renderer.sharedMaterial.name, materialProperty);
				return float.NaN;
			}
		}

		private Color32 PopulateColor(CharacterMaterialTarget target, string materialProperty) {
			if (target.renderer.sharedMaterial.HasProperty(materialProperty)) {
				// Going through Color32 clamps the color to 0..1 and rounds it to byte steps, e.g.
				// 0.5 comes back as about 0.502.
				return target.renderer.sharedMaterial.GetColor(materialProperty);

			} else {
				Debug.LogWarningFormat("[{0}] <color=yellow>{1}</color> does not have property <color>{2}</color>!", this.GetType().Name, target.renderer.sharedMaterial.name, materialProperty);
				return Color.black;
			}
		}

		private Texture2D PopulateTexture(CharacterMaterialTarget target, string materialProperty) {
			if (target.renderer.sharedMaterial.HasProperty(materialProperty)) {
				// The cast throws if the material holds a texture that is not a Texture2D.
				return (Texture2D)target.renderer.sharedMaterial.GetTexture(materialProperty);

			} else {
				Debug.LogWarningFormat("[{0}] <color=yellow>{1}</color> does not have property <color>{2}</color>!", this.GetType().Name, target.renderer.sharedMaterial.name, materialProperty);
				return Texture2D.whiteTexture;
			}
		}
	}

	[Serializable]
	public class CharacterMaterialTarget {
		[DisableField]
		[SerializeField]
		private Renderer m_renderer;
		/// <summary>
		/// Captured once in Initialize and restored by Cleanup.
		/// </summary>
		private Material m_defaultMaterial;
		private Material m_modifiedMaterial;
		/// <summary>
		/// The last snapshot applied; Initialize stores the caller's object here, and the first
		/// dirty Update replaces it with a private copy.
		/// </summary>
		private CharacterMaterialData m_cachedData;
		private bool m_isDirty = false;

		public CharacterMaterialTarget(Renderer renderer) {
			if (renderer == null) {
				throw new UnityException("Cannot create CharacterMaterialTarget with a null reference.");
			}
			m_renderer = renderer;
		}

		public Renderer renderer {
			get { return m_renderer; }
		}

		private bool IsDirty(CharacterMaterialData data) {
			// The flag is sticky: once set, it stays set until Update finishes applying.
			m_isDirty = !m_cachedData.Match(data) || m_isDirty;
			if (m_isDirty) {
				// A copy is taken so later in-place edits to the shared data object show up as
				// differences.
				m_cachedData = new CharacterMaterialData(data);
			}
			return m_isDirty;
		}

		public void Cleanup() {
			// Covers a renderer destroyed since the target was built.
			if (m_renderer == null) {
				return;
			}

			if (m_defaultMaterial != null) {
				m_renderer.material = m_defaultMaterial;
			}
		}

		public void Initialize(CharacterMaterialData data) {
			if (m_renderer == null) {
				return;
			}

			// Only the first call captures the material, so a repeated Initialize on the same
			// target keeps the original default.
			if (m_defaultMaterial == null) {
				m_defaultMaterial = m_renderer.sharedMaterial;
			}

			if (m_modifiedMaterial == null) {
				m_modifiedMaterial = new Material(m_defaultMaterial);
				m_modifiedMaterial.name += " (Modified)";
			}

			m_cachedData = data;
			// Forces the next Update to apply, whatever the cached data says.
			m_isDirty = true;
		}

		public void VerifyMaterial() {
			CheckMaterialProperty("_CompositeWhiteout");
			CheckMaterialProperty("_ElementAlpha");
			CheckMaterialProperty("_EmissiveColor");
			CheckMaterialProperty("_DissolveTex");
			CheckMaterialProperty("_DissolveFillColor");
			CheckMaterialProperty("_DissolveEmissive");
			CheckMaterialProperty("_DissolveGap");
			CheckMaterialProperty("_DissolveIntensity");
			CheckMaterialProperty("_DissolvePos");
			CheckMaterialProperty("_OffsetLocalPos");
			CheckMaterialProperty("_Threshold");
		}

		private void CheckMaterialProperty(string materialProperty) {
			if (m_renderer == null || m_renderer.sharedMaterial == null) {
				Debug.LogWarningFormat("[{0}] <color=yellow>Renderer or material is null,</color> and cannot check its properties!", this.GetType().Name);
				return;
			}

			if (!m_renderer.sharedMaterial.HasProperty(materialProperty)) {
				Debug.LogWarningFormat("[{0}] <color=yellow>{1}</color> does not have property <color>{2}</color>!", this.GetType().Name, m_renderer.sharedMaterial.name, materialProperty);
			}
		}

		public void Update(CharacterMaterialData data) {
			// No-op until Initialize has created both materials.
			if (m_renderer == null || m_defaultMaterial == null || m_modifiedMaterial == null) {
				return;
			}

			if (IsDirty(data)) {
				// Turning the modifier off swaps back to the original material and skips the
				// writes below, so renderer.enabled stays as last set.
				m_renderer.material = data.enableEffectModifier ? m_modifiedMaterial : m_defaultMaterial;
				
				if (data.enableEffectModifier) {
					UpdateShader(data);

					m_modifiedMaterial.SetFloat("_CompositeWhiteout", data.compositeWhiteout);
					m_modifiedMaterial.SetFloat("_ElementAlpha", data.activeEmissiveAlpha);
					m_modifiedMaterial.SetColor("_EmissiveColor", data.uniformEmissiveColor);
					m_modifiedMaterial.SetTexture("_DissolveTex", data.dissolveTexture);
					m_modifiedMaterial.SetColor("_DissolveFillColor", data.dissolveFillColor);
					m_modifiedMaterial.SetColor("_DissolveEmissive", data.dissolveEmissive);
					m_modifiedMaterial.SetFloat("_DissolveGap", data.dissolveSize);
					m_modifiedMaterial.SetFloat("_DissolveIntensity", data.dissolveIntensity);
					m_modifiedMaterial.SetFloat("_DissolvePos", data.dissolvePosition);
					m_modifiedMaterial.SetFloat("_OffsetLocalPos", data.thresholdOffsetPosition);
					m_modifiedMaterial.SetFloat("_Threshold", data.thresholdPosition);

					// rendererEnabled takes effect only while the modifier is on.
					m_renderer.enabled = data.rendererEnabled;
				}

				m_isDirty = false;
			}
		}

		/// <summary>
		/// Sets keyword groups so exactly one keyword per group ends up enabled. The effect setting
		/// also picks transparent or opaque render state.
		/// </summary>
		private void UpdateShader(CharacterMaterialData data) {
			switch (data.effectSetting) {
				case CharacterMaterialData.EffectSetting.Dissolve: //NOTE: Kept only for backwards converstion with old character setup.
				SetKeyword("MONOCLE_STANDARD_EFFECT_THRESHOLD", false);
				SetKeyword("MONOCLE_STANDARD_EFFECT_DISSOLVE", true);
				SetToTransparent();
				break;

				case CharacterMaterialData.EffectSetting.Threshold:
				SetKeyword("MONOCLE_STANDARD_EFFECT_DISSOLVE", false);
				SetKeyword("MONOCLE_STANDARD_EFFECT_THRESHOLD", true);
				SetToTransparent();
				break;

				default:
				SetKeyword("MONOCLE_STANDARD_EFFECT_DISSOLVE", false);
				SetKeyword("MONOCLE_STANDARD_EFFECT_THRESHOLD", false);
				SetToOpaque();
				break;
			}

			switch (data.thresholdOffsetAxis) {
				case CharacterMaterialData.ThresholdOffsetAxis.X:
				SetKeyword("MONOCLE_SUMMONINGOFFSET_AXIS_Y", false);
				SetKeyword("MONOCLE_SUMMONINGOFFSET_AXIS_Z", false);
				SetKeyword("MONOCLE_SUMMONINGOFFSET_AXIS_X", true);
				break;

				// Y is chosen for Y and for any value other than X and Z; the position of default
				// among the cases does not change this.
				default:
				SetKeyword("MONOCLE_SUMMONINGOFFSET_AXIS_X", false);
				SetKeyword("MONOCLE_SUMMONINGOFFSET_AXIS_Z", false);
				SetKeyword("MONOCLE_SUMMONINGOFFSET_AXIS_Y", true);
				break;

				case CharacterMaterialData.ThresholdOffsetAxis.Z:
				SetKeyword("MONOCLE_SUMMONINGOFFSET_AXIS_X", false);
				SetKeyword("MONOCLE_SUMMONINGOFFSET_AXIS_Y", false);
				SetKeyword("MONOCLE_SUMMONINGOFFSET_AXIS_Z", true);
				break;
			}

			switch (data.thresholdCullingDirection) {
				case CharacterMaterialData.CullingDirection.Negative:
				SetKeyword("MONOCLE_AXISCULLINGDIRECTION_POSITIVE", false);
				SetKeyword("MONOCLE_AXISCULLINGDIRECTION_NEGATIVE", true);
				break;

				// Positive also covers any unnamed culling value.
				default:
				case CharacterMaterialData.CullingDirection.Positive:
				SetKeyword("MONOCLE_AXISCULLINGDIRECTION_NEGATIVE", false);
				SetKeyword("MONOCLE_AXISCULLINGDIRECTION_POSITIVE", true);
				break;
			}
		}

		/// <summary>
		/// Both state setters write the same _CullMode value; they differ in render queue, depth
		/// write and blend factors.
		/// </summary>
		private void SetToTransparent() {
			m_modifiedMaterial.renderQueue = 3000;
			m_modifiedMaterial.SetInt("_ZWrite", 0);
			m_modifiedMaterial.SetInt("_CullMode", 0);
			m_modifiedMaterial.SetInt("_SrcBlend", 5);
			m_modifiedMaterial.SetInt("_DstBlend", 10);
		}

		private void SetToOpaque() {
			m_modifiedMaterial.renderQueue = 2000;
			m_modifiedMaterial.SetInt("_ZWrite", 1);
			m_modifiedMaterial.SetInt("_CullMode", 0);
			m_modifiedMaterial.SetInt("_SrcBlend", 1);
			m_modifiedMaterial.SetInt("_DstBlend", 0);
		}

		private void SetKeyword(string keyword, bool setToEnabled) {
			// Toggles only when the current state differs, so repeated calls leave the material
			// untouched.
			if (m_modifiedMaterial.IsKeywordEnabled(keyword) != setToEnabled) {
				if (setToEnabled) {
					m_modifiedMaterial.EnableKeyword(keyword);
				} else {
					m_modifiedMaterial.DisableKeyword(keyword);
				}
			}
		}
	}

	//NOTE: Have to use inheritance since we can't have two components of the same type within a single entity in the editor... blegh.
	public class CharacterPropMaterialProperties : CharacterMaterialProperties {

		[SerializeField]
		[HideInInspector]
		private string m_propPropertyGroupName = "Prop Material Properties";

		public override string propertyGroupName {
			get {
				return m_propPropertyGroupName;
			}
			set {
				m_propPropertyGroupName = value;
			}
		}
	}
}
