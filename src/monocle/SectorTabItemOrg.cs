/*
 * Runs one sector tab: it shows the sector name and lock state, reports the selection of an
 * unlocked tab to the CampaignView, and reports a tap on a locked tab as a locked-sector event.
 * Populate must run before the other methods, since they use the parent and toggle it stores.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using System.Linq;
using TMPro;

namespace jalvabex.prirovex.monocle {
	public class SectorTabItemOrg : MonoBehaviour {

		[SerializeField]
		private TMP_Text sectorName;
		[SerializeField]
		private Image lockIcon;

		[SerializeField]
		private Button lockedButton;

		[SerializeField]
		public Toggle toggle;
		[SerializeField]
		public bool isSelected;

		public bool ignoreToggleAudio;

		protected CampaignView parent;
		protected string sectorId;
		protected bool isLocked;
		protected Color unselectedColor = new Color(.83f, .83f, .83f);

		/// <summary>
		/// Locked tabs get a non-interactable toggle and an active lockedButton, while unlocked
		/// tabs hide that button.
		/// </summary>
		public void Populate(SectorDefinitionInfo sdi, bool isLocked, CampaignView v) {
			sectorId = sdi.id;
			parent = v;
			toggle = GetComponent<Toggle>();
			this.isLocked = isLocked;
			if(sectorName != null) {
				sectorName.text = LocalizationManager.GetInstance().GetString(CampaignsService.GetLocKeyForSector(sdi));
				if (isLocked) {
					sectorName.color = MonocleGameConstants.UI_DISABLED_COLOR;
				}
			}

			if(lockIcon != null) {
				lockIcon.gameObject.SetActive(isLocked);
			}

			if(toggle != null) {
				toggle.interactable = !isLocked;
				lockedButton.gameObject.SetActive(isLocked);
				toggle.onValueChanged.AddListener(OnValueChanged);
			}
		}

		/// <summary>
		/// Setting isOn raises the toggle's onValueChanged when the value actually changes, so this
		/// ends in OnValueChanged and, when turning on, in parent.OnSectorSelected.
		/// </summary>
		public void ShowHighlight(bool v) {
			if(!v) {
				toggle.isOn = false;
			} else {
				toggle.isOn = true;
			}
		}

		/// <summary>
		/// Colors are recomputed every frame; the disabled color for locked tabs is applied last,
		/// so it overrides the selected and unselected colors.
		/// </summary>
		void Update() {
			if(toggle != null) {
				if(toggle.interactable && isSelected) {
					toggle.Select();
					sectorName.color = MonocleGameConstants.UI_SELECTED_TABS_COLOR;
				} else {
					sectorName.color = MonocleGameConstants.UI_UNSELECTED_TABS_COLOR;
				}
				if (isLocked) {
					sectorName.color = MonocleGameConstants.UI_DISABLED_COLOR;
				}
			}
		}

		/// <summary>
		/// ignoreToggleAudio silences only the next change and is reset on every call. The select
		/// sound plays only when a tab that was not selected turns on.
		/// </summary>
		public void OnValueChanged(bool istapped) {
			if(!ignoreToggleAudio && !isSelected && istapped) {
				AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Select);
			}
			ignoreToggleAudio = false;

			isSelected = istapped;
			if(isSelected) {
				parent.OnSectorSelected(sectorId);
				sectorName.color = MonocleGameConstants.UI_SELECTED_TABS_COLOR;
			} else {
				sectorName.color = MonocleGameConstants.UI_UNSELECTED_TABS_COLOR;
			}
			if (isLocked) {
				sectorName.color = MonocleGameConstants.UI_DISABLED_COLOR;
			}
		}

		public void OnLockedButton() {
			if(parent.ftueManagerService.IsInMandatoryFlowPhase()) {
				return;
			}
			AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Error);
			parent.OnLockedSectorSelected(sectorId);
		}
	}
}
