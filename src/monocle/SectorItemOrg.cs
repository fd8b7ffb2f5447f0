/*
 * Lays out one campaign sector's missions on a map, tracks which mission is selected and drives
 * the Battle and Simulate buttons for it. Populate must run first: it stores the parent
 * CampaignView whose services every other method reads, places each mission into a pre-built slot,
 * and fills the id-to-slot map and the list of available missions. SetSelectedMission then picks a
 * starting mission. OnMissionSelected runs from there, from SelectMission or from a slot's button:
 * it highlights the mission, fills the details panel, saves the last visited mission and redraws
 * the progression line through the available missions. Update refreshes the Simulate button every
 * frame while a mission is selected.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using System.Linq;
using TMPro;
using Vectrosity;

namespace jalvabex.prirovex.monocle {
	public class SectorItemOrg : MonoBehaviour {

		/// <summary>
		/// Maps a mission id to the slot showing it. Populate replaces it with a fresh map, and it
		/// also holds unavailable missions, so having a key here does not mean the mission can be
		/// played.
		/// </summary>
		protected Dictionary<string, MissionItemOrg> missionItemOrgQuickRef = new Dictionary<string, MissionItemOrg>();

		[SerializeField]
		private MissionDetailsOrg missionDetailsOrg;
		[SerializeField]
		private Image background;

		[SerializeField]
		private Button simulateButton;
		[SerializeField]
		public Button battleButton;

		[SerializeField]
		private TMP_Text simulateButtonTitle;
		[SerializeField]
		private TMP_Text battleButtonTitle;

		[SerializeField]
		private TMP_Text battleButtonCost;

		[SerializeField]
		private TMP_Text missionDescriptionText;

		[SerializeField]
		private MissionItemOrg missionItemOrgPrefab;
		/// <summary>
		/// Slots and map positions are paired by index: slot k is placed at missionsLocations[k],
		/// and DrawProgressionLine relies on the same pairing.
		/// </summary>
		[SerializeField]
		private List<MissionItemOrg> missionItemOrgs;
		[SerializeField]
		private List<Vector2> missionsLocations;


		[SerializeField]
		private GameObject progressionLine;
		// Ratio between screen width and width of the line when using the overlay canvas to draw the image
		[SerializeField]
		private float ratio;

		/// <summary>
		/// Populate overwrites this with 2 in HARD mode and 0 otherwise, so this initial value
		/// matters only before the first Populate.
		/// </summary>
		public int missionsIndexOffset = 2;

		public CampaignView view { get; set; }

		public string selectedMissionId;
		public SectorDefinitionInfo sectorDefInfo;

		protected CampaignView parentCampaignView;
		/// <summary>
		/// Ids of the sector's missions whose prerequisites are met, in the order the campaign
		/// service returns them. The last entry is the default selection, and the entries define
		/// the progression line.
		/// </summary>
		protected List<string> activeMissions = new List<string>();

		protected bool isInitialized = false;

		private MissionDetailsOrgParams _missionDetailsOrgParams;
		private MissionItemOrgParameters _missionItemOrgParameters;

		public Texture2D lineTex;
		public Texture2D squareLineTex;
		public Texture2D frontTex;
		/// <summary>
		/// Static, so the "rounded" end cap is registered with Vectrosity once for all instances
		/// rather than once per sector.
		/// </summary>
		public static bool endCapArrowSet = false;
		/// <summary>
		/// Shared by every SectorItemOrg, so drawing a new progression line destroys whichever line
		/// was drawn before, even one drawn by another instance.
		/// </summary>
		protected static VectorLine line;

		/// <summary>
		/// Creates the details parameter object once and reuses it, but copies the parent's
		/// services into it on every call. It therefore needs Populate to have set
		/// parentCampaignView first.
		/// </summary>
		public MissionDetailsOrgParams GetMissionDetailsOrgParams() {
			if (_missionDetailsOrgParams == null) {
				_missionDetailsOrgParams = new MissionDetailsOrgParams();
			}

			_missionDetailsOrgParams.assetsMgtService = parentCampaignView.assetsMgtService;
			_missionDetailsOrgParams.playerService = parentCampaignView.playerService;
			_missionDetailsOrgParams.cardDefinitionService = parentCampaignView.cardDefinitionService;
			_missionDetailsOrgParams.onCardThumbnailDetailsCallback = parentCampaignView.OnCardThumbnailDetails;
			_missionDetailsOrgParams.onItemThumbnailDetailsCallback = parentCampaignView.OnItemThumbnailDetails;
			_missionDetailsOrgParams.equipmentRulesService = parentCampaignView.equipmentRulesService;
			_missionDetailsOrgParams.cardRulesService = parentCampaignView.cardRulesService;
			_missionDetailsOrgParams.setRulesService = parentCampaignView.setRulesService;
			_missionDetailsOrgParams.assetsMgtService = parentCampaignView.assetsMgtService;
			_missionDetailsOrgParams.campaignService = parentCampaignView.campaignsService;
			_missionDetailsOrgParams.lootService = parentCampaignView.lootService;
			return _missionDetailsOrgParams;
		}

		/// <summary>
		/// Builds a new parameter object on every call. Each mission slot gets its own object, so
		/// the per-mission fields Populate sets afterwards (cost, availability, id, attempts) are
		/// not shared between slots.
		/// </summary>
		public MissionItemOrgParameters GetMissionItemOrgParameters() {
			_missionItemOrgParameters = new MissionItemOrgParameters();

			_missionItemOrgParameters.campaignsService = parentCampaignView.campaignsService;
			_missionItemOrgParameters.playerRulesService = parentCampaignView.playerRulesService;
			_missionItemOrgParameters.playerService = parentCampaignView.playerService;
			_missionItemOrgParameters.timeService = parentCampaignView.timeService;
			_missionItemOrgParameters.assetsManagementService = parentCampaignView.assetsMgtService;
			_missionItemOrgParameters.setRulesService = parentCampaignView.setRulesService;
			_missionItemOrgParameters.gameRulesService = parentCampaignView.gameRulesService;
			_missionItemOrgParameters.resetAttemptTicketsSignal = parentCampaignView.resetAttemptTicketsSignal;
			_missionItemOrgParameters.showPopup2ChoiceSignal = parentCampaignView.showPopup2ChoiceSignal;
			_missionItemOrgParameters.showSquadSelectionViewSignal = parentCampaignView.showSquadSelectionViewSignal;
			_missionItemOrgParameters.showQuickPurchasePopupViewSignal = parentCampaignView.showQuickPurchasePopupViewSignal;
			_missionItemOrgParameters.showStoreSignal = parentCampaignView.showStoreSignal;
			_missionItemOrgParameters.showSquadSelectionViewSignal = parentCampaignView.showSquadSelectionViewSignal;
			_missionItemOrgParameters.startMissionSignal = parentCampaignView.startMissionSignal;
			return _missionItemOrgParameters;
		}

		void Awake() {

		}

		/// <summary>
		/// Runs every frame once Populate has set the parent and a mission is selected, so it
		/// overrides the Simulate state set by Populate and OnMissionSelected. selectedMissionId
		/// must be a key of the map, which OnMissionSelected ensures before storing it.
		/// </summary>
		void Update() {
			if (parentCampaignView != null && !string.IsNullOrEmpty(selectedMissionId)) {
				MissionItemOrg itemOrg = missionItemOrgQuickRef[selectedMissionId];
				if (itemOrg != null) {
					if (itemOrg.CanSimulateMission()) {
						simulateButton.interactable = true;
						simulateButtonTitle.color = Color.white;
					} else {
						simulateButton.interactable = false;
						simulateButtonTitle.color = Color.grey;
					}

					// While there is a time left until attempt tickets return, the title is a
					// "ready in" message carrying that time; otherwise it is the plain Simulate
					// label.
					if (itemOrg.attemptTicketsTimeLeft != null) {
						simulateButtonTitle.text = LocalizationManager.GetInstance().GetString("kLang_Campaign.ReadyIn", new List<string>() { itemOrg.attemptTicketsTimeLeft.ToString() });
					} else {
						simulateButtonTitle.text = LocalizationManager.GetInstance().GetString("kLang_Button.Simulate");
					}
				}
			}
		}

		/// <summary>
		/// Hides every slot first, so slots left over from a previously shown sector with more
		/// missions stay hidden; only slots that receive a mission are turned back on.
		/// </summary>
		public void Populate(SectorDefinitionInfo sdi, string missionId, CampaignView p) {
			parentCampaignView = p;
			for(int i = 0; i < missionItemOrgs.Count; ++i) {
				missionItemOrgs[i].gameObject.SetActive(false);
			}
			// hack to make up for missing empty whitespace.
			if(p.currentMode == CAMPAIGN_MODE.HARD) {
				missionsIndexOffset = 2;
			} else {
				missionsIndexOffset = 0;
			}

			missionItemOrgQuickRef = new Dictionary<string, MissionItemOrg>();
			activeMissions.Clear();

			sectorDefInfo = sdi;
			IEnumerable<MissionDefinitionInfo> missions = parentCampaignView.campaignsService.GetMissions(sdi.id);
			int energyCost = parentCampaignView.campaignsService.GetEnergyCostForSector(sdi.id);
			battleButtonTitle.text = LocalizationManager.GetInstance().GetString("kLang_Button.Battle");
			if (battleButtonCost != null) {
				battleButtonCost.text = energyCost.ToString();
			}
			List<MissionDefinitionInfo> missionsList = missions.ToList();
			// Mission i goes to slot i + offset. In HARD mode with three missions they fill slots
			// 2, 3 and 4 and use locations 2 to 4, so both serialized lists need at least the
			// mission count plus the offset in entries.
			for(int i = 0; i < missionsList.Count; ++i) {
				MissionDefinitionInfo mdi = missionsList[i];
				missionItemOrgs[i + missionsIndexOffset].gameObject.SetActive(true);

				bool isAvailable = parentCampaignView.playerService.MissionPrerequisitesAreMet(mdi.id);

				MissionItemOrgParameters parameters = GetMissionItemOrgParameters();

				parameters.energyCost = energyCost;
				parameters.isAvailable = isAvailable;
				parameters.missionId = mdi.id;

				// Only limited-attempt missions get attempt counts and a Simulate title here;
				// other missions are populated with the defaults of the new parameter object.
				if(parentCampaignView.playerService.IsLimitedAttemptMission(mdi.id)) {

					// With no tickets left, the title shows the time until the campaign's reset
					// hour, or is blank when no campaign is found for the mission. Update replaces
					// this text once a mission is selected.
					if(parentCampaignView.playerService.GetAttemptTicketsForMission(mdi.id, false) <= 0) {
						// mission is limited and attempt tickets are zero. Show time left till the next reset
						var campaignForMission = parentCampaignView.campaignsService.GetCampaignForMission(mdi.id);
						if(campaignForMission != null) {
							var timeLeftTillNextReset = parentCampaignView.timeService.GetTimeLeftTillNextReset(campaignForMission.attemptTicket.resetHour);
							simulateButtonTitle.text = parentCampaignView.timeService.s.TimeSpanAsDisplayString(timeLeftTillNextReset, true);
						} else {
							simulateButtonTitle.text = string.Empty;
						}
					} else {
						// If there is at least 1 attempt left show the simulate title
						simulateButtonTitle.text = "SIMULATE";
					}

					parameters.attemptsRemaining = parentCampaignView.playerService.GetAttemptTicketsForMission(mdi.id, false);
					parameters.attemptsMax = parentCampaignView.playerService.GetDailyAttemptsMax(mdi.id);
					missionItemOrgs[i + missionsIndexOffset].Populate(parameters);
				} else {
					missionItemOrgs[i + missionsIndexOffset].Populate(parameters);
				}
				// activeMissions is cleared at the start of each Populate, so it holds only
				// this sector's available ids.
				missionItemOrgs[i + missionsIndexOffset].onButtonPressed = this.OnMissionSelectedButton;
				Vector2 missionLoc = missionsLocations[i + missionsIndexOffset];
				missionItemOrgs[i + missionsIndexOffset].transform.localPosition = new Vector3(missionLoc.x, missionLoc.y,0);
				if(isAvailable) {
					activeMissions.Add(mdi.id);
				}
				// Dictionary.Add throws on a key already present, so mission ids must be unique
				// within the sector.
				missionItemOrgQuickRef.Add(mdi.id, missionItemOrgs[i + missionsIndexOffset]);
			} 

		}

		/// <summary>
		/// Does nothing when no mission is available. Otherwise it prefers the mission id passed in
		/// the view parameters, then the campaign's saved last visited mission, each only if it
		/// belongs to this sector. It falls back to the last available mission in list order. A
		/// preferred id may name an unavailable mission, in which case OnMissionSelected leaves
		/// nothing selected.
		/// </summary>
		public void SetSelectedMission() {
			if(activeMissions.Count > 0) {
				string lastMissionId = null;
				string savedMissionId = parentCampaignView.campaignsService.GetLastVisitedMissionId(sectorDefInfo.campaignID);
				if(!string.IsNullOrEmpty(parentCampaignView.currentCampaignViewParams.missionID) && 
					missionItemOrgQuickRef.ContainsKey(parentCampaignView.currentCampaignViewParams.missionID)) {
					lastMissionId = parentCampaignView.currentCampaignViewParams.missionID;
				} else if(!string.IsNullOrEmpty(savedMissionId) && 
					missionItemOrgQuickRef.ContainsKey(savedMissionId)) {
					lastMissionId = savedMissionId;
				} else {
					lastMissionId = activeMissions[activeMissions.Count - 1];
				}
				OnMissionSelected(lastMissionId);
			}
		}

		public void DrawProgressionLine() {
			// only draw the progression line is we have more than one active mission 
			if(activeMissions.Count <= 1) {
				progressionLine.gameObject.SetActive(false);
				return;
			}
			progressionLine.gameObject.SetActive(true);

			// Walks the available missions in order and takes each one's map position through its
			// slot index, so the line joins them in mission order.
			List<Vector2> lineList = new List<Vector2>();
			for(int i = 0 ; i < activeMissions.Count; i++) {
				if(missionItemOrgQuickRef.ContainsKey(activeMissions[i])) {
					MissionItemOrg currItem = missionItemOrgQuickRef[activeMissions[i]];
					if(currItem != null) {
						int currItemPos = missionItemOrgs.IndexOf(currItem);
						if(currItemPos > -1) {
							lineList.Add(missionsLocations[currItemPos]);
						}
					}
				}
			}
			if(!endCapArrowSet) {
				VectorLine.SetEndCap("rounded", EndCap.Mirror, new Texture2D[2]{squareLineTex, frontTex});
				endCapArrowSet = true;
			}

			// Only one line exists at a time: the previous one is destroyed before the new one is
			// built.
			if(line != null) {
				VectorLine.Destroy (ref line);
			}
			Debug.Log("Screen width " + Screen.width + " ratio screen width / line width " + ratio);
			// The width scales with the screen: on a 1920-pixel-wide screen with a ratio of 240,
			// the line is 8 pixels wide.
			float lineWidth = Screen.width / ratio;
			line = new VectorLine("Line", lineList, lineTex, lineWidth, LineType.Continuous, Joins.Fill);
			line.color = Color.yellow;
			line.drawTransform = progressionLine.gameObject.transform;
			VectorLine.canvas.pixelPerfect = true;
			VectorLine.canvas.sortingOrder = 2;
			VectorLine.canvas.gameObject.transform.SetParent(progressionLine.transform,false);
			line.endCap = "rounded";
			line.Draw();
		}

		public void SelectMission(string missionId) {
			OnMissionSelected(missionId);
		}

		/// <summary>
		/// Slot presses are ignored during the mandatory FTUE flow, so only selection made from
		/// code works then.
		/// </summary>
		public void OnMissionSelectedButton(MissionItemOrg missionItemOrg) {
			if(parentCampaignView.ftueManagerService.IsInMandatoryFlowPhase()) {
				return;
			}
			OnMissionSelected(missionItemOrg.myMissionDefinitionInfo.id);
		}

		/// <summary>
		/// Throws for an id not in this sector's map. Every slot's highlight is reset so that only
		/// the chosen one is lit, even if that mission is unavailable.
		/// </summary>
		public void OnMissionSelected(string missionId) {
			if(!missionItemOrgQuickRef.ContainsKey(missionId)) {
				throw new System.Exception("Invalid mission key!");
			}
			MissionItemOrg itemOrg = missionItemOrgQuickRef[missionId];
			for(int i = 0; i < missionItemOrgs.Count; ++i) {
				if(missionItemOrgs[i] != itemOrg) {
					missionItemOrgs[i].ShowHighlight(false);
				} else {
					missionItemOrgs[i].ShowHighlight(true);
				}
			}
			// Only an available mission becomes the selection. Picking an unavailable one clears
			// selectedMissionId and disables both buttons, which also stops Update from changing
			// the Simulate button.
			if(itemOrg.IsAvailable()) {
				selectedMissionId = missionId;
				battleButton.interactable = true;
				if (missionDetailsOrg != null) {
					MissionDetailsOrgParams parameters = GetMissionDetailsOrgParams();
					parameters.currentMissionInfo = itemOrg.myMissionDefinitionInfo;
					parameters.setName = itemOrg.myMissionDefinitionInfo.missionSetPiece;
					missionDetailsOrg.Populate(parameters);
				}

				simulateButton.interactable = itemOrg.CanSimulateMission();

				missionDescriptionText.text = LocalizationManager.GetInstance().GetString(CampaignsService.GetLocKeyForMissionDesc(itemOrg.myMissionDefinitionInfo));
			} else {
				selectedMissionId = null;
				simulateButton.interactable = false;
				battleButton.interactable = false;
			}

			// The saved last visited mission is cleared when the player service reports this as
			// the last mission available. Otherwise it is set to the current selection, which is
			// null after picking an unavailable mission.
			if(parentCampaignView.playerService.IsLastMissionAvailable(selectedMissionId)) {
				Debug.Log("Last Mission set to " + selectedMissionId);
				CampaignDefinitionInfo cdi = parentCampaignView.campaignsService.GetCampaignForMission(selectedMissionId);
				parentCampaignView.campaignsService.ClearLastVisitedMissionId(cdi.id);
			} else {
				Debug.Log("Saved Mission set to " + selectedMissionId);
				parentCampaignView.campaignsService.SetLastVisitedMissionId(selectedMissionId);
			}

			// Redrawn on every selection, although its points depend only on the available
			// missions and not on which one is selected.
			DrawProgressionLine();
		}

		/// <summary>
		/// Needs a selected mission, since selectedMissionId is used as the map key. During the
		/// mandatory FTUE flow the press counts only when the highlighted element is the
		/// start-mission button, and that step is reported as triggered before the party selection
		/// popup opens.
		/// </summary>
		public void OnBattleButton() {
			if(parentCampaignView.ftueManagerService.IsInMandatoryFlowPhase()) {
				FtueSequenceStepHighlight.HighlightElements ftueHighlighElement = parentCampaignView.ftueManagerService.GetHighlightedElement();
				if(ftueHighlighElement != FtueSequenceStepHighlight.HighlightElements.CampaignView_StartMissionButton) {
					return;
				}
				parentCampaignView.ftueManagerService.HandleHighlightedElementTriggered(FtueSequenceStepHighlight.HighlightElements.CampaignView_StartMissionButton);
			}
			MissionItemOrg itemOrg = missionItemOrgQuickRef[selectedMissionId];
			if(itemOrg != null) {
				itemOrg.ShowPartySelectionPopup(selectedMissionId);
			}
		}

		/// <summary>
		/// Blocked entirely during the mandatory FTUE flow. Otherwise it asks the campaign view,
		/// through its signal, to open the simulate popup for the selected mission, and it plays a
		/// click.
		/// </summary>
		public void OnSimulateButton() {

			if(parentCampaignView.ftueManagerService.IsInMandatoryFlowPhase()) {
				return;
			}

			MissionItemOrg itemOrg = missionItemOrgQuickRef[selectedMissionId];
			if(itemOrg != null) {
				SimulateMissionPopupViewParams parameters = new SimulateMissionPopupViewParams();
				parameters.missionDefinitionInfo = itemOrg.myMissionDefinitionInfo;
				parentCampaignView.showSimulateMissionPopupViewSignal.Dispatch(parameters);
				AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_Click);
			}
		}

	}
}
